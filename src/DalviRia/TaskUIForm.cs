/*
 * Shows today's tasks in a ScrollView. InitUI sets the row count from TodayTaskSum and attaches
 * TaskItemRender, which fills one row from the task's definition (DRTasks) and its progress
 * (TaskItem). A row offers a go button while unfinished and a receive button once finished. A
 * receive click grants the reward and marks it taken; a go click closes this form and routes to
 * the shop, sign-in, turntable, classic map or an endless game. OnClose detaches the render
 * callback and close button that OnOpen attached, so they do not pile up over repeated opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class TaskUIForm : UGuiForm
    {
        public Button CloseBtn;
        public ScrollView TaskSV;
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RegisterBtn();
            InitUI();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            TaskSV.onItemRender.RemoveListener(TaskItemRender);
        }

        private void InitUI()
        {
            // The row count comes from TodayTaskSum, while rows index TodayTaskIdList, so the list
            // needs at least that many ids.
            TaskSV.numItems = (uint)GameEntry.Task.TodayTaskSum;
            TaskSV.onItemRender.AddListener(TaskItemRender);
        }

        private void RegisterBtn()
        {
            CloseBtn.AddClickListener(CloseForm);
        }

        private void UnRegisterBtn()
        {
            CloseBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Called per visible row with its index; row objects can be reused for other indexes, so
        /// the whole row state is reset each time.
        /// </summary>
        private void TaskItemRender(int index, Transform transform)
        {
            Text taskText = transform.Find("TaskText").GetComponent<Text>();
            Slider taskSlider = transform.Find("TaskProcessSlider").GetComponent<Slider>();
            Text taskProcessText = taskSlider.transform.Find("TaskProcessText").GetComponent<Text>();
            Button receiveBtn = transform.Find("ReceiveBtn").GetComponent<Button>();
            Button haveReceiveBtn = transform.Find("HaveReceiveBtn").GetComponent<Button>();
            Button goBtn = transform.Find("GoBtn").GetComponent<Button>();

            int taskId = GameEntry.Task.TodayTaskIdList[index];
            DRTasks dRTasks = GameEntry.Task.GetDRTask(taskId);
            TaskItem taskItem = GameEntry.Task.GetTaskItem(taskId);
            int allNum = dRTasks.TaskSum;
            int currNum = taskItem.FinishSum;




            taskText.text = dRTasks.TaskDescription;
            // Progress as a fraction; 2 of 5 done gives 0.4 and the text "2/5". TaskSum is
            // expected to be above zero, since the float division is not guarded.
            taskSlider.value = (currNum * 1.0f) / allNum;
            taskProcessText.text = string.Format("{0}/{1}", currNum, allNum);

            goBtn.gameObject.SetActive(!taskItem.IsComplete);
            // While the task is unfinished only the go button shows; once finished, receive shows
            // until the reward is taken, then the taken marker replaces it.
            if (!taskItem.IsComplete)
            {
                receiveBtn.gameObject.SetActive(false);
                haveReceiveBtn.gameObject.SetActive(false);
            }
            else
            {
                receiveBtn.gameObject.SetActive(!taskItem.IsReceiveReward);
                haveReceiveBtn.gameObject.SetActive(taskItem.IsReceiveReward);
            }

            // Clears listeners left from this row's previous render, so a reused row does not fire
            // rewards or routes for an older task.
            receiveBtn.onClick.RemoveAllListeners();
            goBtn.onClick.RemoveAllListeners();

            receiveBtn.AddClickListener(ReceiveReward, dRTasks, receiveBtn, haveReceiveBtn);
            // The task id is cast straight to TaskType, so task ids must equal the enum values for
            // routing to work.
            goBtn.AddClickListener(GoBtnClick, (TaskType)taskId);
        }

        private void CloseForm()
        {
            GameEntry.UI.CloseUIForm(this);
        }

        private void ReceiveReward(DRTasks dRTasks, Button receiveBtn, Button haveReceiveBtn)
        {
            // Reward kind comes from the prop id. A prop id matching none of the three cases
            // grants nothing, yet the task is still marked received below.
            switch (dRTasks.TaskRwardPropId)
            {
                case (int)PropType.Diamond:
                    GameEntry.Diamond.UpdateDiamond(dRTasks.TaskRewardPropSum);
                    GameEntry.UI.OpenNormalTip(string.Format("恭喜获得{0}个钻石", dRTasks.TaskRewardPropSum));
                    break;
                case (int)PropType.Coin:
                    GameEntry.Coin.AddCoin(dRTasks.TaskRewardPropSum, true, SoundId.GetGold);
                    GameEntry.UI.OpenNormalTip(string.Format("恭喜获得{0}个金币", dRTasks.TaskRewardPropSum));
                    break;
                case (int)PropType.Power:
                    GameEntry.Power.UpdatePower(dRTasks.TaskRewardPropSum);
                    GameEntry.UI.OpenNormalTip(string.Format("恭喜获得{0}个体力", dRTasks.TaskRewardPropSum));
                    break;
            }
            GameEntry.Task.ReceiveReward(dRTasks.Id);
            // Removing the listener at once stops a second click from granting the reward again
            // before the row re-renders.
            receiveBtn.onClick.RemoveAllListeners();
            receiveBtn.gameObject.SetActive(false);
            haveReceiveBtn.gameObject.SetActive(true);
        }


        private void GoBtnClick(TaskType taskType)
        {
            // This form closes first, so any form opened by the cases below is not covered by the
            // task list.
            GameEntry.UI.CloseUIForm(UIForm);
            switch (taskType)
            {
                case TaskType.SingleArrowKill:
                    break;
                case TaskType.OneClassicGame:
                    GoClassicMode();
                    break;
                case TaskType.TwoClassicGame:
                    GoClassicMode();
                    break;
                case TaskType.ThreeClassicGame:
                    GoClassicMode();
                    break;

                case TaskType.FiveHunderdCoin:
                    // Coin tasks open the shop with argument 2 and diamond or recharge tasks with
                    // 1; cases with only a break just close the list.
                    GameEntry.UI.OpenUIForm(UIType.Shop, 2);
                    break;
                case TaskType.ThousandCoin:
                    GameEntry.UI.OpenUIForm(UIType.Shop, 2);
                    break;
                case TaskType.Login:
                    break;


                case TaskType.ReCharge:
                    GameEntry.UI.OpenUIForm(UIType.Shop, 1);
                    break;
                case TaskType.Video:
                    break;
                case TaskType.FiftyDiamond:
                    GameEntry.UI.OpenUIForm(UIType.Shop, 1);
                    break;
                case TaskType.TenDiamond:
                    GameEntry.UI.OpenUIForm(UIType.Shop, 1);
                    break;

                case TaskType.TwoDoublePill:
                    break;
                case TaskType.TwoStrongPill:
                    break;
                case TaskType.TwoAccumulate:
                    break;
                case TaskType.TwoCharge:
                    break;

                case TaskType.SignIn:
                    GameEntry.UI.OpenUIForm(UIType.SignInForm, true);
                    break;
                case TaskType.TurnTable:
                    GameEntry.UI.OpenUIForm(UIType.TurntableForm, true);
                    break;

                case TaskType.KillBoss:
                    break;
                case TaskType.KillThreeStongr:
                    break;
                case TaskType.KillTwoVariation:
                    break;
                case TaskType.SinglePill:
                    break;
                case TaskType.Endless:
                    GoEndlessMode();
                    break;
                default:
                    break;
            }
        }

        private void GoClassicMode()
        {
            // Classic mode checks power here but does not spend it; MapUIForm.EnterGame deducts it
            // when a level is picked.
            bool isEnough = GameEntry.Power.IsCanEnterGame();
            if (isEnough)
            {
                GameDate.GameId = 0;
                // Boxed as object so the map's (bool)userData cast succeeds; false means the
                // first-entry dialogue is skipped.
                GameEntry.UI.OpenUIForm(UIType.MapUIForm, (object)false);
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIType.PowerUIForm, true);
            }

        }

        private void GoEndlessMode()
        {

            bool isEnough = GameEntry.Power.IsCanEnterGame();
            if (isEnough)
            {
                // Endless mode pays power immediately, since it skips the map and starts the game
                // directly.
                GameEntry.Power.UpdatePower(-PowerComponent.PlayNeedPower);
                GameDate.GameId = 1;
                // Random.Range with ints excludes the upper bound, hence the + 1; with 6 processes
                // this yields 1 to 6.
                int randomProcess = UnityEngine.Random.Range(1, GameEntry.Level.GetTotalProcess() + 1);
                GameEntry.Level.SetCurrProcess(randomProcess);
                // Read after SetCurrProcess so the level count belongs to the process just chosen;
                // the level is drawn the same inclusive way.
                int randomLevel = UnityEngine.Random.Range(1, GameEntry.Level.GetCurrProcessLevelSum() + 1);
                GameEntry.Level.SetEndlessLevel(randomLevel);
                (GameEntry.Procedure.CurrentProcedure as ProcedureMain).StartGame();
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIType.PowerUIForm, true);
            }

        }
    }
}
