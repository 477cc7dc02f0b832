/*
 * Stores the notch height as a fraction of screen height in GameDate.CutOutRatio. For example,
 * "90" on a 1920-pixel screen gives 0.046875.
 */
using UnityEngine;
namespace DalviRia
{
    /// <summary>
    /// 屏幕适配
    /// </summary>
    public class ScreenAdapation : MonoBehaviour
    {
        /// <summary>
        /// 屏幕适配
        /// </summary>
        public void ScreenAdaptation(string height)
        {
            GameDate.CutOutRatio = float.Parse(height) / Screen.height;
            Debug.Log("刘海屏的高度为" + height);
        }
    }
}
