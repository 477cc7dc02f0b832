/*
 * Runs the level-select map, where each entry in virusBtnArr starts the level stage (process) with
 * the same 1-based number. OnInit scales the buttons once and records the container's start
 * position. Each OnOpen then decides lock state: it plays a dialogue that ends in the unlock
 * ("broken") animation, or it sets the locks straight from GameEntry.Level.Process. It also
 * detects that every process has been cleared, scrolls the container and registers the click
 * handlers. OnClose removes all of those handlers, so each open starts with exactly one listener
 * per button.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace DalviRia
{
    public class MapUIForm : UGuiForm
    {
        public Transform VirusBtnPa;
        public Transform PassLevelImg;
        public Button ReturnBtn;
        public Button[] virusBtnArr;
        public Button SettingBtn;
        public Button HeadBtn;
        public Image TitleImg;
        public Image HeadImg;

        /// <summary>
        /// Holds each button's anchored position as it was at OnInit.
        /// </summary>
        private List<Vector2> OriginalLocationList = new List<Vector2>();
        /// <summary>
        /// Baseline for SetMapBtnPos; the container is always placed relative to this, never to its
        /// current position, so repeated opens do not drift.
        /// </summary>
        private Vector2 OriginalParentPos = Vector3.zero;
        /// <summary>
        /// Step the container moves per unlocked process; the Vector3 converts to a Vector2 and the
        /// z part is dropped.
        /// </summary>
        private Vector2 MoveVector = new Vector3(0, 200f);
        private bool isFirstEnter = false;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Multiplies rather than assigns, so this initial scaling happens once, here, since
            // OnInit runs once per form instance; SetMapBtnPos later overwrites it with absolute
            // values.
            int childCount = VirusBtnPa.childCount;
            for (int i = 0; i < virusBtnArr.Length; i++)
            {
                virusBtnArr[i].transform.localScale *= GameEntry.UI.SpineScale;
                OriginalLocationList.Add(virusBtnArr[i].GetComponent<RectTransform>().anchoredPosition);
            }
            OriginalParentPos = VirusBtnPa.GetComponent<RectTransform>().anchoredPosition;
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // userData must be a boxed bool, as TaskUIForm passes (object)false; any other type,
            // or null, makes this unboxing cast throw.
            isFirstEnter = (bool)userData;
            if (isFirstEnter)
            {
                // First entry: dialogue 2 is shown, and on finishing it plays the unlock animation
                // on the newest process button.
                DialogueFormData firstPlay = new DialogueFormData(2, () => { SetBrokenAnim(); });
                GameEntry.UI.OpenUIForm(UIType.DialogueForm, firstPlay);
            }
            else if (GameDate.IsThroughNewProcess)
            {
                // Clears the flag first, so the new-process dialogue (5) and its unlock animation
                // play only once per unlocked process.
                GameDate.IsThroughNewProcess = false;
                DialogueFormData newProcessData = new DialogueFormData(5, () => { SetBrokenAnim(); });
                GameEntry.UI.OpenUIForm(UIType.DialogueForm, newProcessData);
            }
            else
            {
                // Only the plain path sets locks directly; the two dialogue paths rely on
                // SetBrokenAnim to open the newest button.
                SetGray();
            }
            // Runs once after the last process is cleared: IsPass is set so it cannot fire again,
            // the current process wraps to 1, and dialogue 6 ends in PassAllLevel.
            if (GameEntry.Level.CurProcess > GameEntry.Level.GetTotalProcess() && !GameEntry.Level.IsPass)
            {
                GameEntry.Level.SetPass(true);
                GameEntry.Level.SetCurrProcess(1);
                PassLevelImg.gameObject.SetActive(true);
                DialogueFormData passLevelData = new DialogueFormData(6, PassAllLevel);
                GameEntry.UI.OpenUIForm(UIType.DialogueForm, passLevelData);
            }

            // Debug override from TestMainForm; it runs after SetGray, so it unlocks every button
            // whatever the saved progress.
            if (GameDate.TestLevelUnLock)
            {
                for (int i = 0; i < virusBtnArr.Length; i++)
                {
                    virusBtnArr[i].enabled = true;
                    virusBtnArr[i].transform.Find("LockSkeletonGraphic").gameObject.SetActive(false);
                }
            }

            SetMapBtnPos();
            RegisterBtn();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
        }

        private void RegisterBtn()
        {
            for (int i = 0; i < virusBtnArr.Length; i++)
            {
                // The extra argument is the 1-based process number, so button 0 enters process 1
                // and button 2 enters process 3.
                virusBtnArr[i].AddClickListener(process => { EnterGame(process); }, i + 1);
            }
            ReturnBtn.AddClickListener(() => { Return(); });
            SettingBtn.AddClickListener(OnSoundBtnClick);
            HeadBtn.AddClickListener(OnHeadBtnClick);

        }

        private void UnRegisterBtn()
        {
            for (int i = 0; i < virusBtnArr.Length; i++)
            {
                virusBtnArr[i].onClick.RemoveAllListeners();
            }
            ReturnBtn.onClick.RemoveAllListeners();
            SettingBtn.onClick.RemoveAllListeners();
            HeadBtn.onClick.RemoveAllListeners();
        }

        private void EnterGame(int process)
        {
            // Sets the process before paying power and starting, so StartGame sees the chosen
            // process; StartGame needs the current procedure to be ProcedureMain, since the
            // as-cast yields null otherwise.
            GameEntry.Level.SetCurrProcess(process);
            GameEntry.Power.UpdatePower(-PowerComponent.PlayNeedPower);
            (GameEntry.Procedure.CurrentProcedure as ProcedureMain).StartGame();
        }

        private void SetGray()
        {
            for (int i = 0; i < virusBtnArr.Length; i++)
            {
                // Buttons below Process are open; with Process 3, indexes 0 to 2 are clickable and
                // index 3 onward shows the lock. Disabling the Button component, not the object,
                // keeps the button visible but stops clicks.
                if (i < GameEntry.Level.Process)
                {
                    virusBtnArr[i].enabled = true;
                    virusBtnArr[i].transform.Find("LockSkeletonGraphic").gameObject.SetActive(false);
                }
                else
                {

                    virusBtnArr[i].enabled = false;
                    virusBtnArr[i].transform.Find("LockSkeletonGraphic").gameObject.SetActive(true);
                }
            }
        }
        private void SetBrokenAnim()
        {
            // Targets the newest unlocked button (index Process - 1), so Process must be at least
            // 1. The handler is attached before the non-looping "broken" animation starts on track
            // 0, so its completion is caught.
            virusBtnArr[GameEntry.Level.Process - 1].transform.Find("LockSkeletonGraphic").gameObject.SetActive(true);
            GetSkeletonGraphic(GameEntry.Level.Process - 1).AnimationState.Complete += OnBrokenComplete;
            GetSkeletonGraphic(GameEntry.Level.Process - 1).AnimationState.SetAnimation(0, "broken", false);
        }

        private void OnBrokenComplete(TrackEntry trackEntry)
        {
            // Reads Process again when the animation completes, so it must not change while the
            // animation plays. Unsubscribing keeps later animations on this skeleton from
            // re-running the unlock.
            virusBtnArr[GameEntry.Level.Process - 1].transform.Find("LockSkeletonGraphic").gameObject.SetActive(false);
            virusBtnArr[GameEntry.Level.Process - 1].enabled = true;
            GetSkeletonGraphic(GameEntry.Level.Process - 1).AnimationState.Complete -= OnBrokenComplete;
        }
        private SkeletonGraphic GetSkeletonGraphic(int index)
        {
            // Looks the lock child up by name on every call; each button needs a child named
            // exactly "LockSkeletonGraphic" with a SkeletonGraphic on it.
            return virusBtnArr[index].transform.Find("LockSkeletonGraphic").GetComponent<SkeletonGraphic>();
        }
        private void SetMapBtnPos()
        {
            // Moves the container down 200 units per process; with Process 3 it sits at
            // OriginalParentPos minus (0, 600).
            VirusBtnPa.GetComponent<RectTransform>().anchoredPosition = OriginalParentPos - GameEntry.Level.Process * MoveVector;
            // Scales are reset only up to process 6. The current button (index Process - 1) gets
            // 0.84 and every other button 0.7, both times SpineScale; with Process 2, index 1 is
            // 0.84 and the rest 0.7. Above 6 the scales are left as they were.
            if (GameEntry.Level.Process <= 6)
            {
                for (int i = 0; i < GameEntry.Level.Process; i++)
                {
                    if (i == GameEntry.Level.Process - 1)
                    {
                        virusBtnArr[i].transform.localScale = new Vector3(0.84f, 0.84f, 0.84f) * GameEntry.UI.SpineScale;
                    }
                    else
                    {
                        virusBtnArr[i].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f) * GameEntry.UI.SpineScale;
                    }
                }
                for (int i = GameEntry.Level.Process; i < virusBtnArr.Length; i++)
                {
                    virusBtnArr[i].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f) * GameEntry.UI.SpineScale;
                }
            }
        }
        private void Return()
        {
            // The main form is opened synchronously if it is not loaded, so it exists before this
            // form closes.
            if (!GameEntry.UI.HasUIForm(AssetUtility.GetUIFormAsset(UIType.MainForm)))
            {
                GameEntry.UI.OpenUIFormSynchronous(UIType.MainForm);
            }
            GameEntry.UI.CloseUIForm(UIForm);
        }

        private void PassAllLevel()
        {
            // Callback for dialogue 6: hides the all-cleared image and hands control back to the
            // main form.
            PassLevelImg.gameObject.SetActive(false);
            GameEntry.UI.OpenUIForm(UIType.MainForm, false);
            GameEntry.UI.CloseUIForm(this);
        }

        private void OnSoundBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.MusicSettingForm, true);
        }

        private void OnHeadBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.UserInfoForm, true);
        }

        private void UpdateHeadInfo()
        {
            if (GameEntry.Setting.GetInt(SettingKey.Process) > 0)
            {
                TitleImg.gameObject.SetActive(true);
                TitleImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetTitleImgTextureName(GameEntry.UserInfo.UserTitleType.ToString()));
            }
            else
            {
                TitleImg.gameObject.SetActive(false);
            }
        }
    }
}
