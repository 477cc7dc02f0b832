// The project's own start: inits the ads (consent first), then starts the procedures.
using UnityEngine;

namespace DalviRia
{
    public class ProcedureInit : MonoBehaviour
    {
        public void Enter()
        {
            ADSDK.Instance().Init(StartProcedures);
        }

        private void StartProcedures()
        {
            GameEntry.Procedure.StartProcedures(typeof(ProcedureCheckVersion),
                new ProcedureCheckVersion(),
                new ProcedureHotfix(),
                new ProcedurePreload(),
                new ProcedureMain(),
                new ProcedureChange(),
                new ProcedureChangeScene(),
                new ProcedureGame());
        }
    }
}
