/*
 * Shows the player profile: name, ID, earned titles and owned props, with a tab that picks which
 * of three panels (head, title, props) is visible. OnOpen registers the tab, buttons and a
 * "ChangeName" message handler, then fills the labels and lists. The handler refreshes the label
 * and sends the name with the endless-mode scores to the server. OnClose unregisters the handlers
 * that Registered added.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class UserInfoForm : UGuiForm
    {
        public Button CloseBtn;
        public Tab InfoTab;

        public Transform HeadInfo;
        public Transform TitleInfo;
        public Transform PropsInfo;

        public Text IDText;
        public Text NameText;
        public Text RankText;
        public Text TitleText;
        public Image HeadImg;
        public Button RandomNameBtn;
        public Button ChangeNameBtn;

        public Button[] HeadBtnList;
        public Transform[] TitleList;
        public Transform[] PropsList;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            Registered();
            InitUI();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegistered();
        }

        private void InitUI()
        {
            NameText.text = string.Format("昵称:{0}", GameEntry.UserInfo.UserName);
            SetTitleList();
            SetPropsList();
            IDText.text = string.Format("ID:{0}", GameEntry.UserInfo.ShowUserId.ToString());
        }

        private void HeadImgHighLight(Button headBtn, bool isHighLight)
        {
            headBtn.transform.Find("Gray").gameObject.SetActive(!isHighLight);
            headBtn.transform.Find("HightLight").gameObject.SetActive(isHighLight);
        }

        private void OnHeadBtnClick(int index)
        {
            HeadImgHighLight(HeadBtnList[GameEntry.UserInfo.HeadId], false);
            HeadImgHighLight(HeadBtnList[index], true);
            GameEntry.UserInfo.HeadId = index;
            HeadImg.sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetUserHeadImgName(index.ToString()));

            GameEntry.SimpleEvent.SendMsg("ChangeHeadImg");
        }

        private void SetTitleList()
        {
            // Titles before index Process - 1 are earned: highlighted and not clickable. From that
            // index on they are gray and clicking shows how to earn them. With Process 3, titles 0
            // and 1 are lit and 2 onward gray. Process must be at least 1, or the second loop
            // starts at -1.
            for (int i = 0; i < GameEntry.Level.Process - 1; i++)
            {
                TitleList[i].transform.Find("Gray").gameObject.SetActive(false);
                TitleList[i].transform.Find("HighLight").gameObject.SetActive(true);
                TitleList[i].GetComponent<Button>().onClick.RemoveAllListeners();
            }

            for (int i = GameEntry.Level.Process-1; i < TitleList.Length; i++)
            {
                TitleList[i].transform.Find("Gray").gameObject.SetActive(true);
                TitleList[i].transform.Find("HighLight").gameObject.SetActive(false);
                TitleList[i].GetComponent<Button>().AddClickListener<int>(OnTitleClick, i);
            }

            TitleText.text = string.Format("称号;{0}", GameEntry.UserInfo.UserTitleTypeName);
        }

        private void OnTitleClick(int index)
        {
            // Indexes 0 to 5 each map to a tip naming the theme to clear for that title; any other
            // index shows an empty tip.
            string titleTip = "";
            switch (index)
            {
                case 0:
                    titleTip = "通过办公室主题可获得乡村卫士称号";
                    break;
                case 1:
                    titleTip = "通过机场主题可获得城镇卫士称号";
                    break;
                case 2:
                    titleTip = "通过医院主题可获得城市卫士称号";
                    break;
                case 3:
                    titleTip = "通过公园主题可获得洲际卫士称号";
                    break;
                case 4:
                    titleTip = "通过餐厅主题可获得地球卫士称号";
                    break;
                case 5:
                    titleTip = "通过虚幻空间主题可获得宇宙卫士称号";
                    break;
            }
            GameEntry.UI.OpenNormalTip(titleTip);
        }

        private void SetPropsList()
        {
            // Prop slot i stands for PropType value i + 1001, so slot 0 is 1001. The lit sprite is
            // named after the enum member and the gray one after the same name plus "_0".
            for (int i = 0; i < PropsList.Length; i++)
            {
                PropsList[i].transform.Find("HighLight").GetComponent<Image>().sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetPropImgTextureName(((PropType)(i + 1001)).ToString()));
                PropsList[i].transform.Find("Gray").GetComponent<Image>().sprite = GameEntry.Resource.LoadsSpriteSynchronous(AssetUtility.GetPropImgTextureName(string.Format("{0}_0", ((PropType)(i + 1001)).ToString())));
                // A positive owned count shows the lit sprite and the count; zero or less shows
                // the gray sprite and a zero count.
                if (GameEntry.Props.GetPropNum((PropType)(i + 1001)) > 0)
                {
                    PropsList[i].transform.Find("HighLight").gameObject.SetActive(true);
                    PropsList[i].transform.Find("Gray").gameObject.SetActive(false);
                    PropsList[i].transform.Find("PropNum").GetComponent<Text>().text = string.Format("已拥有:{0}", GameEntry.Props.GetPropNum((PropType)(i + 1001)).ToString());
                }
                else
                {
                    PropsList[i].transform.Find("Gray").gameObject.SetActive(true);
                    PropsList[i].transform.Find("HighLight").gameObject.SetActive(false);
                    PropsList[i].transform.Find("PropNum").GetComponent<Text>().text = "已拥有:0";
                }
            }
        }

        private void Registered()
        {
            // Name changes made in ChangeNameForm reach this form through this message and update
            // the label.
            GameEntry.SimpleEvent.AddSingleMsg("ChangeName", ChangeName);
            InfoTab.AddSelectedListener(SelectInfoType);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            RandomNameBtn.AddClickListener(OnRandomNameBtnClick);
            ChangeNameBtn.AddClickListener(OnChangeNameBtnClick);
        }

        private void UnRegistered()
        {
            GameEntry.SimpleEvent.RemoveAllMsg("ChangeName", ChangeName);
            InfoTab.RemoveAllSelectedListeners();
            CloseBtn.onClick.RemoveAllListeners();
            RandomNameBtn.onClick.RemoveAllListeners();
            ChangeNameBtn.onClick.RemoveAllListeners();
        }

        private void ChangeName()
        {
            // An empty name stops here, so neither the label nor the server is updated.
            if (GameEntry.UserInfo.UserName == "")
            {
                return;
            }
            NameText.text = string.Format("昵称:{0}", GameEntry.UserInfo.UserName);
            // Sends the true user id, the new name and both endless-mode records together; the
            // callback ignores the result.
            GameEntry.HttpConnector.UpdateUserInfo(GameEntry.UserInfo.TrueUserId, GameEntry.UserInfo.UserName, GameEntry.Score.EndlessHighestScore, GameEntry.Score.EndlessHightestKillSum, UpdateUserInfoCallback);
        }
        private void UpdateUserInfoCallback(bool isSuccess, string responseContent, string responseError)
        {
        }

        private void OnChangeNameBtnClick()
        {
            GameEntry.UI.OpenUIForm(UIType.ChangeNameForm, false);
        }

        private void OnRandomNameBtnClick()
        {
            // Stores a generated name locally and shows it; this path does not go through
            // ChangeName, so nothing is sent to the server here.
            string userName = GameEntry.UserInfo.GetName();
            GameEntry.UserInfo.UserName = userName;
            NameText.text = string.Format("昵称:{0}", userName);
        }

        private void OnCloseBtnClick()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }

        private void SelectInfoType(string toggleName, int index)
        {
            GameEntry.Sound.PlaySound(SoundId.BtnClick);
            // Panels are chosen by toggle object name; a name outside the three known ones only
            // logs and leaves the panels as they were.
            if (toggleName == "HeadToggle")
            {
                SetHeadTitlePropActive(true, false, false);
            }
            else if (toggleName == "TitleToggle")
            {
                SetHeadTitlePropActive(false, true, false);
            }
            else if (toggleName == "PropToggle")
            {
                SetHeadTitlePropActive(false, false, true);
            }
            else
            {
                Debug.Log("没有这个toggle");
            }
        }

        private void SetHeadTitlePropActive(bool headActive, bool titleActive, bool propActive)
        {
            HeadInfo.gameObject.SetActive(headActive);
            TitleInfo.gameObject.SetActive(titleActive);
            PropsInfo.gameObject.SetActive(propActive);
        }

    }
}
