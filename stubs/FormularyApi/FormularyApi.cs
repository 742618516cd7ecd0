// Stand-in for the formulary web API, which cannot be had here. It serves the paths the client
// calls, computed from data.json beside it. Start: FormularyApi <loopback address> <port>.
// It stands for the SMS or e-mail that carries the OTP by printing it on the console. A CD key
// is a licence check: this stand-in refuses every one.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace FormularyApi
{
    public class FormularyApiServer
    {
        readonly HttpListener _listener = new HttpListener();
        readonly JsonObject _data;
        readonly string _baseUrl;

        public FormularyApiServer(string host, int port, string dataFile)
        {
            _baseUrl = "http://" + host + ":" + port + "/";
            _data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            _listener.Prefixes.Add(_baseUrl);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            _listener.Close();
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                JsonNode reply;
                try
                {
                    reply = Reply(context.Request.Url.AbsolutePath.Trim('/'), body);
                }
                catch (Exception)
                {
                    reply = Status(400);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply == null ? "{\"status\":404}" : reply.ToJsonString());
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The reply to one POST, or null for an unknown path.
        /// </summary>
        public JsonNode Reply(string path, string body)
        {
            JsonObject request = body.Trim().StartsWith("{") ? JsonNode.Parse(body).AsObject() : new JsonObject();
            switch (path)
            {
                case "apiLink/formulary_apipath.php":
                    return new JsonObject { ["websiteURL"] = _baseUrl, ["appVersion"] = _data["appVersion"].GetValue<string>() };
                case "api/GetUSerAuth":
                    return UserAuth(request);
                case "api/GetUserDet":
                    return UserDet(request);
                case "api/exitLogin":
                    return new JsonObject { ["message"] = "User logout successfully" };
            }
            JsonNode table = path.StartsWith("api/") ? _data["tables"][path.Substring(4)] : null;
            if (table == null)
            {
                return null;
            }
            return UserById(request) == null ? Status(400) : table.DeepClone();
        }

        JsonNode UserAuth(JsonObject request)
        {
            string txt_in = request["txt_in"]?.GetValue<string>() ?? "";
            bool is_email = txt_in.Contains('@');
            bool is_mobile = txt_in.Length >= 10 && txt_in.All(char.IsDigit);
            JsonObject user = FindUser(u => (is_email && u["user_email"].GetValue<string>() == txt_in) || (is_mobile && u["user_mobile"].GetValue<string>() == txt_in));
            if (user != null)
            {
                Console.WriteLine("OTP for " + txt_in + ": " + request["OTP"]);
                return new JsonObject { ["status"] = 200, ["Code"] = 200, ["Userid"] = user["user_id"].DeepClone(), ["RespMessage"] = "OTP sent to " + txt_in };
            }
            if (is_email || is_mobile)
            {
                return new JsonObject { ["status"] = 200, ["Code"] = 400, ["Userid"] = 0, ["RespMessage"] = "Not registered, enter your CD key" };
            }
            return new JsonObject { ["status"] = 200, ["Code"] = 100, ["Userid"] = 0, ["RespMessage"] = "The CD key is not valid" };
        }

        JsonNode UserDet(JsonObject request)
        {
            JsonObject user = UserById(request);
            if (user == null)
            {
                return Status(400);
            }
            JsonObject reply = user.DeepClone().AsObject();
            reply["user_authkey"] = request["auth_key"]?.GetValue<string>() ?? "";
            reply["user_otp"] = request["OTP"]?.GetValue<string>() ?? "";
            reply["status"] = 200;
            return reply;
        }

        JsonObject FindUser(Func<JsonObject, bool> match)
        {
            return _data["users"].AsArray().Select(u => u.AsObject()).FirstOrDefault(match);
        }

        JsonObject UserById(JsonObject request)
        {
            int userid = request["userid"] == null ? 0 : request["userid"].GetValue<int>();
            return FindUser(u => u["user_id"].GetValue<int>() == userid);
        }

        static JsonObject Status(int status)
        {
            return new JsonObject { ["status"] = status };
        }

        public static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            var server = new FormularyApiServer(host, port, Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Start();
            Console.WriteLine("Formulary API stand-in on " + server._baseUrl + " (Ctrl+C stops it)");
            Task.Delay(-1).Wait();
        }
    }
}
