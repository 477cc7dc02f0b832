/*
 * Starts the procedure chain from a scene component. Start takes the ProcedureInit from obj,
 * activates obj and ADObj, then calls Enter on it. It also holds the Android callback entry
 * points. The "@Initialize" message logs device and ad identifiers from TTAdManager.Instance and
 * adds a bottom banner, while event messages are split and logged by ad type.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using System;
using UnityEngine;
using GameFramework.Procedure;
namespace DalviRia
{
    /// <summary>
    /// 流程管理器。
    /// </summary>
    public class ProcedureManager : MonoBehaviour
    {
        public GameObject obj;
        public GameObject game;
        private ProcedureInit Init;
        public GameObject ADObj;
        private void Start()
        {

            // GetComponent finds the component even while obj is inactive, so it can be fetched
            // before SetActive. Enter runs last, after both objects are active.
            Init = obj.GetComponent<ProcedureInit>();
            obj.SetActive(true);


            ADObj.SetActive(true);
            Init.Enter();

        }

        #region Android回调
        public void AndroidCallBackMessage(string message)
        {
            Debug.Log("CS AndroidCallBackMessage:" + message);

            // Only the exact string "@Initialize" triggers this branch. Any other message is only
            // logged.
            if (message == "@Initialize")
            {
                Debug.Log("AndorId:" + TTAdManager.Instance.GetAdUserId());
                Debug.Log("IMEI" + TTAdManager.Instance.GetPhoneIMEI());
                Debug.Log("Virtual" + TTAdManager.Instance.GetRomVirtualCode());
                TTAdManager.Instance.AddBannerButtomCenter();
            }
        }
        public void AndroidCallBackEvenId(string message)
        {
            Debug.Log("CS AndroidCallBackMessage:" + message);
            // This parses the same way as AdManager.AndroidCallBackEvenId. It needs four
            // underscore-separated fields, with the first, third and fourth numeric; otherwise
            // indexing or int.Parse throws.
            string[] parts = message.Split('_');
            string type = parts[0];
            string id = parts[1];
            string timesStr = parts[2];
            string stateStr = parts[3];
            Debug.Log("type: " + type);
            Debug.Log("id: " + id);
            Debug.Log("times: " + timesStr);
            Debug.Log("statestr: " + stateStr);
            int times = int.Parse(timesStr);
            int state = int.Parse(stateStr);
            switch (int.Parse(type))
            {
                case (int)AnroidToUnityType.Banner:
                    Debug.Log("Banner回调");
                    break;
                case (int)AnroidToUnityType.Inters:
                    Debug.Log("Inters回调");
                    
                    break;
                case (int)AnroidToUnityType.Icon:
                    Debug.Log("Icon回调");
                    
                    break;
                case (int)AnroidToUnityType.NativeExpress:
                    Debug.Log("NativeExpress回调");
                   
                    break;
                case (int)AnroidToUnityType.RewardVideo:
                    Debug.Log("RewardVideo回调");
                   
                    break;
                default:
                    break;
            }
           
            Debug.Log("CS AndroidCallBackMessage:" + message);
        }
        #endregion
    }
}
