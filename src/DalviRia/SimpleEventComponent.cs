/*
 * Routes named events to callbacks without event classes. Each name maps to one EventCenterObject
 * that holds separate lists for callbacks taking zero, one, two or three object arguments. AddMsg
 * creates the entry on first use and appends, allowing duplicates, while AddSingleMsg appends only
 * when the same delegate isn't already there. RemoveMsg drops one matching delegate and
 * RemoveAllMsg drops every match; entries stay in the map after their last callback goes. SendMsg
 * forwards to the entry's send for the matching argument count and does nothing for an unknown
 * name.
 */
using System;
using System.Collections.Generic;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class SimpleEventComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Keyed by event name with the default case-sensitive comparison, so senders and listeners
        /// must use exactly the same string.
        /// </summary>
        Dictionary<string, EventCenterObject> msgCallbackList = new Dictionary<string, EventCenterObject>();

        /// <summary>
        /// 直接添加消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddMsg(string evtName, Action fun)
        {
            // Adding the same delegate twice stores it twice, so it runs twice per send;
            // AddSingleMsg avoids that.
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].MsgCallback.Add(fun);
            }
            else
            {
                // The first registration for a name creates its holder, and later registrations
                // reuse it.
                msgCallbackList[evtName] = new EventCenterObject();
                msgCallbackList[evtName].MsgCallback.Add(fun);
            }
        }
        /// <summary>
        /// 直接添加消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddMsg(string evtName, Action<object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {

                msgCallbackList[evtName].MsgP1Callback.Add(fun);
            }
            else
            {
                msgCallbackList[evtName] = new EventCenterObject();
                msgCallbackList[evtName].MsgP1Callback.Add(fun);
            }
        }
        /// <summary>
        /// 直接添加消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddMsg(string evtName, Action<object, object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].MsgP2Callback.Add(fun);
            }
            else
            {
                msgCallbackList[evtName] = new EventCenterObject();
                msgCallbackList[evtName].MsgP2Callback.Add(fun);
            }
        }

        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveMsg(string evtName, Action fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                // Matching is by delegate equality, meaning the same method on the same target, so
                // a freshly written lambda won't remove an earlier one. RemoveAllMsg exists for
                // clearing every copy.
                msgCallbackList[evtName].MsgCallback.Remove(fun);
            }
        }
        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveMsg(string evtName, Action<object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].MsgP1Callback.Remove(fun);
            }
        }

        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveMsg(string evtName, Action<object, object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].MsgP2Callback.Remove(fun);
            }
        }

        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveMsg(string evtName, Action<object, object, object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].MsgP3Callback.Remove(fun);
            }
        }
        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveAllMsg(string evtName, Action<object> fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                // Stepping i back after RemoveAt rechecks the slot the next item slid into; e.g.
                // [f, f, g] becomes [f, g], then [g]. If the list were null, the lifted comparison
                // is false and the loop ends.
                for (int i = 0; i < msgCallbackList[evtName].MsgP1Callback?.Count; i++)
                {
                    if (msgCallbackList[evtName].MsgP1Callback[i] == fun)
                    {
                        msgCallbackList[evtName].MsgP1Callback.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        /// <summary>
        /// 直接移除消息
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void RemoveAllMsg(string evtName, Action fun)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                for (int i = 0; i < msgCallbackList[evtName].MsgCallback?.Count; i++)
                {
                    if (msgCallbackList[evtName].MsgCallback[i] == fun)
                    {
                        msgCallbackList[evtName].MsgCallback.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        /// <summary>
        /// 添加单一消息（不存在的方法才添加）
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddSingleMsg(string evtName, Action fun)
        {
            if (!msgCallbackList.ContainsKey(evtName))
            {
                // Creating the holder first means the Contains check below always has a holder to
                // look in.
                msgCallbackList[evtName] = new EventCenterObject();
            }

            // Appends only when an equal delegate isn't registered yet, so repeated calls leave a
            // single copy.
            if (!msgCallbackList[evtName].MsgCallback.Contains(fun))
            {
                msgCallbackList[evtName].MsgCallback.Add(fun);
            }
        }
        /// <summary>
        /// 添加单一消息（不存在的方法才添加）
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddSingleMsg(string evtName, Action<object> fun)
        {
            if (!msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName] = new EventCenterObject();
            }

            if (!msgCallbackList[evtName].MsgP1Callback.Contains(fun))
            {
                msgCallbackList[evtName].MsgP1Callback.Add(fun);
            }
        }
        /// <summary>
        /// 添加单一消息（不存在的方法才添加）
        /// </summary>
        /// <param name="evtName"></param>
        /// <param name="fun"></param>
        public void AddSingleMsg(string evtName, Action<object, object, object> fun)
        {
            if (!msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName] = new EventCenterObject();
            }

            if (!msgCallbackList[evtName].MsgP3Callback.Contains(fun))
            {
                msgCallbackList[evtName].MsgP3Callback.Add(fun);
            }
        }
        /// <summary>
        /// 发送消息    
        /// </summary>
        /// <param name="evtName"></param>
        public void SendMsg(string evtName)
        {
            // An unknown name is silently ignored, so sending before anyone has registered does
            // nothing.
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].SendMsg();
            }
        }
        /// <summary>
        /// 发送消息    
        /// </summary>
        /// <param name="evtName"></param>
        public void SendMsg(string evtName, object objData)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                // The payload travels as object, so each listener's cast must match what the
                // sender passes.
                msgCallbackList[evtName].SendMsg(objData);
            }
        }
        /// <summary>
        /// 发送消息    
        /// </summary>
        /// <param name="evtName"></param>
        public void SendMsg(string evtName, object objData, object obj2)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].SendMsg(objData, obj2);
            }
        }
        /// <summary>
        /// 发送消息    
        /// </summary>
        /// <param name="evtName"></param>
        public void SendMsg(string evtName, object objData, object obj2, object obj3)
        {
            if (msgCallbackList.ContainsKey(evtName))
            {
                msgCallbackList[evtName].SendMsg(objData, obj2, obj3);
            }
        }
    }
}
