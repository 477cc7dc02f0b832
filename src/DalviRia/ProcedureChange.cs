/*
 * Transition procedure between game states. On entry it stops the music, closes every loading and
 * loaded UI form, hides every loading and loaded entity, and resets the game speed. On the next
 * update it moves the state machine to ProcedureMain or ProcedureGame according to
 * Constant.ProcedureData.ProdedureId. An id of 1 also shows the loading form on entry so it covers
 * the teardown. The id must be set before changing to this procedure; ProcedureGame sets it to 0
 * first.
 */
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityGameFramework.Runtime;
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    //过渡场景
    class ProcedureChange : ProcedureBase
    {
        public override void OnInit(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnInit(procedureOwner);
            // The loading form is found once by its scene hierarchy path, so that object must
            // exist when the procedure is initialised; OnEnter reuses the stored reference.
            loadForm = GameObject.Find("UI/UI Form Instances/LoadForm").GetComponent<LoadForm>();
            
        }

        public override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // Id 0 returns to the main procedure without the loading form, 1 shows the form, and
            // any other value is logged as an error.
            if (Constant.ProcedureData.ProdedureId!=0)
            {
                if (Constant.ProcedureData.ProdedureId==1)
                {
                    loadForm.gameObject.SetActive(true);
                }
                else
                {
                    Log.Error("ProcedureId设置的不正确");
                }
            }
            
            //停止音乐
            GameEntry.Sound.StopMusic();
            //卸载界面
            GameEntry.UI.CloseAllLoadingUIForms();
            GameEntry.UI.CloseAllLoadedUIForms();
            //卸载实体
            GameEntry.Entity.HideAllLoadingEntities();
            GameEntry.Entity.HideAllLoadedEntities();
            GameEntry.Base.ResetNormalGameSpeed();
        }

        public override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // The switch waits for the first update after entering, so the teardown in OnEnter has
            // already run. For an id other than 0 or 1 the procedure stays here and logs the error
            // on each update.
            if (Constant.ProcedureData.ProdedureId==0)
            {
                ChangeState<ProcedureMain>(procedureOwner);
                return;
            }

            if (Constant.ProcedureData.ProdedureId==1)
            {
               ChangeState<ProcedureGame>(procedureOwner);
                return;
            }
            Log.Error("ProcedureId设置的不正确");
           
        }

        public override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            
            base.OnLeave(procedureOwner, isShutdown);
        }
    }
}
