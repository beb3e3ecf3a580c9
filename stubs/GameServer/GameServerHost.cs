// Stands in for the game's server (resource server and action server on one port).
// URL shapes, as KResCheckManager and KConnectManager build them (slashes may be doubled; the optional
// "xs_data/" prefix is the download folder that get_addr.jsp hands out):
//   GET  get_addr.jsp?p_version=..&_d=..            -> "<SERVER_ADDRESS>,<SERVER_DOWNLOAD_FILE>"
//   GET  [xs_data/]net_program_version.txt           -> "program_version,res_version,update_url,forum_url"
//   GET  [xs_data/]android/net_version_ctrl.txt      -> "file,MD5\nfile,MD5..."
//   GET  [xs_data/]android/assetbundles/<file>       -> the file's bytes
//   POST device_upload.jsp (_device_id, _device_model, _os, _platform_, _pro_ver) -> kept in State.Devices
//   POST newjsp.jsp  (form d=<json>, _t=<ts>)        -> the action's JSON answer
using System;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public sealed class GameServerHost : IDisposable
    {
        public const string DOWNLOAD_FOLDER = "xs_data";
        const string JSON = "application/json; charset=utf-8";

        public int Port { get; private set; }
        public string BaseUrl { get; private set; }
        public ServerState State { get; private set; }
        public ServerSettings Settings { get; private set; }
        public ResourceStore Resources { get; private set; }
        public GameActions Actions { get; private set; }

        HttpServer mHttp;

        /// Starts on 127.0.0.1 at `port` (0: a free port); the other settings come from the environment.
        public static GameServerHost Start(int port = 0, string dataDir = null)
        {
            var settings = new ServerSettings();
            settings.ApplyEnvironment();
            settings.Port = port;
            if (dataDir != null) settings.DataDir = dataDir;
            return Start(settings);
        }

        public static GameServerHost Start(ServerSettings settings)
        {
            var host = new GameServerHost { Settings = settings, State = new ServerState() };
            host.Resources = new ResourceStore(settings);
            host.Actions = new GameActions(host.State, settings, host.Resources);
            host.mHttp = new HttpServer(settings.Port, host.Route);
            host.Port = host.mHttp.Port;
            host.BaseUrl = "http://127.0.0.1:" + host.Port + "/";
            return host;
        }

        string BaseOf(HttpRequest req) => req.Host.HasValue ? "http://" + req.Host + "/" : BaseUrl;

        /// A form field from the body, else from the query string.
        static string Field(HttpRequest req, string name) =>
            req.HasFormContentType && req.Form.ContainsKey(name) ? req.Form[name] : req.Query[name];

        IResult Route(HttpRequest req)
        {
            string path = string.Join("/", req.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries));
            string lower = path.ToLowerInvariant();

            if (lower == "newjsp.jsp")
            {
                string d = Field(req, "d");
                return Results.Text(Actions.Handle(d), JSON);
            }
            if (lower == "get_addr.jsp")
            {
                string b = BaseOf(req);
                return Results.Text(b + "," + b + DOWNLOAD_FOLDER);
            }

            if (lower == DOWNLOAD_FOLDER || lower.StartsWith(DOWNLOAD_FOLDER + "/"))
            {
                path = path.Length > DOWNLOAD_FOLDER.Length ? path.Substring(DOWNLOAD_FOLDER.Length + 1) : "";
                lower = path.ToLowerInvariant();
            }

            if (lower == "net_program_version.txt")
            {
                string b = BaseOf(req);
                return Results.Text(Settings.ProgramVersion + "," + Resources.ResVersion() + "," + b + "update.html," + b + "forum.html");
            }
            if (lower == "android/net_version_ctrl.txt")
            {
                string text = Resources.VersionCtrlText();
                if (text.Length == 0) Console.WriteLine("GameServer: no data files to list (data folder: " + (Resources.Dir ?? "not found") + ")");
                return Results.Text(text);
            }
            if (lower.StartsWith("android/assetbundles/"))
            {
                string rel = path.Substring("android/assetbundles/".Length);
                var bytes = Resources.ReadFile(rel);
                if (bytes == null)
                {
                    Console.WriteLine("GameServer: data file not found: " + rel);
                    return Results.Text("not found: " + rel, statusCode: 404);
                }
                return Results.Bytes(bytes);
            }
            if (lower == "update.html" || lower == "forum.html")
                return Results.Text("<html><body>GameServer stand-in: " + lower + "</body></html>", "text/html; charset=utf-8");
            if (lower.Length == 0)
                return Results.Text("GameServer stand-in; data folder: " + (Resources.Dir ?? "not found") + "\n");
            if (lower == "device_upload.jsp")
            {
                lock (State.Lock) State.Devices[Field(req, "_device_id") ?? "0"] = (Field(req, "_device_model") ?? "") + " / " + (Field(req, "_os") ?? "") + " / " + (Field(req, "_platform_") ?? "");
                return Results.Text("{\"err_code\":0,\"_server_ts\":" + ServerState.Now() + "}", JSON);
            }
            if (lower.EndsWith(".jsp"))
            {
                Console.WriteLine("GameServer: " + path + " is not known; refused");
                return Results.Text("{\"err_code\":" + ErrCode.FAILED + ",\"err_message\":\"未知的请求\",\"_server_ts\":" + ServerState.Now() + "}", JSON);
            }
            Console.WriteLine("GameServer: not found: " + req.Path + req.QueryString);
            return Results.Text("not found: " + path, statusCode: 404);
        }

        public void Dispose()
        {
            mHttp?.Dispose();
            mHttp = null;
        }
    }
}
