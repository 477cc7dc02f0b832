/*
 * Gives any GameObject a single EventTrigger-based component whose pointer callbacks forward to
 * assignable delegates. Get finds or adds the component. The overridden click, down, enter, exit,
 * up and drag handlers each pass this GameObject and the event data to the matching field when it
 * is set. OnMouseDrag calls onMouseDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace DalviRia
{
    /// <summary>
    /// 监听事件触发
    /// </summary>
    public class EventTriggerListener : EventTrigger
    {
        /// <summary>
        /// 定义形参为一个物体、形参为GO对象、形参为eventDate类型的委托
        /// </summary>
        /// <param name="go"></param>
        public delegate void VoidDelegate(GameObject go, PointerEventData eventData);
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onClick;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onDown;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onEnter;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onExit;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onUp;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onSelect;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onUpdateSelect;
        /// <summary>
        /// 声明委托变量
        /// </summary>
        public VoidDelegate onMove;
        /// <summary>
        /// 拖拽
        /// </summary>
        public VoidDelegate onDrag;
        /// <summary>
        /// 鼠标拖拽
        /// </summary>
        public Action onMouseDrag;

        /// <summary>
        /// 对该物体进行添加监听器操作
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public static EventTriggerListener Get(GameObject go)
        {
            // An existing listener is reused, so repeated calls to Get on one object return the
            // same component and the same delegate fields.
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null) listener = go.AddComponent<EventTriggerListener>();
            return listener;
        }
        /// <summary>
        /// 点击操作
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerClick(PointerEventData eventData)
        {
            // The null check makes unassigned events do nothing. The base EventTrigger method is
            // not called, so entries set up in its inspector list for this event are not run from
            // here.
            if (onClick != null) onClick(gameObject, eventData);
        }
        /// <summary>
        /// 按下操作
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null) onDown(gameObject, eventData);
        }
        /// <summary>
        /// 进入操作
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (onEnter != null) onEnter(gameObject, eventData);
        }
        /// <summary>
        /// 退出操作
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (onExit != null) onExit(gameObject, eventData);
        }
        /// <summary>
        /// 向上操作
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (onUp != null) onUp(gameObject, eventData);
        }
        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null) onDrag(gameObject, eventData);
        }

        /// <summary>
        /// 鼠标拖拽的正确方法
        /// </summary>
        public void OnMouseDrag()
        {
            // Unity sends OnMouseDrag through its mouse input while the button is held after
            // pressing over this object's Collider. It does not go through the EventSystem, so it
            // carries no PointerEventData.
            if (onMouseDrag != null) onMouseDrag();
        }
    }
}
