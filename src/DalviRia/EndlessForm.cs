/*
 * Declares a UI form with only an empty parameterless constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;

namespace DalviRia
{
    public class EndlessForm : UGuiForm
    {
        public EndlessForm()
        {
        }
    }
}
