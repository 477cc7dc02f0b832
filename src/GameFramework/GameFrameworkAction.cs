/*
 * Action delegates with zero to three arguments, each contravariant, so a handler taking a base
 * type fits.
 */
namespace GameFramework
{
    public delegate void GameFrameworkAction();

    public delegate void GameFrameworkAction<in T>(T obj);

    public delegate void GameFrameworkAction<in T1, in T2>(T1 arg1, T2 arg2);

    public delegate void GameFrameworkAction<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
}
