// The project's own chain move states for BallMoveCtrl.SetMoveState (the type of the GameEntryExtension namespace).
namespace GameEntryExtension
{
    public static class MoveState
    {
        public const int back = -1;
        public const int forward = 1;
    }
}
