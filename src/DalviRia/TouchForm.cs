/*
 * Runs an on-screen joystick that aims and fires: pressing calls ReadyFire(1), dragging moves the
 * knob and sends the clamped offset to FireManager as the aim direction, and releasing recentres
 * the knob and calls Fire. While isChangeBattery is set, drags are ignored and the next release
 * only clears the flag instead of firing; closing the form also clears it.
 */
using DG.Tweening;
using GameFramework;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
namespace DalviRia
{
    class TouchForm : UGuiForm
    {
        public GameObject Bg;
        public RectTransform JoystickBg;
        public RectTransform Joystick;
        public RectTransform JoyDir;

        private float radius;
        private Vector3 originalPos;
        private Rect rect;
        private float scale;
        private Camera modelCamera;

        private bool isChangeBattery;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            rect = CachedTransform.GetComponent<RectTransform>().rect;
            scale =  Screen.width / rect.width;

            InitRadius();
            originalPos = JoystickBg.position;

            // GameObject.Find sees only active objects, so an active object named "ModelCamera"
            // with a Camera must exist when the form initialises.
            modelCamera= GameObject.Find("ModelCamera").GetComponent<Camera>();

            EventTriggerListener.Get(Joystick.gameObject).onDown = OnJaystickDown;
            EventTriggerListener.Get(Joystick.gameObject).onUp = OnJaystickUp;
            EventTriggerListener.Get(Joystick.gameObject).onDrag = OnJaystickDrag;
        }

        public override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            isChangeBattery = false;
        }

        private void InitRadius()
        {
            radius = 54f;
        }    

        //拖动摇杆的过程中后不断触发的
        void OnJaystickDrag(GameObject go, PointerEventData eventData)
        {
            if (!isChangeBattery)
            {
                // Offset from where the press began, in screen pixels, clamped to the radius: a
                // drag of (80, 60) has length 100 and becomes (43.2, 32.4).
                Vector3 dir = eventData.position - eventData.pressPosition;
                if (dir.magnitude >= radius)
                {
                    dir = dir.normalized * radius;
                }
                JoyDir.up = new Vector3(dir.x, dir.y, 0);
                Joystick.anchoredPosition = dir;
                GameBulletinBord.FireManager.JoyStickConfirmDir(dir);
            }
        }

        //抬起摇杆后会触发的
        void OnJaystickUp(GameObject go, PointerEventData eventData)
        {
            // Consumes exactly one release, so that lift neither fires nor recentres the knob.
            if (isChangeBattery)
            {
                isChangeBattery = false;
                return;
            }
            Joystick.anchoredPosition = Vector3.zero;
            GameBulletinBord.FireManager.Fire();

        }

        void OnJaystickDown(GameObject go, PointerEventData eventData)
        {
            GameBulletinBord.FireManager.ReadyFire(1);
        }
    }
}
