/*
 * Fire ball subtype that adds no members and behaves exactly as FireBall.
 */
using UnityEngine;

namespace DalviRia
{
    internal class Through : FireBall
    {
    }
}
