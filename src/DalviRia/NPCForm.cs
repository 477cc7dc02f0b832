/*
 * Shows an indicator over an NPC: opening stores the NPC data and hides every indicator, and
 * SetImage activates the one that matches the current level progress, placed at the screen
 * position of the NPC's skill icon child.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalviRia{
public class NPCForm : UGuiForm
{
    private Transform NPCTransform;
    private RectTransform CanvaRect;
    public GameObject[] SkeletonGraphicGoArr;
    private NPCFormData m_NPCFormData = null;

        Vector2 offset = new Vector2(0, 120);


    public override void OnInit(object userData)
    {
        base.OnInit(userData);
        CanvaRect = transform.parent.parent.GetComponent<RectTransform>();
    }
    public override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        if (userData == null)
        {
            return;
        }
        m_NPCFormData = userData as NPCFormData;
        HideGo();
    }
        
    public override void OnClose(bool isShutdown, object userData)
    {
        base.OnClose(isShutdown, userData);
    }
    public void SetImage(string imagePath)
    {

            HideGo();  
            if (GameEntry.Level.Process < 6)
            {
                // Progress 1 to 5 maps to indices 0 to 4, so Process 3 shows the third entry;
                // m_NPCFormData must already have been set by OnOpen.
                SkeletonGraphicGoArr[GameEntry.Level.Process - 1].transform.localPosition = GameEntry.Map.WorldToUIPos(m_NPCFormData.NPCTransform.Find("npcBossSkillIcon").position);
                SkeletonGraphicGoArr[GameEntry.Level.Process - 1].SetActive(true);
            }


      
    }

    public void HideGo()
    {
        for (int i = 0; i < SkeletonGraphicGoArr.Length; i++)
        {
            SkeletonGraphicGoArr[i].SetActive(false);
        }
    }
}
}
