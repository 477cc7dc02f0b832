/*
 * Bit flags that combine; for example, AllowNoHandler | AllowMultiHandler equals 3, and Default is
 * none.
 */
using System;

namespace GameFramework
{
    [Flags]
    public enum EventPoolMode
    {
        Default = 0,
        AllowNoHandler = 1,
        AllowMultiHandler = 2,
        AllowDuplicateHandler = 4,
    }
}
