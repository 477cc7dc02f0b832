/*
 * Makes a sibling Image ignore clicks on pixels whose alpha is below a set threshold, so irregular
 * sprites react only where visible.
 */
using UnityEngine;
using UnityEngine.UI;
public class IrregulaButton : MonoBehaviour
{
    [Tooltip("设定Sprite响应的Alpha阈值")]
    [Range(0f, 0.5f)]
    public float alpahThreshold = 0.5f;
    void Awake()
    {
        Image image = GetComponent<Image>();
        if (null != image)
        {
            // Unity skips raycasts on pixels with alpha under this value; this works only when the
            // sprite texture is readable.
            image.alphaHitTestMinimumThreshold = this.alpahThreshold;
        }
    }
}
