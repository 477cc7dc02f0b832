/*
 * Holds a start position, a MoveDir, a move time and a flag that turns moving on or off.
 */
using DG.Tweening;
using GameFramework.DataTable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalviRia
{
    class FireFormDate
    {
        public Vector3 BornPos;
        public MoveDir MoveDir;
        public float MoveTime;
        public bool IsOpenMove;
    }
}
