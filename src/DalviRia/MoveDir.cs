/*
 * Moves its GameObject in a straight line in world space across the map's full width or height
 * over AllTime seconds, then disables itself. OnEnable fixes the direction from the object's
 * current orientation and the distance from GameEntry.Map.Rect, and it resets progress. Each
 * re-enable therefore starts a new run from wherever the object currently is.
 */
using UnityEngine;

namespace DalviRia
{
    class Move : MonoBehaviour
    {
        public MoveDir Dir;

        public float AllTime;

        private float Dis;

        private Vector3 moveDir;

        private float speed;

        public void OnEnable()
        {
            switch (Dir)
            {
                case MoveDir.Top:
                    moveDir = transform.up;
                    Dis = GameEntry.Map.Rect.height;
                    break;
                case MoveDir.Down:
                    moveDir = -transform.up;
                    Dis = GameEntry.Map.Rect.height;
                    break;
                case MoveDir.Left:
                    moveDir = -transform.right;
                    Dis =  GameEntry.Map.Rect.width;
                    break;
                case MoveDir.Right:
                    moveDir = transform.right;
                    Dis = GameEntry.Map.Rect.width;
                    break;
            }

            moveDis = 0;
            // AllTime must be positive. For example, a map height of 10 with AllTime 2 gives a
            // speed of 5 units per second, so the run lasts about 2 seconds.
            speed = Dis / AllTime;
        }

        private float moveDis;
        public void Update()
        {
            transform.Translate(moveDir * speed * Time.deltaTime, Space.World);

            moveDis += speed * Time.deltaTime;

            // Progress is summed from speed rather than measured from position, and the last step
            // is not clamped, so the object can stop slightly past Dis.
            if (moveDis >= Dis)
            {
                enabled = false;
            }
        }
    }
}
