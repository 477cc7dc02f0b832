// The project's own list view: one active copy of the item template per index, each rendered by onItemRender.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DalviRia
{
    public class ScrollView : MonoBehaviour
    {
        //列表项模板
        public GameObject item;
        public UnityEvent<int, Transform> onItemRender = new UnityEvent<int, Transform>();

        private readonly List<Transform> m_Items = new List<Transform>();
        private uint m_NumItems;
        private bool m_IsDirty;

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
            for (int i = m_Items.Count; i < m_NumItems; i++)
            {
                m_Items.Add(Instantiate(item, item.transform.parent).transform);
            }
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].gameObject.SetActive(i < m_NumItems);
                if (i < m_NumItems)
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
