/*
 * Represents one chosen-prop slot. SetChosenProp stores a PropType and shows that prop's name from
 * GameEntry.Props, while the PropType setter changes only the stored value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia{
public class ChosenProp : MonoBehaviour
{
    public Image ChosenPropImg;
    public Text ChosenPropName;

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

    public void SetChosenProp(PropType propType)
    {
        this.propType = propType;
        ChosenPropName.text = GameEntry.Props.GetPropsName(propType);
    }
}
}
