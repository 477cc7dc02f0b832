/*
 * Carries the pass or fail result into the pass-level form; Clear resets it to false after the
 * base reset.
 */
using UnityEngine;

namespace DalviRia{
/// <summary>
/// 通关界面数据
/// </summary>
public class PassLevelData : UIBaseData
{
    private bool isPass;

    public bool IsPass
    {
        get
        {
            return isPass;
        }
    }

    public void SetPass(bool pass)
    {
        isPass = pass;
    }

    public override void Clear()
    {
        base.Clear();
        isPass = false;
    }
}
}
