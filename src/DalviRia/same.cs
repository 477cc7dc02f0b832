/*
 * Fire ball subtype that adds no members of its own and behaves as FireBall.
 */
using UnityEngine;

namespace DalviRia
{
    internal class same : FireBall
    {
    }
}
