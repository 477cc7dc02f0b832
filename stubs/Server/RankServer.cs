// Stand-in of the game's leaderboard and content server (rank.example, cdn.example): a small HTTP server on loopback.
// It keeps in memory what players send, ranks and pages it, checks the token header as HttpConnectorComponent builds it,
// and serves the files of the folder beside this file (cdn/: content files, version/version.txt) to any GET without a token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

namespace Stubs
{
    public sealed class RankServer : IDisposable
    {
        private const string TokenKey = "YOUR_TOKEN_KEY";

        private sealed class Player
        {
            public string Id;
            public string Name = "";
            public int Score;
            public int KillNum;
            public readonly int[] PreviousRank = new int[3];
        }

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly Dictionary<string, Player> m_Players = new Dictionary<string, Player>();
        private readonly string m_ContentFolder;

        public int Port { get; }
        public string Address => "127.0.0.1:" + Port;

        public RankServer(string contentFolder)
        {
            m_ContentFolder = contentFolder;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                byte[] body;
                lock (m_Players)
                {
                    try
                    {
                        body = Answer(context.Request, ref status);
                    }
                    catch (Exception e)
                    {
                        status = 400;
                        body = Encoding.UTF8.GetBytes("{\"code\":400,\"msg\":\"" + e.GetType().Name + "\"}");
                    }
                }
                context.Response.StatusCode = status;
                context.Response.KeepAlive = false;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerRequest request, ref int status)
        {
            string path = request.Url.AbsolutePath;
            string file = Path.Combine(m_ContentFolder, path.TrimStart('/'));
            if (request.HttpMethod == "GET" && File.Exists(file))
            {
                return File.ReadAllBytes(file);
            }
            if (!IsTokenValid(request))
            {
                status = 401;
                return Encoding.UTF8.GetBytes("{\"code\":401,\"msg\":\"bad token\"}");
            }
            Dictionary<string, string> form = ReadForm(request);
            switch (path)
            {
                case "/gameUser/gameUserRanking":
                    return Encoding.UTF8.GetBytes(Ranking(form));
                case "/gameUser/updateGameUser":
                    Player player = GetPlayer(form["userId"]);
                    player.Name = form["userName"];
                    player.Score = Math.Max(player.Score, int.Parse(form["unlimitedScore"]));
                    player.KillNum = player.Score == int.Parse(form["unlimitedScore"]) ? int.Parse(form["killNum"]) : player.KillNum;
                    return Encoding.UTF8.GetBytes("{\"code\":0}");
                case "/gameUser/findUserInfo":
                    Player found = FindPlayer(form["userId"]);
                    return Encoding.UTF8.GetBytes(JsonMapper.ToJson(new object[] { found.Id, found.Name, 0, found.Score, found.KillNum }));
                case "/common/currentTime":
                    // the day turns at midnight UTC+8, where the client counts its days from (ConverUtcToDateTime)
                    const long Day = 24 * 3600 * 1000;
                    long currentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    int surplusTime = (int)(Day - (currentTime + 8 * 3600 * 1000) % Day);
                    return Encoding.UTF8.GetBytes("{\"data\":{\"currentTime\":" + currentTime + ",\"surplusTime\":" + surplusTime + "}}");
                default:
                    status = 404;
                    return Encoding.UTF8.GetBytes("{\"code\":404}");
            }
        }

        // token = uppercase MD5 hex of "<userId>-<time>-<TokenKey>"
        private static bool IsTokenValid(HttpListenerRequest request)
        {
            string expected = string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(string.Format("{0}-{1}-{2}", request.Headers["userId"], request.Headers["time"], TokenKey))).Select(b => b.ToString("X2")));
            return request.Headers["token"] == expected;
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }
            return form;
        }

        private Player GetPlayer(string id)
        {
            if (!m_Players.TryGetValue(id, out Player player))
            {
                player = new Player { Id = id };
                m_Players.Add(id, player);
            }
            return player;
        }

        // a player the server has not been sent anything for: unranked, not kept
        private Player FindPlayer(string id)
        {
            return m_Players.TryGetValue(id, out Player player) ? player : new Player { Id = id };
        }

        // type 1 (classic): [id, name, head, chapter, level, score, rank, previous rank]; nothing uploads classic progress, so those stay 0
        // type 2 (endless): [id, name, head, score, rank, previous rank, kills]
        // ranked are the players that sent their data; the asking player's own row has rank 0 until then
        private string Ranking(Dictionary<string, string> form)
        {
            int type = int.Parse(form["type"]);
            int page = int.Parse(form["page"]);
            int limit = int.Parse(form["limit"]);
            Player self = FindPlayer(form["userId"]);
            List<Player> ranked = m_Players.Values.OrderByDescending(p => type == 2 ? p.Score : 0).ThenBy(p => p.Id).ToList();
            List<object[]> rows = new List<object[]>();
            for (int i = 0; i < ranked.Count; i++)
            {
                rows.Add(Row(ranked[i], type, i + 1));
            }
            JsonData reply = new JsonData();
            reply["count"] = ranked.Count;
            JsonData data = new JsonData();
            data["rankingList"] = JsonMapper.ToObject(JsonMapper.ToJson(rows.Skip((page - 1) * limit).Take(limit).ToArray()));
            data["userInfo"] = JsonMapper.ToObject(JsonMapper.ToJson(Row(self, type, ranked.IndexOf(self) + 1)));
            reply["data"] = data;
            for (int i = 0; i < ranked.Count; i++)
            {
                ranked[i].PreviousRank[type] = i + 1;
            }
            return reply.ToJson();
        }

        private static object[] Row(Player player, int type, int rank)
        {
            int previous = player.PreviousRank[type] == 0 ? rank : player.PreviousRank[type];
            if (type == 2)
            {
                return new object[] { player.Id, player.Name, 0, player.Score, rank, previous, player.KillNum };
            }
            return new object[] { player.Id, player.Name, 0, 0, 0, 0, rank, previous };
        }
    }
}
