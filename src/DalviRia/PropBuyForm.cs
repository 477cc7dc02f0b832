/*
 * Declares a UI form type that adds nothing to UGuiForm.
 */
using UnityEngine;

namespace DalviRia
{
    public class PropBuyForm : UGuiForm
    {
    }
}
