// The project's own list view: one copy of the item template per index, active and rendered by onItemRender while it is in view; a drag scrolls it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DalviRia
{
    public class ScrollView : MonoBehaviour, IDragHandler
    {
        //列表项模板
        public GameObject item;
        //可见的列表项数，0为全部可见
        public int viewCount;
        /// <summary>
        /// Called with the index and its copy for every visible item on each refresh, so the
        /// listener must redraw the whole copy.
        /// </summary>
        public UnityEvent<int, Transform> onItemRender = new UnityEvent<int, Transform>();

        /// <summary>
        /// Copies only ever grow in number; copies past numItems or outside the visible window are
        /// deactivated, not destroyed.
        /// </summary>
        private readonly List<Transform> m_Items = new List<Transform>();
        private uint m_NumItems;
        /// <summary>
        /// numItems, BackTop and OnDrag set this flag; LateUpdate then refreshes once, however many
        /// changes came in that frame.
        /// </summary>
        private bool m_IsDirty;
        //滚动的像素
        private float m_Scroll;

        /// <summary>
        /// 列表项数量，设置后在本帧末刷新
        /// </summary>
        public uint numItems
        {
            get { return m_NumItems; }
            set
            {
                m_NumItems = value;
                m_IsDirty = true;
            }
        }

        public void RefreshList()
        {
            m_IsDirty = false;
            item.SetActive(false);
            // With viewCount 5, item height 100 and m_Scroll 250, first is 2 and end is min(7,
            // numItems), so 6 items show indices 2 to 5; with viewCount 0, all numItems show.
            int first = viewCount > 0 ? (int)(m_Scroll / ItemHeight()) : 0;
            int end = viewCount > 0 ? System.Math.Min(first + viewCount, (int)m_NumItems) : (int)m_NumItems;
            // A copy is made for every index below end, including those before first, and each
            // copy sits under the template's parent.
            for (int i = m_Items.Count; i < end; i++)
            {
                m_Items.Add(Instantiate(item, item.transform.parent).transform);
            }
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].gameObject.SetActive(i >= first && i < end);
                if (i >= first && i < end)
                {
                    onItemRender.Invoke(i, m_Items[i]);
                }
            }
        }

        /// <summary>
        /// 回到第一项
        /// </summary>
        public void BackTop()
        {
            RectTransform content = item.transform.parent as RectTransform;
            if (content != null)
            {
                content.anchoredPosition = Vector2.zero;
            }
            m_Scroll = 0;
            m_IsDirty = true;
        }

        /// <summary>
        /// 手指上滑显示后面的列表项
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (viewCount <= 0)
            {
                return;
            }
            // Clamped so the last window stays full: 12 items, viewCount 5 and height 100 allow at
            // most 700, so first reaches 7 and shows 7 to 11; with fewer items than viewCount the
            // limit is 0.
            m_Scroll = Mathf.Clamp(m_Scroll + eventData.delta.y, 0, System.Math.Max(0, (int)m_NumItems - viewCount) * ItemHeight());
            m_IsDirty = true;
        }

        private float ItemHeight()
        {
            // Every copy is taken to have the template's height.
            return ((RectTransform)item.transform).rect.height;
        }

        private void LateUpdate()
        {
            if (m_IsDirty)
            {
                RefreshList();
            }
        }
    }
}
