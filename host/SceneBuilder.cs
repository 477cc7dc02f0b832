// Plays Unity's part of the scene: the objects the game finds by name, the framework root with its components, cameras, light and event system.
using System;
using System.Linq;
using System.Reflection;
using DalviRia;
using Spine.Unity;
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
            // the map camera looks straight down: 1 screen pixel is 1/64 world unit on the map plane, screen centre is the world origin
            Camera modelCamera = NewCamera("ModelCamera", new Vector3(0f, 25.98f, 0f), new Vector3(90f, 0f, 0f), -1, ~((1 << 5) | (1 << 12)));
            // the red boss's wave effect, off until its skill turns it on
            modelCamera.gameObject.AddComponent<WaveWarp>().enabled = false;
            // the UI camera maps UI units to screen pixels, centred on the UI root
            Camera uiCamera = NewCamera("UICamera", new Vector3(0f, 0f, -10f), Vector3.zero, 1, 1 << 5);
            uiCamera.tag = "MainCamera";
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = 960f;
            Camera uiModelCamera = NewCamera("UIModelCamera", new Vector3(100f, 0f, -5f), Vector3.zero, 2, 1 << 12);
            uiModelCamera.targetTexture = new RenderTexture(1080, 1920, 24);
            new GameObject("Light").transform.eulerAngles = new Vector3(50f, -30f, 0f);
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();

            GameObject ui = new GameObject("UI");
            ui.AddComponent<RectTransform>();
            GameObject instances = new GameObject("UI Form Instances");
            instances.AddComponent<RectTransform>().SetParent(ui.transform, false);
            Canvas canvas = instances.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = uiCamera;
            GameObject uiInit = new GameObject("UIInit");
            uiInit.AddComponent<RectTransform>().SetParent(instances.transform, false);
            // the start screen with its spine animation, shown until the first form hides it
            GameObject initSpine = new GameObject("InitSpine");
            initSpine.AddComponent<RectTransform>().SetParent(uiInit.transform, false);
            uiInit.AddComponent<InitForm>().InitSpine = initSpine.AddComponent<SkeletonGraphic>();
            GameObject loadForm = new GameObject("LoadForm");
            loadForm.AddComponent<RectTransform>().SetParent(instances.transform, false);
            loadForm.IsPlaceholder = true;
            loadForm.AddComponent<LoadForm>();

            GameObject obj = new GameObject("GameFramework");
            obj.SetActive(false);
            obj.AddComponent<ProcedureInit>();
            Type[] components = new[] { typeof(GameFrameworkComponent).Assembly, typeof(DalviRia.GameEntry).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(GameFrameworkComponent)) && !t.IsAbstract && t != typeof(UnityAndroidComponent))
                .ToArray();
            foreach (Type type in components)
            {
                GameObject child = new GameObject(type.Name);
                child.transform.SetParent(obj.transform);
                child.AddComponent(type);
            }
            obj.GetComponentInChildren<UIComponent>(true).InstanceRoot = instances.transform;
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
            // the phone side sends the notch height here
            manager.AddComponent<ScreenAdapation>();
            procedureManager.obj = obj;
            procedureManager.ADObj = adObj;
        }

        private static Camera NewCamera(string name, Vector3 position, Vector3 euler, float depth, int cullingMask)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.transform.eulerAngles = euler;
            Camera camera = go.AddComponent<Camera>();
            camera.depth = depth;
            camera.cullingMask = cullingMask;
            return camera;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
