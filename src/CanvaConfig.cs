/*
 * Sets the GroupType that a canvas belongs to; it defaults to the enum's zero value.
 */
using UnityEngine;
using DalviRia;
public class CanvaConfig : MonoBehaviour
{
    public GroupType Group = 0;
}
