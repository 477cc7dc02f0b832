namespace DalviRia
{
    /// <summary>
    /// 药丸
    /// </summary>
    internal class FirePill : FireBall
    {

    }
}
