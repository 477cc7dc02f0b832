/*
 * Shows a confirm dialog whose buttons depend on a ChoseTipData. OnOpen copies its texts into the
 * labels, turns the middle, left, right and close buttons on or off by Type, shows or hides the
 * title and wires each button. Every button handler runs its callback from the data and then
 * closes the form, and OnClose strips the runtime listeners again. Through the base UGuiForm the
 * same data object also carries a background texture, which is cleared when the form closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    /// <summary>
    /// 选项弹框
    /// </summary>
    public enum ChoseTipType
    {
        /// <summary>
        /// 确定按钮
        /// </summary>
        OK = 0,
        /// <summary>
        /// 确定按钮，有关闭按钮
        /// </summary>
        OKClose,
        /// <summary>
        /// 是否按钮形式
        /// </summary>
        YesNo,
        /// <summary>
        /// 是否按钮，有关闭按钮
        /// </summary>
        YesNoClose
    }

    /// <summary>
    /// Payload for ChoseTipForm. Type defaults to OK because that is the enum's zero value, and the
    /// title is shown unless isNeedTitle is set to false.
    /// </summary>
    public class ChoseTipData : UIBaseData
    {
        public ChoseTipType Type;
        /// <summary>
        /// Lfunc runs from the left button, Mfunc from the middle one, and Rfunc then R2func from
        /// the right one; any of them may be null.
        /// </summary>
        public System.Action Lfunc;
        public System.Action Mfunc;
        public System.Action Rfunc;
        public System.Action<string> R2func;
        public bool isNeedTitle = true;

        public string Content = "";
        public string Rcontent = "";
        public string Lcontent = "";
        /// <summary>
        /// Str is the argument handed to R2func when the right button is clicked.
        /// </summary>
        public string Str = "";
    }

    /// <summary>
    /// 弹窗界面，主要使用于弹窗类型页面的操作
    /// </summary>
    class ChoseTipForm : UGuiForm
    {
        /// <summary>
        /// 值
        /// </summary>
        ChoseTipData data;
        public Text tipLabel;
        public Text rightText;
        public Text leftText;
        public GameObject rightBtn;
        public GameObject midBtn;
        public GameObject leftBtn;
        public GameObject closeBtn;
        public GameObject titleGo;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a ChoseTipData, since data is read below without a null check.
            data = userData as ChoseTipData;
            tipLabel.text = data.Content;
            rightText.text = data.Rcontent;
            leftText.text = data.Lcontent;
            // A Type outside the four cases matches nothing, so every button keeps the active
            // state it had before.
            switch (data.Type)
            {
                case ChoseTipType.OK:
                    midBtn.SetActive(true);
                    rightBtn.SetActive(false);
                    leftBtn.SetActive(false);
                    closeBtn.SetActive(false);
                    break;
                case ChoseTipType.OKClose:
                    closeBtn.SetActive(true);
                    midBtn.SetActive(true);
                    rightBtn.SetActive(false);
                    leftBtn.SetActive(false);
                    break;
                case ChoseTipType.YesNo:
                    rightBtn.SetActive(true);
                    leftBtn.SetActive(true);
                    closeBtn.SetActive(false);
                    midBtn.SetActive(false);
                    break;
                case ChoseTipType.YesNoClose:
                    rightBtn.SetActive(true);
                    leftBtn.SetActive(true);
                    closeBtn.SetActive(true);
                    midBtn.SetActive(false);
                    break;
            }
            // The false argument skips the shrink animation, so the click sound and handler run at
            // once; the close button is wired even when it is hidden.
            rightBtn.GetComponent<Button>().AddClickListener(RightBtn,false);
            leftBtn.GetComponent<Button>().AddClickListener(LeftBtn,false);
            midBtn.GetComponent<Button>().AddClickListener(MidBtn,false);
            closeBtn.GetComponent<Button>().AddClickListener(CloseForm,false);

            if (data.isNeedTitle)
            {
                titleGo.SetActive(true);
            }
            else 
            {
                titleGo.SetActive(false);
            }
        }
        
        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            // Clears the runtime listeners wired in OnOpen; the next OnOpen wires fresh ones.
            rightBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            leftBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            midBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            closeBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            
        }

       
        /// <summary>
        /// 点击右边方法
        /// </summary>
        void RightBtn()
        {
            // If both right-side callbacks are set, both run: Rfunc first, then R2func with Str.
            data?.Rfunc?.Invoke();
            data?.R2func?.Invoke(data.Str);

            // Each handler closes the form only after its callback returns, so a callback that
            // opens another dialog does so while this one is still open.
            CloseForm();
        }

        /// <summary>
        /// 点击左边方法
        /// </summary>
        void LeftBtn()
        {
            data?.Lfunc?.Invoke();
            CloseForm();
        }

        /// <summary>
        /// 点击中间方法
        /// </summary>
        void MidBtn()
        {
            data?.Mfunc?.Invoke();
            CloseForm();
        }
        /// <summary>
        /// 关闭当前界面
        /// </summary>
        void CloseForm()
        {
            GameEntry.UI.CloseUIForm(UIForm);
        }
    }
}
