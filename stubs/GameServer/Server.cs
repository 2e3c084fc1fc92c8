// Stand-in for the game's server (the real one is not rebuilt), on this machine's loopback:
// one HTTPS port (self-signed certificate made at start) serving the reachability page, the asset
// bundles, each game's log (/log/<game>) and the game WebSocket /Controller/.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    public class Server
    {
        public const string ControllerPath = "/Controller";
        public const int PingIntervalMs = 20000;
        public static readonly string[] BundleNames = { "avatarhead", "avatarbody", "backgrounds_hd", "backgrounds_sd" };

        // Message name -> handler. Adding a message is one line: Handlers["name"] = (session, msg) => ...;
        public readonly Dictionary<string, Action<Session, JsonObject>> Handlers = new Dictionary<string, Action<Session, JsonObject>>();
        public readonly Lobby Lobby;
        public readonly Game Game;
        public readonly Challenges Challenges;
        public readonly Kingdoms Kingdoms;
        public readonly Store Store;
        public readonly Campaign Campaign;
        // JSON written as is (no \u003C-style escaping of <, >, &, ' or non-ASCII).
        public static readonly System.Text.Json.JsonSerializerOptions Json = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Paths of downloads answered "Not found" for as many requests as counted here (a failing download).
        public readonly Dictionary<string, int> Failing = new Dictionary<string, int>();

        // Raised (on a socket thread) for every received message: session, message name, raw text.
        public event Action<Session, string, string> MessageReceived;
        // Raised (on a socket thread) when a connection has closed.
        public event Action<Session> SessionClosed;

        public int Port { get; private set; }

        HttpServer pHttp;
        Timer pPingTimer;
        int pNextConnection;
        readonly object pLock = new object();
        readonly List<Session> pSessions = new List<Session>();
        readonly List<string> pReceived = new List<string>();
        readonly List<string> pReceivedNames = new List<string>();

        public Server()
        {
            Lobby = new Lobby();
            Lobby.Register(Handlers);
            Game = new Game(this); Game.Register(Handlers);
            Challenges = new Challenges(this); Challenges.Register(Handlers);
            Kingdoms = new Kingdoms(this); Kingdoms.Register(Handlers);
            Store = new Store(this); Store.Register(Handlers);
            Campaign = new Campaign(this); Campaign.Register(Handlers);
            Handlers["pollGameMessages"] = (s, m) => s.SendPollGameMessagesResult(AsInt(m["sequenceNumber"], -1));
        }

        // Texts of all received messages, oldest first (a copy).
        public List<string> Received { get { lock (pLock) { return new List<string>(pReceived); } } }
        public List<string> ReceivedNames { get { lock (pLock) { return new List<string>(pReceivedNames); } } }
        public List<Session> Sessions { get { lock (pLock) { return new List<Session>(pSessions); } } }

        // Waits until a message with that name has arrived (at any time since Start); returns its text or null on timeout.
        public string WaitForMessage(string name, int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (pLock)
            {
                while (true)
                {
                    int i = pReceivedNames.IndexOf(name);
                    if (i >= 0) return pReceived[i];
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) return null;
                    Monitor.Wait(pLock, left);
                }
            }
        }

        // port 0 picks a free loopback port; Port holds the one in use.
        public void Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            pHttp = new HttpServer(IPAddress.Loopback, port, true);
            pHttp.SslConfiguration.ServerCertificate = MakeCertificate();
            // The library's default (SslProtocols.Default = SSL3/TLS1.0) is refused by .NET 10.
            pHttp.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
            pHttp.OnGet += (sender, e) => ServeGet(e.Request.Url.AbsolutePath, e.Response);
            pHttp.AddWebSocketService<ControllerSocket>(ControllerPath, () => new ControllerSocket(this));
            pHttp.Start();
            pPingTimer = new Timer(_ => { foreach (Session s in Sessions) s.Send("{\"message\":\"ping\"}"); }, null, PingIntervalMs, PingIntervalMs);
        }

        public void Stop()
        {
            if (pPingTimer != null) pPingTimer.Dispose();
            pPingTimer = null;
            if (pHttp != null && pHttp.IsListening) pHttp.Stop();
            pHttp = null;
        }

        static X509Certificate2 MakeCertificate()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                CertificateRequest req = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddIpAddress(IPAddress.Loopback);
                san.AddDnsName("localhost");
                req.CertificateExtensions.Add(san.Build());
                req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    // Round trip through PKCS12 so SslStream gets a usable private key.
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pkcs12), null);
                }
            }
        }

        // ---- HTTP ----

        void ServeGet(string path, WebSocketSharp.Net.HttpListenerResponse res)
        {
            string type = "application/octet-stream";
            byte[] body = null;
            string log = path.StartsWith("/log/") ? Game.LogOf(path.Substring(5)) : null;
            if (path == "/")
            {
                type = "text/html; charset=utf-8";
                body = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><title>Game server stand-in</title></head><body><p>Game server stand-in is running.</p></body></html>\n");
            }
            else if (path == "/bundles/Android/Android")
            {
                body = Encoding.UTF8.GetBytes(ManifestJson());
            }
            else if (path.StartsWith("/bundles/Android/") && Array.IndexOf(BundleNames, path.Substring("/bundles/Android/".Length)) >= 0)
            {
                body = BundleBytes(path.Substring("/bundles/Android/".Length));
            }
            else if (log != null)
            {
                type = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes(log);
            }
            else if (path.StartsWith("/bundles/SubMaps/"))
            {
                // Campaign sub-map image: a few bytes (JPEG start/end markers); art stays blank.
                type = "image/jpeg";
                body = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
            }
            lock (pLock)
            {
                int failures;
                if (Failing.TryGetValue(path, out failures) && failures > 0) { Failing[path] = failures - 1; body = null; }
            }
            if (body == null)
            {
                res.StatusCode = 404;
                type = "text/plain; charset=utf-8";
                body = Encoding.UTF8.GetBytes("Not found\n");
            }
            Log("http GET " + path + " -> " + res.StatusCode);
            res.ContentType = type;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
        }

        static byte[] BundleBytes(string name)
        {
            return Encoding.UTF8.GetBytes(new JsonObject { ["name"] = name }.ToJsonString());
        }

        static string ManifestJson()
        {
            JsonObject manifest = new JsonObject();
            foreach (string name in BundleNames)
            {
                string hash = Convert.ToHexString(MD5.HashData(BundleBytes(name))).ToLowerInvariant();
                manifest[name] = new JsonObject { ["hash"] = hash, ["dependencies"] = new JsonArray() };
            }
            return new JsonObject { ["manifest"] = manifest }.ToJsonString(Json);
        }

        // ---- socket ----

        internal Session Open(ControllerSocket socket)
        {
            lock (pLock)
            {
                Session s = new Session(this, ++pNextConnection, socket);
                pSessions.Add(s);
                Log("open " + s.Id);
                return s;
            }
        }

        internal void Closed(Session s)
        {
            lock (pLock) { pSessions.Remove(s); }
            Log("close " + s.Id);
            SessionClosed?.Invoke(s);
        }

        static readonly Regex MessageName = new Regex("\"message\"\\s*:\\s*\"([^\"]*)\"");

        internal void Dispatch(Session s, string text)
        {
            JsonObject msg = null;
            try { msg = JsonNode.Parse(text) as JsonObject; } catch (Exception) { }
            string name;
            if (msg != null && msg["message"] != null && msg["message"].GetValueKind() == System.Text.Json.JsonValueKind.String)
                name = msg["message"].GetValue<string>();
            else
            {
                // Some client messages are not strict JSON (e.g. crossDevicePlayerPref); keep the name.
                Match m = MessageName.Match(text);
                name = m.Success ? m.Groups[1].Value : "?";
                msg = new JsonObject { ["message"] = name };
            }
            Log("recv " + s.Id + " " + name);
            lock (pLock)
            {
                pReceived.Add(text);
                pReceivedNames.Add(name);
                Monitor.PulseAll(pLock);
            }
            MessageReceived?.Invoke(s, name, text);
            Action<Session, JsonObject> handler;
            if (!Handlers.TryGetValue(name, out handler))
            {
                Log("unhandled " + s.Id + " " + text);
                return;
            }
            try { handler(s, msg); }
            catch (Exception e) { Log("error " + s.Id + " " + name + ": " + e); }
        }

        // A number that may arrive as a JSON number or as a quoted string (the client's JSON writer quotes scalars).
        public static int AsInt(JsonNode node, int fallback)
        {
            if (node == null) return fallback;
            System.Text.Json.JsonValueKind kind = node.GetValueKind();
            if (kind == System.Text.Json.JsonValueKind.Number) return (int)double.Parse(node.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
            int v;
            if (kind == System.Text.Json.JsonValueKind.String && int.TryParse(node.GetValue<string>(), out v)) return v;
            return fallback;
        }

        internal static void Log(string line)
        {
            Console.WriteLine(line);
        }
    }

    // One per WebSocket connection (websocket-sharp makes one per session).
    public class ControllerSocket : WebSocketBehavior
    {
        readonly Server pServer;
        Session pSession;

        public ControllerSocket(Server server) { pServer = server; }

        protected override void OnOpen() { pSession = pServer.Open(this); }
        protected override void OnMessage(MessageEventArgs e) { if (e.IsText) pServer.Dispatch(pSession, e.Data); }
        protected override void OnClose(CloseEventArgs e) { if (pSession != null) pServer.Closed(pSession); }
        protected override void OnError(ErrorEventArgs e) { Server.Log("socket error " + (pSession == null ? 0 : pSession.Id) + ": " + e.Message); }

        internal void SendText(string text) { if (State == WebSocketState.Open) Send(text); }
    }

    // State of one connection: the logged-in player and the game frames sent so far.
    public partial class Session
    {
        public readonly Server Server;
        public readonly int Id;
        public Player Player;
        public DateTime LastPingResult = DateTime.UtcNow;
        readonly ControllerSocket pSocket;

        internal Session(Server server, int id, ControllerSocket socket)
        {
            Server = server;
            Id = id;
            pSocket = socket;
        }

        public void Send(JsonObject msg) { Send(msg.ToJsonString(Server.Json)); }

        public void Send(string text)
        {
            Match m = Regex.Match(text, "\"message\"\\s*:\\s*\"([^\"]*)\"");
            Server.Log("send " + Id + " " + (m.Success ? m.Groups[1].Value : "?"));
            if (!Silent) pSocket.SendText(text);
        }
    }
}
