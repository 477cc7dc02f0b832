/*
 * Runs a game session. On entry it preloads entities into their pools and opens UI forms, then
 * waits for every load and for the map configuration before telling the loading form it may
 * finish. Each preload id goes into m_LoadedFlag, and loadCount starts at the size of that list.
 * The entity, UI form and sound success handlers remove matching ids, hide or close the loaded
 * object and decrement loadCount. ShowSuccess acts once the count reaches zero and the map config
 * has reported success. PreLoadComplect unregisters the handlers and creates a NormalClassicGame
 * or an EndlessGame, which is updated each frame until EndGame routes the session through
 * ProcedureChange back to the main procedure.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;
namespace DalviRia
{
    class ProcedureGame : ProcedureBase
    {
        /// <summary>
        /// Set by EndGame and consumed on the next update.
        /// </summary>
        private bool m_GameOver = false;
        private float updateIndex = 0;
        /// <summary>
        /// Null while loading; created by StartGame or EndlessGame, and exited and cleared in
        /// OnLeave.
        /// </summary>
        private IGame game;
        /// <summary>
        /// Ids of preloaded entities, opened UI forms and sounds still awaiting their success
        /// event. An id is removed when its event arrives, so a repeated event for the same id is
        /// not counted twice.
        /// </summary>
        private List<int> m_LoadedFlag = new List<int>();

        public void EndGame()
        {
            m_GameOver = true;
        }

        public override void OnInit(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnInit(procedureOwner);
            // The loading form is found once by its scene path; ShowSuccess and PreLoadRes set its
            // LoadEnd flag.
            loadForm = UnityEngine.GameObject.Find("UI/UI Form Instances/LoadForm").GetComponent<LoadForm>();
        }

        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // Cleared on entry so a flag left over from a previous session does not end this one
            // at once.
            m_GameOver = false;
            // Handlers are registered before PreLoadRes issues any load; a success event raised
            // before registration would not be counted, and loadCount would stay above zero.
            RegisterEvent();
            PreLoadRes();
        }
        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // 游戏结束，切换流程
            if (m_GameOver)
            {
                // Id 0 makes ProcedureChange go to ProcedureMain without showing the loading form.
                Constant.ProcedureData.ProdedureId = 0;
                ChangeState<ProcedureChange>(procedureOwner);
                m_GameOver = false;
                return;
            }
            // Nothing runs until PreLoadComplect has created a game.
            if (game == null)
                return;
            game.Update();
        }

        private void RegisterEvent()
        {
            GameEntry.Event.Subscribe(ShowEntitySuccessEventArgs.EventId, ShowEntitySuccess);
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, ShowUISucess);
            GameEntry.SimpleEvent.AddMsg("LoadSoundSuccessful", LoadSoundSucess);
            GameEntry.SimpleEvent.AddMsg("InitMapConfigSuccess", InitMapConfigSuccess);
        }

        private void UnRegisterEvent()
        {
            GameEntry.Event.Unsubscribe(ShowEntitySuccessEventArgs.EventId, ShowEntitySuccess);
            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, ShowUISucess);
            GameEntry.SimpleEvent.RemoveAllMsg("LoadSoundSuccessful", LoadSoundSucess);
            GameEntry.SimpleEvent.RemoveAllMsg("InitMapConfigSuccess", InitMapConfigSuccess);
        }

        public override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            UnRegisterEvent();
            // All loading state is reset so the next entry starts counting from scratch, and the
            // running game gets Exit before its reference is dropped.
            loadCount = 0;
            updateIndex = 0;
            m_LoadedFlag.Clear();
            isInitMapConfigSuccessful = false;
            if (game != null)
                game.Exit();
            game = null;
            
        }

        public override void OnDestroy(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnDestroy(procedureOwner);


        }

        private void InitMapConfigSuccess()
        {
            // The map config is the one condition not counted in loadCount; whichever of it and
            // the last load arrives later triggers the completion in ShowSuccess.
            isInitMapConfigSuccessful = true;
            ShowSuccess();
        }

        private void ShowUISucess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = (OpenUIFormSuccessEventArgs)e;
            // Only forms whose serial id was recorded by PerLoadUI match; each is closed as soon
            // as it reports success, and forms opened elsewhere are ignored.
            if (m_LoadedFlag.Contains(ne.UIForm.SerialId))
            {
                m_LoadedFlag.Remove(ne.UIForm.SerialId);
                GameEntry.UI.CloseUIForm(ne.UIForm);
                loadCount--;
                ShowSuccess();

            }
        }

        private void ShowEntitySuccess(object sender, GameEventArgs e)
        {
            ShowEntitySuccessEventArgs ne = (ShowEntitySuccessEventArgs)e;
            // Preloaded entities are hidden as soon as they are shown, which hands them back to
            // their group's instance pool.
            if (m_LoadedFlag.Contains(ne.Entity.Id))
            {
                m_LoadedFlag.Remove(ne.Entity.Id);
                GameEntry.Entity.HideEntity(ne.Entity);
                loadCount--;
                ShowSuccess();
            }
        }

        /// <summary>
        /// Number of outstanding loads; it starts at m_LoadedFlag.Count, and each matching success
        /// event subtracts one.
        /// </summary>
        int loadCount = 0;
        /// <summary>
        /// Set by the map config message and cleared in ShowSuccess, so the completion work runs at
        /// most once per set.
        /// </summary>
        bool isInitMapConfigSuccessful;
        private void LoadSoundSucess(object obj)
        {
            // The message payload is the sound id, unboxed as an int.
            int soundId = (int)obj;
            if (m_LoadedFlag.Contains(soundId))
            {
                UnityEngine.Debug.Log(soundId);
                m_LoadedFlag.Remove(soundId);
                loadCount--;
                ShowSuccess();
            }
        }
        void ShowSuccess()
        {
            // Example: with 12 recorded ids, the twelfth success brings loadCount to 0. If the map
            // config has already succeeded, the map info is initialised and the loading form is
            // told to finish; otherwise this waits for InitMapConfigSuccess.
            if (loadCount <= 0 && isInitMapConfigSuccessful)
            {
                GameEntry.Map.InitMapInfo();
                loadForm.LoadEnd = true;
                // Cleared so a later call cannot run map initialisation a second time.
                isInitMapConfigSuccessful = false;
            }
        }
        public void PreLoadComplect()
        {
            UnRegisterEvent();
            // GameDate picks the mode: normal games get NormalClassicGame, and all others get
            // EndlessGame.
            if (GameDate.IsNormalGame())
               StartGame();
            else
                this.EndlessGame();

        }
        void StartGame()
        {
            // 构造游戏类型
            game = new NormalClassicGame();
            // 进入
            game.Enter();
        }

        public void EndlessGame()
        {
            // 构造游戏类型
            game = new EndlessGame();
            // 进入
            game.Enter();
        }

        void PreLoadRes()
        {
            // Map setup is started before any entity or UI preload is issued.
            GameEntry.Map.InitMap();
            GameFramework.Entity.IEntityGroup[] groups = GameEntry.Entity.GetAllEntityGroups();
            for (int i = 0; i < groups.Length; i++)
            {
                // Only the shortfall is preloaded. For a group with a PreLoadDic value of 10 and 7
                // pooled instances, the inner loop runs 3 times; for a colour group each pass adds
                // a ball and a pill, so that adds 6 ids.
                int poolCount = GameEntry.Entity.GetEntityGroupInstancePoolCount(groups[i].Name);
                int preLoadCount = GameEntry.Entity.PreLoadDic[groups[i].Name];
                if (poolCount < preLoadCount)
                {
                    // 对象池中数量不足时补足预加载
                    for (int j = 0; j < preLoadCount - poolCount; j++)
                    {
                        // Generated on every pass but used only by the single-asset cases; the
                        // looping cases generate their own ids.
                        int serialId = EntityExtension.GenerateSerialId(GameEntry.Entity);
                        switch (groups[i].Name)
                        {
                            case "red":
                            case "yellow":
                            case "green":
                            case "blue":
                            case "purple":
                            case "white":
                                // The group name is parsed as a BallColor member, so these six
                                // names must match the enum member names exactly, including case.
                                BallColor color = (BallColor)Enum.Parse(typeof(BallColor), groups[i].Name);
                                GameEntry.Entity.PreLoadEntity(serialId, typeof(Normal), AssetUtility.GetJsAsset(BallType.normal, color), groups[i].Name);
                                m_LoadedFlag.Add(serialId);

                                int pillSerialId = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                // Each colour pass also preloads a pill into the same group,
                                // adding a second id to wait for.
                                GameEntry.Entity.PreLoadEntity(pillSerialId, typeof(Pills), AssetUtility.GetPillAsset("pill"), groups[i].Name);
                                m_LoadedFlag.Add(pillSerialId);
                                break;
                            case "FireBall":
                                GameEntry.Entity.PreLoadEntity(serialId, typeof(FireBall), AssetUtility.GetPillAsset("pill"), groups[i].Name);
                                m_LoadedFlag.Add(serialId);
                                break;
                            case "battery":
                                GameEntry.Entity.PreLoadEntity(serialId, typeof(Battery), AssetUtility.GetBatteryAsset(), groups[i].Name);
                                m_LoadedFlag.Add(serialId);
                                break;

                            case "FrequentEffect"://预加载频发特效
                                // Each pass preloads one instance of every listed asset, so a
                                // shortfall of 2 with 4 assets adds 8 ids.
                                for (int k = 0; k < AssetUtility.FrequentEffect.Length; k++)
                                {
                                    int effectid = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                    GameEntry.Entity.PreLoadEntity(effectid, typeof(Effect), AssetUtility.FrequentEffect[k], groups[i].Name);
                                    m_LoadedFlag.Add(effectid);
                                }
                                break;
                            case "effect":
                                for (int k = 0; k < AssetUtility.EffectArray.Length; k++)
                                {
                                    int effectid = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                    GameEntry.Entity.PreLoadEntity(effectid, typeof(Effect), AssetUtility.EffectArray[k], groups[i].Name);

                                    m_LoadedFlag.Add(effectid);
                                }
                                for (int k = 0; k < AssetUtility.TailEffectArray.Length; k++)
                                {
                                    int tailid = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                    GameEntry.Entity.PreLoadEntity(tailid, typeof(TailEffect), AssetUtility.TailEffectArray[k], groups[i].Name);
                                    m_LoadedFlag.Add(tailid);
                                }
                                break;
                            case "cube":
                                for (int k = 0; k < AssetUtility.CubeArray.Length; k++)
                                {
                                    int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                    GameEntry.Entity.PreLoadEntity(id, typeof(Cube), AssetUtility.CubeArray[k], groups[i].Name);
                                    m_LoadedFlag.Add(id);
                                }
                                for (int k = 0; k < AssetUtility.FeverArray.Length; k++)
                                {
                                    int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                                    GameEntry.Entity.PreLoadEntity(id, typeof(Fever), AssetUtility.FeverArray[k], groups[i].Name);
                                    m_LoadedFlag.Add(id);
                                }
                                break;
                            case "reward":
                                GameEntry.Entity.PreLoadEntity(serialId, typeof(TreasureChest), AssetUtility.GetEntityAsset("TreasureChest"), groups[i].Name);
                                m_LoadedFlag.Add(serialId);
                                break;

                        }
                    }
                }
            }

            // UI forms are recorded before loadCount is taken, so the count covers both entities
            // and forms.
            PerLoadUI();
            
            loadCount = m_LoadedFlag.Count;
            // When nothing was recorded, the loading form is told to finish at once, without
            // waiting for the map configuration.
            if (loadCount == 0)
                loadForm.LoadEnd = true;
        }

        void PerLoadUI()
        {
            // The value returned by OpenUIForm is stored and later compared with the serial id in
            // the open-success event.
            m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.GameMainHall, false));
            m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.TestForm, false));
            m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.FireForm, false));
            m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.HPForm, false));
            m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.PropForm, false));
            //预加载五个npc
            for (int i = 0; i < 5; i++)
            {
                m_LoadedFlag.Add(GameEntry.UI.OpenUIForm(UIType.NPCForm, false));
            }
        }

        void PreLoadSound()
        {
            var array = GameEntry.DataTable.GetDataTable<DRSound>().GetAllDataRows();
            for (int i = 0; i < array.Length; i++)
            {
                int soundId = GameEntry.Sound.PreLoadSound("Assets/GameMain/Res/" + array[i].AssetName + ".mp3",array[i].SoundGroup);
                m_LoadedFlag.Add(soundId);
                UnityEngine.Debug.Log(soundId);
            }
        }


    }
}
