/*
 * Provides a debug panel for tuning and triggering gameplay at run time. Each test button only
 * records a choice in a flag field (ballFlag, procedureFlag, animationFlag), and PanelChange
 * carries that choice out when the matching sub-panel is closed. The data panel freezes all balls
 * while it is open, fills its input fields from GameDate, and on close writes the parsed values
 * back before restoring speeds. Closing the model panel rebuilds the static modelList of enabled
 * ball colors. Listeners are added on every open and removed on close, and a switch button shows
 * or hides the whole test panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using DalviRia;

namespace DalviRia
{
    class TestForm : UGuiForm
    {
        public Button btn_testBall;
        public Button btn_testProcedure;
        public Button btn_Date;
        public Button btn_Reward;
        public Button btn_Switch;
        public Button btn_testModel;
        public Button btn_testAnimation;

        public GameObject testPanel;
        public GameObject ballPanel;
        public GameObject procedurePanel;
        public GameObject datePanel;
        public GameObject rewardPanel;
        public GameObject modelPanel;
        public GameObject animationPanel;
        

        public Button btn_closeBall;
        public Button btn_closeProcedure;
        public Button btn_closeDate;
        public Button btn_closeReward;
        public Button btn_closeMode;
        public Button btn_closeAnimation;

        public Button btn_reduce;
        public Button btn_stop;
        public Button btn_back;
        public Button btn_reduceEffect;
        public Button btn_stopEffect;
        public Button btn_backEffect;

        public Button btn_boom;
        public Button btn_same;
        public Button btn_through;

        public Button btn_fever;

        public Button btn_victory;
        public Button btn_fail;

        public InputField inputSpeed;
        public InputField inputPillMaxDis;
        public InputField inputReduceTime;
        public InputField inputReduceRate;
        public InputField inputStopTime;
        public InputField inputDiscoime;
        public InputField inputEnterSpeed;
        public InputField inputEnterTime;
        public InputField musicFadeTime;

        public Toggle toggleRed;
        public Toggle toggleYellow;
        public Toggle toggleGreen;
        public Toggle togglePurple;
        public Toggle toggleWhite;
        public Toggle toggleBlue;
        public Toggle toggleMsic;
        public Toggle accumulate;
        public Toggle three;
        public InputField accumulateTime;

        public Button btn_run;
        public Button btn_move;
        public Button btn_death;
        public Button btn_sleep;
        public Button btn_backAni;
        public Button btn_turn;
        public Button btn_disco;
        public Button btn_saveDate;

        /// <summary>
        /// Hold the last chosen action for each sub-panel; 0 means nothing is pending for the ball
        /// and procedure panels, and OnClose clears those two.
        /// </summary>
        private int ballFlag = 0;
        private int procedureFlag = 0;
        private int animationFlag = 0;
        /// <summary>
        /// Flips between 0 (test panel shown) and 1 (hidden) in Switch.
        /// </summary>
        private int testIndex = 0;

        /// <summary>
        /// Static, so other code can read the chosen colors without a form instance; OnInit
        /// replaces it with a fresh empty list, and closing the model panel refills it.
        /// </summary>
        public static List<int> modelList;
        

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            modelList = new List<int>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            RegisterButton();
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);

            UnRegisterButton();

            ballFlag = 0;
            procedureFlag = 0;
        }

        private void RegisterButton()
        {
            // The trailing arguments are handed to the handler on click: the int picks the panel
            // or action, and the bool says whether the panel opens (true) or closes (false).
            btn_Switch.AddClickListener(Switch);

            btn_testBall.AddClickListener(PanelChange, 1, true);
            btn_testProcedure.AddClickListener(PanelChange, 2, true);
            btn_Date.AddClickListener(PanelChange, 3, true);
            btn_Reward.AddClickListener(PanelChange, 4, true);
            btn_testModel.AddClickListener(PanelChange, 5, true);
            btn_testAnimation.AddClickListener(PanelChange, 6, true);

            btn_closeBall.AddClickListener(PanelChange, 1, false);
            btn_closeProcedure.AddClickListener(PanelChange, 2, false);
            btn_closeDate.AddClickListener(PanelChange, 3, false);
            btn_closeReward.AddClickListener(PanelChange, 4, false);
            btn_closeMode.AddClickListener(PanelChange, 5, false);
            btn_closeAnimation.AddClickListener(PanelChange, 6, false);

            // Ball codes: -1 and 1 to 3 go to ProductChange, 4 to 6 go to ProductChangeEffect, and
            // 7 and 8 go to ProductSpecial; PanelChange does the routing when the ball panel
            // closes.
            btn_fever.AddClickListener(TestBallOnClick, -1, true);
            btn_stop.AddClickListener(TestBallOnClick, 1, true);
            btn_back.AddClickListener(TestBallOnClick, 2, true);
            btn_reduce.AddClickListener(TestBallOnClick, 3, true);
            btn_stopEffect.AddClickListener(TestBallOnClick, 4, true);
            btn_backEffect.AddClickListener(TestBallOnClick, 5, true);
            btn_reduceEffect.AddClickListener(TestBallOnClick, 6, true);
            btn_boom.AddClickListener(TestBallOnClick, 7, true);
            btn_same.AddClickListener(TestBallOnClick, 8, true);
            btn_through.AddClickListener(TestBallOnClick, 9, true);

            btn_victory.AddClickListener(TestProcedureOnClick, 1, true);
            btn_fail.AddClickListener(TestProcedureOnClick, 2, true);

            btn_run.AddClickListener(TestAnimationOnClick, 1, true);
            btn_move.AddClickListener(TestAnimationOnClick, 2, true);
            btn_backAni.AddClickListener(TestAnimationOnClick, 3, true);
            btn_death.AddClickListener(TestAnimationOnClick, 4, true);
            btn_sleep.AddClickListener(TestAnimationOnClick, 5, true);
            btn_turn.AddClickListener(TestAnimationOnClick, 6, true);
            btn_disco.AddClickListener(TestAnimationOnClick, 7, true);

            btn_saveDate.AddClickListener(SaveDate);
        }

        private void UnRegisterButton()
        {
            btn_testBall.onClick.RemoveAllListeners();
            btn_testProcedure.onClick.RemoveAllListeners();
            btn_Date.onClick.RemoveAllListeners();
            btn_Reward.onClick.RemoveAllListeners();

            btn_closeBall.onClick.RemoveAllListeners();
            btn_closeProcedure.onClick.RemoveAllListeners();
            btn_closeDate.onClick.RemoveAllListeners();
            btn_closeReward.onClick.RemoveAllListeners();

            btn_reduce.onClick.RemoveAllListeners();
            btn_stop.onClick.RemoveAllListeners();
            btn_back.onClick.RemoveAllListeners();
            btn_stopEffect.onClick.RemoveAllListeners();
            btn_backEffect.onClick.RemoveAllListeners();
            btn_reduceEffect.onClick.RemoveAllListeners();
            btn_boom.onClick.RemoveAllListeners();
            btn_same.onClick.RemoveAllListeners();
            btn_through.onClick.RemoveAllListeners();

            btn_victory.onClick.RemoveAllListeners();
            btn_fail.onClick.RemoveAllListeners();

            btn_saveDate.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Shows or hides one sub-panel by index (1 ball, 2 procedure, 3 data, 5 model, 6
        /// animation; 4 does nothing) and, on closing, applies whatever that panel recorded or
        /// edited.
        /// </summary>
        private void PanelChange(int index, bool isOpen)
        {
            switch (index)
            {
                case 1:
                    ballPanel.SetActive(isOpen);
                    // Acts only on a close with a pending choice, so closing without pressing a
                    // test button does nothing.
                    if (isOpen == false && ballFlag != 0)
                    {
                        switch (ballFlag)
                        {
                            case -1:
                            case 1:
                            case 2:
                            case 3:
                                ProductChange(ballFlag);
                                break;
                            case 4:
                            case 5:
                            case 6:
                                // Shifts codes 4, 5 and 6 down to 1, 2 and 3, which
                                // ProductChangeEffect maps to stop, back and reduce; for example,
                                // btn_backEffect stores 5 and runs ProductChangeEffect(2), which
                                // calls BackBall on every combo controller.
                                ProductChangeEffect(ballFlag - 3);
                                break;
                            case 7:
                            case 8:
                                // Codes 7 and 8 become 1 and 2; code 9 from btn_through matches no
                                // case and is only cleared.
                                ProductSpecial(ballFlag - 6);
                                break;
                            default:
                                break;
                        }
                        // Cleared so a later close of the panel does not repeat the same action.
                        ballFlag = 0;
                    }
                    break;
                case 2:
                    procedurePanel.SetActive(isOpen);
                    if (isOpen == false && procedureFlag != 0)
                    {
                        switch (procedureFlag)
                        {
                            case 1:
                                Victory();
                                break;
                            case 2:
                                Fail();
                                break;
                            default:
                                break;
                        }
                        procedureFlag = 0;
                    }
                    break;
                case 3:
                    datePanel.SetActive(isOpen);
                    if (isOpen == false)
                    {
                        float value;
                        // Each setting keeps its current value when its text does not parse as a
                        // float, so an empty or non-numeric box leaves it unchanged.
                        // float.TryParse follows the current culture, which matches the ToString
                        // used to fill the boxes on open.
                        GameDate.MoveSpeed = float.TryParse(inputSpeed.text, out value) ? value : GameDate.MoveSpeed;
                        GameDate.PillMaxDis = float.TryParse(inputPillMaxDis.text, out value) ? value : GameDate.PillMaxDis;
                        GameDate.ReduceTime = float.TryParse(inputReduceTime.text, out value) ? value : GameDate.ReduceTime;
                        GameDate.ReduceRate = float.TryParse(inputReduceRate.text, out value) ? value : GameDate.ReduceRate;
                        GameDate.StopTime = float.TryParse(inputStopTime.text, out value) ? value : GameDate.StopTime;
                        GameDate.FailDiscoTime = float.TryParse(inputDiscoime.text, out value) ? value : GameDate.FailDiscoTime; ;
                        GameDate.EnterSpeed = float.TryParse(inputEnterSpeed.text, out value) ? value : GameDate.EnterSpeed;
                        GameDate.EnterTime = float.TryParse(inputEnterTime.text, out value) ? value : GameDate.EnterTime;
                        GameDate.MusicFadeTime = float.TryParse(musicFadeTime.text, out value) ? value : GameDate.MusicFadeTime;

                       // Restores speed on the first GetVertexCount ball controllers, undoing the
                       // SetSpeed(0) applied when the panel opened.
                       for(int i = 0; i < GameEntry.Map.GetVertexCount();i++)
                        {
                            GameBulletinBord.BallManager.BallMoveCtrl[i].RecoverSpeed();
                        }
                    }
                    else
                    {
                        // Stops the balls while values are edited, one controller per map vertex
                        // index; BallMoveCtrl needs at least GetVertexCount entries.
                        for(int i = 0; i < GameEntry.Map.GetVertexCount();i++)
                        {
                            GameBulletinBord.BallManager.BallMoveCtrl[i].SetSpeed(0);
                        }

                        // Fills the boxes with the live values, so a field left untouched goes
                        // back unchanged on close.
                        inputSpeed.text = GameDate.MoveSpeed.ToString();
                        inputPillMaxDis.text = GameDate.PillMaxDis.ToString();
                        inputReduceTime.text = GameDate.ReduceTime.ToString();
                        inputReduceRate.text = GameDate.ReduceRate.ToString();
                        inputStopTime.text = GameDate.StopTime.ToString();
                        inputDiscoime.text = GameDate.FailDiscoTime.ToString();
                        inputEnterSpeed.text = GameDate.EnterSpeed.ToString();
                        inputEnterTime.text = GameDate.EnterTime.ToString();
                        musicFadeTime.text = GameDate.MusicFadeTime.ToString();
                    }
                    break;
                case 4:
                    break;
                case 5:
                    modelPanel.SetActive(isOpen);
                    if (isOpen == false)
                    {
                        // Cleared first, so the list holds only the colors checked at this close,
                        // in the fixed order red, yellow, green, blue, purple, white, with no
                        // duplicates.
                        modelList.Clear();
                        if (toggleRed.isOn)
                        {
                            modelList.Add((int)BallColor.red);
                        }
                        if (toggleYellow.isOn)
                        {
                            modelList.Add((int)BallColor.yellow);
                        }
                        if (toggleGreen.isOn)
                        {
                            modelList.Add((int)BallColor.green);
                        }
                        if (toggleBlue.isOn)
                        {
                            modelList.Add((int)BallColor.blue);
                        }
                        if (togglePurple.isOn)
                        {
                            modelList.Add((int)BallColor.purple);
                        }
                        if (toggleWhite.isOn)
                        {
                            modelList.Add((int)BallColor.white);
                        }
                        GameDate.IsSwitch = toggleMsic.isOn;
                        float value;
                        GameDate.AccumulateTime = float.TryParse(accumulateTime.text, out value) ? value : GameDate.AccumulateTime;

                    }
                    else
                    {
                        // Only the switch toggle and the accumulate time are loaded from GameDate;
                        // the color toggles keep their previous state.
                        toggleMsic.isOn = GameDate.IsSwitch;
                        accumulateTime.text = GameDate.AccumulateTime.ToString();
                    }
                    break;
                case 6:
                    animationPanel.SetActive(isOpen);
                    if (isOpen == false)
                    {
                        // animationFlag stays set after use because neither this branch nor
                        // OnClose clears it, so each later close repeats the last chosen action; 0
                        // and 4 do nothing.
                        switch (animationFlag)
                        {
                            case 1:
                                AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Run, AnimaStatus.Normal);
                                break;
                            case 2:
                                AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Walk, AnimaStatus.Normal); 
                                break;
                            case 3:
                                for(int i=0;i<GameEntry.Map.GetVertexCount();i++)
                                {
                                    GameBulletinBord.BallManager.ComboCtrl[i].BackBall();
                                }
                                break;
                            case 4:
                                break; 
                            case 5: AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Sleep, AnimaStatus.Normal); break;
                            // The int overload of Random.Range excludes its upper bound, so this
                            // picks 1, 2 or 3.
                            case 6: ProductChange(UnityEngine.Random.Range(1, 4)); break;
                            case 7:AnimationHelper.AllBallsChangeAni(-1, JsAnimaState.Disco, AnimaStatus.Normal); break;
                            default: break;
                        }
                    }
                    break;
            }
        }

        private void Switch()
        {
            // Starts at 0, so the first click gives 1 and hides the panel; each click flips the
            // state and swaps the label on the button's "Text" child.
            testIndex = (testIndex + 1) % 2;
            if (testIndex == 0)
            {
                testPanel.SetActive(true);
                btn_Switch.transform.Find("Text").GetComponent<Text>().text = "点击关闭";
            }
            else
            {
                testPanel.SetActive(false);
                btn_Switch.transform.Find("Text").GetComponent<Text>().text = "点击打开";
            }
        }

        /// <summary>
        /// Only records the choice; nothing runs until the ball panel is closed.
        /// </summary>
        private void TestBallOnClick(int index)
        {
            ballFlag = index;
        }

        private void TestProcedureOnClick(int index)
        {
            procedureFlag = index;
        }

        private void TestAnimationOnClick(int index)
        {
            animationFlag = index;
        }

        private void SaveDate()
        {

        }

        private void ProductChange(int index)
        {
            // Receives the raw ball code, so -1 from the fever button and 1 to 3 from the stop,
            // back and reduce buttons reach TestProductBreakingBall unchanged.
            GameBulletinBord.BallManager.BallProductCtrl.TestProductBreakingBall(index);
        }

        private void ProductChangeEffect(int index)
        {
            // Applies the effect to the combo controller at each map vertex index; an index
            // outside 1 to 3 loops without doing anything.
            for(int i = 0; i < GameEntry.Map.GetVertexCount(); i++)
            {
                switch (index)
                {
                    case 1:
                        GameBulletinBord.BallManager.ComboCtrl[i].StopBall();
                        break;
                    case 2:
                        GameBulletinBord.BallManager.ComboCtrl[i].BackBall();
                        break;
                    case 3:
                        GameBulletinBord.BallManager.ComboCtrl[i].ReduceBal();
                        break;
                    default:
                        break;
                }
            }
        }

        private void ProductSpecial(int index)
        {

        }

        private void Victory()
        {
            GameEntry.SimpleEvent.SendMsg("Victory");
        }

        private void Fail()
        {
            GameEntry.SimpleEvent.SendMsg("Fail");
        }

    }
}
