namespace GameFramework
{
    public enum TaskStatus
    {
        Todo,
        Doing,
        Done,
    }
}
