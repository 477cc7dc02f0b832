/*
 * Reads the clock as milliseconds or seconds since the Unix epoch, turns epoch seconds into local
 * dates, and formats them for display. Message and chat times are grouped by age into today,
 * yesterday and older. Countdowns are formatted as hour:minute:second text. The long-based
 * formatters all go through GetDateTime before formatting.
 */
using System;
using UnityEngine;
using LitJson;
using System.Linq;


namespace DalviRia
{
    public static class TimeHelper
    {
        /// <summary>
        /// Tick count of the Unix epoch in UTC. Subtracting it from DateTime.UtcNow.Ticks gives
        /// 100-nanosecond ticks since 1970.
        /// </summary>
        private static readonly long epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        public static long ClientNow()
        {
            // Dividing by 10000 turns ticks into whole milliseconds.
            return (DateTime.UtcNow.Ticks - epoch) / 10000;
        }

        public static long ClientNowSeconds()
        {
            // Dividing by 10000000 gives seconds; integer division drops the fraction.
            return (DateTime.UtcNow.Ticks - epoch) / 10000000;
        }

        /// <summary>
        /// 获取客户端时间
        /// </summary>
        /// <returns></returns>
        public static long Now()
        {
            return ClientNow();
        }

        /// <summary>
        /// 时间戳转本地时间
        /// </summary>
        /// <param name="curSeconds"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(int curSeconds)
        {
            // The seconds are added to the epoch first and then the sum is shifted into the local
            // zone, so the result is local wall-clock time.
            return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1).AddSeconds(curSeconds));
        }

        public static DateTime GetDateTime(long curSeconds)
        {
            return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1).AddSeconds(curSeconds));
        }

        /// <summary>
        /// 获取消息时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetMessageTime(DateTime time)
        {
            // Under one day of age shows the clock time, and under two days shows the word for
            // yesterday.
            TimeSpan sp = DateTime.UtcNow.Subtract(time.ToUniversalTime());
            string messageTime = string.Empty;
            if (sp.TotalDays < 1)//当天
            {
                messageTime = time.ToShortTimeString();
            }
            else if (sp.TotalDays < 2)//昨天
            {
                messageTime = "昨天";
            }
            else if (time.ToLongDateString().Contains("年"))
            {
                messageTime = time.ToLongDateString().Split('年')[1];
            }
            return messageTime;
        }

        public static string GetMessageTime(long curSeconds)
        {
            return GetMessageTime(GetDateTime(curSeconds));
        }

        /// <summary>
        /// 聊天消息时间
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetChatMessageTime(DateTime time)
        {
            // Same age buckets as GetMessageTime, but the older buckets also append the short
            // clock time.
            TimeSpan sp = DateTime.UtcNow.Subtract(time.ToUniversalTime());
            string messageTime = string.Empty;
            if (sp.TotalDays < 1)//当天
            {
                messageTime = time.ToShortTimeString();
            }
            else if (sp.TotalDays < 2)//昨天
            {
                messageTime = "昨天 " + time.ToShortTimeString();
            }
            else if (time.ToLongDateString().Contains("年"))
            {
                messageTime = time.ToLongDateString().Split('年')[1] + " " + time.ToShortTimeString();

            }
            return messageTime;
        }
        public static string GetChatMessageTime(long curSeconds)
        {
            return GetChatMessageTime(GetDateTime(curSeconds));
        }

        public static string SecondToHourMinSec(long second)
        {
            // Convert.ToInt32 throws above int.MaxValue. Hours is only the hour-of-day part, so
            // whole days are dropped: 90000 s gives 01:00:00.
            TimeSpan timeSpan = new TimeSpan(0, 0, Convert.ToInt32(second));
            string str = "";
            // Exactly one branch applies. For example, 3725 s gives 01:02:05, 125 s gives 02:05,
            // and 45 s gives 00:45.
            if (timeSpan.Hours > 0)
            {
                str = string.Format("{0:00}", timeSpan.Hours) + ":" + string.Format("{0:00}", timeSpan.Minutes) + ":" + string.Format("{0:00}", timeSpan.Seconds);
            }
            if (timeSpan.Hours == 0 && timeSpan.Minutes > 0)
            {
                str = string.Format("{0:00}", timeSpan.Minutes) + ":" + string.Format("{0:00}", timeSpan.Seconds);
            }
            if (timeSpan.Hours == 0 && timeSpan.Minutes == 0)
            {
                str = "00:" + string.Format("{0:00}", timeSpan.Seconds);
            }
            return str;
        }

    }
}
