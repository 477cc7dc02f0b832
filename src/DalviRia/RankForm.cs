/*
 * Shows two paged leaderboards, classic and unlimited, fetched through
 * GameEntry.HttpConnector.GetRankInfo with rank type 1 or 2. JsonToData parses each JSON reply
 * into RankData rows, appends them to that mode's list and sorts it by current rank, and it also
 * fills the player's own summary row. The scroll views call StoryItemRender or UnlimitedItemRender
 * for each visible item. Those methods read from the lists and request the next page when the last
 * row of the current page is drawn. The lists and page counters are per-form state that OnClose
 * resets, so each opening starts again at page 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;

namespace DalviRia
{
    public class RankForm : UGuiForm
    {
        /// <summary>
        /// Rows received so far for each mode, kept sorted by CurrentRanking. An empty list is what
        /// makes SelectRankType send a first request.
        /// </summary>
        private List<RankData> classicBattleRankList = new List<RankData>();
        private List<RankData> unlimitedBattleRankList = new List<RankData>();
        /// <summary>
        /// Highest page already requested for each mode. It starts at 1 because OnOpen (classic)
        /// and the first unlimited tab selection both ask for page 1.
        /// </summary>
        private int classicRankPage = 1;
        private int unLimitedRankPage = 1;
        /// <summary>
        /// Rows per page. It is sent as the limit of every request, and the item renderers use it
        /// to decide when to ask for the next page.
        /// </summary>
        private int limitNum = 10;
        //Tab控件
        public Tab RankTab;
        //剧情模式排行榜
        public ScrollView StoryScrollView;
        //无限挑战排行榜
        public ScrollView UnlimitedScrollView;
        //排行榜1Text
        public Transform StoryTitleText;
        //排行榜2Text
        public Transform UnlimitedTitleText;

        //排行榜1自己的数据
        public Transform StoryPlayBgImg;
        //排行榜2自己的数据
        public Transform UnlimitedPlayBgImg;

        public Button CloseBtn;

        public Text LevelText;

        /// <summary>
        /// The classic view is shown and page 1 of type 1 is requested at once; the unlimited list
        /// is only requested when its tab is first chosen. OnClose removes every listener added
        /// here, so repeated openings do not stack them.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            SetScrollView(true);
            UIExtension.AddClickListener(CloseBtn,OnCloseBtnClick);
            GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, classicRankPage, limitNum, 1, classicResponseCallback);
            
            RankTab.AddSelectedListener(SelectRankType);
            StoryScrollView.onItemRender.AddListener(StoryItemRender);
            UnlimitedScrollView.onItemRender.AddListener(UnlimitedItemRender);
        }
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            StoryScrollView.numItems = 0;
            UnlimitedScrollView.numItems = 0;
            StoryScrollView.onItemRender.RemoveAllListeners();
            UnlimitedScrollView.onItemRender.RemoveAllListeners();
            RankTab.RemoveAllSelectedListeners();
            // The listeners are removed before this line, so resetting to the classic tab here
            // cannot reach SelectRankType and send a request.
            RankTab.SetSelectedName("ClassicBattleRank");
            CloseBtn.onClick.RemoveAllListeners();
            // Halts any running coroutine, such as a SetHeadImg download, so it cannot set a
            // sprite after closing.
            StopAllCoroutines();
            classicBattleRankList.Clear();
            unlimitedBattleRankList.Clear();
            classicRankPage = 1;
            unLimitedRankPage = 1;
            limitNum = 10;
            SetScrollView(true);
        }
        /// <summary>
        /// Success needs both the flag and a non-null body. Anything else only logs the error text
        /// and leaves the classic list and view unchanged.
        /// </summary>
        private void classicResponseCallback(bool isSuccess, string responseContent, string responseError)
        {
            if (isSuccess && responseContent != null)
            {
                Debug.LogFormat("isSuccess--{0},responseContent--{1},responseError--{2}", isSuccess, responseContent, responseError);
                JsonToData(responseContent, true);
            }
            else
            {
                Debug.LogError(responseError);
            }
        }
        /// <summary>
        /// Same handling as classicResponseCallback, but the reply is parsed into the unlimited
        /// list.
        /// </summary>
        private void unlimitedResponseCallback(bool isSuccess, string responseContent, string responseError)
        {
            if (isSuccess && responseContent != null)
            {
                Debug.LogFormat("isSuccess{0},responseContent{1},responseError{2}", isSuccess, responseContent, responseError);
                JsonToData(responseContent, false);
            }
            else
            {
                Debug.LogError(responseError);
            }
        }
        /// <summary>
        /// Parses one page reply. Both modes expect count at the root, data.rankingList as an array
        /// of positional arrays and data.userInfo as one positional array; index 0 is not read. The
        /// story layout is [1] name, [2] head image id, [3] chapter, [4] level, [5] score, [6]
        /// current rank, [7] previous rank. The unlimited layout drops chapter and level, so score,
        /// current rank and previous rank move to [3], [4] and [5].
        /// </summary>
        private void JsonToData(string responseContent,bool isStoryMode)
        {
            if (isStoryMode)
            {
                var data = LitJson.JsonMapper.ToObject(responseContent);
                // count sets the scroll view length, so it is treated as the total number of
                // ranked rows, not the size of this page. For example, count 35 with 10 rows per
                // page gives 35 items while only 10 are loaded.
                int num = (int)data["count"];

                for (int i = 0; i < data["data"]["rankingList"].Count; i++)
                {
                    RankData rankData = new RankData();
                    rankData.UserName = (string)data["data"]["rankingList"][i][1];
                    rankData.HeadImgId = (int)data["data"]["rankingList"][i][2];
                    rankData.Chapter = (int)data["data"]["rankingList"][i][3];
                    rankData.LevelNum = (int)data["data"]["rankingList"][i][4];
                    rankData.ScoreNum = (int)data["data"]["rankingList"][i][5];
                    rankData.CurrentRanking = (int)data["data"]["rankingList"][i][6];
                    rankData.OldRanking = (int)data["data"]["rankingList"][i][7];
                    // Positive means the player moved up: previous rank 8 and current rank 5 give
                    // 3.
                    rankData.RankChange = rankData.OldRanking - rankData.CurrentRanking;
                    classicBattleRankList.Add(rankData);
                }
                // Pages are appended as they arrive. Sorting by current rank keeps each list index
                // equal to its display position, even if replies come back out of order.
                classicBattleRankList.Sort((a, b) => a.CurrentRanking.CompareTo(b.CurrentRanking));
                StoryScrollView.numItems = (uint)num;
                var playRankText = StoryPlayBgImg.transform.Find("PlayRankText").GetComponent<Text>();
                var playHeadImg = StoryPlayBgImg.transform.Find("PlayHeadImg/PlayHeadImg").GetComponent<Image>();
                var playNameText = StoryPlayBgImg.transform.Find("PlayHeadImg/PlayNameText").GetComponent<Text>();
                var playChapter = StoryPlayBgImg.transform.Find("PlayChapter").GetComponent<Text>();
                var playScoreNumText = StoryPlayBgImg.transform.Find("PlayScoreNumText").GetComponent<Text>();
                var playLevelNameText = StoryPlayBgImg.transform.Find("PlayLevelNameText").GetComponent<Text>();
                playNameText.text = (string)data["data"]["userInfo"][1];
                playChapter.text = GetChapterStr((int)data["data"]["userInfo"][3]);
                int level = (int)data["data"]["userInfo"][4];
                playLevelNameText.text = level.ToString();
                int score = (int)data["data"]["userInfo"][5];
                playScoreNumText.text = score.ToString();
                int rank = (int)data["data"]["userInfo"][6];
                playRankText.text = rank.ToString();
            }
            else
            {
                var data = LitJson.JsonMapper.ToObject(responseContent);
                int num = (int)data["count"];
                for (int i = 0; i < data["data"]["rankingList"].Count; i++)
                {
                    RankData rankData = new RankData();
                    rankData.UserName = (string)data["data"]["rankingList"][i][1];
                    rankData.HeadImgId = (int)data["data"]["rankingList"][i][2];
                    rankData.ScoreNum = (int)data["data"]["rankingList"][i][3];
                    rankData.CurrentRanking = (int)data["data"]["rankingList"][i][4];
                    rankData.OldRanking = (int)data["data"]["rankingList"][i][5];
                    rankData.RankChange = rankData.OldRanking - rankData.CurrentRanking;
                    unlimitedBattleRankList.Add(rankData);
                }
                unlimitedBattleRankList.Sort((a, b) => a.CurrentRanking.CompareTo(b.CurrentRanking));
                UnlimitedScrollView.numItems = (uint)num;
                var playRankText = UnlimitedPlayBgImg.transform.Find("PlayRankText").GetComponent<Text>();
                var playHeadImg = UnlimitedPlayBgImg.transform.Find("PlayHeadImg/PlayHeadImg").GetComponent<Image>();
                var playNameText = UnlimitedPlayBgImg.transform.Find("PlayHeadImg/PlayNameText").GetComponent<Text>();
                var playScoreNumText = UnlimitedPlayBgImg.transform.Find("PlayScoreNumText").GetComponent<Text>();
                playNameText.text = (string)data["data"]["userInfo"][1];
                int score = (int)data["data"]["userInfo"][3];
                playScoreNumText.text = score.ToString();
                int rank = (int)data["data"]["userInfo"][4];
                playRankText.text = rank.ToString();
            }
        }

        /// <summary>
        /// Maps chapter codes 1, 2 and 3 to their three difficulty labels. Any other value,
        /// including 0, gives an empty string, so the text is blanked.
        /// </summary>
        private string GetChapterStr(int chapter)
        {
            string str = "";
            switch (chapter)
            {
                case 1:
                    str = "简单";
                    break;
                case 2:
                    str = "困难";
                    break;
                case 3:
                    str = "地狱";
                    break;
                default:
                    break;
            }
            return str;
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        /// <summary>
        /// Tab handler matched on the toggle name, not the index. Returning to a mode whose list
        /// already holds rows shows it without a new request. The view only scrolls back to the top
        /// when it holds more than one page, e.g. 11 or more items with limitNum 10.
        /// </summary>
        private void SelectRankType(string toggleName, int index)
        {
            SoundExtension.PlaySound(GameEntry.Sound, SoundId.BtnClick);
            if (toggleName == "ClassicBattleRank")
            {
                SetScrollView(true);
                if (StoryScrollView.numItems > limitNum)
                {
                    StoryScrollView.BackTop();
                }
                if (classicBattleRankList.Count == 0) GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, classicRankPage, limitNum, 1, classicResponseCallback);
            }
            else if (toggleName == "UnlimitedBattleRank")
            {
                SetScrollView(false);
                if (UnlimitedScrollView.numItems > limitNum)
                {
                    UnlimitedScrollView.BackTop();
                }

                if (unlimitedBattleRankList.Count == 0) GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, unLimitedRankPage, limitNum, 2, unlimitedResponseCallback);
            }
            else
            {
                Debug.LogWarning("没有这个toogle");
            }
        }

        /// <summary>
        /// Renders one classic row at the 0-based scroll position index. Ranks 1 to 3 (index 0 to
        /// 2) show a medal image instead of the number text. Other rows hide all three medals,
        /// because the same transform may have shown one before.
        /// </summary>
        private void StoryItemRender(int index, Transform tran)
        {
            SetRectZPos(tran as RectTransform);
            var rankText = tran.Find("RankText").GetComponent<Text>();

            var headImg = tran.Find("HeadImgBg/HeadImg").GetComponent<Image>();
            var userNameText = tran.Find("HeadImgBg/UserNameText").GetComponent<Text>();

            var levelNameText = tran.Find("LevelNameText").GetComponent<Text>();
            var scoreNumText = tran.Find("ScoreNumText").GetComponent<Text>();
            var chapterText = tran.Find("Chapter").GetComponent<Text>();
            if (index < 3)
            {
                SetRankImg(index + 1, tran);
                rankText.gameObject.SetActive(false);
            }
            else
            {
                var Rank1 = tran.Find("RankImg/Rank1").GetComponent<Image>();
                var Rank2 = tran.Find("RankImg/Rank2").GetComponent<Image>();
                var Rank3 = tran.Find("RankImg/Rank3").GetComponent<Image>();
                Rank1.gameObject.SetActive(false);
                Rank2.gameObject.SetActive(false);
                Rank3.gameObject.SetActive(false);
                rankText.gameObject.SetActive(true);

            }
            // Requests the next page when the last row of the current page is drawn. With limitNum
            // 10, index 9 gives 10/10 + 1 = 2, which is above page 1, so page 2 is fetched;
            // indexes 0 to 8 give 1 and do nothing. The counter rises before the reply arrives, so
            // redrawing that row does not repeat the request.
            if ((index+1)/limitNum + 1 > classicRankPage)
            {
                classicRankPage++;
                GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, classicRankPage, limitNum, 1, classicResponseCallback);
            }

            // Rows whose page has not arrived yet leave the text fields untouched; only their
            // medal state is updated.
            if (classicBattleRankList.Count > index)
            {
                rankText.text = classicBattleRankList[index].CurrentRanking.ToString();
                userNameText.text = classicBattleRankList[index].UserName.ToString();
                levelNameText.text = classicBattleRankList[index].LevelNum.ToString();
                scoreNumText.text = classicBattleRankList[index].ScoreNum.ToString();
                chapterText.text = GetChapterStr(classicBattleRankList[index].Chapter);
            }
        }
        /// <summary>
        /// Unlimited counterpart of StoryItemRender. It applies the same medal and next-page rules
        /// using unLimitedRankPage, and fills only rank, name and score.
        /// </summary>
        private void UnlimitedItemRender(int index, Transform tran)
        {
            SetRectZPos(tran as RectTransform);
            var rankText = tran.Find("RankText").GetComponent<Text>();

            var headImg = tran.Find("HeadImgBg/HeadImg").GetComponent<Image>();
            var userNameText = tran.Find("HeadImgBg/UserNameText").GetComponent<Text>();
            var scoreNumText = tran.Find("ScoreNumText").GetComponent<Text>();
            if (index < 3)
            {
                SetRankImg(index+1,tran);
                rankText.gameObject.SetActive(false); 
            }
            else
            {
                var Rank1 = tran.Find("RankImg/Rank1").GetComponent<Image>();
                var Rank2 = tran.Find("RankImg/Rank2").GetComponent<Image>();
                var Rank3 = tran.Find("RankImg/Rank3").GetComponent<Image>();
                Rank1.gameObject.SetActive(false);
                Rank2.gameObject.SetActive(false);
                Rank3.gameObject.SetActive(false); 
                rankText.gameObject.SetActive(true);
            }
            if ((index + 1) / limitNum + 1 > unLimitedRankPage)
            {
                unLimitedRankPage++;
                Debug.LogFormat("请求第{0}页", unLimitedRankPage);
                GameEntry.HttpConnector.GetRankInfo(GameEntry.UserInfo.TrueUserId, unLimitedRankPage, limitNum, 2, unlimitedResponseCallback);
            }

            if (unlimitedBattleRankList.Count > index)
            {
                rankText.text = unlimitedBattleRankList[index].CurrentRanking.ToString();
                userNameText.text = unlimitedBattleRankList[index].UserName.ToString();
                scoreNumText.text = unlimitedBattleRankList[index].ScoreNum.ToString();
            }
        }
        /// <summary>
        /// Shows the title, scroll view and player row of one mode and hides those of the other, so
        /// exactly one mode is visible.
        /// </summary>
        private void SetScrollView(bool isStory)
        {
            StoryTitleText.gameObject.SetActive(isStory);
            StoryScrollView.gameObject.SetActive(isStory);
            StoryPlayBgImg.gameObject.SetActive(isStory);

            UnlimitedTitleText.gameObject.SetActive(!isStory);
            UnlimitedScrollView.gameObject.SetActive(!isStory);
            UnlimitedPlayBgImg.gameObject.SetActive(!isStory);
        }

        /// <summary>
        /// Keeps x and y but sets z to 0, so a rendered item sits flat in its parent's plane.
        /// </summary>
        private void SetRectZPos(RectTransform rect)
        {
            rect.anchoredPosition3D = new Vector3(rect.anchoredPosition3D.x, rect.anchoredPosition3D.y, 0);
        }
        private void SetRankImg(int rank,Transform tran)
        {
            switch (rank)
            {
                case 1:
                    var rank1 = tran.Find("RankImg/Rank1").GetComponent<Image>();
                    rank1.gameObject.SetActive(true);
                    break;
                case 2:
                    var rank2 = tran.Find("RankImg/Rank2").GetComponent<Image>();
                    rank2.gameObject.SetActive(true);
                    break;
                case 3:
                    var rank3 = tran.Find("RankImg/Rank3").GetComponent<Image>();
                    rank3.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        private IEnumerator SetHeadImg(string url,Image img)
        {
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (www.bytes.Length != 0)
                {
                    Texture2D texture = www.texture;  
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                    img.sprite = sprite;
                }
            }
        }
    }
}
