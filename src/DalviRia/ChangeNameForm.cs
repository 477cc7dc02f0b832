/*
 * Runs a nickname dialog: opening shows the current user name, and the close button saves any
 * non-empty input as the new name, broadcasts "ChangeName" and closes the form. The click listener
 * is added on each open and removed on each close, and the input is cleared on close, so the next
 * open starts with an empty box.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;


namespace DalviRia
{
    public class ChangeNameForm : UGuiForm
    {
        public Text CurrentNameText;
        public InputField NameInputField;
        public Button CloseBtn;

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CloseBtn.AddClickListener(OnCloseBtnClick);
            CurrentNameText.text = string.Format("当前昵称:{0}", GameEntry.UserInfo.UserName);
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            CloseBtn.onClick.RemoveAllListeners();
            NameInputField.text = "";

        }

        private void OnCloseBtnClick()
        {
            if (NameInputField.text != "")
            {
                GameEntry.UserInfo.UserName=NameInputField.text;
                GameEntry.SimpleEvent.SendMsg("ChangeName");
            }
            GameEntry.UI.CloseUIForm(UIForm);
        }
    }
}
