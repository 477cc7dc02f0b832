// The project's own base of client-to-server packets: the packet id and a reset.
using GameFramework;

namespace DalviRia
{
    public abstract class CSPacketBase : IReference
    {
        public abstract int Id { get; }

        public virtual void Clear()
        {
        }
    }
}
