// Working replacement of UnityGameFramework's EntityComponent, Entity and EntityLogic and
// GameFramework's IEntityGroup: written from the callers, not from the framework's sources. Each
// group keeps its entities; a hidden entity goes back to its group's pool and the next show of the
// same asset in that group reuses it.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Entity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameFramework.Entity
{
    public partial interface IEntityGroup
    {
        string Name { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// The entity on an entity instance; its logic is the component of the type it was shown with.
    /// </summary>
    public sealed partial class Entity : MonoBehaviour
    {
        internal EntityComponent.Group m_Group;
        internal Entity m_Parent;
        internal readonly List<Entity> m_Children = new List<Entity>();
        internal bool m_Shown;

        public int Id { get; internal set; }

        public string EntityAssetName { get; internal set; }

        public EntityLogic Logic { get; internal set; }
    }

    public abstract partial class EntityLogic : MonoBehaviour
    {
        private Transform m_CachedTransform;
        private bool m_Visible;

        public Entity Entity { get; internal set; }

        public Transform CachedTransform
        {
            get
            {
                return m_CachedTransform;
            }
        }

        public bool Visible
        {
            get
            {
                return m_Visible;
            }
            // Every set calls InternalSetVisible, even when the value is unchanged; the
            // framework's setter returns early when the value is unchanged or the entity is not
            // available.
            set
            {
                m_Visible = value;
                InternalSetVisible(value);
            }
        }

        public virtual void OnInit(object userData)
        {
            if (m_CachedTransform == null)
            {
                m_CachedTransform = transform;
            }
        }

        public virtual void OnShow(object userData)
        {
            Visible = true;
        }

        public virtual void OnHide(bool isShutdown, object userData)
        {
            Visible = false;
        }

        public virtual void OnAttached(EntityLogic childEntity, Transform parentTransform, object userData)
        {
        }

        public virtual void OnDetached(EntityLogic childEntity, object userData)
        {
        }

        public virtual void OnAttachTo(EntityLogic parentEntity, Transform parentTransform, object userData)
        {
            CachedTransform.SetParent(parentTransform);
        }

        public virtual void OnDetachFrom(EntityLogic parentEntity, object userData)
        {
            CachedTransform.SetParent(Entity.m_Group.Root);
        }

        public virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }

        protected virtual void InternalSetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public sealed partial class EntityComponent : GameFrameworkComponent
    {
        /// <summary>
        /// An entity group as the inspector holds it: its name and how many instances the game
        /// preloads into it (PreLoadDic).
        /// </summary>
        [Serializable]
        public sealed partial class EntityGroupSetting
        {
            public string Name;
            public int PreLoadCount;
        }

        internal sealed partial class Group : IEntityGroup
        {
            public readonly List<Entity> Instances = new List<Entity>();
            public readonly List<Entity> Free = new List<Entity>();

            public string Name { get; set; }

            public Transform Root { get; set; }
        }

        private sealed class ShowRequest
        {
            public int EntityId;
            public Type LogicType;
            public string AssetName;
            public Group Group;
            public object UserData;
            public bool PreLoad;
            public int Frame;
        }

        public List<EntityGroupSetting> EntityGroups = new List<EntityGroupSetting>();

        private List<Group> m_Groups;
        private readonly Dictionary<string, int> m_PreLoadDic = new Dictionary<string, int>();
        private readonly Dictionary<int, Entity> m_Entities = new Dictionary<int, Entity>();
        private readonly List<Entity> m_EntityList = new List<Entity>();
        private readonly List<ShowRequest> m_Loading = new List<ShowRequest>();

        /// <summary>
        /// Group name -> how many instances the game tops its pool up to.
        /// </summary>
        public Dictionary<string, int> PreLoadDic
        {
            get
            {
                GetGroups();
                return m_PreLoadDic;
            }
        }

        public IEntityGroup[] GetAllEntityGroups()
        {
            return GetGroups().ToArray();
        }

        /// <summary>
        /// How many instances the group holds (shown or in its pool).
        /// </summary>
        public int GetEntityGroupInstancePoolCount(string entityGroupName)
        {
            Group group = GetGroup(entityGroupName);
            group.Instances.RemoveAll(e => e == null);
            return group.Instances.Count;
        }

        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, object userData)
        {
            ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, 0, userData);
        }

        /// <summary>
        /// Shows an entity at once when the group's pool holds one of the asset, else on a later frame.
        /// </summary>
        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority, object userData)
        {
            Group group = CheckShow(entityId, entityLogicType, entityGroupName);
            Entity entity = Spawn(group, entityAssetName);
            if (entity != null)
            {
                InternalShowEntity(entity, entityId, entityLogicType, userData, false);
                return;
            }

            AddRequest(entityId, entityLogicType, entityAssetName, group, userData, false);
        }

        public Entity ShowEntitySynchronous(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, object userData)
        {
            Group group = CheckShow(entityId, entityLogicType, entityGroupName);
            Entity entity = Spawn(group, entityAssetName) ?? CreateEntity(entityAssetName, group);
            if (entity == null)
            {
                return null;
            }

            InternalShowEntity(entity, entityId, entityLogicType, userData, false);
            return entity;
        }

        /// <summary>
        /// Loads a new instance on a later frame and reports it (ShowEntitySuccess) without showing
        /// it; hiding it puts it into the group's pool.
        /// </summary>
        public void PreLoadEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName)
        {
            Group group = CheckShow(entityId, entityLogicType, entityGroupName);
            AddRequest(entityId, entityLogicType, entityAssetName, group, null, true);
        }

        public Entity GetEntity(int entityId)
        {
            Entity entity;
            return m_Entities.TryGetValue(entityId, out entity) ? entity : null;
        }

        public void HideEntity(Entity entity)
        {
            if (entity == null)
            {
                Log.Warning("Entity is invalid.");
                return;
            }

            HideEntity(entity.Id);
        }

        public void HideEntity(int entityId)
        {
            if (m_Loading.RemoveAll(r => r.EntityId == entityId) > 0)
            {
                return;
            }

            Entity entity = GetEntity(entityId);
            if (entity == null)
            {
                // An unknown id only logs a warning here; the framework throws a
                // GameFrameworkException for an entity it can not find.
                Log.Warning("Can not find entity '{0}'.", entityId);
                return;
            }

            InternalHideEntity(entity);
        }

        public void HideAllLoadedEntities()
        {
            foreach (Entity entity in m_EntityList.ToArray())
            {
                if (GetEntity(entity.Id) == entity)
                {
                    InternalHideEntity(entity);
                }
            }
        }

        public void HideAllLoadingEntities()
        {
            m_Loading.Clear();
        }

        public void AttachEntity(int childEntityId, int parentEntityId)
        {
            AttachEntity(childEntityId, parentEntityId, (Transform)null);
        }

        public void AttachEntity(int childEntityId, int parentEntityId, string parentTransformPath)
        {
            Entity parent = GetEntity(parentEntityId);
            if (parent == null)
            {
                Log.Warning("Can not find parent entity '{0}'.", parentEntityId);
                return;
            }

            Transform parentTransform = string.IsNullOrEmpty(parentTransformPath) ? null : parent.Logic.CachedTransform.Find(parentTransformPath);
            if (parentTransform == null && !string.IsNullOrEmpty(parentTransformPath))
            {
                Log.Warning("Can not find transform path '{0}' from parent entity '{1}'.", parentTransformPath, parent.name);
            }

            AttachEntity(childEntityId, parentEntityId, parentTransform);
        }

        public void AttachEntity(int childEntityId, int parentEntityId, Transform parentTransform)
        {
            Entity child = GetEntity(childEntityId);
            Entity parent = GetEntity(parentEntityId);
            if (child == null || parent == null || child == parent)
            {
                // A missing child or parent, or a child equal to its parent, only logs a warning
                // here; the framework throws a GameFrameworkException in these cases.
                Log.Warning("Can not attach entity '{0}' to entity '{1}'.", childEntityId, parentEntityId);
                return;
            }

            if (child.m_Parent != null)
            {
                DetachEntity(childEntityId);
            }

            if (parentTransform == null)
            {
                parentTransform = parent.Logic.CachedTransform;
            }

            child.m_Parent = parent;
            parent.m_Children.Add(child);
            child.Logic.OnAttachTo(parent.Logic, parentTransform, null);
            parent.Logic.OnAttached(child.Logic, parentTransform, null);
        }

        public void DetachEntity(int childEntityId)
        {
            Entity child = GetEntity(childEntityId);
            if (child == null || child.m_Parent == null)
            {
                return;
            }

            Entity parent = child.m_Parent;
            parent.m_Children.Remove(child);
            child.m_Parent = null;
            child.Logic.OnDetachFrom(parent.Logic, null);
            parent.Logic.OnDetached(child.Logic, null);
        }

        private List<Group> GetGroups()
        {
            if (m_Groups != null)
            {
                return m_Groups;
            }

            m_Groups = new List<Group>();
            Transform instanceRoot = new GameObject("Entity Instances").transform;
            instanceRoot.SetParent(transform);
            foreach (EntityGroupSetting setting in EntityGroups)
            {
                Group group = new Group();
                group.Name = setting.Name;
                group.Root = new GameObject(Utility.Text.Format("Entity Group - {0}", setting.Name)).transform;
                group.Root.SetParent(instanceRoot);
                m_Groups.Add(group);
                m_PreLoadDic[setting.Name] = setting.PreLoadCount;
            }

            return m_Groups;
        }

        private Group GetGroup(string entityGroupName)
        {
            Group group = GetGroups().Find(g => g.Name == entityGroupName);
            if (group == null)
            {
                throw new GameFrameworkException(Utility.Text.Format("Entity group '{0}' is not exist.", entityGroupName));
            }

            return group;
        }

        private Group CheckShow(int entityId, Type entityLogicType, string entityGroupName)
        {
            if (entityLogicType == null || !typeof(EntityLogic).IsAssignableFrom(entityLogicType))
            {
                throw new GameFrameworkException("Entity logic type is invalid.");
            }

            if (m_Entities.ContainsKey(entityId) || m_Loading.Exists(r => r.EntityId == entityId))
            {
                throw new GameFrameworkException(Utility.Text.Format("Entity id '{0}' is already exist.", entityId));
            }

            return GetGroup(entityGroupName);
        }

        private void AddRequest(int entityId, Type entityLogicType, string entityAssetName, Group group, object userData, bool preLoad)
        {
            ShowRequest request = new ShowRequest();
            request.EntityId = entityId;
            request.LogicType = entityLogicType;
            request.AssetName = entityAssetName;
            request.Group = group;
            request.UserData = userData;
            request.PreLoad = preLoad;
            request.Frame = Time.frameCount;
            m_Loading.Add(request);
        }

        private static Entity Spawn(Group group, string entityAssetName)
        {
            group.Free.RemoveAll(e => e == null);
            Entity entity = group.Free.Find(e => e.EntityAssetName == entityAssetName);
            if (entity != null)
            {
                group.Free.Remove(entity);
            }

            return entity;
        }

        private static Entity CreateEntity(string entityAssetName, Group group)
        {
            GameObject asset = AssetFiles.Load(entityAssetName, typeof(GameObject)) as GameObject;
            if (asset == null)
            {
                Log.Error("Can not load entity '{0}'.", entityAssetName);
                return null;
            }

            GameObject instance = (GameObject)Object.Instantiate(asset);
            instance.transform.SetParent(group.Root);
            Entity entity = instance.AddComponent<Entity>();
            entity.EntityAssetName = entityAssetName;
            entity.m_Group = group;
            group.Instances.Add(entity);
            return entity;
        }

        /// <summary>
        /// The logic of the shown type (OnInit when it is new on the instance), then OnShow unless
        /// preloading, and the success event fired.
        /// </summary>
        private void InternalShowEntity(Entity entity, int entityId, Type entityLogicType, object userData, bool preLoad)
        {
            entity.Id = entityId;
            m_Entities.Add(entityId, entity);
            m_EntityList.Add(entity);
            if (entity.Logic == null || entity.Logic.GetType() != entityLogicType)
            {
                if (entity.Logic != null)
                {
                    Destroy(entity.Logic);
                }

                EntityLogic logic = entity.GetComponent(entityLogicType) as EntityLogic;
                if (logic == null)
                {
                    logic = (EntityLogic)entity.gameObject.AddComponent(entityLogicType);
                }

                entity.Logic = logic;
                logic.Entity = entity;
                logic.OnInit(userData);
            }

            if (preLoad)
            {
                entity.gameObject.SetActive(false);
            }
            else
            {
                entity.m_Shown = true;
                entity.Logic.OnShow(userData);
            }

            EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
            if (eventComponent != null)
            {
                eventComponent.Fire(this, new ShowEntitySuccessEventArgs(entity));
            }
        }

        /// <summary>
        /// Its children hidden first, detached, OnHide if it was shown, back into its group's pool.
        /// </summary>
        private void InternalHideEntity(Entity entity)
        {
            foreach (Entity child in entity.m_Children.ToArray())
            {
                if (GetEntity(child.Id) == child)
                {
                    InternalHideEntity(child);
                }
            }

            DetachEntity(entity.Id);
            m_Entities.Remove(entity.Id);
            m_EntityList.Remove(entity);
            if (entity.m_Shown)
            {
                entity.m_Shown = false;
                entity.Logic.OnHide(false, null);
            }

            // The pool here never releases or destroys instances, and no hide-complete event is
            // fired; the framework's entity groups release pooled instances by capacity and expire
            // time and fire HideEntityCompleteEventArgs when an entity is hidden.
            entity.m_Group.Free.Add(entity);
        }

        private void Update()
        {
            List<ShowRequest> due = m_Loading.FindAll(r => r.Frame < Time.frameCount);
            m_Loading.RemoveAll(r => r.Frame < Time.frameCount);
            foreach (ShowRequest request in due)
            {
                try
                {
                    Entity entity = (request.PreLoad ? null : Spawn(request.Group, request.AssetName)) ?? CreateEntity(request.AssetName, request.Group);
                    // When the asset can not be loaded, CreateEntity only logs an error and the
                    // request is dropped; the framework fires ShowEntityFailureEventArgs in that
                    // case.
                    if (entity != null)
                    {
                        InternalShowEntity(entity, request.EntityId, request.LogicType, request.UserData, request.PreLoad);
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            foreach (Entity entity in m_EntityList.ToArray())
            {
                if (!entity.m_Shown || GetEntity(entity.Id) != entity)
                {
                    continue;
                }

                try
                {
                    entity.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }
    }
}
