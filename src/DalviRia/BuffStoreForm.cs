/*
 * Declares a UGuiForm subclass that adds no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia
{
    public class BuffStoreForm : UGuiForm
    {

    }

}
