/*
 * Result of starting a task: done, resumable, must wait, or an unknown error.
 */
namespace GameFramework
{
    public enum StartTaskStatus
    {
        Done,
        CanResume,
        HasToWait,
        UnknownError,
    }
}
