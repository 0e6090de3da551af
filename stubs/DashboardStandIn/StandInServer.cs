// Stand-in for the dashboard server that DashboardSuggestionService calls; it is not the real
// dashboard. It answers the five POST paths the service uses, in the JSON shapes it reads.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using AlviDexLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DashboardStandIn
{
    public class StandInServer : IDisposable
    {
        private const int TokenHours = 168;
        private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private readonly HttpListener listener = new HttpListener();
        private readonly string username;
        private readonly string password;
        private readonly TextWriter log;
        private readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
        // Pairings by device code.
        private readonly ConcurrentDictionary<string, Pairing> pairings = new ConcurrentDictionary<string, Pairing>();

        private class Pairing
        {
            public string UserCode;
            public string Status = "pending";
            public string Token;
        }

        public StandInServer(int port, string username, string password, TextWriter log)
        {
            this.username = username;
            this.password = password;
            this.log = log;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(ServeAsync);
        }

        /// <summary>
        /// Approves or denies the waiting pairing with this user code; false when none waits.
        /// </summary>
        public bool Decide(string userCode, bool approve)
        {
            Pairing pairing = pairings.Values.FirstOrDefault(p => p.UserCode == userCode && p.Status == "pending");
            if (pairing == null)
                return false;
            if (approve)
                pairing.Token = NewToken();
            pairing.Status = approve ? "ok" : "denied";
            return true;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => AnswerAsync(context));
            }
        }

        private async Task AnswerAsync(HttpListenerContext context)
        {
            string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            string authorization = context.Request.Headers["Authorization"] ?? "";
            string bearer = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;

            (int status, JObject answer) = context.Request.Url.AbsolutePath switch
            {
                "/api/deviceauth/login" => Login(JObject.Parse(body)),
                "/api/deviceauth/start" => Start(JObject.Parse(body)),
                "/api/deviceauth/token" => Poll(JObject.Parse(body)),
                "/api/deviceauth/renew" => Renew(bearer),
                "/api/mapper/suggest-mapping" => await SuggestAsync(bearer, body),
                _ => (404, new JObject { ["error"] = "No such path." })
            };
            log.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {status}");

            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }

        private (int, JObject) Login(JObject request)
        {
            if ((string)request["username"] != username || (string)request["password"] != password)
                return (401, new JObject { ["error"] = "Invalid username or password." });
            return (200, new JObject { ["token"] = NewToken(), ["expiresInHours"] = TokenHours });
        }

        private (int, JObject) Start(JObject request)
        {
            string deviceCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            string userCode = RandomNumberGenerator.GetString(CodeLetters, 8);
            pairings[deviceCode] = new Pairing { UserCode = userCode };
            log.WriteLine($"Pairing code {userCode} for \"{request["deviceName"]}\": approve or deny it here.");
            return (200, new JObject
            {
                ["deviceCode"] = deviceCode,
                ["userCode"] = userCode,
                ["expiresInSeconds"] = 600,
                ["pollIntervalSeconds"] = 2
            });
        }

        private (int, JObject) Poll(JObject request)
        {
            // A device code this stand-in never gave out reads as denied.
            if (!pairings.TryGetValue((string)request["deviceCode"] ?? "", out Pairing pairing))
                return (200, new JObject { ["status"] = "denied" });
            if (pairing.Status != "ok")
                return (200, new JObject { ["status"] = pairing.Status });
            return (200, new JObject { ["status"] = "ok", ["token"] = pairing.Token, ["expiresInHours"] = TokenHours });
        }

        private (int, JObject) Renew(string bearer)
        {
            if (bearer == null || !tokens.ContainsKey(bearer))
                return (401, new JObject { ["error"] = "Unknown token." });
            return (200, new JObject { ["status"] = "ok", ["token"] = NewToken(), ["expiresInHours"] = TokenHours });
        }

        private async Task<(int, JObject)> SuggestAsync(string bearer, string body)
        {
            if (bearer == null || !tokens.ContainsKey(bearer))
                return (401, new JObject { ["error"] = "Unknown token." });
            var request = JsonConvert.DeserializeObject<MappingSuggestionRequest>(body);
            MappingSuggestion suggestion = await new HeuristicSuggestionProvider().SuggestAsync(request, CancellationToken.None);
            suggestion.Model = "dashboard stand-in";
            return (200, JObject.FromObject(suggestion));
        }

        private string NewToken()
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            tokens[token] = true;
            return token;
        }
    }
}
