/*
 * Scrolls level buttons around a half circle centred on CenterPos, showing a window of them and
 * rotating that window on vertical swipes. Each vertical drag step calls BtnMove, which shifts
 * currentAngle by SlidingSpeed degrees. At 60-degree boundaries it moves a button between the
 * visible list and one of three stores: a queue of never-shown buttons, a stack of buttons retired
 * at the top, and a stack of buttons retired at the bottom. Every move ends by redrawing the
 * visible list at 60 degrees per index minus currentAngle, mirrored across CenterPos when
 * IsRight(true) was called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DalviRia
{
    /// <summary>
    /// 关卡之间滑动的功能
    /// </summary>
    public class CircleSliding : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// 圆心位置坐标,要旋转的按钮围绕这个圆心旋转
        /// </summary>
        public Transform CenterPos;
        /// <summary>
        /// 要旋转的按钮
        /// </summary>
        public Button[] PropBtns;
        /// <summary>
        /// 上一帧开始的坐标
        /// </summary>
        private Vector2 previousPos;
        /// <summary>
        /// 当前的角度
        /// </summary>
        private float currentAngle;
        /// <summary>
        /// These are threshold multipliers, and both start at 0. An upward step brings in a new
        /// tail once currentAngle ≥ upIndex*60; a downward step brings back a head once
        /// currentAngle &lt; −downIndex*60.
        /// </summary>
        private int upIndex;
        private int downIndex;
        /// <summary>
        /// Set when a button has joined the visible list, meaning a button at the opposite end must
        /// be retired.
        /// </summary>
        private bool needClear;
        /// <summary>
        /// When true, the angles are negated before positioning. This flips each button's x offset
        /// around CenterPos while keeping its height.
        /// </summary>
        private bool m_IsRight;

        /// <summary>
        /// 当前的角度
        /// </summary>
        public float CurrentAngle
        {
            get
            {
                return currentAngle;
            }
        }
        /// <summary>
        /// 滑动速度
        /// </summary>
        public int SlidingSpeed = 10;

        /// <summary>
        /// 半径长度，因为旋转的是UI所以半径用屏幕的范围(1和-1)
        /// </summary>
        private float radius = 0.5f;
        /// <summary>
        /// The number of visible slots. Spacing is 180/(showNum−1) = 60 degrees, and slot showNum
        /// (240 degrees, offset about (−0.43, −0.25)) is where hidden buttons are parked.
        /// </summary>
        private int showNum = 4;
        /// <summary>
        /// 没有显示的按钮中的队列，当该队列还有id的时候，代表还有该按钮没显示过
        /// </summary>
        Queue<Button> unShowBtnQueue = new Queue<Button>();
        /// <summary>
        /// 从左上角出来后，会放入该栈，如果该栈不为空，会先作出现过的该栈中按钮
        /// </summary>
        Stack<Button> leftUpBtnStack = new Stack<Button>();
        /// <summary>
        /// 从左下出来后，会放入该栈，如果该栈不为空，会先作出现过的该栈中按钮
        /// </summary>
        Stack<Button> leftDownStack = new Stack<Button>();
        /// <summary>
        /// 当前显示的按钮，存放的方式是从左上到下的顺序
        /// </summary>
        public List<Button> currentShowBtnList = new List<Button>();

        void Start()
        {
            //初始化按钮
            for (int i = 0; i < PropBtns.Length; i++)
            {
                // The first four buttons go to 0, 60, 120 and 180 degrees, top to bottom. The rest
                // are moved to the park slot, hidden and queued in array order.
                PropBtns[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * i);
                if (i >= showNum)
                {
                    PropBtns[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * showNum);
                    PropBtns[i].gameObject.SetActive(false);
                    unShowBtnQueue.Enqueue(PropBtns[i]);
                }
                else
                {
                    currentShowBtnList.Add(PropBtns[i]);
                }

            }
        }

        void Update()
        {

        }

        /// <summary>
        /// Stores the side and redraws the visible list at the current angle, so it can be called
        /// after any amount of scrolling.
        /// </summary>
        public void IsRight(bool isRight)
        {
            m_IsRight = isRight;
            if (m_IsRight)
            {
                for (int i = 0; i < currentShowBtnList.Count; i++)
                {
                    currentShowBtnList[i].gameObject.SetActive(true);
                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(-(180 / (showNum - 1) * i - currentAngle));
                }
            }
            else
            {
                for (int i = 0; i < currentShowBtnList.Count; i++)
                {
                    currentShowBtnList[i].gameObject.SetActive(true);
                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * i - currentAngle);
                }
            }
        }
        #region 拖拽开始时执行的函数
        public void OnBeginDrag(PointerEventData eventData)
        {
            //开始拖拽时，记录当前触摸的位置
            previousPos = eventData.position;
        }
        #endregion
        #region 拖拽时执行的函数
        public void OnDrag(PointerEventData eventData)
        {
            //如果两帧触摸的Y坐标相等，代表没有移动，返回就好了
            if (eventData.position.y == previousPos.y)
            {
                return;
            }
            //小的话代表往下移动，大的话代表往上移动
            if (eventData.position.y > previousPos.y)
            {
                // Only the sign of the vertical change matters. Each drag event that moves up or
                // down rotates the ring by SlidingSpeed degrees, however far the finger travelled.
                BtnMove(true);
            }
            else
            {
                BtnMove(false);
            }
            // Updating the reference after each step makes the next comparison relative to this
            // event rather than to the start of the drag.
            previousPos = eventData.position;
        }

        #endregion
        #region 拖拽结束时执行的函数
        public void OnEndDrag(PointerEventData eventData)
        {

        }
        #endregion



        #region 按钮移动
        /// <summary>
        /// 按钮来回移动，移动方式是，一定的时间内跑一定的弧度，当达到某个弧度的时候，再跑一定的弧度
        /// <param name="isUp">是否是往上走</param>
        /// </summary>
        void BtnMove(bool isUp)
        {
            // Raising currentAngle lowers every button's slot angle by the same amount, turning
            // the ring toward the top. With currentAngle 20, the slots become −20, 40, 100 and 160
            // degrees.
            if (isUp)//如果往上滑的话
            {
                currentAngle += SlidingSpeed;
                // upIndex starts at 0, so the first upward step (10 ≥ 0) already appends a button.
                // Later buttons join each time the angle reaches 60.
                if (currentAngle >= upIndex * 60)//如果当前角度大于等于指数*60
                {
                    // Buttons retired at the bottom come back before any never-shown button, with
                    // the last one retired coming back first.
                    if (leftDownStack.Count > 0)//如果左下方栈不为空
                    {
                        currentShowBtnList.Add(leftDownStack.Pop());
                        needClear = true;
                        upIndex++;
                    }
                    else
                    {
                        if (unShowBtnQueue.Count > 0)
                        {
                            currentShowBtnList.Add(unShowBtnQueue.Dequeue());
                            needClear = true;
                            upIndex++;
                        }
                        else
                        {
                            // No button is left to bring in. The ring is drawn at the stepped
                            // angle and the step is then undone, so this upward step leaves the
                            // stored angle where it was.
                            for (int i = 0; i < currentShowBtnList.Count; i++)
                            {
                                currentShowBtnList[i].gameObject.SetActive(true);
                                if (m_IsRight)
                                {
                                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(-(180 / (showNum - 1) * i - currentAngle));
                                }
                                else
                                {
                                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * i - currentAngle);
                                }
                            }
                            currentAngle -= SlidingSpeed;
                            return;
                        }
                    }
                }

                if (needClear)
                {
                    // Once a full 60-degree step is covered, the head is parked and pushed for
                    // later downward scrolling. Subtracting 60 while the list shifts by one keeps
                    // every drawn angle the same: at 60, the old second button's slot 60·1−60 = 0
                    // becomes 60·0−0 = 0.
                    if (currentAngle >= 60)
                    {
                        needClear = false;
                        currentShowBtnList[0].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * showNum);
                        currentShowBtnList[0].gameObject.SetActive(false);
                        leftUpBtnStack.Push(currentShowBtnList[0]);
                        currentShowBtnList.Remove(currentShowBtnList[0]);
                        currentAngle -= 60;
                        upIndex--;
                    }

                }

            }
            else//如果往下面滑
            {
                currentAngle -= SlidingSpeed;
                // With downIndex 0, any step below 0 triggers this branch. Stepping down from 0
                // gives −10; the top-retired button returns at the head and 60 is added, so the
                // angle becomes 50 and that button is drawn at −50, just past the top slot.
                if (currentAngle < downIndex * -60)
                {
                    if (leftUpBtnStack.Count > 0)//如果左上方栈有按钮，就把按钮放到前面
                    {
                        needClear = true;
                        downIndex++;
                        Button btn = leftUpBtnStack.Pop();
                        btn.gameObject.SetActive(true);
                        // InsertBtnToHead returns a new list, so the public field now refers to a
                        // different List instance.
                        currentShowBtnList = InsertBtnToHead(btn, currentShowBtnList);
                        currentAngle += 60;
                    }
                    else
                    {
                        // Nothing retired at the top remains, so the same redraw-and-undo used at
                        // the upward limit applies here.
                        for (int i = 0; i < currentShowBtnList.Count; i++)
                        {
                            currentShowBtnList[i].gameObject.SetActive(true);
                            if (m_IsRight)
                            {
                                currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(-(180 / (showNum - 1) * i - currentAngle));
                            }
                            else
                            {
                                currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * i - currentAngle);
                            }
                        }
                        currentAngle += SlidingSpeed;
                        return;
                    }
                }

                if (needClear && downIndex > 0)
                {
                    // Unlike the upward case, the tail is retired in the same step as the head is
                    // restored, which keeps the visible count unchanged; a clear left by an upward
                    // step stays for the head it is owed.
                    needClear = false;
                    currentShowBtnList[currentShowBtnList.Count - 1].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * showNum);
                    currentShowBtnList[currentShowBtnList.Count - 1].gameObject.SetActive(false);
                    leftDownStack.Push(currentShowBtnList[currentShowBtnList.Count - 1]);
                    currentShowBtnList.Remove(currentShowBtnList[currentShowBtnList.Count - 1]);
                    downIndex--;
                }
            }
            // The shared redraw: button i sits at 60·i − currentAngle degrees, negated when
            // m_IsRight is set.
            for (int i = 0; i < currentShowBtnList.Count; i++)
            {
                currentShowBtnList[i].gameObject.SetActive(true);
                if (m_IsRight)
                {
                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(-(180 / (showNum - 1) * i - currentAngle));
                }
                else
                {
                    currentShowBtnList[i].transform.position = CenterPos.transform.position + GetPosXYByAngle(180 / (showNum - 1) * i - currentAngle);
                }

            }
        }


        /// <summary>
        /// 把BTN添加到前面并返回列表
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="btnList"></param>
        /// <returns></returns>
        List<Button> InsertBtnToHead(Button btn, List<Button> btnList)
        {
            // Builds a fresh list with btn first, followed by the items of btnList in order;
            // btnList itself is not changed.
            List<Button> backBtnList = new List<Button>();
            backBtnList.Add(btn);
            for (int i = 0; i < btnList.Count; i++)
            {
                backBtnList.Add(btnList[i]);
            }
            return backBtnList;
        }
        #endregion


        #region 根据角度返回圆上面的坐标
        /// <summary>
        /// 根据角度返回圆上面的坐标
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns></returns>
        public Vector3 GetPosXYByAngle(float angle)
        {
            //如果是貌似0-180  
            if (angle > 90)
            {
                angle = 180 - angle;
                return new Vector3
                {
                    x = Mathf.Sin(angle * Mathf.Deg2Rad) * radius,
                    y = -Mathf.Cos(angle * Mathf.Deg2Rad) * radius
                };
            }
            //如果是-180-0

            return new Vector3
            {
                x = Mathf.Sin(angle * Mathf.Deg2Rad) * radius,
                y = Mathf.Cos(angle * Mathf.Deg2Rad) * radius
            };

        }
        #endregion
    }
}
