// Working replacement of UnityGameFramework's ProcedureComponent and SettingComponent: written from
// the callers, not from the framework's sources. Procedures start with StartProcedures and the
// current one is updated every frame; settings live in PlayerPrefs, objects as JSON.
using System;
using GameFramework;
using GameFramework.Fsm;
using GameFramework.Procedure;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed partial class ProcedureComponent : GameFrameworkComponent, IProcedureManager
    {
        private Fsm<IProcedureManager> m_ProcedureFsm;

        public ProcedureBase CurrentProcedure
        {
            get
            {
                // Null before StartProcedures, while the framework's procedure manager throws when
                // it has not been initialized.
                return m_ProcedureFsm == null ? null : (ProcedureBase)m_ProcedureFsm.CurrentState;
            }
        }

        /// <summary>
        /// Builds the procedure state machine (OnInit of every procedure) and enters the entrance.
        /// </summary>
        public void StartProcedures(Type entranceProcedureType, params ProcedureBase[] procedures)
        {
            // The framework builds the procedures itself from the types set in the inspector and
            // enters the entrance procedure on its own, while here nothing runs until a caller
            // passes the instances.
            m_ProcedureFsm = new Fsm<IProcedureManager>(procedures);
            m_ProcedureFsm.Start(entranceProcedureType);
        }

        private void Update()
        {
            if (m_ProcedureFsm != null)
            {
                m_ProcedureFsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }
    }

    public sealed partial class SettingComponent : GameFrameworkComponent
    {
        public bool GetBool(string settingName, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(settingName, defaultValue ? 1 : 0) != 0;
        }

        public void SetBool(string settingName, bool value)
        {
            PlayerPrefs.SetInt(settingName, value ? 1 : 0);
        }

        public int GetInt(string settingName, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(settingName, defaultValue);
        }

        public void SetInt(string settingName, int value)
        {
            PlayerPrefs.SetInt(settingName, value);
        }

        public float GetFloat(string settingName, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(settingName, defaultValue);
        }

        public void SetFloat(string settingName, float value)
        {
            PlayerPrefs.SetFloat(settingName, value);
        }

        public string GetString(string settingName, string defaultValue = "")
        {
            return PlayerPrefs.GetString(settingName, defaultValue);
        }

        public void SetString(string settingName, string value)
        {
            PlayerPrefs.SetString(settingName, value);
        }

        public T GetObject<T>(string settingName, T defaultObj = default(T))
        {
            string json = PlayerPrefs.GetString(settingName, null);
            return string.IsNullOrEmpty(json) ? defaultObj : Utility.Json.ToObject<T>(json);
        }

        public void SetObject<T>(string settingName, T obj)
        {
            PlayerPrefs.SetString(settingName, Utility.Json.ToJson(obj));
        }
    }
}
