/*
 * Holds the fixed settings of one HTTP call: target URL, optional form, completion callback and a
 * timeout that defaults to 10 seconds. Each instance is also the key under which the connector
 * tracks and aborts that call.
 */
using UnityEngine;

namespace DalviRia
{
	/// <summary>
	/// Http请求
	/// </summary>
	public class HttpRequest
	{
		/// <summary>
		/// Http请求的Url
		/// </summary>
		public string Url
		{
			get;
			private set;
		}

		/// <summary>
		/// 表单
		/// </summary>
		public WWWForm Form
		{
			get;
			private set;
		}

		/// <summary>
		/// Http请求返回回调
		/// </summary>
		public HttpConnectorResponseCallback ResponseCallback
		{
			get;
			private set;
		}

		/// <summary>
		/// 超时时长
		/// </summary>
		public int Timeout
		{
			get;
			private set;
		}

		public HttpRequest(string url, WWWForm form, HttpConnectorResponseCallback responseCallback = null, int timeout = 10)
		{
			Url = url;
			Form = form;
			ResponseCallback = responseCallback;
			Timeout = timeout;
		}
	}
}
