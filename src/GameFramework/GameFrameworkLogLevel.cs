/*
 * Severity levels run from 0 (Debug) to 4 (Fatal), so levels compare numerically.
 */
namespace GameFramework
{
    public enum GameFrameworkLogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
        Fatal,
    }
}
