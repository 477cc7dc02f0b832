// The project's own NPC manager of a game: the captive NPCs at the level's NPC points, their animations and tags.
using System.Collections.Generic;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    /// <summary>
    /// Enter spawns one NPC entity and one NPCForm for each NPC point of the map, Update tags each
    /// form once it can be found, Victory and Fail switch every animation, and Leave hides and
    /// closes all of it and empties every list.
    /// </summary>
    public class NPCManager
    {
        private const string NPCGroup = "reward";
        private const int NPCSum = 10;

        private readonly List<int> entityIds = new List<int>();
        private readonly List<NPCAnimatonCtrl> animationCtrls = new List<NPCAnimatonCtrl>();
        private readonly List<int> formIds = new List<int>();
        /// <summary>
        /// Forms opened by Enter whose tag image is not set yet; it is a subset of formIds, and
        /// Update drains it.
        /// </summary>
        private readonly List<int> untaggedFormIds = new List<int>();

        public NPCManager()
        {
            GameBulletinBord.SetNPCManager(this);
        }

        public void Enter()
        {
            List<Transform> npcList = GameEntry.Map.GetNPC();
            if (npcList == null)
            {
                return;
            }
            for (int i = 0; i < npcList.Count; i++)
            {
                int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                BallDate data = new BallDate(id);
                data.Position = npcList[i].position;
                // Cycles through the NPCSum prefabs by level progress: with CurProcess 3, points
                // 0, 1 and so on get npc_3, npc_4 and onward; with CurProcess 10, point 1 gives
                // (10 + 1 - 1) % 10 + 1 = npc_1.
                int npcIndex = (GameEntry.Level.CurProcess + i - 1) % NPCSum + 1;
                Entity entity = GameEntry.Entity.ShowEntitySynchronous(id, typeof(NPC), AssetUtility.GetEntityAsset("NPC/npc_" + npcIndex), NPCGroup, data);
                // A point whose entity could not be shown is skipped, and no id, animation or form
                // is recorded for it.
                if (entity == null)
                {
                    continue;
                }
                entity.transform.rotation = npcList[i].rotation;
                entityIds.Add(id);

                Animator animator = entity.GetComponentInChildren<Animator>();
                // An NPC without an Animator gets no controller, so Victory and Fail leave it
                // unchanged.
                if (animator != null)
                {
                    NPCAnimatonCtrl animationCtrl = new NPCAnimatonCtrl(animator);
                    animationCtrl.Show();
                    animationCtrl.ChangeAnimation(NPCAnimation.Stand);
                    animationCtrls.Add(animationCtrl);
                }

                // The form id is kept twice: in formIds for closing in Leave, and in
                // untaggedFormIds until Update finds the form and sets its tag.
                int formId = GameEntry.UI.OpenUIForm(UIType.NPCForm, new NPCFormData(entity.transform));
                formIds.Add(formId);
                untaggedFormIds.Add(formId);
            }
        }

        /// <summary>
        /// 界面打开后显示NPC头上的标记
        /// </summary>
        public void Update()
        {
            // Walking backwards keeps RemoveAt from skipping the next entry; a form that is not
            // found yet stays in the list and is tried again on the next call.
            for (int i = untaggedFormIds.Count - 1; i >= 0; i--)
            {
                UIForm uiForm = GameEntry.UI.GetUIForm(untaggedFormIds[i]);
                if (uiForm != null)
                {
                    untaggedFormIds.RemoveAt(i);
                    uiForm.GetComponent<NPCForm>().SetImage(AssetUtility.GetNpcTagTextureName());
                }
            }
        }

        public void Leave()
        {
            for (int i = 0; i < animationCtrls.Count; i++)
            {
                animationCtrls[i].Hide();
            }
            for (int i = 0; i < entityIds.Count; i++)
            {
                // Entities that are already gone are skipped, so HideEntity is called only for ids
                // the entity component still knows.
                if (GameEntry.Entity.GetEntity(entityIds[i]) != null)
                {
                    GameEntry.Entity.HideEntity(entityIds[i]);
                }
            }
            for (int i = 0; i < formIds.Count; i++)
            {
                GameEntry.UI.CloseUIForm(formIds[i]);
            }
            animationCtrls.Clear();
            entityIds.Clear();
            formIds.Clear();
            // Clearing the pending list too stops Update from looking up forms that were just
            // closed.
            untaggedFormIds.Clear();
        }

        public void Victory()
        {
            ChangeAnimation(NPCAnimation.Win);
        }

        public void Fail()
        {
            ChangeAnimation(NPCAnimation.Fail);
        }

        private void ChangeAnimation(NPCAnimation animation)
        {
            for (int i = 0; i < animationCtrls.Count; i++)
            {
                animationCtrls[i].ChangeAnimation(animation);
            }
        }
    }
}
