/*
 * Declares the ad enums and an AdManager component whose Android callback methods take strings
 * from the native side and write them to the Unity log. AndroidCallBackEvenId splits its message
 * on underscores into type, id, times and state, parses the numeric parts, and switches on the
 * type against AnroidToUnityType's ordinal values to log which ad kind called back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Runtime.InteropServices;

public enum RemoteType
{
    Image,
    Text

}
public enum InterType
{
    Image,
    Video
}
public enum AdCallBackState
{
    Ready,
    Fail,
    Show,
    Close,
    Reward,
    VideoErr,
}
public enum GroupType//广告的显示层级
{
    Middle,
    Top,
    TopMost
}

/// <summary>
/// Members take the implicit values 0 to 4, and these must match the type number in callback
/// messages, so new members belong at the end.
/// </summary>
public enum AnroidToUnityType//安卓传给unity的回调类型
{
    Banner,
    Inters,
    Icon,
    NativeExpress,
    RewardVideo,
}
public enum RewardVideoCode
{
    Fail,
    Success
}
public class AdManager : MonoBehaviour
{
    #region Android回调
    public void AndroidCallBackMessage(string message)
    {
        Debug.Log("CS AndroidCallBackMessage:" + message);
    }
    public void AndroidCallBackEvenId(string message)
    {
        Debug.Log("CS AndroidCallBackMessage:" + message);
        // A message such as "4_7_1_0" gives type 4 (RewardVideo), id "7", times 1 and state 0.
        // With fewer than four parts, indexing throws IndexOutOfRangeException, and a non-numeric
        // field throws FormatException.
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
