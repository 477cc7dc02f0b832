/*
 * Ordinary virus that refuses elimination by an inserted ball or fire ball exactly when that hit
 * breaks an active cover instead; the boolean overload passes its flag straight through.
 */
namespace DalviRia
{
    internal class Normal : Virus
    {
        public override bool IsCanEliminate(Ball insertBall)
        {
            if (EliminateCover())
            {
                return false;
            }

            return true;
        }

        public override bool IsCanEliminate(FireBall fireBall)
        {
            if (this.EliminateCover())
            {
                return false;
            }
            return true;
        }

        public override bool IsCanEliminate(bool isEliminate)
        {
            return isEliminate;
        }
    }
}
