/*
 * Makes a prop row draggable onto the chosen-prop slots. Dragging shows a floating image with the
 * prop name that follows the pointer. Dropping it on a ChosenProp target swaps that slot's prop
 * and updates GameEntry.Props.ChosenPropList. A drop elsewhere, or of a prop already chosen in
 * another slot, tweens the image back to its start and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace DalviRia
{
    public class PropSolt : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Image FloatPropImg;

        private Vector3 beginPos;
        private Image image;

        private PropType propType;

        public PropType PropType
        {
            get
            {
                return propType;
            }

            set
            {
                propType = value;
            }
        }

        private void Start()
        {
            beginPos = transform.position;
            image = transform.GetComponent<Image>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag that starts with the mouse outside the screen is ignored.
            if (!new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition))
            {
                return;
            }
            // Turning off raycasts on the floating image lets the pointer report the object
            // underneath it, which OnEndDrag checks as the drop target.
            FloatPropImg.raycastTarget = false;
            beginPos = transform.position;
            FloatPropImg.gameObject.SetActive(true);
            FloatPropImg.transform.Find("FloatText").GetComponent<Text>().text = GameEntry.Props.GetPropsName(PropType);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition)) return;
            Vector3 worldPosition;
            // Converts the pointer into a world point on the parent's plane; if that fails, the
            // image keeps its last position.
            bool isRect = RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera, out worldPosition);
            if (isRect)
            {
                FloatPropImg.transform.position = worldPosition;
            }
            FloatPropImg.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            PropSolt p = eventData.pointerEnter != null ? eventData.pointerEnter.GetComponent<PropSolt>() : null;
            if (p != null && p.transform != transform)
            {
                FloatPropImg.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The drop target is recognised by its name prefix and must carry a ChosenProp
            // component.
            if (eventData.pointerEnter != null && eventData.pointerEnter.name.StartsWith("ChosenPropImg"))
            {
                if (IsCanChangePropType(this.PropType, eventData.pointerEnter.GetComponent<ChosenProp>().PropType))
                {
                    // Removing the slot's old type before adding the new one keeps the list at one
                    // entry per slot.
                    GameEntry.Props.ChosenPropList.Remove(eventData.pointerEnter.GetComponent<ChosenProp>().PropType);
                    eventData.pointerEnter.GetComponent<ChosenProp>().SetChosenProp(this.PropType);
                    FloatPropImg.gameObject.SetActive(false);
                    GameEntry.Props.ChosenPropList.Add(this.PropType);
                }
                else
                {
                    UIExtension.OpenNormalTip(GameEntry.UI, string.Format("{0}道具已经存在选择的列表中", GameEntry.Props.GetPropsName(this.PropType)));
                    FloatPropImg.transform.DOMove(beginPos, 0.2f).OnComplete(() =>
                    {
                        FloatPropImg.transform.localScale = Vector3.one;
                        FloatPropImg.gameObject.SetActive(false);
                    });
                }
            }
            else
            {
                FloatPropImg.transform.DOMove(beginPos, 0.2f).OnComplete(() =>
                {
                    FloatPropImg.transform.localScale = Vector3.one;
                    FloatPropImg.gameObject.SetActive(false);
                });
            }
        }

        //是否能改变道具类型
        private bool IsCanChangePropType(PropType currentPropType,PropType chosenPropType)
        {
            // Refuses only when the dragged type is already chosen in a different slot; for
            // example, dropping 1002 onto the slot that holds 1002 is allowed, but dropping it
            // onto a slot holding 1003 while 1002 is chosen elsewhere is not.
            for (int i = 0; i < GameEntry.Props.ChosenPropList.Count; i++)
            {
                if (currentPropType == GameEntry.Props.ChosenPropList[i] && chosenPropType != GameEntry.Props.ChosenPropList[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
