/*
 * Gives each UI group a canvas whose sort order overrides to 1000 × depth, and in Start stretches
 * the group to fill its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace DalviRia
{
	/// <summary>
	/// UGUI界面组辅助器。
	/// </summary>
	public class UGuiGroupHelper : UIGroupHelperBase
	{
		/// <summary>
		/// Forms in a group add 100 per in-group step on top of this; see UGuiForm.OnDepthChanged.
		/// </summary>
		public const int DepthFactor = 1000;

		private int m_Depth;
        Canvas m_CachedCanvas = null;

		/// <summary>
		/// 设置界面组深度。
		/// </summary>
		/// <param name="depth">界面组深度。</param>
		public override void SetDepth(int depth)
		{
			// SetDepth uses the canvas cached in Awake, so it must not run before Awake.
			m_Depth = depth;
			m_CachedCanvas.overrideSorting = true;
			m_CachedCanvas.sortingOrder = DepthFactor * depth;
		}
        private void Awake()
        {
          m_CachedCanvas = gameObject.GetOrAddComponent<Canvas>();
          gameObject.GetOrAddComponent<GraphicRaycaster>();
        }
        // Start is called before the first frame update
        void Start()
        {
            m_CachedCanvas.overrideSorting = true;
            // Start reapplies m_Depth, so a depth set before Start is kept.
            m_CachedCanvas.sortingOrder = DepthFactor * m_Depth;

            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.localPosition = new Vector3(0, 0, 0);
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = new Vector3(0f, 0, 0);
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);

        }

    }
}
