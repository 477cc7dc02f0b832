/*
 * Plain data holder pairing a progress value with a score, both starting at zero.
 */
using GameFramework;
namespace DalviRia
{
    public class HightestScore
    {
        public int process = 0;

        public int score = 0;
    }
}
