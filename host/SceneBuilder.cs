// Plays Unity's part of the scene: the objects the game finds by name, the framework root with its components, cameras, light and event system.
using System;
using System.Linq;
using System.Reflection;
using DalviRia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;

namespace Host
{
    public static class SceneBuilder
    {
        // entity groups and how many of each ProcedureGame keeps preloaded, as the inspector would hold them
        private static readonly (string Name, int PreLoad)[] EntityGroups =
        {
            ("red", 2), ("yellow", 2), ("green", 2), ("blue", 2), ("purple", 2), ("white", 2),
            ("FireBall", 2), ("battery", 1), ("FrequentEffect", 1), ("effect", 1), ("cube", 1), ("reward", 1),
        };

        public static void Build()
        {
            Screen.SetResolution(1080, 1920, true);
            Camera modelCamera = NewCamera("ModelCamera", new Vector3(0f, 20f, 0f), new Vector3(90f, 0f, 0f));
            Camera uiCamera = NewCamera("UICamera", new Vector3(0f, 0f, -100f), Vector3.zero);
            uiCamera.tag = "MainCamera";
            Camera uiModelCamera = NewCamera("UIModelCamera", new Vector3(0f, 100f, -10f), Vector3.zero);
            new GameObject("Light").transform.eulerAngles = new Vector3(50f, -30f, 0f);
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();

            GameObject ui = new GameObject("UI");
            ui.AddComponent<RectTransform>();
            GameObject instances = new GameObject("UI Form Instances");
            instances.AddComponent<RectTransform>().SetParent(ui.transform, false);
            instances.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            GameObject uiInit = new GameObject("UIInit");
            uiInit.AddComponent<RectTransform>().SetParent(instances.transform, false);
            GameObject loadForm = new GameObject("LoadForm");
            loadForm.AddComponent<RectTransform>().SetParent(instances.transform, false);
            loadForm.IsPlaceholder = true;
            loadForm.AddComponent<LoadForm>();

            GameObject obj = new GameObject("GameFramework");
            obj.SetActive(false);
            obj.AddComponent<ProcedureInit>();
            Type[] components = new[] { typeof(GameFrameworkComponent).Assembly, typeof(GameEntry).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(GameFrameworkComponent)) && !t.IsAbstract && t != typeof(UnityAndroidComponent))
                .ToArray();
            foreach (Type type in components)
            {
                GameObject child = new GameObject(type.Name.Replace("Component", ""));
                child.transform.SetParent(obj.transform);
                child.AddComponent(type);
            }
            Set(obj.GetComponentInChildren<UIComponent>(true), "m_InstanceRoot", instances.transform);
            EntityComponent entity = obj.GetComponentInChildren<EntityComponent>(true);
            foreach ((string name, int preLoad) in EntityGroups)
            {
                entity.EntityGroups.Add(new EntityComponent.EntityGroupSetting { Name = name, PreLoadCount = preLoad });
            }
            MapComponent map = obj.GetComponentInChildren<MapComponent>(true);
            map.gameObject.AddComponent<LineRenderer>();
            Set(map, "RectTran", instances.GetComponent<RectTransform>());
            obj.GetComponentInChildren<CoinComponent>(true).modelCamera = modelCamera;
            EffectComponent effect = obj.GetComponentInChildren<EffectComponent>(true);
            effect.UICam = uiCamera;
            effect.ModerCam = modelCamera;

            GameObject adObj = new GameObject("AdManager");
            adObj.SetActive(false);
            adObj.AddComponent<AdManager>();

            GameObject manager = new GameObject("ProcedureManager");
            ProcedureManager procedureManager = manager.AddComponent<ProcedureManager>();
            procedureManager.obj = obj;
            procedureManager.ADObj = adObj;
        }

        private static Camera NewCamera(string name, Vector3 position, Vector3 euler)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.transform.eulerAngles = euler;
            return go.AddComponent<Camera>();
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
