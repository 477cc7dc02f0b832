// The project's own listener lists of one SimpleEvent name, for zero to three arguments.
using System;
using System.Collections.Generic;

namespace DalviRia
{
    /// <summary>
    /// Each SendMsg overload calls only the list for its own argument count, so SendMsg() and the
    /// two- and three-argument forms never reach a listener added to MsgP1Callback.
    /// </summary>
    public class EventCenterObject
    {
        public List<Action> MsgCallback = new List<Action>();
        public List<Action<object>> MsgP1Callback = new List<Action<object>>();
        public List<Action<object, object>> MsgP2Callback = new List<Action<object, object>>();
        public List<Action<object, object, object>> MsgP3Callback = new List<Action<object, object, object>>();

        public void SendMsg()
        {
            // Iterating a ToArray copy lets a callback add or remove listeners while the message
            // is being sent; those changes take effect from the next send, and an exception in one
            // callback stops the rest.
            foreach (Action callback in MsgCallback.ToArray())
            {
                callback();
            }
        }

        public void SendMsg(object obj1)
        {
            foreach (Action<object> callback in MsgP1Callback.ToArray())
            {
                callback(obj1);
            }
        }

        public void SendMsg(object obj1, object obj2)
        {
            foreach (Action<object, object> callback in MsgP2Callback.ToArray())
            {
                callback(obj1, obj2);
            }
        }

        public void SendMsg(object obj1, object obj2, object obj3)
        {
            foreach (Action<object, object, object> callback in MsgP3Callback.ToArray())
            {
                callback(obj1, obj2, obj3);
            }
        }
    }
}
