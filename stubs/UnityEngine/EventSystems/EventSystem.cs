// Stand-in of Unity's EventSystem with its touch input module. Each frame the current one reads
// the pointer that the host sets (Input.SetPointer) and, as a finger on a phone would: on press
// the topmost raycast-target graphic under it gets enter and pointer down (bubbling to the nearest
// parent with a handler), moving while pressed sends begin-drag/drag to the drag handler, release
// sends pointer up, click when released over the pressed object, end-drag and exit (the OnMouse
// messages to colliders come from the Camera stand-in). Tap and Drag (stand-in only) send the
// same events straight to an object for the host.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private const int DragThreshold = 10;

        [NonSerialized]
        private PointerEventData m_Pointer;

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            Vector2 pos = Input.mousePosition;
            Camera cam;
            if (Input.GetMouseButtonDown(0))
            {
                m_Pointer = new PointerEventData(this) { position = pos };
                Press(m_Pointer, Raycast(pos, out cam), cam);
            }
            else if (m_Pointer != null && Input.GetMouseButton(0))
            {
                Move(m_Pointer, pos, false);
            }
            else if (m_Pointer != null && Input.GetMouseButtonUp(0))
            {
                m_Pointer.delta = pos - m_Pointer.position;
                m_Pointer.position = pos;
                Release(m_Pointer, Raycast(pos, out cam));
                m_Pointer = null;
            }
        }

        // Stand-in only: a tap on the object (enter, down, up, click, exit), as if the finger
        // landed on it; an object with a collider and no UI handler gets the OnMouse messages.
        public void Tap(GameObject target)
        {
            if (target == null)
            {
                return;
            }
            PointerEventData data;
            if (!Begin(target, out data))
            {
                SendMouse(target, "OnMouseDown");
                SendMouse(target, "OnMouseUp");
                SendMouse(target, "OnMouseUpAsButton");
                return;
            }
            Release(data, target);
        }

        // Stand-in only: the finger lands on the object and moves by delta (screen pixels) in a
        // few steps before lifting: down, begin-drag, drags, up, end-drag on what it hits.
        public void Drag(GameObject target, Vector2 delta)
        {
            if (target == null)
            {
                return;
            }
            int steps = Mathf.Clamp(Mathf.CeilToInt(delta.magnitude / 10f), 1, 10);
            PointerEventData data;
            if (!Begin(target, out data))
            {
                SendMouse(target, "OnMouseDown");
                for (int i = 0; i < steps; i++)
                {
                    SendMouse(target, "OnMouseDrag");
                }
                SendMouse(target, "OnMouseUp");
                return;
            }
            Vector2 start = data.position;
            for (int i = 1; i <= steps; i++)
            {
                Move(data, start + delta * ((float)i / steps), true);
            }
            Camera cam;
            Release(data, Raycast(data.position, out cam));
        }

        // Presses the target at its centre; false (nothing sent) when it has no UI handler but a collider.
        private bool Begin(GameObject target, out PointerEventData data)
        {
            data = null;
            if (GetHandler<IEventSystemHandler>(target) == null)
            {
                if (HasCollider(target))
                {
                    return false;
                }
                Debug.LogWarning("Nothing on " + target.name + " answers the pointer.");
            }
            Camera cam = null;
            Vector2 pos = Vector2.zero;
            RectTransform rt = target.transform as RectTransform;
            Canvas canvas = target.GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                cam = canvas.EventCamera();
            }
            if (rt != null)
            {
                pos = RectTransformUtility.WorldToScreenPoint(rt, rt.TransformPoint(rt.rect.center), cam);
            }
            data = new PointerEventData(this) { position = pos };
            Press(data, target, cam);
            return true;
        }

        private static bool HasCollider(GameObject go)
        {
            return go.GetComponents<Collider>().Length > 0 || go.GetComponents<Collider2D>().Length > 0;
        }

        // pointer steps, as Unity's touch input module takes them ---------------------------

        private void Press(PointerEventData data, GameObject over, Camera cam)
        {
            data.pressPosition = data.position;
            data.delta = Vector2.zero;
            data.eligibleForClick = true;
            data.dragging = false;
            data.pressEventCamera = cam;
            Hover(data, over, cam);
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
            data.pointerPress = press != null ? press : GetHandler<IPointerClickHandler>(over);
            data.pointerDrag = GetHandler<IDragHandler>(over);
        }

        private void Move(PointerEventData data, Vector2 pos, bool forceDrag)
        {
            Camera cam;
            data.delta = pos - data.position;
            data.position = pos;
            Hover(data, Raycast(pos, out cam), cam);
            if (data.pointerDrag == null || data.delta.sqrMagnitude == 0f)
            {
                return;
            }
            if (!data.dragging && (forceDrag || (pos - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold))
            {
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }
            if (!data.dragging)
            {
                return;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        private void Release(PointerEventData data, GameObject over)
        {
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.eligibleForClick && data.pointerPress == GetHandler<IPointerClickHandler>(over))
            {
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.pointerDrag != null && data.dragging)
            {
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.dragging = false;
            data.pointerDrag = null;
            Hover(data, null, null);
        }

        // exit to what the pointer left, enter to what it reached (each with its parents)
        private static void Hover(PointerEventData data, GameObject over, Camera cam)
        {
            data.enterEventCamera = cam;
            if (data.pointerEnter == over)
            {
                return;
            }
            List<GameObject> left = Chain(data.pointerEnter);
            List<GameObject> reached = Chain(over);
            foreach (GameObject go in left)
            {
                if (!reached.Contains(go))
                {
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
            }
            data.pointerEnter = over;
            foreach (GameObject go in reached)
            {
                if (!left.Contains(go))
                {
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                }
            }
        }

        private static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                chain.Add(t.gameObject);
            }
            return chain;
        }

        // handlers, as Unity's ExecuteEvents finds them --------------------------------------

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> list = new List<T>();
            if (go != null)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (c is T h && (b == null || b.isActiveAndEnabled))
                    {
                        list.Add(h);
                    }
                }
            }
            return list;
        }

        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (T h in Handlers<T>(go))
            {
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static GameObject GetHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject target = GetHandler<T>(go);
            Execute(target, call);
            return target;
        }

        // raycasts -------------------------------------------------------------------------

        // The topmost graphic under the point: overlay canvases first, then the higher sorting
        // order, then the later in hierarchy order.
        private static GameObject Raycast(Vector2 pos, out Camera cam)
        {
            GameObject best = null;
            long bestKey = long.MinValue;
            int index = 0;
            cam = null;
            foreach (GameObject root in Engine.SceneRoots)
            {
                foreach (Graphic g in root.GetComponentsInChildren<Graphic>())
                {
                    index++;
                    Canvas canvas = g.canvas;
                    if (!g.raycastTarget || !g.isActiveAndEnabled || canvas == null || !canvas.isActiveAndEnabled)
                    {
                        continue;
                    }
                    long key = (canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? 1L << 60 : 0L)
                        + ((long)canvas.EffectiveSortingOrder() << 32) + index;
                    Camera c = canvas.EventCamera();
                    if (key > bestKey && Hits(g, pos, c))
                    {
                        best = g.gameObject;
                        bestKey = key;
                        cam = c;
                    }
                }
            }
            return best;
        }

        private static bool Hits(Graphic g, Vector2 pos, Camera cam)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam))
            {
                return false;
            }
            for (Transform t = g.transform.parent; t != null; t = t.parent)
            {
                foreach (Mask m in t.GetComponents<Mask>())
                {
                    if (m.isActiveAndEnabled && !RectTransformUtility.RectangleContainsScreenPoint(t as RectTransform, pos, cam))
                    {
                        return false;
                    }
                }
            }
            try
            {
                return g.IsRaycastLocationValid(pos, cam);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        // an exception in the receiver is logged by SendMessage
        private static void SendMouse(GameObject go, string message)
        {
            go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
