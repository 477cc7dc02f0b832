/*
 * Drives the end-of-round screen. On open it shows the node for the current mode, wires the
 * buttons and fills the score texts from the endless-mode score fields, which happens in both
 * modes. In normal mode it plays the failure sound and keeps the spine animation replaying
 * "stand". In endless mode it requests leaderboard pages over HTTP, parses each JSON reply into
 * rankDataList and drives a virtual ScrollView whose item renderer asks for the next page as rows
 * are reached. OnClose undoes the registrations and resets the paging state so the next opening
 * starts from page 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using LitJson;

namespace DalviRia
{
    public class GameOverForm : UGuiForm
    {
        /// <summary>
        /// NormalNode is active only when GameDate.IsNormalGame() is true, and EndlessNode only
        /// when it is false.
        /// </summary>
        public GameObject NormalNode;
        public GameObject EndlessNode;
        /// <summary>
        /// Every button in each array gets the same handler in RegisterBtn, and UnRegisterBtn
        /// clears all of each button's listeners.
        /// </summary>
        public Button[] ReStartBtnArray;
        public Button[] MainMenuBtnArray;
        public SkeletonGraphic virusSpine;
        public Text CurrScoreText;
        public Text CurrKillSumText;
        public Text PlayerRankText;
        public Text NoRankText;
        /// <summary>
        /// Virtual list: numItems is set to the server's total row count, and onItemRender fills
        /// one row at a time.
        /// </summary>
        public ScrollView RankScrollView;
        public Text HightScoreText;
        public Text HightKillSumText;
        public Text PlayNameText;
        public Text KillNumText;
        public Transform PlayerRankImg;
        public Image NotNetworkImg;
        /// <summary>
        /// Rows are appended in the order pages arrive, and ItemRender reads entry index directly,
        /// so list position i must match the i-th loaded row.
        /// </summary>
        List<NewRankData> rankDataList = new List<NewRankData>();
        /// <summary>
        /// One-based number of the last page requested, raised by ItemRender and reset to 1 in
        /// OnClose.
        /// </summary>
        private int rankPage = 1;
        /// <summary>
        /// Page size for each leaderboard request, which is also the divisor in ItemRender's paging
        /// test.
        /// </summary>
        private int limitNum = 10;
        /// <summary>
        /// RegisterBtn and InitUIInfo run in both modes; only the mode check decides between
        /// playing the sound and loading the leaderboard.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            NormalNode.SetActive(GameDate.IsNormalGame());
            EndlessNode.SetActive(!GameDate.IsNormalGame());

            RegisterBtn();

            InitUIInfo();
            if (GameDate.IsNormalGame())
            {
                GameEntry.Sound.PlaySound(SoundId.FailureUI);
            }
            else
            {
                InitRankInfo();
            }
        }

        /// <summary>
        /// Zeroing numItems and dropping the render listener before clearing rankDataList stops
        /// rows from being drawn against emptied data, and resetting rankPage lets the next opening
        /// request page 1 again.
        /// </summary>
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            RankScrollView.numItems = 0;
            RankScrollView.onItemRender.RemoveAllListeners();
            StopAllCoroutines();
            rankDataList.Clear();
            rankPage = 1;
            limitNum = 10;
        }

        /// <summary>
        /// The spine Complete handler is attached only in normal mode, and UnRegisterBtn uses the
        /// same test, so IsNormalGame() must give the same answer at close as at open for the
        /// handler to be removed.
        /// </summary>
        private void RegisterBtn()
        {
            for (int i = 0; i < ReStartBtnArray.Length; i++)
            {
                ReStartBtnArray[i].AddClickListener(OnReStartBtnClick);
            }
            for (int i = 0; i < MainMenuBtnArray.Length; i++)
            {
                MainMenuBtnArray[i].AddClickListener(OnMainMenuBtnClick);
            }
            if (GameDate.IsNormalGame())
            {
                virusSpine.AnimationState.Complete += SpineAnimationChange;
            }
        }

        private void UnRegisterBtn()
        {
            for (int i = 0; i < ReStartBtnArray.Length; i++)
            {
                ReStartBtnArray[i].onClick.RemoveAllListeners();
            }
            for (int i = 0; i < MainMenuBtnArray.Length; i++)
            {
                MainMenuBtnArray[i].onClick.RemoveAllListeners();
            }
            if (GameDate.IsNormalGame())
            {
                virusSpine.AnimationState.Complete -= SpineAnimationChange;
            }
        }

        /// <summary>
        /// The values always come from the endless-mode score fields, whichever mode is active.
        /// </summary>
        private void InitUIInfo()
        {
            PlayNameText.text = GameEntry.UserInfo.UserName;
            CurrScoreText.text = GameEntry.Score.EndlessTotalScore.ToString();
            CurrKillSumText.text = GameEntry.Score.EndlessTotalKillSum.ToString();
            HightScoreText.text = GameEntry.Score.EndlessHighestScore.ToString();
            HightKillSumText.text = GameEntry.Score.EndlessHightestKillSum.ToString();
        }

        /// <summary>
        /// Requests page rankPage with limitNum rows, then attaches the item renderer, which
        /// happens only in endless mode.
        /// </summary>
        private void InitRankInfo()
        {
            GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, rankPage, limitNum, 2, ResponseCallback);
            RankScrollView.onItemRender.AddListener(ItemRender);
        }

        /// <summary>
        /// Handles the first page and every later page; any failure or empty body shows the
        /// no-network image, even after earlier pages have loaded.
        /// </summary>
        private void ResponseCallback(bool isSuccess, string responseContent, string responseError)
        {
            if (isSuccess && responseContent != null && responseContent != "")
            {
                NotNetworkImg.gameObject.SetActive(false);
                JsonToData(responseContent);
            }
            else
            {
                Debug.LogWarning(responseError);
                NotNetworkImg.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The reply is expected to hold "count" and data.rankingList, an array of rows where
        /// column 1 is the name, 3 the score, 4 the rank and 6 the kills; data.userInfo is a row of
        /// the same shape. The casts throw if the shape differs.
        /// </summary>
        private void JsonToData(string responseContent)
        {
            var jsonData = JsonMapper.ToObject(responseContent);
            // This is the total across all pages, not the size of this page.
            var sum = (int)jsonData["count"];
            for (int i = 0; i < jsonData["data"]["rankingList"].Count; i++)
            {
                NewRankData data = new NewRankData();
                data.UserName = (string)jsonData["data"]["rankingList"][i][1];
                data.Ranking = (int)jsonData["data"]["rankingList"][i][4];
                data.ScoreNum = (int)jsonData["data"]["rankingList"][i][3];
                data.KillNum = (int)jsonData["data"]["rankingList"][i][6];

                rankDataList.Add(data);

            }
            // For example, with a count of 35 the list shows 35 rows while only 10 have been
            // loaded; ItemRender leaves rows without data unfilled.
            RankScrollView.numItems = (uint)sum;
            // A highest score of 0 shows NoRankText and skips the player's own rank entirely.
            if (GameEntry.Score.EndlessHighestScore == 0)
            {
                NoRankText.gameObject.SetActive(true);
            }
            else
            {
                NoRankText.gameObject.SetActive(false);

                // Ranks 1 to 3 show a medal image only. A rank such as 17 passes 4 to hide every
                // medal and writes "17" into PlayerRankText instead.
                if ((int)jsonData["data"]["userInfo"][4] <= 3)
                {
                    SetPlayerRankImg((int)jsonData["data"]["userInfo"][4]);
                    PlayerRankText.gameObject.SetActive(false);
                }
                else
                {
                    SetPlayerRankImg(4);
                    PlayerRankText.text = ((int)jsonData["data"]["userInfo"][4]).ToString();
                    PlayerRankText.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// index is zero-based, so indices 0 to 2 get the rank 1 to 3 medals and the rank text is
        /// hidden for them.
        /// </summary>
        private void ItemRender(int index, Transform tran)
        {
            SetRectZPos(tran as RectTransform);

            Text rankText = tran.Find("RankText").GetComponent<Text>();
            Text userNameText = tran.Find("UserNameText").GetComponent<Text>();
            Text scoreNumText = tran.Find("ScoreNumText").GetComponent<Text>();
            Text killNumText = tran.Find("KillNumText").GetComponent<Text>();
            if (index < 3)
            {
                SetRankImg(index + 1, tran);
                rankText.gameObject.SetActive(false);
            }
            else
            {
                tran.Find("RankImg/Rank1").GetComponent<Image>().gameObject.SetActive(false);
                tran.Find("RankImg/Rank2").GetComponent<Image>().gameObject.SetActive(false);
                tran.Find("RankImg/Rank3").GetComponent<Image>().gameObject.SetActive(false);
                rankText.gameObject.SetActive(true);
            }
            // With limitNum 10 and rankPage 1, index 8 gives 9/10+1 = 1, so nothing happens. Index
            // 9 gives 10/10+1 = 2 > 1, which requests page 2. Later, index 19 gives 3 > 2, which
            // requests page 3. The last row of each page therefore triggers the next fetch, one
            // page per call.
            if ((index + 1) / limitNum + 1 > rankPage)
            {
                rankPage++;
                GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, rankPage, limitNum, 2, ResponseCallback);
            }
            // When the row's page has not arrived yet, its text fields are left unchanged.
            if (rankDataList.Count > index)
            {
                rankText.text = rankDataList[index].Ranking.ToString();
                userNameText.text = rankDataList[index].UserName.ToString();
                scoreNumText.text = rankDataList[index].ScoreNum.ToString();
                killNumText.text = rankDataList[index].KillNum.ToString();
            }
        }

        /// <summary>
        /// Keeps x and y and forces z to 0.
        /// </summary>
        void SetRectZPos(RectTransform rect)
        {
            rect.anchoredPosition3D = new Vector3(rect.anchoredPosition3D.x, rect.anchoredPosition3D.y, 0);
        }

        /// <summary>
        /// Hides all three "RankImg/RankN" children first, so any rank outside 1 to 3 leaves none
        /// visible.
        /// </summary>
        void SetRankImg(int rank, Transform tran)
        {
            tran.Find("RankImg/Rank1").GetComponent<Image>().gameObject.SetActive(false);
            tran.Find("RankImg/Rank2").GetComponent<Image>().gameObject.SetActive(false);
            tran.Find("RankImg/Rank3").GetComponent<Image>().gameObject.SetActive(false);
            switch (rank)
            {
                case 1:
                    tran.Find("RankImg/Rank1").GetComponent<Image>().gameObject.SetActive(true);
                    break;
                case 2:
                    tran.Find("RankImg/Rank2").GetComponent<Image>().gameObject.SetActive(true);
                    break;
                case 3:
                    tran.Find("RankImg/Rank3").GetComponent<Image>().gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same scheme for the player's own badge; callers pass 4 to mean no medal, which leaves
        /// all three hidden.
        /// </summary>
        void SetPlayerRankImg(int playerRank)
        {
            Image rank1 = PlayerRankImg.transform.Find("Rank1").GetComponent<Image>();
            Image rank2 = PlayerRankImg.transform.Find("Rank2").GetComponent<Image>();
            Image rank3 = PlayerRankImg.transform.Find("Rank3").GetComponent<Image>();

            rank1.gameObject.SetActive(false);
            rank2.gameObject.SetActive(false);
            rank3.gameObject.SetActive(false);

            switch (playerRank)
            {
                case 1:
                    rank1.gameObject.SetActive(true);
                    break;
                case 2:
                    rank2.gameObject.SetActive(true);
                    break;
                case 3:
                    rank3.gameObject.SetActive(true);
                    break;
                case 4:
                    rank1.gameObject.SetActive(false);
                    rank2.gameObject.SetActive(false);
                    rank3.gameObject.SetActive(false);
                    break;
            }
        }
        #region
        private void OnScreenBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            (GameEntry.Procedure.CurrentProcedure as ProcedureGame).EndGame();
        }

        /// <summary>
        /// Closes the form, broadcasts "Restart", then deducts PowerComponent.PlayNeedPower from
        /// the player's power.
        /// </summary>
        private void OnReStartBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            GameEntry.SimpleEvent.SendMsg("Restart");
            GameEntry.Power.UpdatePower(-PowerComponent.PlayNeedPower);
        }

        /// <summary>
        /// The current procedure must be a ProcedureGame, otherwise the `as` cast yields null and
        /// the EndGame call throws.
        /// </summary>
        private void OnMainMenuBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
            (GameEntry.Procedure.CurrentProcedure as ProcedureGame).EndGame();
        }
        #endregion

        #region 动画监听
        /// <summary>
        /// Whenever any track completes, "stand" is set on track 0 without looping. When that run
        /// completes, this handler fires again, so "stand" keeps replaying for as long as the
        /// handler is attached.
        /// </summary>
        private void SpineAnimationChange(Spine.TrackEntry trackEntry)
        {
            virusSpine.AnimationState.SetAnimation(0, "stand", false);
        }
        #endregion

        void NetworkNotConnected()
        {
        }
    }
}
