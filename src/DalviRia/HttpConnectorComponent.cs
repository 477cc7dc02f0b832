/*
 * Sends leaderboard and server-time HTTP calls, each signed with headers built from the user id, a
 * millisecond timestamp and a fixed key hashed with MD5. The public request methods build a form
 * and pass it to SendRequest, which wraps it in an HttpRequest and starts a coroutine; a null form
 * becomes a GET and any form a POST. The coroutine and its UnityWebRequest are stored under that
 * HttpRequest so AbortRequest can stop both. The server-time callback stores the server timestamp,
 * clears the endless high score when the day has changed, and clears it again after the remaining
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using GameFramework.Event;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityGameFramework.Runtime;


namespace DalviRia
{
	/// <summary>
	/// Http网络通信组件
	/// 提供获取全球排行榜、获取个人排行榜、持久化玩家数据、上传玩家得分几个接口
	/// </summary>
	public class HttpConnectorComponent : GameFrameworkComponent
	{
		/// <summary>
		/// 存放所有执行中的协程
		/// </summary>
		Dictionary<HttpRequest, Coroutine> allRequestCoroutine = new Dictionary<HttpRequest, Coroutine>();

		/// <summary>
		/// 存放所有执行中的WWW
		/// </summary>
		Dictionary<HttpRequest, UnityWebRequest> allRequestWWW = new Dictionary<HttpRequest, UnityWebRequest>();

        /// <summary>
        /// Set only by SeverTimeCallback; it stays zero until a server-time reply has been handled.
        /// </summary>
        private long severTimeStamp;
        public long SeverTimeStamp
        {
			get { return severTimeStamp; }
			private set { severTimeStamp = value; }
		}
        private long surplusTimeRefresh;
        /// <summary>
        /// 距离刷新时间差
        /// </summary>
        public long SurplusTimeRefresh
        {
			get { return surplusTimeRefresh; }
			private set { surplusTimeRefresh = value; }
		}
        /// <summary>
        /// 获取排行榜信息
        /// </summary>
        public void GetRankInfo(string userId, int page, int limit, int type, HttpConnectorResponseCallback responseCallback)
		{
			WWWForm form = new WWWForm();
			form.AddField("userId", userId);
			form.AddField("page", page);
			form.AddField("limit", limit);
			form.AddField("type", type);//0.个人1.全球
			SendRequest(RankInterfaceApi.GetRankInfo, form, responseCallback);

		}

		/// <summary>
		/// 更新用户信息
		/// </summary>
		public void UpdateUserInfo(string userId, string userName, int unlimitedScore, int killNum, HttpConnectorResponseCallback responseCallback)
		{
			WWWForm form = new WWWForm();
			form.AddField("userId", userId);
			form.AddField("userName", userName);
			form.AddField("unlimitedScore", unlimitedScore);
			form.AddField("killNum", killNum);

			SendRequest(RankInterfaceApi.UpdateRankInfo, form, responseCallback);

		}
		/// <summary>
		/// 获取用户信息
		/// </summary>
		public void GetUserInfo(int userId, HttpConnectorResponseCallback responseCallback)
		{
			WWWForm form = new WWWForm();
			form.AddField("userId", userId);
			SendRequest(RankInterfaceApi.SaveUnlimitedScore, form, responseCallback);

		}

		public void GetSeverTime(HttpConnectorResponseCallback responseCallback)
		{
			// A null form makes StartHttpRequest issue a GET instead of a POST.
			SendRequest(RankInterfaceApi.GetSeverTime, null, responseCallback);
		}

		/// <summary>
		/// 发送Http请求
		/// </summary>
		/// <param name="url">请求的Url</param>
		/// <param name="form">提交的表单</param>
		/// <param name="responseCallback">请求返回的回调</param>
		/// <param name="timeout">超时时长</param>
		/// <returns>返回Http请求所在的载体（主要用于中断请求）</returns>
		public HttpRequest SendRequest(string url, WWWForm form = null, HttpConnectorResponseCallback responseCallback = null, int timeout = 10)
		{
			// An empty url logs and returns null without starting anything, so callers must allow
			// a null result.
			if (string.IsNullOrEmpty(url))
			{
				Debug.Log(string.Format("The url[{0}] of http request is empty!", url));
				return null;
			}

			HttpRequest httpRequest = new HttpRequest(url, form, responseCallback, timeout);
			// StartCoroutine runs the coroutine up to its first yield before returning, so the web
			// request is already in allRequestWWW when this entry is added.
			allRequestCoroutine.Add(httpRequest, StartCoroutine(StartHttpRequest(httpRequest)));

			return httpRequest;
		}

		/// <summary>
		/// 中断Http请求
		/// </summary>
		/// <param name="httpRequest">Http请求所在的载体</param>
		public void AbortRequest(HttpRequest httpRequest)
		{
			if (httpRequest == null) return;

			Coroutine coroutine = null;
			allRequestCoroutine.TryGetValue(httpRequest, out coroutine);
			if (coroutine != null)
			{
				// Stopping the coroutine first means the response callback never fires for an
				// aborted call.
				StopCoroutine(coroutine);
				allRequestCoroutine.Remove(httpRequest);
			}

			UnityWebRequest webRequest = null;
			allRequestWWW.TryGetValue(httpRequest, out webRequest);
			if (webRequest != null)
			{
				// Abort and then Dispose release the request here, because the stopped coroutine
				// will never reach its own Dispose.
				webRequest.Abort();
				webRequest.Dispose();
				allRequestWWW.Remove(httpRequest);
			}
		}

		/// <summary>
		/// 开始Http请求
		/// </summary>
		/// <param name="httpRequest">Http请求所在的载体</param>
		/// <returns></returns>
		private IEnumerator StartHttpRequest(HttpRequest httpRequest)
		{
            UnityWebRequest webRequest = null;
            if (httpRequest.Form == null)
            {
                webRequest = UnityWebRequest.Get(httpRequest.Url);
                string timeTick = GetTimeStamp();
                // token is the uppercase MD5 hex of userId-time-key; e.g. user 42 at time 1500
                // hashes "42-1500-" followed by the key. The same time string goes in the time
                // header.
                webRequest.SetRequestHeader("token", GetMd5Str(string.Format("{0}-{1}-{2}", GameEntry.UserInfo.TrueUserId, timeTick, RankInterfaceApi.TokenKey)));
                webRequest.SetRequestHeader("userId", GameEntry.UserInfo.TrueUserId);
                webRequest.SetRequestHeader("time", timeTick);
            }
            else
            {
                string timestamp = GetTimeStamp();
                webRequest = UnityWebRequest.Post(httpRequest.Url, httpRequest.Form);
                webRequest.SetRequestHeader("token", GetMd5Str(string.Format("{0}-{1}-{2}", GameEntry.UserInfo.TrueUserId, timestamp, RankInterfaceApi.TokenKey)));
                webRequest.SetRequestHeader("userId", GameEntry.UserInfo.TrueUserId);
                webRequest.SetRequestHeader("time", timestamp);
            }
            // UnityWebRequest.timeout is in seconds: 10 unless the caller passed another value.
            webRequest.timeout = httpRequest.Timeout;

            // Turns off the Expect: 100-continue handshake, so a POST body goes out together with
            // the headers.
            webRequest.useHttpContinue = false;

            allRequestWWW.Add(httpRequest, webRequest);

            yield return webRequest.SendWebRequest();

			// 完成后的回应
			string responseContent = null;
			string responseError = null;
			bool isSuccess = false;

			// The network or HTTP error text is captured, and an error means no success.
			if (webRequest.isNetworkError || webRequest.isHttpError)
			{
				responseError = webRequest.error;
			}

			if (webRequest.isDone && responseError == null)
			{
				responseContent = webRequest.downloadHandler.text;
				isSuccess = true;
			}

			// 回调Http请求
			if (httpRequest.ResponseCallback != null)
			{
				httpRequest.ResponseCallback(isSuccess, responseContent, responseError);
			}

            webRequest.Dispose();
            allRequestCoroutine.Remove(httpRequest);
            allRequestWWW.Remove(httpRequest);
		}
        /// <summary>
        /// 字符串加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetMd5Str(string str)
		{
			// Each of the 16 hash bytes becomes two uppercase hex digits through X2, giving a
			// 32-character string; e.g. byte 10 gives "0A".
			StringBuilder sb = new StringBuilder();
			var md5 = MD5.Create();
			byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
			for (int i = 0; i < bytes.Length; i++)
			{
				sb.Append(bytes[i].ToString("X2"));
			}
			return sb.ToString();
		}
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
		private string GetTimeStamp()
		{
			// Milliseconds since the Unix epoch in UTC, rounded to a whole number; e.g. 1.5 s
			// after it gives "1500".
			TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return Convert.ToInt64(ts.TotalMilliseconds).ToString();
		}

		private void Start()
		{
			GetSeverTime(SeverTimeCallback);
        }

        /// <summary>
        /// 获取服务器时间回调
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="responseContent"></param>
        /// <param name="responseError"></param>
        private async void SeverTimeCallback(bool isSuccess, string responseContent, string responseError)
        {
            // A failed or empty reply only logs the error, and the stored timestamp and high score
            // stay as they were.
            if (isSuccess && responseContent != null && responseContent != "")
            {
                // 保存每日清零属性的刷新时间，里面的数据需在刷新时间到后清除
                JsonData jsonData = JsonMapper.ToObject(responseContent);
                severTimeStamp = (long)jsonData["data"]["currentTime"];

                // The previous server time saved in settings. When its calendar day differs from
                // the new one, the endless high score is cleared before the new time is stored.
                long savedTimeStamp = (long)GameEntry.Setting.GetFloat(SettingKey.SeverTimeStamp);
                // 更新时间戳
                if (IsOneDay(ConverUtcToDateTime(savedTimeStamp), ConverUtcToDateTime(severTimeStamp)) == false)
                { GameEntry.Score.ClearEndlessHighestScore(); }
                GameEntry.Setting.SetFloat(SettingKey.SeverTimeStamp, severTimeStamp);
                surplusTimeRefresh = (int)jsonData["data"]["surplusTime"];

                // Waits the remaining time reported by the server, then clears the score again; as
                // an async void method, nothing awaits it.
                await GameEntry.Timer.WaitAsync(surplusTimeRefresh);
                GameEntry.Score.ClearEndlessHighestScore();
            }
            else
            {
                Debug.LogWarning(responseError);
            }

        }
        /// <summary>
        /// 时间戳转时间
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        private DateTime ConverUtcToDateTime(long timeStamp)
        {
            DateTime startTime = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 8, 0, 0, 0), TimeZoneInfo.Local);
            // A tick is 100 ns, so milliseconds times 10,000 gives ticks; e.g. 1500 ms becomes
            // 15,000,000 ticks added to the start time.
            long t = timeStamp * 10000L;// 毫秒转换为Ticks
            TimeSpan toNow = new TimeSpan(t);
            return startTime.Add(toNow);
        }
        /// <summary>
        /// 是否同一天
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        private bool IsOneDay(DateTime t1, DateTime t2)
        {
            // Compares only year, month and day, so 23:59 and 00:01 the next morning count as
            // different days despite the two-minute gap.
            if (t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
