using UnityEngine;

namespace DalviRia
{
/// <summary>
/// 排行榜数据
/// </summary>
public class NewRankData {


    /// <summary>
    /// 排名
    /// </summary>
    /// <value>The ranking.</value>
    public int Ranking{ get;set;}



    /// <summary>
    /// 昵称
    /// </summary>
    /// <value>The name of the user.</value>
    public string UserName{ get;set;}


 
    /// <summary>
    /// 分数
    /// </summary>
    /// <value>The score.</value>
    public int ScoreNum{ get;set;}

    /// <summary>
    /// 击杀数
    /// </summary>
    /// <value>The score.</value>
    public int KillNum{ get;set;}
}
}
