/*
 * Shows an illustrated catalogue: the player picks a category with one of three toggles, steps
 * left or right through that category's entries, and each step reads a DRIllustrate row, replaces
 * the displayed 3D entity and fills the name and description texts. The row id is the category's
 * enum value plus the entry index. Models are spawned synchronously, moved to child anchors under
 * modelTran, put on layer 12 and given a circle shader whose sorting order follows the form's
 * canvas. Listeners are added on open and removed on close, and closing hides the current model.
 */
using System.Collections.Generic;
using GameFramework;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class IllustrateForm : UGuiForm
    {
        /// <summary>
        /// Children of toggleTran are the category toggles; children of modelTran are anchor points
        /// that spawned models are moved to (index 0 for viruses, index 1 for NPCs).
        /// </summary>
        public Transform toggleTran;
        public Transform modelTran;
        public Button CloseBtn;
        public Button LeftBtn;
        public Button RightBtn;
        public Text NameText;
        public Text DescribeText;
        List<Toggle> toggleList;
        List<Transform> modelNodeList;
        IDataTable<DRIllustrate> drIllustrate;
        /// <summary>
        /// Index inside the current category, kept in the range 0 to currentTypeTotal - 1 by
        /// OnClickSwitch. Nothing resets it on close, so a reopen without IllustrateData shows the
        /// last viewed entry again.
        /// </summary>
        int currentIndex = 0;
        int rotateSpeed = 10;
        IllustrateType currentType = IllustrateType.Virus;
        /// <summary>
        /// Entry count of the current category, set per type in ChangeType and used as the
        /// wrap-around limit when stepping.
        /// </summary>
        int currentTypeTotal = 24;
        Entity currentModel;
        IllustrateData data;
        /// <summary>
        /// Sorting order passed to ShowCircleShader, refreshed in OnDepthChanged.
        /// </summary>
        int orderLayer;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Both lists are sized by the toggle count, so modelTran needs at least as many
            // children as toggleTran or GetChild throws.
            int toggleCount = toggleTran.childCount;
            toggleList = new List<Toggle>();
            for (int i = 0; i < toggleCount; i++)
            {
                toggleList.Add(toggleTran.GetChild(i).GetComponent<Toggle>());
            }
            modelNodeList = new List<Transform>();
            for (int i = 0; i < toggleCount; i++)
            {
                modelNodeList.Add(modelTran.GetChild(i));
            }
            drIllustrate = GameEntry.DataTable.GetDataTable<DRIllustrate>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The "Stop" message sent here is matched by the "Continue" message the close button
            // sends.
            GameEntry.SimpleEvent.SendMsg("Stop");
            RegisterBtn();
            // With IllustrateData, the first toggle and the Virus category are selected, which
            // resets the index to 0 and shows that row. The requested Type and ItemId are then
            // shown in its place, and currentIndex takes ItemId so the arrows continue from there.
            // Without IllustrateData, the type and index left over from the last session are
            // reused.
            if (userData is IllustrateData)
            {
                data = (IllustrateData)userData;
                toggleList[0].isOn = true;
                ChangeType(true, IllustrateType.Virus);
                Debug.Log($"{data.Type}   {data.ItemId}");
                currentIndex = data.ItemId;
                UpdateModelInfo(data.Type, data.ItemId);
            }else
            {
                UpdateModelInfo(currentType, currentIndex);
            }
        }

        public override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
            // The +1 puts the circle shader one above this form's canvas. The value is stored even
            // when no model exists, so the next spawned model picks it up.
            orderLayer = GetComponent<Canvas>().sortingOrder + 1;
            if (currentModel == null)
            {
                return;
            }
            // Any logic that is not Virus is treated as NPC, the only other kind this form spawns.
            if (currentModel.Logic is Virus)
            {
                (currentModel.Logic as Virus).ShowCircleShader(orderLayer);
            }
            else
            {
                (currentModel.Logic as NPC).ShowCircleShader(orderLayer);
            }
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            HideCurrModel();
        }

        void HideCurrModel()
        {
            
            // The GetEntity check skips a model the entity system no longer holds. The scale is
            // set back to 0.65 and the layer back to 0 to undo the scale of 1 and layer 12 this
            // form applied, before the entity is hidden.
            if (currentModel != null && GameEntry.Entity.GetEntity(currentModel.Id) != null)
            {
                currentModel.Logic.CachedTransform.localScale = Vector3.one * 0.65f;
                GameEntry.Entity.HideEntity(currentModel);
                currentModel.gameObject.SetLayerRecursively(0);
                currentModel = null;
            }
        }
        private void RegisterBtn()
        {
            // Closing sends "Continue" with false, pairing with the "Stop" sent in OnOpen.
            CloseBtn.AddClickListener(() =>
            {
                GameEntry.SimpleEvent.SendMsg("Continue", false);
                Close();
            });
            // The argument tells OnClickSwitch the direction: 0 steps left, 1 steps right.
            LeftBtn.AddClickListener(OnClickSwitch, 0);
            RightBtn.AddClickListener(OnClickSwitch, 1);
            for (int i = 0; i < 3;i++)
            {
                // For i = 0, 1 and 2 this gives 101, 201 and 301, which are cast to
                // IllustrateType. The toggle order under toggleTran must therefore match those
                // enum values.
                int typeValue = 100 * (i + 1) + 1;
                toggleList[i].AddClickListener(ChangeType, (IllustrateType)typeValue);
            }
        }

        private void UnRegisterBtn()
        {
            CloseBtn.onClick.RemoveAllListeners();
            LeftBtn.onClick.RemoveAllListeners();
            RightBtn.onClick.RemoveAllListeners();
            for (int i = 0; i < 3;i++)
            {
                toggleList[i].onValueChanged.RemoveAllListeners();
            }
        }

        /// <summary>
        /// isCheck is not read, so any toggle event resets the index to 0 and redraws. A value
        /// outside the three cases keeps the previous currentTypeTotal.
        /// </summary>
        void ChangeType(bool isCheck,IllustrateType illustrateType)
        {
            switch (illustrateType)
            {
                case IllustrateType.Virus:
                    currentTypeTotal = 24;
                    break;
                case IllustrateType.NPC:
                    currentTypeTotal = 10;
                    break;
                case IllustrateType.Prop:
                    currentTypeTotal = 4;
                    break;
            }
            currentType = illustrateType;
            currentIndex = 0;
            UpdateModelInfo(currentType, currentIndex);
        }

        void OnClickSwitch(int index)
        {
            // Worked example with a total of 10: stepping left from 0 wraps to 9, and stepping
            // right from 9 gives 10 % 10 = 0.
            if (index == 0)
            {
                currentIndex--;
                if (currentIndex < 0) { currentIndex = currentTypeTotal - 1; }
            }
            else
            {
                currentIndex++;
                currentIndex %= currentTypeTotal;
            }
            UpdateModelInfo(currentType, currentIndex);
        }

        void UpdateModelInfo(IllustrateType illustrateType, int index)
        {
            // Worked example: a type value of 201 with index 3 reads row 204.
            int rowIndex = (int)illustrateType + index;
            DRIllustrate dr = drIllustrate.GetDataRow(rowIndex);
            // The old model is hidden before the new one spawns, so only one showcase entity is
            // alive at a time.
            HideCurrModel();
            switch (illustrateType)
            {
                case IllustrateType.Virus:
                    VirusModel(rowIndex, dr.AssestPath);
                    break;
                case IllustrateType.Prop:
                    PropModel(rowIndex, dr.AssestPath);
                    break;
                case IllustrateType.NPC:
                    NPCModel(rowIndex, dr.AssestPath);
                    break;
            }

            NameText.text = dr.Name;
            DescribeText.text = dr.Describe;
            // currentModel is still null here when the chosen branch spawned nothing.
            if (currentModel != null)
            {
                currentModel.gameObject.SetLayerRecursively(12);
            }
        }

        void VirusModel(int modelId, string assestPath)
        {
            // Worked example: modelId 101 gives typeIndex 1 (normal) and colorIndex 0 (blue), and
            // modelId 104 gives typeIndex 0 (boss) and colorIndex 0. Ids 101 to 124 cover
            // colorIndex 0 to 5, with typeIndex cycling 1, 2, 3, 0.
            int typeIndex = ((modelId - 100) % 4);//类型
            int colorIndex = ((modelId - 101) / 4); //颜色
            int serial = GameEntry.Entity.GenerateSerialId();
            BallType ballType;
            BallColor ballColor = BallColor.none;
            BallDate ballData = null;
            // A colorIndex above 5 leaves the colour as none.
            switch (colorIndex)
            {
                case 0:
                    ballColor = BallColor.blue;
                    break;
                case 1:
                    ballColor = BallColor.red;
                    break;
                case 2:
                    ballColor = BallColor.yellow;
                    break;
                case 3:
                    ballColor = BallColor.purple;
                    break;
                case 4:
                    ballColor = BallColor.white;
                    break;
                case 5:
                    ballColor = BallColor.green;
                    break;
            }

            // Each branch spawns with the colour name as the entity group. Non-boss types take
            // their asset from GetJsAsset, chosen by type and colour.
            switch (typeIndex)
            {
                case 0:
                    ballType = BallType.virusBoss;
                    ballData = new BallDate(serial, ballType, ballColor);
                    // The boss gets its own copy of the material loaded for its colour, so changes
                    // to it do not touch the loaded asset. Its boss level is colorIndex + 1.
                    Material mat = GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset($"Virus/boss_{colorIndex + 1}"), null, 40, null) as Material;
                    ballData.SetModelMaterial(Object.Instantiate(mat));
                    ballData.SetBossLevel(colorIndex + 1);
                    ballData.SetDisplay();
                    currentModel = GameEntry.Entity.ShowEntitySynchronous(serial, typeof(VirusBoss), AssetUtility.GetBossAsset(),
                        $"{ballColor.ToString()}", ballData);
                    break;

                case 1:
                    ballType = BallType.normal;
                    ballData = new BallDate(serial, ballType, ballColor);
                    ballData.SetDisplay();
                    currentModel = GameEntry.Entity.ShowEntitySynchronous(serial, typeof(Normal), AssetUtility.GetJsAsset(ballType, ballColor),
                        $"{ballColor.ToString()}", ballData);
                    break;
                case 2:
                    ballType = BallType.virusStonger;
                    ballData = new BallDate(serial, ballType, ballColor);
                    ballData.SetDisplay();
                    currentModel = GameEntry.Entity.ShowEntitySynchronous(serial, typeof(Stronger), AssetUtility.GetJsAsset(ballType, ballColor),
                        $"{ballColor.ToString()}", ballData);
                    break;
                case 3:
                    ballType = BallType.virusVariation;
                    ballData = new BallDate(serial, ballType, ballColor);
                    ballData.SetDisplay();
                    currentModel = GameEntry.Entity.ShowEntitySynchronous(serial, typeof(Variation), AssetUtility.GetJsAsset(ballType, ballColor),
                        $"{ballColor.ToString()}", ballData);
                    break;
            }
            // The synchronous spawn makes currentModel usable right away. Bosses are lowered a
            // further 0.6 on the local y axis.
            currentModel.Logic.CachedTransform.position = modelNodeList[0].position;
            if (typeIndex==0)
            {
                currentModel.Logic.CachedTransform.localPosition += new Vector3(0, -0.6f, 0);
            }
            // A fixed display pose, with the animation and shader applied to the Virus logic.
            currentModel.Logic.CachedTransform.localEulerAngles = new Vector3(20, 180, -90);
            currentModel.Logic.CachedTransform.localScale = Vector3.one;
            (currentModel.Logic as Virus).AnimaCtrl.ChangeAnimationState(JsAnimaState.Disco, AnimaStatus.Normal);
            (currentModel.Logic as Virus).ShowCircleShader(orderLayer);
        }

        /// <summary>
        /// The NPC asset comes from the row's AssestPath. It is placed at anchor 1, turned 180
        /// degrees and drawn with the current orderLayer.
        /// </summary>
        void NPCModel(int rowId, string assestPath)
        {
            int serial = GameEntry.Entity.GenerateSerialId();
            EntityData data = new BallDate(serial);
            currentModel = GameEntry.Entity.ShowEntitySynchronous(serial, typeof(NPC), AssetUtility.GetEntityAsset(assestPath),
            "reward", data);
            currentModel.Logic.CachedTransform.position = modelNodeList[1].position;
            currentModel.Logic.CachedTransform.localEulerAngles = new Vector3(0,180,0);
            currentModel.Logic.CachedTransform.localScale = Vector3.one;
            (currentModel.Logic as NPC).ShowCircleShader(orderLayer);
        }

        void PropModel(int rowId, string assestPath)
        {
           
        }

        public void  TouchRotateModel()
        {
            
            Debug.Log("旋转");
        }

    }
}
