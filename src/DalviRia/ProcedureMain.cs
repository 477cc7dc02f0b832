// The project's own main-menu procedure: opens the first screen; StartGame goes on to the game.
using GameFramework.Fsm;
using GameFramework.Procedure;

namespace DalviRia
{
    public class ProcedureMain : ProcedureBase
    {
        private bool m_StartGame;

        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // The flag is cleared on entry so that a StartGame from an earlier visit cannot switch
            // procedures straight away.
            m_StartGame = false;
            //第一次进入游戏播放开场
            if (!GameEntry.Setting.GetBool(SettingKey.FirstEndGame))
            {
                // The flag is saved before the form opens, so LaunchUIForm appears only on the
                // very first visit; later visits open MapUIForm once if IsOpenChoseLevelForm was
                // set, and MainForm otherwise.
                GameEntry.Setting.SetBool(SettingKey.FirstEndGame, true);
                GameEntry.UI.OpenUIForm(UIType.LaunchUIForm, false);
            }
            else if (GameDate.IsOpenChoseLevelForm)
            {
                GameDate.IsOpenChoseLevelForm = false;
                GameEntry.UI.OpenUIForm(UIType.MapUIForm, (object)false);
            }
            else
            {
                GameEntry.UI.OpenUIForm(UIType.MainForm, false);
            }
        }

        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // StartGame only sets the flag because ChangeState needs procedureOwner, which is
            // available here; the switch to ProcedureChange happens once, on the next update.
            if (m_StartGame)
            {
                m_StartGame = false;
                ChangeState<ProcedureChange>(procedureOwner);
            }
        }

        /// <summary>
        /// 开始游戏，下一帧切换流程
        /// </summary>
        public void StartGame()
        {
            Constant.ProcedureData.ProdedureId = 1;
            m_StartGame = true;
        }
    }
}
