// Stand-in of Unity's RectTransformUtility: maps screen points onto RectTransforms. A screen-space
// canvas (overlay, or with a camera) covers the screen with its root rect, so a screen point is
// the same fraction of that rect; a world-space canvas is seen through the camera given. Objects
// under no canvas take screen pixels as world units.
namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null)
            {
                return false;
            }
            Canvas canvas = rect.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.rootCanvas.renderMode == RenderMode.WorldSpace && cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.forward;
                float d = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(d) < 1e-6f)
                {
                    return false;
                }
                worldPoint = ray.origin + ray.direction * (Vector3.Dot(rect.position - ray.origin, normal) / d);
                return true;
            }
            RectTransform root = Root(canvas);
            if (root == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            // the point on the rect's plane, in the root's space
            Rect r = root.rect;
            Vector3 local = new Vector3(r.x + screenPoint.x / Screen.width * r.width, r.y + screenPoint.y / Screen.height * r.height, root.InverseTransformPoint(rect.position).z);
            worldPoint = root.TransformPoint(local);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        // Stand-in only: the screen point of a world point on a RectTransform (the inverse of the above).
        internal static Vector2 WorldToScreenPoint(RectTransform rect, Vector3 worldPoint, Camera cam)
        {
            Canvas canvas = rect.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.rootCanvas.renderMode == RenderMode.WorldSpace && cam != null)
            {
                return cam.WorldToScreenPoint(worldPoint);
            }
            RectTransform root = Root(canvas);
            if (root == null)
            {
                return worldPoint;
            }
            Rect r = root.rect;
            Vector3 local = root.InverseTransformPoint(worldPoint);
            return new Vector2((local.x - r.x) / r.width * Screen.width, (local.y - r.y) / r.height * Screen.height);
        }

        private static RectTransform Root(Canvas canvas)
        {
            if (canvas == null)
            {
                return null;
            }
            Canvas root = canvas.rootCanvas;
            root.FitScreen();
            return root.transform as RectTransform;
        }
    }
}
