/*
 * Default download priority; as a const, its value 0 is compiled into callers.
 */
namespace GameFramework.Download
{
    public static class Constant
    {
        public const int DefaultPriority = 0;
    }
}
