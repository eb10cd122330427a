// Stand-in for the launcher's web service (client, resource-pack and mod lists, update list,
// download links), for the Minecraft library and asset mirrors, and for the Mojang sign-in
// server (authserver.mojang.com). One HttpListener answers all of them from a data folder.
//
// Requests:
//   - As a proxy: the request line holds an absolute URL (GET http://host/path HTTP/1.1), so the
//     host comes from that URL. Any host other than 127.0.0.1/localhost is taken this way.
//   - Directly: http://127.0.0.1:<port>/<host>/<path>; the first path segment names the host.
// Files: the reply for http://<host>[:port]/<path> is data/<host>/<path>; the port is dropped.
// Query string: with a query, data/<host>/<path>_<query> is tried first, where every character
// of the query other than A-Z a-z 0-9 . - is replaced by "_" (so "?gameID=6&id=1" gives
// "<path>_gameID_6_id_1"); if that file is missing, data/<host>/<path> is used.
// A path that names a folder, the host root too, is answered from that folder's index.html.
// GET, HEAD and POST all return the file (a POST body is ignored). The content type follows the
// URL path: application/json for .json, otherwise application/octet-stream (download code treats
// a text/ reply as an error page); an index.html page is text/html. A missing file gives 404.
// Sign-in: a POST whose path ends in /authenticate or /validate is answered like the Mojang
// Yggdrasil server, with tokens kept in memory only.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LauncherServer
{
    /// <summary>
    /// The stand-in HTTP server. Start it, send requests to http://127.0.0.1:Port/ (directly or as
    /// a proxy), and Stop (or Dispose) it.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly int m_port;
        private readonly string m_data_folder;
        private readonly ConcurrentDictionary<string, string> m_tokens = new ConcurrentDictionary<string, string>();
        private HttpListener m_listener;
        private Thread m_thread;

        public Server(int _port, string _data_folder)
        {
            m_port = _port;
            m_data_folder = Path.GetFullPath(_data_folder);
        }

        public int Port
        {
            get
            {
                return m_port;
            }
        }

        public string DataFolder
        {
            get
            {
                return m_data_folder;
            }
        }

        /// <summary>
        /// http://127.0.0.1:Port/ : the proxy address, and the root for direct requests and sign-in.
        /// </summary>
        public string BaseUrl
        {
            get
            {
                return "http://127.0.0.1:" + m_port + "/";
            }
        }

        /// <summary>
        /// True when the listener took the wildcard prefix and so accepts proxy requests for any
        /// host. On Windows that needs rights (netsh http add urlacl); without them only direct
        /// requests to 127.0.0.1/localhost are answered.
        /// </summary>
        public bool ProxyMode { get; private set; }

        /// <summary>
        /// Where one line per request is written; null writes nothing.
        /// </summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// The data folder shipped beside the assembly (copied to the output by the build).
        /// </summary>
        public static string DefaultDataFolder()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
        }

        /// <summary>
        /// A loopback port that was free a moment ago.
        /// </summary>
        public static int FindFreePort()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Start()
        {
            if (m_listener != null)
            {
                return;
            }
            try
            {
                m_listener = new HttpListener();
                m_listener.Prefixes.Add("http://*:" + m_port + "/");
                m_listener.Start();
                ProxyMode = true;
            }
            catch (HttpListenerException)
            {
                m_listener.Close();
                m_listener = new HttpListener();
                m_listener.Prefixes.Add("http://127.0.0.1:" + m_port + "/");
                m_listener.Prefixes.Add("http://localhost:" + m_port + "/");
                m_listener.Start();
                ProxyMode = false;
            }
            HttpListener listener = m_listener;
            m_thread = new Thread(() => AcceptLoop(listener));
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public void Stop()
        {
            if (m_listener == null)
            {
                return;
            }
            m_listener.Close();
            m_listener = null;
            m_thread.Join(5000);
            m_thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLoop(HttpListener _listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed by Stop.
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Handle((HttpListenerContext)state), context);
            }
        }

        private void Handle(HttpListenerContext _context)
        {
            HttpListenerRequest request = _context.Request;
            HttpListenerResponse response = _context.Response;
            try
            {
                string method = request.HttpMethod.ToUpperInvariant();
                string path = request.Url.AbsolutePath;
                if (method == "POST" && path.EndsWith("/authenticate"))
                {
                    Authenticate(request, response);
                }
                else if (method == "POST" && path.EndsWith("/validate"))
                {
                    Validate(request, response);
                }
                else if (method == "GET" || method == "HEAD" || method == "POST")
                {
                    ServeFile(request, response, method == "HEAD");
                }
                else
                {
                    response.StatusCode = 405;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
                WriteLog("error: " + ex.Message);
            }
            finally
            {
                WriteLog(request.HttpMethod + " " + request.Url + " -> " + response.StatusCode);
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The file for a URL as the server sees it, or null when the URL names no file. Public so
        /// tests can check the mapping; proxy-form and direct-form URLs both work.
        /// </summary>
        public string MapToFile(Uri _url)
        {
            string host = _url.Host.ToLowerInvariant();
            string path = Uri.UnescapeDataString(_url.AbsolutePath).TrimStart('/');
            if (IsLocalHost(host))
            {
                // Direct form: /<host>/<path>.
                int slash = path.IndexOf('/');
                if (slash <= 0)
                {
                    return null;
                }
                host = path.Substring(0, slash).ToLowerInvariant();
                path = path.Substring(slash + 1);
                int colon = host.IndexOf(':');
                if (colon >= 0)
                {
                    host = host.Substring(0, colon);
                }
            }
            string file = Path.Combine(m_data_folder, host, path.Replace('/', Path.DirectorySeparatorChar));
            file = Path.GetFullPath(file);
            if (!file.StartsWith(m_data_folder + Path.DirectorySeparatorChar))
            {
                return null;
            }
            if (Directory.Exists(file))
            {
                file = Path.Combine(file, "index.html");
            }
            string query = _url.Query.TrimStart('?');
            if (query != "")
            {
                string query_file = file + "_" + SafeName(query);
                if (File.Exists(query_file))
                {
                    return query_file;
                }
            }
            return File.Exists(file) ? file : null;
        }

        private void ServeFile(HttpListenerRequest _request, HttpListenerResponse _response, bool _head)
        {
            string file = MapToFile(_request.Url);
            if (file == null)
            {
                _response.StatusCode = 404;
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            _response.StatusCode = 200;
            _response.ContentType = file.EndsWith(".html")
                ? "text/html; charset=utf-8"
                : _request.Url.AbsolutePath.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                ? "application/json; charset=utf-8"
                : "application/octet-stream";
            _response.ContentLength64 = data.Length;
            if (!_head)
            {
                _response.OutputStream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Yggdrasil authenticate: an empty password (or user name) gets 403 with error and
        /// errorMessage; otherwise a fresh accessToken (32 hex digits, no dashes) tied to the
        /// clientToken sent (or a new one), user.id = MD5 hex of the user name, and selectedProfile
        /// named after the user name before "@", with id = MD5 hex of that name.
        /// </summary>
        private void Authenticate(HttpListenerRequest _request, HttpListenerResponse _response)
        {
            JObject body = ReadJson(_request);
            string username = body == null ? "" : ((string)body["username"] ?? "").Trim();
            string password = body == null ? "" : ((string)body["password"] ?? "");
            if (username == "" || password == "")
            {
                WriteError(_response, 403, "ForbiddenOperationException", "Invalid credentials. Invalid username or password.");
                return;
            }
            string client_token = ((string)body["clientToken"] ?? "").Trim();
            if (client_token == "")
            {
                client_token = Guid.NewGuid().ToString("N");
            }
            string access_token = Guid.NewGuid().ToString("N");
            m_tokens[access_token] = client_token;

            int at = username.IndexOf('@');
            string name = at > 0 ? username.Substring(0, at) : username;
            JObject profile = new JObject();
            profile["id"] = Md5Hex(name);
            profile["name"] = name;
            JObject user = new JObject();
            user["id"] = Md5Hex(username);
            user["username"] = username;
            user["properties"] = new JArray();
            JObject ret = new JObject();
            ret["accessToken"] = access_token;
            ret["clientToken"] = client_token;
            ret["availableProfiles"] = new JArray(profile);
            ret["selectedProfile"] = profile;
            ret["user"] = user;
            WriteJson(_response, 200, ret);
        }

        /// <summary>
        /// Yggdrasil validate: 204 for an access token this server issued (and, if a clientToken is
        /// sent, the one it was issued with); otherwise 403 with an error JSON.
        /// </summary>
        private void Validate(HttpListenerRequest _request, HttpListenerResponse _response)
        {
            JObject body = ReadJson(_request);
            string access_token = body == null ? "" : ((string)body["accessToken"] ?? "").Trim();
            string client_token = body == null ? "" : ((string)body["clientToken"] ?? "").Trim();
            string issued_client;
            if (access_token != "" && m_tokens.TryGetValue(access_token, out issued_client)
                && (client_token == "" || client_token == issued_client))
            {
                _response.StatusCode = 204;
                return;
            }
            WriteError(_response, 403, "ForbiddenOperationException", "Invalid token.");
        }

        private static JObject ReadJson(HttpListenerRequest _request)
        {
            string text;
            using (StreamReader reader = new StreamReader(_request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            try
            {
                return JObject.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void WriteError(HttpListenerResponse _response, int _status, string _error, string _message)
        {
            JObject ret = new JObject();
            ret["error"] = _error;
            ret["errorMessage"] = _message;
            WriteJson(_response, _status, ret);
        }

        private static void WriteJson(HttpListenerResponse _response, int _status, JObject _json)
        {
            byte[] data = Encoding.UTF8.GetBytes(_json.ToString(Formatting.None));
            _response.StatusCode = _status;
            _response.ContentType = "application/json; charset=utf-8";
            _response.ContentLength64 = data.Length;
            _response.OutputStream.Write(data, 0, data.Length);
        }

        private static bool IsLocalHost(string _host)
        {
            return _host == "127.0.0.1" || _host == "localhost" || _host == "[::1]" || _host == "::1";
        }

        private static string SafeName(string _query)
        {
            StringBuilder sb = new StringBuilder(_query.Length);
            foreach (char c in _query)
            {
                bool safe = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-';
                sb.Append(safe ? c : '_');
            }
            return sb.ToString();
        }

        private static string Md5Hex(string _text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_text));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        private void WriteLog(string _line)
        {
            TextWriter log = Log;
            if (log != null)
            {
                lock (log)
                {
                    log.WriteLine(_line);
                }
            }
        }
    }
}
