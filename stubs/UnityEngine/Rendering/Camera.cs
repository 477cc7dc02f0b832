// Stand-in of Unity's Camera: nothing is rendered; points are mapped with a plain pinhole (or orthographic) camera at the Transform's position and rotation,
// looking along its forward (+z) with its up (+y), over a screen of Screen.width x Screen.height pixels (origin bottom left, z = depth along forward).
// Also sends OnMouseDown / OnMouseDrag to the object whose collider is under the pointer, as Unity does at the start of a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        private static GameObject s_MouseTarget;
        private float m_Aspect = -1f;

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        static Camera()
        {
            Engine.FrameStarting += SendMouseEvents;
        }

        // the first enabled camera tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                {
                    if (c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (GameObject go in Engine.LiveObjects())
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (c is Camera cam && cam.isActiveAndEnabled)
                        {
                            list.Add(cam);
                        }
                    }
                }
                return list.ToArray();
            }
        }

        // width / height of the screen unless set
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
            set { m_Aspect = value; }
        }

        // half the view's height at depth z
        private float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        private Vector3 ToViewport(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3(0.5f + l.x / (2f * h * aspect), 0.5f + l.y / (2f * h), l.z);
        }

        private Vector3 FromViewport(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = ToViewport(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return FromViewport(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        // from the near plane, through the screen point
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }

        private static void SendMouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                s_MouseTarget = null;
                List<Camera> cams = new List<Camera>(allCameras);
                cams.Sort((a, b) => b.depth.CompareTo(a.depth));
                foreach (Camera c in cams)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(c.ScreenPointToRay(Input.mousePosition), out hit, c.farClipPlane - c.nearClipPlane, c.cullingMask & Physics.DefaultRaycastLayers))
                    {
                        s_MouseTarget = hit.collider.gameObject;
                        s_MouseTarget.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                        break;
                    }
                }
            }
            else if (Input.GetMouseButton(0) && s_MouseTarget != null)
            {
                s_MouseTarget.SendMessage("OnMouseDrag", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
