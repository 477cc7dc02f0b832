// Stand-ins of Unity's Mask, CanvasScaler, GraphicRaycaster and ContentSizeFitter: nothing is
// laid out or clipped on screen. A Mask limits the EventSystem's raycasts to its rect;
// a canvas is hit with or without a GraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Mask : UIBehaviour
    {
    }

    public partial class CanvasScaler : UIBehaviour
    {
    }

    public partial class GraphicRaycaster : UIBehaviour
    {
    }

    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            PreferredSize = 2
        }

        public FitMode verticalFit { get; set; }
    }
}
