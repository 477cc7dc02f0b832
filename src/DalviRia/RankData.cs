using UnityEngine;
using DalviRia;

namespace DalviRia
{
/// <summary>
/// 排行榜数据
/// </summary>
public class RankData {

    /// <summary>
    /// 当前排名
    /// </summary>
    /// <value>The current ranking.</value>
    public int CurrentRanking{ get; set; }

    /// <summary>
    /// 旧的排名
    /// </summary>
    /// <value>The old ranking.</value>
    public int OldRanking { get; set; }

    /// <summary>
    /// 头像Id
    /// </summary>
    /// <value>The head image identifier.</value>
    public int HeadImgId{ get;set;}

    /// <summary>
    /// 昵称
    /// </summary>
    /// <value>The name of the user.</value>
    public string UserName{ get;set;}

    /// <summary>
    /// 段位
    /// </summary>
    /// <value>The level.</value>
    public int Chapter{ get;set;}

    /// <summary>
    /// 关卡
    /// </summary>
    /// <value>The level.</value>
    public int LevelNum{ get;set;}

    /// <summary>
    /// 分数
    /// </summary>
    /// <value>The score.</value>
    public int ScoreNum{ get;set;}

    /// <summary>
    /// 排名变化   +上升，-下降
    /// </summary>
    /// <value>The ranking change.</value>
    public int RankChange{ get;set;}

}
}
