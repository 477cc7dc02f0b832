/*
 * Runs a guide screen built from two parallel child lists: the Nth child button of toggleTran
 * selects the Nth child node of modelTran. Selecting a button shows only that node and lights only
 * that button's Checkmark child. OnInit collects both lists and wires the buttons once, every
 * OnOpen resets the view to the GuideType.Combo page, and the close button sends "Continue" with
 * false before closing. IllustrateData pairs an IllustrateType with an item id and cannot be
 * changed after construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using GameFramework;

namespace DalviRia
{
    public class AllGuideForm : UGuiForm
    {
        public Button CloseBtn;
        public Transform toggleTran;
        public Transform modelTran;

        /// <summary>
        /// Filled once in OnInit; a button's index here is the GuideType value it selects and the
        /// index of the model node it shows.
        /// </summary>
        List<Button> toggleList;
        List<Transform> modelNodeList;

        IllustrateType currentType = IllustrateType.Virus;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            int buttonNum = toggleTran.childCount;

            toggleList = new List<Button>();
            for (int i = 0;i< buttonNum; i++)
            {
                toggleList.Add(toggleTran.GetChild(i).GetComponent<Button>());
            }

            // Reads as many model children as there are buttons, so modelTran needs at least
            // toggleTran.childCount children or GetChild throws; model children past that count
            // are never toggled.
            modelNodeList = new List<Transform>();
            for(int i = 0; i < buttonNum;i++)
            {
                modelNodeList.Add(modelTran.GetChild(i));
            }

            RegisterBtn();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

           
            // Runs on every open, so the page chosen before the last close is not kept.
            ChangeType(GuideType.Combo);
        }

        public override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }

        private void RegisterBtn()
        {
            CloseBtn.AddClickListener(() =>
            {
                GameEntry.SimpleEvent.SendMsg("Continue", false);
                Close();
            });
            
            for (int i = 0; i < toggleList.Count; i++)
            {
                // Hands index i, cast to GuideType, to ChangeType on click, so the GuideType
                // values must follow button order: button 0 selects (GuideType)0, button 1 selects
                // (GuideType)1, and so on.
                toggleList[i].AddClickListener(ChangeType,(GuideType)i);
            }
        }

        private void UnRegisterBtn()
        {
            CloseBtn.onClick.RemoveAllListeners();

            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].onClick.RemoveAllListeners();
            }
        }

        void ChangeType(GuideType guideType)
        {
            // The enum value is used directly as a list index; a value outside 0 to count-1 hides
            // every node and unchecks every button.
            int showIndex = (int)guideType;

            for(int i = 0; i < modelNodeList.Count;i++)
            {
                if (showIndex == i)
                {
                    modelNodeList[i].gameObject.SetActive(true);
                }
                else
                {
                    modelNodeList[i].gameObject.SetActive(false);
                }
            }

            updateBtnState(showIndex);
        }

        void updateBtnState(int showIndex)
        {
            for (int i = 0;i< toggleList.Count; i++)
            {
                if (i == showIndex)
                {
                    // Find looks only at direct children named "Checkmark"; each button needs one,
                    // or the chained gameObject access throws.
                    toggleList[i].transform.Find("Checkmark").gameObject.SetActive(true);
                }
                else
                {
                    toggleList[i].transform.Find("Checkmark").gameObject.SetActive(false);
                }
            }
        }
    }


    /// <summary>
    /// Both fields are set only by the constructor and exposed through read-only properties.
    /// </summary>
    public class IllustrateData : UIBaseData
    {
        private IllustrateType type;
        private int itemId;

        public IllustrateType Type { get => type;}
        public int ItemId { get => itemId;}

        public IllustrateData(IllustrateType type, int item)
        {
            this.type = type;
            this.itemId = item;
        }

    }
}
