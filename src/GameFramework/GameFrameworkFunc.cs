/*
 * Function delegates with zero to three arguments. Parameters are contravariant and TResult is
 * covariant, so a method returning a derived type fits where a base result is expected.
 */
namespace GameFramework
{
    public delegate TResult GameFrameworkFunc<out TResult>();

    public delegate TResult GameFrameworkFunc<in T, out TResult>(T arg);

    public delegate TResult GameFrameworkFunc<in T1, in T2, out TResult>(T1 arg1, T2 arg2);

    public delegate TResult GameFrameworkFunc<in T1, in T2, in T3, out TResult>(T1 arg1, T2 arg2, T3 arg3);
}
