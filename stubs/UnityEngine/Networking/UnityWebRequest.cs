// Stand-in of Unity's AsyncOperation, UnityWebRequest, DownloadHandler (Buffer, Texture), WWWForm and the obsolete WWW: real HTTP through System.Net.Http.
// A request runs in the background; its result is applied to the request on the loop thread at the start of a later frame, when isDone turns true.
// A URL whose host is a key of Engine.HostMap is sent to the mapped "address:port" instead, over http, with the same path and query.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        internal override bool KeepWaiting => !isDone;
    }

    public partial class WWW : CustomYieldInstruction
    {
        private readonly Networking.UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public override bool keepWaiting => !m_Request.isDone;
        public string error => m_Request.error;
        public byte[] bytes => m_Request.downloadHandler.data ?? new byte[0];
        public Texture2D texture => Texture2D.FromPng(bytes);
    }

    // fields sent as application/x-www-form-urlencoded
    public partial class WWWForm
    {
        private readonly StringBuilder m_Text = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            m_Text.Append(m_Text.Length == 0 ? "" : "&").Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(m_Text.ToString());
    }
}

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> s_Running = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private string m_Method;
        private byte[] m_Body;
        private CancellationTokenSource m_Cancel;
        private AsyncOperation m_Operation;
        private int m_Frame;
        private Task m_Task;
        // set by the background task: applies the answer on the loop thread
        private volatile Action m_Answer;

        public string url;
        public int timeout;
        public bool useHttpContinue = true;
        public DownloadHandler downloadHandler = new DownloadHandlerBuffer();

        public bool isDone { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        static UnityWebRequest()
        {
            Engine.FrameStarting += ApplyAnswers;
            Engine.Resetting += () =>
            {
                foreach (UnityWebRequest r in s_Running.ToArray())
                {
                    r.Dispose();
                }
            };
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, m_Method = "GET" };

        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest { url = uri, m_Method = "POST", m_Body = form.data };

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public AsyncOperation SendWebRequest()
        {
            m_Operation = new AsyncOperation();
            m_Frame = Time.frameCount;
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0)
            {
                m_Cancel.CancelAfter(timeout * 1000);
            }
            s_Running.Add(this);
            CancellationToken token = m_Cancel.Token;
            m_Task = Task.Run(() => Send(token));
            return m_Operation;
        }

        private async Task Send(CancellationToken token)
        {
            try
            {
                Uri u = new Uri(url);
                string to;
                HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(m_Method), Engine.HostMap.TryGetValue(u.Host, out to) ? new Uri("http://" + to + u.PathAndQuery) : u);
                foreach (KeyValuePair<string, string> h in m_Headers)
                {
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (m_Body != null)
                {
                    msg.Content = new ByteArrayContent(m_Body);
                    msg.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    msg.Headers.ExpectContinue = useHttpContinue;
                }
                using (HttpResponseMessage r = await s_Client.SendAsync(msg, token))
                {
                    byte[] data = await r.Content.ReadAsByteArrayAsync(token);
                    long code = (long)r.StatusCode;
                    string text = code >= 400 ? "HTTP/1.1 " + code + " " + r.ReasonPhrase : null;
                    m_Answer = () =>
                    {
                        responseCode = code;
                        error = text;
                        if (downloadHandler != null)
                        {
                            downloadHandler.m_Data = data;
                        }
                    };
                }
            }
            catch (Exception e)
            {
                string text = token.IsCancellationRequested ? "Request timeout" : e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                m_Answer = () =>
                {
                    isNetworkError = true;
                    error = text;
                };
            }
        }

        private static void ApplyAnswers()
        {
            // Task.Wait blocks the loop thread until the background send ends, for up to the
            // request's timeout in seconds, or 30 s when timeout is 0. Unity never stalls a frame
            // on a request. If the wait runs out, nothing is applied and the request stays in
            // s_Running, so it is waited for again on the next frame.
            foreach (UnityWebRequest r in s_Running.ToArray())
            {
                // game time runs faster than the wire: a request sent on an earlier frame is waited for, so it lands on the next frame
                if (r.m_Frame < Time.frameCount && r.m_Task.Wait(TimeSpan.FromSeconds(r.timeout > 0 ? r.timeout : 30)) && r.m_Answer != null)
                {
                    r.m_Answer();
                    r.Finish();
                }
            }
        }

        private void Finish()
        {
            s_Running.Remove(this);
            isDone = true;
            m_Operation.isDone = true;
        }

        public void Abort()
        {
            if (s_Running.Contains(this))
            {
                m_Cancel.Cancel();
                isNetworkError = true;
                error = "Request aborted";
                Finish();
            }
        }

        public void Dispose()
        {
            if (s_Running.Remove(this))
            {
                m_Cancel.Cancel();
            }
        }
    }

    public partial class DownloadHandler
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : new UTF8Encoding(false).GetString(m_Data);
    }

    public partial class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public partial class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_Texture;

        /// <summary>
        /// The readable argument is ignored here, while in Unity it decides whether the downloaded
        /// texture's pixels can be read from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture => m_Texture ?? (m_Texture = Texture2D.FromPng(m_Data));
    }
}
