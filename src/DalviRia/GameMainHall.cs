/*
 * Drives the in-game HUD: coin, diamond or virus counters, level label, fever letters, the charge
 * bar with its pill or capsule preview, and the pause, illustrate and shop buttons. OnOpen
 * attaches button listeners and GameEntry.SimpleEvent handlers, then resets the display with
 * buttons disabled until a "StartGame" message arrives. Each frame, OnUpdate advances the charge
 * bar and spins whichever preview model is visible; at fixed fill levels the bar calls into
 * GameBulletinBord.FireManager. Fever letters are counted in the shared GameDate.FeverSum:
 * FeverShow plays a letter animation, and FeverSpineComplete lights its slot and collects all at
 * five. Victory, Fail and OnClose all run EndGame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace DalviRia
{
    public class GameMainHall : UGuiForm
    {
        public Text coinSum;
        public Text currLevel;
        public GameObject virusNode;
        public GameObject diamondNode;
        public Text diamondNum;
        public Text virusNum;

        public Button btn_stop;
        public Transform illustrate;
        public List<GameObject> feverList;
        public GameObject remain;
        public GameObject bossRemain;
        public Image accumulateProcess;
        public GameObject pill;
        public GameObject capsule;
        public Transform pillPos;
        public Spine.Unity.SkeletonGraphic feverSpine;
        public Button CoinBtn;
        public Button DiamondBtn;

        public Text TestScoreNumText;
        public Text TestVirusNumText;
        public Text TestDifficultText;

        /// <summary>
        /// Both renderers come from the child named "ball" in OnInit; HalfAccumulate and
        /// AccumulateProcess swap their materials or textures.
        /// </summary>
        private SkinnedMeshRenderer capsuleMeshRenderer;
        private SkinnedMeshRenderer pillMeshRenderer;
        Spine.Unity.SkeletonGraphic illsurateSpine;

        /// <summary>
        /// While true, AccumulateProcess fills the bar every frame.
        /// </summary>
        private bool isAccumulate;
        /// <summary>
        /// Ensures FireManager.AccumulateHalf fires only once per charge.
        /// </summary>
        private bool isAccumulateHalf;
        /// <summary>
        /// Fill gained per second, as 1 / GameDate.AccumulateTime.
        /// </summary>
        private float accumulateSpeed;
        private int accumulateSoundId;
        private int score;
        private bool isGaming;
        long flahId;
        /// <summary>
        /// Alternates between 0 and 1 so that Flicker hides and shows the remain marker in turn.
        /// </summary>
        int flickerFlag;
        /// <summary>
        /// Handle of the blink timer created in FailRemain; it is used to avoid starting a second
        /// timer and to stop this one.
        /// </summary>
        long flickerId;
        /// <summary>
        /// Ratio of map width to screen width; for example, a map 1080 wide on a 540-pixel screen
        /// gives 2.
        /// </summary>
        float scale;
        private int eliminateVirusSum;
        bool isShowProp;
        /// <summary>
        /// Id returned when a shop form opens; EndGame uses it to close that shop if it is still
        /// open.
        /// </summary>
        int shopFormId;
        float intervalsTime;
        private bool isEliminate;

        /// <summary>
        /// Tip target saved by IllsurateTip and handed to the illustrate form by OpenIllustrate; it
        /// starts as the Virus type at index 0.
        /// </summary>
        int illustrateIndex;
        IllustrateType illustrateType = IllustrateType.Virus;
        bool isTip;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Publishes the coin counter's world position once, at init.
            GameEntry.SimpleEvent.SendMsg("CoinPos", coinSum.transform.position);
            GameEntry.Effect.SetFeverPosList(feverList);
            capsuleMeshRenderer = capsule.transform.Find("ball").GetComponent<SkinnedMeshRenderer>();
            pillMeshRenderer = pill.transform.Find("ball").GetComponent<SkinnedMeshRenderer>();
            illsurateSpine = illustrate.GetComponent<Spine.Unity.SkeletonGraphic>();
            // Both preview models start stacked at the same anchor point.
            pill.transform.position = pillPos.position;
            capsule.transform.position = pillPos.position;
            scale = GameEntry.Map.Rect.width * 1.0f / Screen.width;
        }

        public override void OnOpen(object userData)
        {
            // InitFormInfo runs after registration and disables the buttons; they become usable
            // only when "StartGame" calls BtnEffective(true).
            base.OnOpen(userData);
            RegisterBtn();
            RegisterEvent();
            InitFormInfo();
        }
        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            AccumulateProcess();
            PillRotate();

            // Pressing A calls CompleteFever directly, skipping the five-letter collection done in
            // FeverSpineComplete.
            if (Input.GetKeyDown(KeyCode.A))
                GameBulletinBord.BallManager.CompleteFever();

        }
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            UnRegisterEvent();
            // Running EndGame here clears timers, the open shop and charge state even when the
            // form closes mid-game.
            EndGame();
        }
        /// <summary>
        /// Only resets the display; listeners and events stay as registered by OnOpen.
        /// </summary>
        public void Restart()
        {
            InitFormInfo();
        }
        private void RegisterBtn()
        {
            btn_stop.AddClickListener(OnPauseBtnClick);
            feverSpine.AnimationState.Complete += FeverSpineComplete;
            illustrate.GetComponent<Button>().AddClickListener(OpenIllustrate);
            CoinBtn.AddClickListener(OnCoinBtnClick);

            DiamondBtn.AddClickListener(OnDiamondBtnClick);
        }
        private void UnRegisterBtn()
        {
            // RemoveAllListeners drops every listener on these buttons, not just the ones added in
            // RegisterBtn.
            btn_stop.onClick.RemoveAllListeners();
            feverSpine.AnimationState.Complete -= FeverSpineComplete;
            illustrate.GetComponent<Button>().onClick.RemoveAllListeners();
            CoinBtn.onClick.RemoveAllListeners();
            DiamondBtn.onClick.RemoveAllListeners();
        }
        private void RegisterEvent()
        {
            // Each message name subscribed here has a matching removal in UnRegisterEvent. Any new
            // subscription needs one too, or it is not removed on close.
            GameEntry.SimpleEvent.AddSingleMsg("StartGame", StartGame);
            GameEntry.SimpleEvent.AddSingleMsg("Fever", FeverShow);
            GameEntry.SimpleEvent.AddSingleMsg("CoinChange", CoinChange);
            GameEntry.SimpleEvent.AddSingleMsg("FailRemain", FailRemain);
            GameEntry.SimpleEvent.AddSingleMsg("Victory", Victory);
            GameEntry.SimpleEvent.AddSingleMsg("Fail", Fail);
            GameEntry.SimpleEvent.AddSingleMsg("Resurgence", Resurgence);
            GameEntry.SimpleEvent.AddSingleMsg("Accumulate", Accumulate);
            GameEntry.SimpleEvent.AddSingleMsg("ShowDoubleColor", HalfAccumulate);
            GameEntry.SimpleEvent.AddSingleMsg("Eliminate", Eliminate);
            GameEntry.SimpleEvent.AddMsg("IllsurateTip", IllsurateTip);
            GameEntry.SimpleEvent.AddMsg("DiamondChange", ShowDiamondNum);
            GameEntry.SimpleEvent.AddMsg("EliminateVirusSum", ShowVirusNum);
            GameEntry.SimpleEvent.AddSingleMsg("ScoreChange", ScoreChange);
            GameEntry.SimpleEvent.AddMsg("BtnCanUse", BtnCanUse);
            GameEntry.SimpleEvent.AddMsg("CurrentDifficult", ChangeDifficult);
        }
        private void UnRegisterEvent()
        {
            GameEntry.SimpleEvent.RemoveMsg("StartGame", StartGame);
            GameEntry.SimpleEvent.RemoveMsg("Fever", FeverShow);
            GameEntry.SimpleEvent.RemoveMsg("CoinChange", CoinChange);
            GameEntry.SimpleEvent.RemoveMsg("FailRemain", FailRemain);
            GameEntry.SimpleEvent.RemoveMsg("Victory", Victory);
            GameEntry.SimpleEvent.RemoveMsg("Fail", Fail);
            GameEntry.SimpleEvent.RemoveMsg("Resurgence", Resurgence);
            GameEntry.SimpleEvent.RemoveAllMsg("Accumulate", Accumulate);
            GameEntry.SimpleEvent.RemoveAllMsg("ShowDoubleColor", HalfAccumulate);
            GameEntry.SimpleEvent.RemoveMsg("Eliminate", Eliminate);
            GameEntry.SimpleEvent.RemoveMsg("IllsurateTip", IllsurateTip);
            GameEntry.SimpleEvent.RemoveAllMsg("DiamondChange", ShowDiamondNum);
            GameEntry.SimpleEvent.RemoveAllMsg("EliminateVirusSum", ShowVirusNum);
            GameEntry.SimpleEvent.RemoveAllMsg("ScoreChange", ScoreChange);
            GameEntry.SimpleEvent.RemoveMsg("BtnCanUse", BtnCanUse);
            GameEntry.SimpleEvent.RemoveAllMsg("CurrentDifficult", ChangeDifficult);
        }
        void StartGame()
        {
            isGaming = true;
            BtnEffective(true);
        }
        void EndGame()
        {
            isGaming = false;
            BtnEffective(false);
            remain.SetActive(false);
            bossRemain.SetActive(false);
            isShowProp = false;
            if (GameEntry.UI.GetUIForm(shopFormId) != null)
            {
                GameEntry.UI.CloseUIForm(shopFormId);
            }
            GameEntry.CD.RemoveCDer(flahId);
            GameEntry.CD.RemoveCDer(flickerId);
            isAccumulate = false;
            isAccumulateHalf = false;
            accumulateSpeed = 0;
            pill.SetActive(false);
            capsule.SetActive(false);
            // Keeps collected letters between games but wraps the count into 0–4; for example, 5
            // becomes 0 and 3 stays 3. This keeps the slot loop in InitFormInfo and the index in
            // FeverShow within the first five slots.
            GameDate.FeverSum = GameDate.FeverSum % 5;
        }

        void ScoreChange()
        {
            // Normal mode shows the current score string; any other mode shows the endless total.
            if (GameDate.IsNormalGame())
                TestScoreNumText.text = GameEntry.Score.GetCurrentScoreStr();
            else
                TestScoreNumText.text = GameEntry.Score.EndlessTotalScore.ToString();
            // Shows eliminated count against the level's target, such as "12/30".
            TestVirusNumText.text = string.Format("{0}/{1}", LevelDate.EliminateCount, LevelDate.CustomValue);
        }

        void OnCoinBtnClick()
        {
            shopFormId = GameEntry.UI.OpenUIForm(UIType.Shop, 2);
        }
        void OnDiamondBtnClick()
        {
            shopFormId = GameEntry.UI.OpenUIForm(UIType.Shop, 1);
        }
        /// <summary>
        /// Switches the Button components on or off entirely, whereas BtnEffective changes
        /// interactable on the pause and illustrate buttons.
        /// </summary>
        void BtnCanUse(object obj)
        {
            bool isCanUse = (bool)obj;
            btn_stop.enabled = isCanUse;
            illustrate.GetComponent<Button>().enabled = isCanUse;
            CoinBtn.enabled = isCanUse;
            DiamondBtn.enabled = isCanUse;
        }
         /// <summary>
         /// The payload must be a boxed Difficult, or the cast throws.
         /// </summary>
         void ChangeDifficult(object obj)
        {
            Difficult difficult = (Difficult)obj;
            Debug.Log(difficult);
            TestDifficultText.text = string.Format("当前难度:{0}", difficult.ToString());
        }
        void Eliminate(object isEliminate)
        {
            this.isEliminate = (bool)isEliminate;
        }

        void Victory()
        {
            EndGame();
        }
        void Fail()
        {
            EndGame();
        }
        public void Resurgence()
        {
        }
        /// <summary>
        /// In normal mode, shows the diamond counter and level label. Otherwise it shows the virus
        /// counter and hides the level label.
        /// </summary>
        void InitFormInfo()
        {
            #region 生命力金币
            virusNode.SetActive(!GameDate.IsNormalGame());
            diamondNode.SetActive(GameDate.IsNormalGame());
            if (GameDate.IsNormalGame())
                ShowDiamondNum();
            else
            {
                eliminateVirusSum = 0;
                // ShowVirusNum ignores its argument and reads EndlessTotalKillSum.
                ShowVirusNum(0);
            }
            coinSum.text = GameEntry.Coin.GetCoinStr();
            if (GameDate.IsNormalGame())
            {
                currLevel.gameObject.SetActive(true);
                currLevel.text = string.Format("第{0}关", GameEntry.Level.CurLevel);
            }
            else
            {
                currLevel.gameObject.SetActive(false);
            }
            #endregion
            score = 0;
            feverSpine.enabled = false;
            // Lights one slot per letter already carried over; for example, FeverSum 3 lights
            // slots 0 to 2.
            for (int i = 0; i < GameDate.FeverSum; i++)
            {
                feverList[i].SetActive(true);
            }
            isGaming = false;
            isTip = true;
            BtnEffective(false);
            // Puts the illustrate button back on its non-tip animation.
            ChangeIllustrateSpineAni(0);

        }

        void ShowDiamondNum()
        {
            diamondNum.text = GameEntry.Diamond.CurDiamond.ToString();
        }


        void ShowVirusNum(object obj)
        {
            virusNum.text = GameEntry.Score.EndlessTotalKillSum.ToString();
        }
        void UpdateScoreProcess(bool victory)
        {

        }

        void OnPauseBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.PauseForm, true);
        }
        void OnShopBtnClick()
        {
            shopFormId = GameEntry.UI.OpenUIForm(UIType.Shop, 1);
        }
        void OpenIllustrate()
        {
            // Opening the form ends the tip animation; the form gets whichever type and index the
            // last IllsurateTip stored.
            ChangeIllustrateSpineAni(0);
            IllustrateData data = new IllustrateData(illustrateType, illustrateIndex);
            GameEntry.UI.OpenUIForm(UIType.IllustrateForm, data);
        }
        void BtnEffective(bool b)
        {
            btn_stop.interactable = b;
            illustrate.GetComponent<Button>().interactable = b;
            CoinBtn.enabled = b;
            DiamondBtn.enabled = b;
        }
        void FeverShow()
        {
            // The count is incremented first, so FeverSum - 1 is the zero-based index of the new
            // letter. For example, with FeverSum at 2, it becomes 3, and case 2 plays over
            // feverList[2].
            GameDate.FeverSum++;
            string animationName = "";
            switch (GameDate.FeverSum - 1)
            {
                case 0:
                    animationName = "E_zimu_F";
                    break;
                case 1:
                    animationName = "E_zimu_E01";
                    break;
                case 2:
                    animationName = "E_zimu_V";
                    break;
                case 3:
                    animationName = "E_zimu_E02";
                    break;
                case 4:
                    animationName = "E_zimu_R";
                    break;
            }
            feverSpine.enabled = true;
            // The animation is placed over the slot; the slot itself is lit only when the
            // animation completes.
            feverSpine.transform.position = feverList[GameDate.FeverSum - 1].transform.position;
            feverSpine.AnimationState.SetAnimation(0, animationName, false);
        }

        void CollectAllFever()
        {
            GameEntry.Sound.PlaySound(SoundId.GetAllFever);
            for (int i = 0; i < feverList.Count; i++)
            {
                feverList[i].SetActive(false);
            }
            // The caller, FeverSpineComplete, resets FeverSum to 0 afterward.
            GameBulletinBord.BallManager.CompleteFever();
        }
        void CoinChange()
        {
            coinSum.text = GameEntry.Coin.GetCoinStr();
        }

        void FailRemain(object obj)
        {
            bool isShow = (bool)obj;
            if (isShow)
            {
                // A running blink timer is left alone, so repeated true messages do not stack
                // timers.
                if (GameEntry.CD.GetCDer(flickerId) != null) return;
                flickerFlag = 0;
                // Flicker is the timer callback; it starts with flickerFlag at 0, so its first
                // call shows the marker.
                flickerId = GameEntry.CD.AddCDer(0L, Flicker, 300);
            }
            else
            {
                // Stopping also hides the marker, whichever phase the blink was in.
                GameEntry.CD.RemoveCDer(flickerId);
                remain.SetActive(false);
            }
        }

        void Flicker(long leftTime)
        {
            flickerFlag++;
            flickerFlag %= 2;
            if (flickerFlag == 0)
                remain.SetActive(false);
            else
                remain.SetActive(true);
        }

        void Accumulate(object obj)
        {
            isAccumulate = (bool)obj;
            if (isAccumulate)
            {
                // The bar starts at 0.1 and fills at 1/AccumulateTime per second. For example,
                // with AccumulateTime 2, it gains 0.5 per second: it reaches 0.5 after 0.8 s and
                // 0.9 after 1.6 s.
                accumulateSpeed = 1.0f / GameDate.AccumulateTime;
                accumulateProcess.fillAmount = 0.1f;
                accumulateSoundId = GameEntry.Sound.PlaySound(SoundId.StartAccumulate).Value;
            }
            else
            {
                accumulateProcess.fillAmount = 0;
                GameEntry.Sound.StopSound(accumulateSoundId);
            }
            // Starting or stopping a charge hides both previews and re-arms the half-way trigger.
            pill.SetActive(false);
            capsule.SetActive(false);
            isAccumulateHalf = false;
        }
        /// <summary>
        /// Called every frame; it works only while a charge is active. It fires the half-way
        /// callback once at 0.5. At 0.9 it shows the pill with the special material, reports
        /// completion and ends the charge; the bar stays filled until the next "Accumulate"
        /// message.
        /// </summary>
        void AccumulateProcess()
        {
            if (isAccumulate)
            {
                accumulateProcess.fillAmount += accumulateSpeed * Time.deltaTime;
                if (accumulateProcess.fillAmount >= 0.5f && !isAccumulateHalf)
                {
                    GameBulletinBord.FireManager.AccumulateHalf();
                    isAccumulateHalf = true;
                }
                if (accumulateProcess.fillAmount >= 0.9f)
                {
                    GameEntry.Sound.PlaySound(SoundId.SyntheticBoom);
                    pill.SetActive(true);
                    capsule.SetActive(false);
                    // The material is loaded synchronously on each completed charge.
                    Material material = GameEntry.Resource.LoadAssetSynchronous(AssetUtility.GetMaterialAsset("pill/special")) as Material;
                    pillMeshRenderer.material = material;
                    GameBulletinBord.FireManager.AccumulateComplete();
                    isAccumulate = false;
                    isAccumulateHalf = false;
                }
            }
        }
        /// <summary>
        /// A double-colour ball shows the capsule, textured from its first two DoubleColor entries;
        /// every other ball type shows the pill with its fire-ball material.
        /// </summary>
        void HalfAccumulate(object obj)
        {
            BallDate ballDate = (BallDate)obj;
            if (ballDate.BallType == BallType.pillDoubleColor)
            {
                GameEntry.Sound.PlaySound(SoundId.SyntheticCapsule);
                pill.SetActive(false);
                capsule.SetActive(true);
                Texture texture = GameBulletinBord.GetDoubleColorTexture(ballDate.DoubleColor[0].ToString(), ballDate.DoubleColor[1].ToString());
                // Renderer.material gives this renderer its own material instance, so the shared
                // material is left unchanged.
                capsuleMeshRenderer.material.SetTexture("_MainTex", texture);
            }
            else
            {
                GameEntry.Sound.PlaySound(SoundId.SyntheticStrenghPill);
                pill.SetActive(true);
                capsule.SetActive(false);
                Material material = GameBulletinBord.GetFireBall(ballDate);
                pillMeshRenderer.material = material;
            }
        }
        void PillRotate()
        {
            // Rotate(Vector3, Space) reads the vector as Euler angles, so the unit forward vector
            // turns the model by about one degree per frame, tied to frame rate rather than time.
            if (pill.activeInHierarchy)
                pill.transform.Rotate(pill.transform.forward, Space.World);
            if (capsule.activeInHierarchy)
                capsule.transform.Rotate(capsule.transform.forward, Space.World);
        }
        /// <summary>
        /// Runs when any animation on feverSpine completes: it hides the spine and lights slot
        /// FeverSum - 1. On the fifth letter, it collects all five and resets the count to 0.
        /// </summary>
        void FeverSpineComplete(Spine.TrackEntry trackEntry)
        {
            feverSpine.enabled = false;
            feverList[GameDate.FeverSum - 1].SetActive(true);
            if (GameDate.FeverSum == 5)
            {
                CollectAllFever();
                GameDate.FeverSum = 0;
            }
        }
        /// <summary>
        /// Index 0 plays "jingzhi" once; any other index loops "tishi".
        /// </summary>
        void ChangeIllustrateSpineAni(int index)
        {
            if (index == 0)
            {
                illsurateSpine.AnimationState.SetAnimation(0, "jingzhi", false);
            }
            else
            {
                illsurateSpine.AnimationState.SetAnimation(0, "tishi", true);
            }
        }
        /// <summary>
        /// Remembers the tip target for the next OpenIllustrate and loops the tip animation until
        /// then.
        /// </summary>
        void IllsurateTip(object type, object index)
        {
            illustrateType = (IllustrateType)type;
            illustrateIndex = (int)index;
            ChangeIllustrateSpineAni(1);
        }
    }
}
