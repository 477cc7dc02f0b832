using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// 引用池组件。
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Game Framework/ReferencePool")]
    public sealed class ReferencePoolComponent : GameFrameworkComponent
    {

    }
}
