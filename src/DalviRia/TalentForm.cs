/*
 * Talent screen with a grid of three talents per row, a pop-up description, and a button that
 * upgrades a talent chosen by GameEntry.Talent. Each rendered row registers its talents' cells in
 * talentDic. The upgrade animation uses these cells to jump a selection frame around the grid,
 * land on the upgraded talent and blink. isCanUpgrade acts as a lock: it is cleared while the
 * animation runs, blocking both new upgrades and closing, and set again once the success tip has
 * been shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DalviRia
{
    public class TalentForm : UGuiForm
    {
        public Button CloseBtn;
        public Button UpgradeBtn;
        public Button BgBtn;
        public ScrollView TalentSV;
        public Transform DescribeTran;
        public Text DescribeText;
        public Text NameText;
        public Text CoinSumText;
        public Text UpgradeTimesText;
        public Transform SelectedTran;

        /// <summary>
        /// Maps a talent id to its grid cell; entries are added as rows are rendered.
        /// </summary>
        private Dictionary<int, Transform> talentDic = new Dictionary<int, Transform>();

        private bool isCanUpgrade = false;

        /// <summary>
        /// A snapshot of talentDic's cells, taken on first access; cells added to talentDic after
        /// that do not appear in it.
        /// </summary>
        private List<Transform> talentTranList;

        public List<Transform> TalentTranList
        {
            get
            {
                if (talentTranList == null)
                {
                    talentTranList = new List<Transform>(talentDic.Values);
                }
                return talentTranList;
            }
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Unlocks with argument 1 once per form instance.
            GameEntry.Talent.UnLockTalent(1);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            InitUI();
            RegisterBtn();
            TalentSV.onItemRender.AddListener(OnItemRender);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            UnRegisterBtn();
            TalentSV.onItemRender.RemoveListener(OnItemRender);
            isCanUpgrade = false;
            HideDescribe();
        }


        private void InitUI()
        {
            isCanUpgrade = true;
            UpdateUpgradeInfo();
        }

        #region Register

        private void RegisterBtn()
        {
            CloseBtn.AddClickListener(CloseForm);
            UpgradeBtn.AddClickListener(UpgradeTalent);
            BgBtn.AddClickListener(HideDescribe,false);
        }

        private void UnRegisterBtn()
        {
            CloseBtn.onClick.RemoveAllListeners();
            UpgradeBtn.onClick.RemoveAllListeners();
            BgBtn.onClick.RemoveAllListeners();
        }

        #endregion

        #region TalentV

        private void OnItemRender(int index, Transform transform)
        {
            // Each row holds three cells. The id is 101 + row * 3 + column, so row 0 gives 101–103
            // and row 2 gives 107–109.
            for (int i = 0; i < 3; i++)
            {
                Transform tran = transform.GetChild(i);
                Button talentBtn = tran.GetComponent<Button>();
                Text nameText = tran.Find("Name").GetComponent<Text>();
                Image iconImg = tran.Find("Icon").GetComponent<Image>();
                Text levelText = tran.Find("Level").GetComponent<Text>();
                Image lockImg = tran.Find("LockImage").GetComponent<Image>();

                int id = 101 + index * 3 + i;
                DRTalent talent = GameEntry.Talent.GetTalent(id);
                TalentItem talentItem = GameEntry.Talent.GetTalentItem(id);
                // Clearing first keeps one handler per cell when the scroll view renders the same
                // row again.
                talentBtn.onClick.RemoveAllListeners();
                if (talentItem.IsUnLock)
                {
                    lockImg.gameObject.SetActive(false);
                    nameText.text = talent.TalentName;
                    // A level of 0 is shown as Level_1.
                    levelText.text = "Level_" + (talentItem.Level == 0 ? 1.ToString() : talentItem.Level.ToString());
                }
                else
                {
                    nameText.text = "尚未解锁";
                    lockImg.gameObject.SetActive(true);
                }

                // Passes the id and the icon's transform so the description can be placed under
                // the clicked icon.
                talentBtn.AddClickListener(ShowTalentDes, id, iconImg.transform);

                if (!talentDic.ContainsKey(id))
                {
                    talentDic.Add(id, tran);
                }
            }
        }

        private void ShowTalentDes(int talentId, Transform tran)
        {
            DRTalent talent = GameEntry.Talent.GetTalent(talentId);
            TalentItem talentItem = GameEntry.Talent.GetTalentItem(talentId);

            if (talentItem.IsUnLock)
            {
                DescribeText.text = talent.TalentDescribe;
                NameText.text = talent.TalentName;
            }
            else
            {
                DescribeText.text = "尚未解锁";
                NameText.text = "?";
            }

            // Picks a pivot by column: id 101 gives 1 and pivot x 0.2, 102 gives 2 and 0.5, and
            // 103 gives 0 and 0.8. As a result, the left column's panel extends rightward and the
            // right column's extends leftward.
            switch ((talentId - 100) % 3)
            {
                case 0:
                    DescribeTran.GetComponent<RectTransform>().pivot = new Vector2(0.8f, 0.5f);
                    break;
                case 1:
                    DescribeTran.GetComponent<RectTransform>().pivot = new Vector2(0.2f, 0.5f);
                    break;
                case 2:
                    DescribeTran.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                    break;
            }

            DescribeTran.gameObject.SetActive(true);
            // Moves the panel to the icon's world position first, then shifts it 150 units down in
            // local space.
            DescribeTran.position = tran.position;
            DescribeTran.localPosition += new Vector3(0, -150, 0);
        }

        #endregion

        private void CloseForm()
        {
            // Closing is blocked while an upgrade animation is running.
            if (!isCanUpgrade)
            {
                return;
            }

            GameEntry.UI.CloseUIForm(this.UIForm);
        }

        #region Upgrade

        private void UpgradeTalent()
        {
            if (isCanUpgrade)
            {
                // Returns the upgraded id, or -1 when nothing was upgraded; the tip appears only
                // if the list of upgradable talents is also empty.
                int talentId = GameEntry.Talent.UpgradeTalent();

                if (talentId != -1)
                {
                    isCanUpgrade = false;

                    SelectedTran.gameObject.SetActive(true);
                    // Starts the shuffle phase: 4000 in total with steps of 400, each step calling
                    // UpgradeAni with the time left and the talent id as user data.
                    GameEntry.CD.AddCDer(4000, UpgradeAni, talentId,400);
                }
                else if (GameEntry.Talent.CanUpgradeTalentIdList.Count == 0)
                {
                    GameEntry.UI.OpenNormalTip("暂无可升级天赋！");
                }
            }
        }

        

        private void UpgradeAni(long leftTime,object talentId)
        {
            if (leftTime <= 0)
            {
                // At the end of the shuffle, the frame lands on the chosen cell. talentDic must
                // contain that id, so its row must have been rendered.
                SelectedTran.position = talentDic[(int) talentId].position;
                // Starts the blink phase: 1000 in total, in steps of 100.
                GameEntry.CD.AddCDer(1000, FlashInSelect, talentId,100);
            }
            else
            {
                // Before the end, each step jumps the frame to a random cell from the snapshot
                // list.
                int index = Random.Range(0, TalentTranList.Count);
                SelectedTran.position = TalentTranList[index].position;
            }
        }
        
        private void FlashInSelect(long leftTime,object talentId)
        {
            if (leftTime <= 0)
            {
                SelectedTran.gameObject.SetActive(false);
                OpenUpgradeSuccess((int) talentId);
            }
            else
            {
                // Toggles visibility on each step so the frame blinks.
                SelectedTran.gameObject.SetActive(!SelectedTran.gameObject.activeInHierarchy);
            }
        }

        private void OpenUpgradeSuccess(int talentId)
        {
            DRTalent talent = GameEntry.Talent.GetTalent(talentId);

            GameEntry.UI.OpenNormalTip("升级" + talent.TalentName + "天赋成功!");
            // Refreshes the cost and the upgrade count before the lock is released.
            UpdateUpgradeInfo();
            isCanUpgrade = true;
        }

        #endregion

        private void HideDescribe()
        {
            DescribeTran.gameObject.SetActive(false);
        }

        /// <summary>
        /// 更新升级次数和消耗金币
        /// </summary>
        public void UpdateUpgradeInfo()
        {
            // Three rows of three cells, matching the ids computed in OnItemRender.
            TalentSV.numItems = 3;
            CoinSumText.text = GameEntry.Talent.GetUpgradeNeedCoin().ToString();
            UpgradeTimesText.text = "已升级次数：" + GameEntry.Talent.UpgradeTime;
        }
        
    }
}
