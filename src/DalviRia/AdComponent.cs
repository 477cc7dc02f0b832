/*
 * Framework component with no members of its own; it registers through GameFrameworkComponent's
 * Awake.
 */
using GameFramework;
using GameFramework.Resource;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class AdComponent : GameFrameworkComponent
    {
    }
}
