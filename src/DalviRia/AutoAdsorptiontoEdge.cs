/*
 * Lets the player drag a floating button and, on release, tweens it to the left or right screen
 * edge, then fans the PropButtons out around ShopBtn. OnBeginDrag hides the props and works out
 * world-space edge limits. OnDrag moves the button under the pointer. OnEndDrag clamps the height,
 * picks a side and restores the fan once the DOTween move finishes. The limits are shared fields,
 * so OnEndDrag relies on the values stored by the last OnBeginDrag that passed its screen check.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace DalviRia
{
    /// <summary>
    /// 道具选择按钮 自动吸到屏幕边缘
    /// </summary>
    public class AutoAdsorptiontoEdge : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// 道具选择按钮自身
        /// </summary>
        private RectTransform rectTransform;
        /// <summary>
        /// 出现的三个道具按钮
        /// </summary>
        public Button[] PropButtons;
        /// <summary>
        /// 商店按钮
        /// </summary>
        public Button ShopBtn;
        /// <summary>
        /// 最左边吸附的x坐标
        /// </summary>
        private float LeftAdsorptiontoX;
        /// <summary>
        /// 吸附到右边x坐标
        /// </summary>
        private float RightAdsorptiontoX;
        /// <summary>
        /// 上边吸附y坐标
        /// </summary>
        private float UpAdsorptiontoY;
        /// <summary>
        /// 下边吸附坐标
        /// </summary>
        private float DownAdsorptionY;
        /// <summary>
        /// 三个按钮距离商店按钮位置的半径
        /// </summary>
        float radius = 0.5f;
        #region 生命周期函数
        void Start()
        {
            rectTransform = GetComponent<RectTransform>();
            for (int i = 0; i < PropButtons.Length; i++)
            {
                // The fan starts on the right of ShopBtn. 180/(Length-1) is integer division, so
                // with three buttons the angles are 0, 90 and 180 degrees, giving offsets (0,0.5),
                // (0.5,0) and (0,-0.5) from top to bottom.
                PropButtons[i].transform.position = ShopBtn.transform.position + GetPosXYByAngle(180 / (PropButtons.Length - 1) * i);
            }
        }
        #endregion
        #region 继承接口的函数(拖拽开始时执行的函数)
        public void OnBeginDrag(PointerEventData data)
        {
            // A drag whose pointer lies outside the screen rectangle is ignored, and the edge
            // limits from the previous drag stay in place.
            if (!new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition)) return;
            // A slide to the edge still running stops here, without its completion.
            rectTransform.DOKill();
            for (int i = 0; i < PropButtons.Length; i++)
            {
                PropButtons[i].gameObject.SetActive(false);
            }
            //计算道具选择按钮 可以移动的范围
            Vector3 VectorL;
            //这里用15是为了留出在屏幕边缘用于吸附的按钮的距离
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, new Vector2(Screen.width / 15f, Screen.height / 15f)
                , data.enterEventCamera, out VectorL);
            // The point 1/15 of the way in from the bottom-left corner sets the left and bottom
            // limits. On a 1080×1920 screen that is pixel (72, 128), converted to world space.
            LeftAdsorptiontoX = VectorL.x;
            DownAdsorptionY = VectorL.y;
            Vector3 VectorR;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, new Vector2(Screen.width / 15f * 14f, Screen.height / 15f * 14f)
                , data.enterEventCamera, out VectorR);
            // The mirrored point at 14/15, for example (1008, 1792), sets the right and top
            // limits.
            RightAdsorptiontoX = VectorR.x;
            UpAdsorptiontoY = VectorR.y;
        }
        #endregion
        #region 继承接口的函数(拖拽时执行的函数)
        public void OnDrag(PointerEventData data)
        {
            if (!new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition)) return;
            Vector3 WorldPos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, data.position, data.enterEventCamera, out WorldPos))
            {
                rectTransform.transform.position = WorldPos;
                for (int i = 0; i < PropButtons.Length; i++)
                {
                    // While dragging, the hidden props are pinned to ShopBtn's current position on
                    // every drag step.
                    PropButtons[i].transform.position = ShopBtn.transform.position;
                }
            }
        }
        #endregion
        #region 继承接口的函数(拖拽结束时执行的函数)
        public void OnEndDrag(PointerEventData data)
        {
            //如果道具按钮超出下边缘
            if(rectTransform.position.y < DownAdsorptionY)
            {
                // Only the height is clamped here; the horizontal position is settled by the tween
                // below.
                rectTransform.position = new Vector2(rectTransform.position.x, DownAdsorptionY);
            }
            else if(rectTransform.position.y > UpAdsorptiontoY)
            {
                rectTransform.position = new Vector2(rectTransform.position.x, UpAdsorptiontoY);
            }
            //判断在哪边
            if (rectTransform.position.x > 0)
            {
                // A world x above 0 snaps to the right limit over 0.4 seconds. The fan is rebuilt
                // only in OnComplete, so the props stay hidden during the slide.
                rectTransform.DOMove(new Vector3(RightAdsorptiontoX, rectTransform.position.y), 0.4f).OnComplete(() =>
                {
                    int propIndex = PropButtons.Length;
                    for (int i = 0; i < PropButtons.Length; i++)
                    {
                        propIndex--;
                        PropButtons[propIndex].gameObject.SetActive(true);
                        // On the right, the offsets are subtracted and the index runs backwards.
                        // With three props, i=0 puts PropButtons[2] at (0,-0.5) below ShopBtn and
                        // i=2 puts PropButtons[0] at (0,0.5) above, so index 0 stays on top while
                        // the fan opens to the left.
                        PropButtons[propIndex].transform.position = ShopBtn.transform.position - GetPosXYByAngle(180 / (PropButtons.Length - 1) * i);
                    }
                });
            }
            else
            {
                rectTransform.DOMove(new Vector3(LeftAdsorptiontoX, rectTransform.position.y), 0.4f).OnComplete(() =>
                {
                    for (int i = 0; i < PropButtons.Length; i++)
                    {
                        PropButtons[i].gameObject.SetActive(true);
                        // On the left, the fan is rebuilt the same way as in Start and opens to
                        // the right.
                        PropButtons[i].transform.position = ShopBtn.transform.position + GetPosXYByAngle(180 / (PropButtons.Length - 1) * i);
                    }
                });
            }
        }
        #endregion

        #region 根据角度返回圆上面的坐标
        /// <summary>
        /// 根据角度返回圆上面的坐标
        /// </summary>
        /// <param name="angle">角度</param>
        /// <returns></returns>
        Vector3 GetPosXYByAngle(float angle)
        {
            //如果是貌似0-180  
            if (angle > 90)
            {
                // Both branches return (sin a·radius, cos a·radius) for the incoming angle,
                // because sin(180−a)=sin a and −cos(180−a)=cos a. Angle 0 points up, 90 points
                // right and 180 points down.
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
