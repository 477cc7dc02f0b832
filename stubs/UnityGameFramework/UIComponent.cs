// Working replacement of UnityGameFramework's UIComponent, UIForm, UIFormLogic, UIGroupHelperBase and
// GameFramework's IUIGroup/IUIForm: written from the callers, not from the framework's sources.
// Forms open by bare name ("ShopForm" -> "Assets/GameMain/Res/UI/ShopForm.prefab") in the one UI
// group; a closed form is kept and reused by the next open of the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameFramework.UI
{
    public partial interface IUIForm
    {
    }

    public partial interface IUIGroup
    {
        bool HasUIForm(string uiFormAssetName);

        IUIForm GetUIForm(string uiFormAssetName);
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract partial class UIGroupHelperBase : MonoBehaviour
    {
        public abstract void SetDepth(int depth);
    }

    /// <summary>
    /// The form on a UI form instance; its logic is the instance's UIFormLogic.
    /// </summary>
    public sealed partial class UIForm : MonoBehaviour, IUIForm
    {
        internal bool m_Paused;
        internal bool m_Covered;
        internal UIComponent.UIGroup m_Group;

        public int SerialId { get; internal set; }

        public string UIFormAssetName { get; internal set; }

        public int DepthInUIGroup { get; internal set; }

        public bool PauseCoveredUIForm { get; internal set; }

        public UIFormLogic Logic { get; internal set; }

        // covered (OnCover) unless it already is
        internal void Cover()
        {
            if (!m_Covered)
            {
                m_Covered = true;
                Logic.OnCover();
            }
        }

        // paused (OnPause) unless it already is
        internal void Pause()
        {
            if (!m_Paused)
            {
                m_Paused = true;
                Logic.OnPause();
            }
        }
    }

    public abstract partial class UIFormLogic : MonoBehaviour
    {
        private Transform m_CachedTransform;

        public UIForm UIForm { get; internal set; }

        public Transform CachedTransform
        {
            get
            {
                return m_CachedTransform;
            }
        }

        public virtual void OnInit(object userData)
        {
            if (m_CachedTransform == null)
            {
                m_CachedTransform = transform;
            }
        }

        public virtual void OnOpen(object userData)
        {
            InternalSetVisible(true);
        }

        public virtual void OnClose(bool isShutdown, object userData)
        {
            InternalSetVisible(false);
        }

        public virtual void OnPause()
        {
            InternalSetVisible(false);
        }

        public virtual void OnResume()
        {
            InternalSetVisible(true);
        }

        public virtual void OnCover()
        {
        }

        public virtual void OnReveal()
        {
        }

        public virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        public virtual void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
        }

        protected virtual void InternalSetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public sealed partial class UIComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Forms of one group, the top one first.
        /// </summary>
        internal sealed partial class UIGroup : IUIGroup
        {
            public readonly List<UIForm> Forms = new List<UIForm>();

            public string Name { get; set; }

            public Transform Root { get; set; }

            public bool HasUIForm(string uiFormAssetName)
            {
                return GetUIForm(uiFormAssetName) != null;
            }

            public IUIForm GetUIForm(string uiFormAssetName)
            {
                return Forms.Find(f => f.UIFormAssetName == uiFormAssetName);
            }

            /// <summary>
            /// Depths counted from the bottom; forms under a pausing form are paused, all but the
            /// top one are covered.
            /// </summary>
            public void Refresh()
            {
                bool pause = false;
                bool cover = false;
                int depth = Forms.Count;
                foreach (UIForm uiForm in Forms.ToArray())
                {
                    if (uiForm.m_Group != this)
                    {
                        continue;
                    }

                    if (uiForm.DepthInUIGroup != depth)
                    {
                        uiForm.DepthInUIGroup = depth;
                        uiForm.Logic.OnDepthChanged(0, depth);
                    }

                    depth--;
                    if (pause)
                    {
                        uiForm.Cover();
                        uiForm.Pause();
                        continue;
                    }

                    if (uiForm.m_Paused)
                    {
                        uiForm.m_Paused = false;
                        uiForm.Logic.OnResume();
                    }

                    pause = uiForm.PauseCoveredUIForm;
                    if (cover)
                    {
                        uiForm.Cover();
                    }
                    else
                    {
                        if (uiForm.m_Covered)
                        {
                            uiForm.m_Covered = false;
                            uiForm.Logic.OnReveal();
                        }

                        cover = true;
                    }
                }
            }
        }

        private sealed class OpenRequest
        {
            public int SerialId;
            public string AssetName;
            public bool PauseCoveredUIForm;
            public object UserData;
            public int Frame;
        }

        private static readonly Dictionary<string, Type> s_LogicTypes = new Dictionary<string, Type>();

        [SerializeField]
        private Transform m_InstanceRoot = null;

        private List<UIGroup> m_Groups;
        private readonly List<OpenRequest> m_Loading = new List<OpenRequest>();
        private readonly List<UIForm> m_FreeForms = new List<UIForm>();
        private int m_Serial;

        public Transform InstanceRoot
        {
            get
            {
                if (m_InstanceRoot == null)
                {
                    m_InstanceRoot = new GameObject("UI Form Instances", typeof(RectTransform)).transform;
                    m_InstanceRoot.SetParent(transform);
                }

                return m_InstanceRoot;
            }
            set
            {
                m_InstanceRoot = value;
            }
        }

        /// <summary>
        /// The scale the map's spine buttons take: 1, the screen the views are made for.
        /// </summary>
        public float SpineScale
        {
            get
            {
                return 1f;
            }
        }

        public int OpenUIForm(string uiFormAssetName, object userData)
        {
            return OpenUIForm(uiFormAssetName, 0, false, userData);
        }

        public int OpenUIForm(string uiFormAssetName, bool pauseCoveredUIForm)
        {
            return OpenUIForm(uiFormAssetName, 0, pauseCoveredUIForm, null);
        }

        /// <summary>
        /// Opens a form at once when a closed one of the asset is kept, else on a later frame.
        /// </summary>
        public int OpenUIForm(string uiFormAssetName, int priority, bool pauseCoveredUIForm, object userData)
        {
            string assetName = GetAssetName(uiFormAssetName);
            int serialId = ++m_Serial;
            UIForm uiForm = SpawnFree(assetName);
            if (uiForm != null)
            {
                InternalOpenUIForm(uiForm, serialId, pauseCoveredUIForm, userData, false);
                return serialId;
            }

            // The priority is ignored, and the prefab is read from AssetFiles on a later frame
            // instead of through the resource manager.
            OpenRequest request = new OpenRequest();
            request.SerialId = serialId;
            request.AssetName = assetName;
            request.PauseCoveredUIForm = pauseCoveredUIForm;
            request.UserData = userData;
            request.Frame = Time.frameCount;
            m_Loading.Add(request);
            return serialId;
        }

        public UIForm OpenUIFormSynchronous(string uiFormAssetName, object userData = null)
        {
            bool isNewInstance;
            UIForm uiForm = SpawnOrCreate(GetAssetName(uiFormAssetName), out isNewInstance);
            if (uiForm != null)
            {
                InternalOpenUIForm(uiForm, ++m_Serial, false, userData, isNewInstance);
            }

            return uiForm;
        }

        public void CloseUIForm(int serialId)
        {
            if (m_Loading.RemoveAll(r => r.SerialId == serialId) > 0)
            {
                return;
            }

            UIForm uiForm = GetUIForm(serialId);
            if (uiForm == null)
            {
                // The framework throws when no open form has the serial id, while here it is only
                // logged.
                Log.Warning("Can not find UI form '{0}'.", serialId);
                return;
            }

            CloseUIForm(uiForm);
        }

        public void CloseUIForm(UIForm uiForm)
        {
            CloseUIForm(uiForm, null);
        }

        public void CloseUIForm(UIForm uiForm, object userData)
        {
            if (uiForm == null || uiForm.m_Group == null)
            {
                // A null form or one not in a group is only logged here, while the framework
                // throws for both.
                Log.Warning("UI form is not open.");
                return;
            }

            UIGroup group = uiForm.m_Group;
            uiForm.Cover();
            uiForm.Pause();
            group.Forms.Remove(uiForm);
            uiForm.m_Group = null;
            m_FreeForms.Add(uiForm);
            // No close-complete event follows, unlike the framework.
            uiForm.Logic.OnClose(false, userData);
            group.Refresh();
        }

        public void CloseAllLoadedUIForms()
        {
            foreach (UIForm uiForm in GetAllLoadedUIForms())
            {
                if (uiForm.m_Group != null)
                {
                    CloseUIForm(uiForm);
                }
            }
        }

        public void CloseAllLoadingUIForms()
        {
            m_Loading.Clear();
        }

        public bool HasUIForm(string uiFormAssetName)
        {
            return GetUIForm(uiFormAssetName) != null;
        }

        public UIForm GetUIForm(string uiFormAssetName)
        {
            string assetName = GetAssetName(uiFormAssetName);
            foreach (UIGroup group in Groups)
            {
                IUIForm uiForm = group.GetUIForm(assetName);
                if (uiForm != null)
                {
                    return (UIForm)uiForm;
                }
            }

            return null;
        }

        public UIForm GetUIForm(int serialId)
        {
            foreach (UIGroup group in Groups)
            {
                UIForm uiForm = group.Forms.Find(f => f.SerialId == serialId);
                if (uiForm != null)
                {
                    return uiForm;
                }
            }

            return null;
        }

        /// <summary>
        /// The open forms, the top one first.
        /// </summary>
        public UIForm[] GetAllLoadedUIForms()
        {
            List<UIForm> uiForms = new List<UIForm>();
            foreach (UIGroup group in Groups)
            {
                uiForms.AddRange(group.Forms);
            }

            return uiForms.ToArray();
        }

        public bool IsLoadingUIForm(string uiFormAssetName)
        {
            string assetName = GetAssetName(uiFormAssetName);
            return m_Loading.Exists(r => r.AssetName == assetName);
        }

        public IUIGroup GetUIGroup(string uiGroupName)
        {
            return Groups.Find(g => g.Name == uiGroupName);
        }

        private List<UIGroup> Groups
        {
            get
            {
                if (m_Groups == null)
                {
                    CreateUIGroups();
                }

                return m_Groups;
            }
        }

        /// <summary>
        /// The one group the game has (nothing sets others up): "Default", depth 0, with the
        /// project's group helper.
        /// </summary>
        private void CreateUIGroups()
        {
            GameObject root = new GameObject("UI Group - Default", typeof(RectTransform));
            root.transform.SetParent(InstanceRoot);
            root.transform.localScale = Vector3.one;
            UIGroup group = new UIGroup();
            group.Name = "Default";
            group.Root = root.transform;
            m_Groups = new List<UIGroup> { group };
            // The framework creates each group and its helper from the groups and helper type set
            // in the inspector, while here the one group gets a helper only when a loaded type has
            // that fixed name.
            Type helperType = FindType(t => t.FullName == "DalviRia.UGuiGroupHelper" && typeof(UIGroupHelperBase).IsAssignableFrom(t));
            if (helperType != null)
            {
                ((UIGroupHelperBase)root.AddComponent(helperType)).SetDepth(0);
            }
        }

        private static string GetAssetName(string uiFormAssetName)
        {
            return uiFormAssetName.StartsWith("Assets/") ? uiFormAssetName : Utility.Text.Format("Assets/GameMain/Res/UI/{0}.prefab", uiFormAssetName);
        }

        private UIForm SpawnFree(string assetName)
        {
            m_FreeForms.RemoveAll(f => f == null);
            UIForm uiForm = m_FreeForms.Find(f => f.UIFormAssetName == assetName);
            if (uiForm != null)
            {
                m_FreeForms.Remove(uiForm);
            }

            return uiForm;
        }

        // a kept form of the asset, else a new instance (null when it cannot be made)
        private UIForm SpawnOrCreate(string assetName, out bool isNewInstance)
        {
            UIForm uiForm = SpawnFree(assetName);
            isNewInstance = uiForm == null;
            return isNewInstance ? CreateUIForm(assetName) : uiForm;
        }

        /// <summary>
        /// A new instance of the prefab; its logic is its UIFormLogic or, if it has none, the type
        /// named as the file.
        /// </summary>
        private UIForm CreateUIForm(string assetName)
        {
            GameObject asset = AssetFiles.Load(assetName, typeof(GameObject)) as GameObject;
            if (asset == null)
            {
                Log.Error("Can not load UI form '{0}'.", assetName);
                return null;
            }

            GameObject instance = (GameObject)Object.Instantiate(asset);
            instance.transform.SetParent(Groups[0].Root);
            instance.transform.localScale = Vector3.one;
            UIFormLogic[] logics = instance.GetComponents<UIFormLogic>();
            UIFormLogic logic = logics.Length > 0 ? logics[0] : null;
            // The framework's form logs an error and stops when the prefab has no logic, while
            // here a type named as the file is added instead.
            if (logic == null)
            {
                string name = Path.GetFileNameWithoutExtension(assetName);
                Type logicType;
                if (!s_LogicTypes.TryGetValue(name, out logicType))
                {
                    logicType = FindType(t => t.Name == name && !t.IsAbstract && typeof(UIFormLogic).IsAssignableFrom(t));
                    s_LogicTypes.Add(name, logicType);
                }

                if (logicType == null)
                {
                    Log.Error("UI form '{0}' can not get UI form logic.", assetName);
                    Destroy(instance);
                    return null;
                }

                logic = (UIFormLogic)instance.AddComponent(logicType);
            }

            UIForm uiForm = instance.AddComponent<UIForm>();
            uiForm.UIFormAssetName = assetName;
            uiForm.Logic = logic;
            logic.UIForm = uiForm;
            return uiForm;
        }

        /// <summary>
        /// OnInit (a new instance only), into the group on top, OnOpen, the group refreshed, and the
        /// success event fired.
        /// </summary>
        private void InternalOpenUIForm(UIForm uiForm, int serialId, bool pauseCoveredUIForm, object userData, bool isNewInstance)
        {
            UIGroup group = Groups[0];
            uiForm.SerialId = serialId;
            uiForm.PauseCoveredUIForm = pauseCoveredUIForm;
            uiForm.m_Paused = true;
            uiForm.m_Covered = true;
            uiForm.m_Group = group;
            if (isNewInstance)
            {
                uiForm.Logic.OnInit(userData);
            }

            group.Forms.Insert(0, uiForm);
            uiForm.Logic.OnOpen(userData);
            group.Refresh();
            EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
            if (eventComponent != null)
            {
                // The framework's success event also carries the open's duration and user data,
                // which this one does not.
                eventComponent.Fire(this, new OpenUIFormSuccessEventArgs(uiForm));
            }
        }

        private static Type FindType(Predicate<Type> match)
        {
            foreach (Type type in ViewFile.LoadedTypes())
            {
                if (match(type))
                {
                    return type;
                }
            }

            return null;
        }

        private void Update()
        {
            List<OpenRequest> due = m_Loading.FindAll(r => r.Frame < Time.frameCount);
            m_Loading.RemoveAll(r => r.Frame < Time.frameCount);
            foreach (OpenRequest request in due)
            {
                try
                {
                    bool isNewInstance;
                    UIForm uiForm = SpawnOrCreate(request.AssetName, out isNewInstance);
                    // When the prefab cannot be made, the request ends with only the error logged
                    // by CreateUIForm, and no failure event is fired as the framework would.
                    if (uiForm != null)
                    {
                        InternalOpenUIForm(uiForm, request.SerialId, request.PauseCoveredUIForm, request.UserData, isNewInstance);
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            foreach (UIGroup group in Groups)
            {
                foreach (UIForm uiForm in group.Forms.ToArray())
                {
                    if (uiForm.m_Paused)
                    {
                        break;
                    }

                    if (uiForm.m_Group != group)
                    {
                        continue;
                    }

                    try
                    {
                        uiForm.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }
    }
}
