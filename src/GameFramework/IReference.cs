/*
 * Types implementing this expose Clear to reset their own state.
 */
namespace GameFramework
{
    public interface IReference
    {
        void Clear();
    }
}
