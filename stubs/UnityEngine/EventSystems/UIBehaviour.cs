// Stand-in of Unity's UIBehaviour: the base of the UI components, with OnEnable/OnDisable as
// protected virtuals so the UI classes can extend them.
namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
