/*
 * Plays a scripted conversation from one DRDialogue table row. OnOpen passes the id from
 * DialogueFormData to SetDialogueStrList, which loads the row, picks and activates the head
 * images, and fills one queue per speaker; the first line is then shown at once. Each NestBtn
 * click shows the next line and counts totleRound down. Conversations alternate speakers through
 * isFirstSpeakerRound, while monologues read only the first queue. When the count reaches zero the
 * form closes and the caller's OnCloseAction runs. OnClose resets the queues, counters and
 * overlays, so a reused form starts from its defaults.
 */
using GameFramework.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    /// <summary>
    /// Carries the dialogue row id and a callback that runs after the final click; the callback may
    /// be null because it is invoked with ?.
    /// </summary>
    public class DialogueFormData : UIBaseData
    {
        private int dialogueId;
        private System.Action onCloseAction;

        public DialogueFormData(int dialogueId, System.Action onCloseAction)
        {
            this.dialogueId = dialogueId;
            this.onCloseAction = onCloseAction;
        }

        public int DialogueId => dialogueId;

        public System.Action OnCloseAction => onCloseAction;
    }

    public class DialogueForm : UGuiForm
    {
        public Image NurseImg;
        public Text SpeakerText;
        public Text DialogueText;
        public Button NestBtn;
        public Image Bg;
        public Image FirstTimeEnter;
        public Image[] BossImgArr;
        public Image[] NpcImgArr;
        private Queue<string> firstSpeakerWordQueue = new Queue<string>();
        private Queue<string> secondSpeakerWordQueue = new Queue<string>();
        private DialogueFormData m_DialogueFormData;

        private DRDialogue m_DrDialogueInfo;

        private bool isFirstSpeakerRound = true;

        private bool isSoliloquy;

        private int totleRound;              /// 总的对话轮数

        private Image FirstSpeakerImage;
        private Image SecondSpeakerImage;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // When this form is initialized, the UIInit form instance at this scene path is hidden
            // if it is active.
            GameObject go = GameObject.Find("UI/UI Form Instances/UIInit");
            if (go.activeInHierarchy == true)
            {
                go.SetActive(false);
            }
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // This is a direct cast, so userData of another type throws InvalidCastException here
            // rather than yielding null.
            m_DialogueFormData = (DialogueFormData)userData;
            // This must run first, because it loads m_DrDialogueInfo and fills the queues that
            // every branch below reads.
            SetDialogueStrList(m_DialogueFormData.DialogueId);

            /// 是否第一次进入(完成特定任务)
            if (m_DrDialogueInfo.IsFirstTimeEnter)
            {
                FirstTimeEnter.gameObject.SetActive(true);
            }
            else
            {
                FirstTimeEnter.gameObject.SetActive(false);
            }

            /// 也许没背景
            if (!m_DrDialogueInfo.IsNeedBg)
            {
                Bg.gameObject.SetActive(false);
            }

            // There are three cases. A monologue without a head image goes through Soliloquy. A
            // monologue with a head image and a normal conversation both start with
            // FirstSpeakerRound. In every case the first line is shown here without counting a
            // round.
            if (m_DrDialogueInfo.IsSoliloquy)
            {
                /// 无人物头像,npc的独白(男人独白)
                if (!m_DrDialogueInfo.IsNeedHeadImg)              
                {
                    Soliloquy();
                }
                else
                {
                    /// 护士独白
                    FirstSpeakerRound();
                }
            }
            else 
            {
                /// 多人对话
                FirstSpeakerRound();
            }

            /// 点击下一个
            NestBtn.AddClickListener(OnNestBtnClick, true);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            NestBtn.onClick.RemoveAllListeners();
            firstSpeakerWordQueue.Clear();
            secondSpeakerWordQueue.Clear();
            isFirstSpeakerRound = true;
            totleRound = 0;

            Bg.gameObject.SetActive(true);
            SpeakerText.gameObject.SetActive(true);
            FirstTimeEnter.gameObject.SetActive(false);
        }

        private void OnNestBtnClick()
        {
            ///独白
            if (m_DrDialogueInfo.IsSoliloquy)
            {
                // Headed monologues reuse FirstSpeakerRound, which flips isFirstSpeakerRound, but
                // this branch never reads that flag.
                if (m_DrDialogueInfo.IsNeedHeadImg)
                {
                    FirstSpeakerRound();
                }
                else
                {
                    Soliloquy();
                }
            }
            else if (isFirstSpeakerRound)
            {
                /// 多人
                FirstSpeakerRound();
            }
            else
            {
                SecondSpeakerRound();
            }
            totleRound--;
            if (totleRound <= 0)
            {
                GameEntry.UI.CloseUIForm(UIForm);
                // OnClose does not clear m_DialogueFormData, so OnCloseAction can still be read
                // after the close request.
                m_DialogueFormData.OnCloseAction?.Invoke();
            }
        }

        private DRDialogue GetDRDialogueInfo(int id)
        {
            return GameEntry.DataTable.GetDataTable<DRDialogue>().GetDataRow(id);
        }

        private void SetDialogueStrList(int id)
        {
            // Every boss, NPC and nurse image is hidden first, so images left on by an earlier
            // dialogue do not stay visible; GetHeadImg then turns on the boss or NPC image it
            // picks.
            HideBossImg();
            NurseImg.gameObject.SetActive(false);
            HideNpcImg();

            m_DrDialogueInfo = GetDRDialogueInfo(id);
            SecondSpeakerImage = GetHeadImg(m_DrDialogueInfo.SecondSpeakerImgStr);
            FirstSpeakerImage = GetHeadImg(m_DrDialogueInfo.FirstSpeakerImgStr);

            // Both columns are read at the same index up to FirstSpeakerWordCount, so the second
            // column is never read beyond that count. Cells equal to "0" or empty are skipped and
            // add no line or round.
            for (int i = 0; i < m_DrDialogueInfo.FirstSpeakerWordCount; i++)
            {
                string firstWord = m_DrDialogueInfo.GetFirstSpeakerWordAt(i);
                if(firstWord != "0" && firstWord != "")
                {
                    firstSpeakerWordQueue.Enqueue(firstWord);
                }

                string secondWord = m_DrDialogueInfo.GetSecondSpeakerWordAt(i);
                if (secondWord != "0" && secondWord != "")
                {
                    secondSpeakerWordQueue.Enqueue(secondWord);
                }
            }

            /// 无人物背景
            if (m_DrDialogueInfo.IsNeedHeadImg)
            {
                if (m_DrDialogueInfo.IsSoliloquy)
                {
                    // For a monologue with a head image the nurse image is switched on here,
                    // because GetHeadImg returns NurseImg without activating it.
                    NurseImg.gameObject.SetActive(true);

                    SecondSpeakerImage = GetHeadImg(m_DrDialogueInfo.SecondSpeakerImgStr);
                    FirstSpeakerImage = GetHeadImg(m_DrDialogueInfo.FirstSpeakerImgStr);
                }
            }


            // The number of clicks before closing equals all queued lines of both speakers; for
            // example, 3 + 2 gives 5.
            totleRound = firstSpeakerWordQueue.Count + secondSpeakerWordQueue.Count; 
        }

        /// 设置头像
        private Image GetHeadImg(string headImgStr)
        {
            // Enum.Parse throws an ArgumentException when the string names no DialogueHeadImgType
            // member, and the match is case-sensitive.
            DialogueHeadImgType headType = (DialogueHeadImgType)System.Enum.Parse(typeof(DialogueHeadImgType), headImgStr);
            Image headImg = null;

            switch (headType)
            {
                case DialogueHeadImgType.Nurse:
                    headImg = NurseImg;
                    break;
                case DialogueHeadImgType.Boss:
                    // The boss image is chosen by Level.Process counted from one, so Process 1
                    // picks BossImgArr[0]; a Process of 0 or one beyond the array length throws.
                    BossImgArr[GameEntry.Level.Process - 1].gameObject.SetActive(true);
                    headImg = BossImgArr[GameEntry.Level.Process - 1];
                    break;
                case DialogueHeadImgType.NPC:
                    // NPC images follow CurProcess values 1 to 5, which map to NpcImgArr[0] to
                    // NpcImgArr[4]; any other value leaves headImg null.
                    switch (GameEntry.Level.CurProcess)
                    {
                        case 1:
                            NpcImgArr[0].gameObject.SetActive(true);
                            headImg = NpcImgArr[0];
                            break;
                        case 2:
                            NpcImgArr[1].gameObject.SetActive(true);
                            headImg = NpcImgArr[1];
                            break;
                        case 3:
                            NpcImgArr[2].gameObject.SetActive(true);
                            headImg = NpcImgArr[2];
                            break;
                        case 4:
                            NpcImgArr[3].gameObject.SetActive(true);
                            headImg = NpcImgArr[3];
                            break;
                        case 5:
                            NpcImgArr[4].gameObject.SetActive(true);
                            headImg = NpcImgArr[4];
                            break;
                    }
                    break;
            }


            return headImg;
        }


        /// <summary>
        /// 无人物独白
        /// </summary>
        private void Soliloquy()
        {
            // Returning on an empty queue leaves the previous line on screen.
            if (firstSpeakerWordQueue.Count <= 0)
            {
                return;
            }
            /// 左为Boss 右为护士
            FirstSpeakerImage.gameObject.SetActive(true);
            SecondSpeakerImage.gameObject.SetActive(false);
            SpeakerText.gameObject.SetActive(false);
            DialogueText.text = firstSpeakerWordQueue.Dequeue();
        }

        /// <summary>
        /// 第一个人说话
        /// </summary>
        private void FirstSpeakerRound()
        {
            // An empty queue returns before the turn flag flips, so the next click still tries the
            // first speaker.
            if (firstSpeakerWordQueue.Count <= 0)
            {
                return;
            }
            SecondSpeakerImage.gameObject.SetActive(false);
            FirstSpeakerImage.gameObject.SetActive(true);
            SpeakerText.text = m_DrDialogueInfo.FirstSpeakerName;
            DialogueText.text = firstSpeakerWordQueue.Dequeue();

            /// 接下来是第二个人的回合
            isFirstSpeakerRound = false;

            /// 根据关卡显示不同的人物
            if (m_DialogueFormData.DialogueId == 3)
            {
                switch (GameEntry.Level.CurProcess)
                {
                    case 1:
                        SpeakerText.text = "[成功男士—Gates]";
                        break;
                    case 2:
                        SpeakerText.text = "[空姐—Bella]";
                        break;
                    case 3:
                        SpeakerText.text = "[嘻哈男孩—George]";
                        break;
                    case 4:
                        SpeakerText.text = "[公园老头—Martin]";
                        break;
                    case 5:
                        SpeakerText.text = "[中国大厨—Lin]";
                        break;
                }
            }
        }

        /// <summary>
        /// 第二个人说话
        /// </summary>
        private void SecondSpeakerRound()
        {
            // An empty second queue hands the turn to the first speaker, whose lines may remain.
            if (secondSpeakerWordQueue.Count <= 0)
            {
                FirstSpeakerRound();
                return;
            }
            FirstSpeakerImage.gameObject.SetActive(false);
            SecondSpeakerImage.gameObject.SetActive(true);
            SpeakerText.text = m_DrDialogueInfo.SecondSpeakerName;
            DialogueText.text = secondSpeakerWordQueue.Dequeue();  
            isFirstSpeakerRound = true;
        }

        /// <summary>
        /// 去除boss图片
        /// </summary>
        private void HideBossImg()
        {
            foreach (Image image in BossImgArr)
            {
                image.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 去除NPC图片
        /// </summary>
        private void HideNpcImg()
        {
            foreach (Image image in NpcImgArr)
            {
                image.gameObject.SetActive(false);
            }
        }
    }
}
