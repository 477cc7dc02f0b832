namespace DalviRia
{
    /// <summary>
    /// 炸弹
    /// </summary>
    internal class Boom : FireBall
    {
    }
}
