/*
 * Keeps a per-user settings file for cloud mapping suggestions and puts every HTTP exchange with
 * the dashboard behind one service. SuggestionSettings loads and saves the JSON file and holds the
 * device token encrypted with Windows DPAPI under the current user. DashboardSuggestionService
 * gets that token either by code pairing (StartPairingAsync, then WaitForPairingAsync) or by
 * username and password. It renews the token once past half its lifetime and sends it as a bearer
 * header on suggestion calls. Every request goes through PostAsync, which returns status and body
 * and turns network and timeout failures into SuggestionUnavailableException.
 * CloudSuggestionProvider exposes SuggestAsync through IMappingSuggestionProvider.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlviDexLib;

namespace AlviDex
{
    /// <summary>
    /// The app's copy of the mapper suggestion settings file
    /// (./Parameters/MapperSuggestionSettings.json). The device token is DPAPI-protected;
    /// everything else is plain.
    /// </summary>
    public class SuggestionSettings
    {
        /// <summary>
        /// The path is relative, so Load, Save and the directory creation all resolve it against
        /// the process's current working directory at the moment of each call.
        /// </summary>
        private const string SettingsPath = "./Parameters/MapperSuggestionSettings.json";

        public bool Enabled { get; set; }
        public string BaseUrl { get; set; } = "https://dashboard.example";
        public string DeviceName { get; set; } = "";
        /// <summary>"pairing" (code flow) or "login" (username/password flow).</summary>
        public string TokenOrigin { get; set; } = "";
        /// <summary>
        /// Base64 of the DPAPI-encrypted UTF-8 token, where an empty string means no token is held;
        /// read and write it through GetDeviceToken and SetDeviceToken.
        /// </summary>
        public string DeviceTokenProtected { get; set; } = "";
        public DateTime DeviceTokenIssuedUtc { get; set; }
        /// <summary>
        /// Together with DeviceTokenIssuedUtc this sets the renewal point in
        /// TryRenewDeviceTokenAsync; both are default(DateTime) when no token is held.
        /// </summary>
        public DateTime DeviceTokenExpiresUtc { get; set; }

        /// <summary>
        /// A missing file, a file holding JSON null, or any read or parse error all yield a fresh
        /// instance with defaults, so callers never receive null.
        /// </summary>
        public static SuggestionSettings Load()
        {
            try
            {
                if (File.Exists(SettingsPath))
                    return JsonConvert.DeserializeObject<SuggestionSettings>(File.ReadAllText(SettingsPath)) ?? new SuggestionSettings();
            }
            catch { /* unreadable → fresh settings */ }
            return new SuggestionSettings();
        }

        public void Save()
        {
            // Creates the Parameters folder on first save, since File.WriteAllText would otherwise
            // throw DirectoryNotFoundException; Save catches nothing, so IO errors reach the
            // caller.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(SettingsPath)));
            File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public string GetDeviceToken()
        {
            // Returns null both when nothing is stored and when Base64 decoding or decryption
            // fails; CurrentUser scope means only the Windows account that encrypted the value can
            // decrypt it.
            if (string.IsNullOrEmpty(DeviceTokenProtected)) return null;
            try
            {
                byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(DeviceTokenProtected), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(plain);
            }
            catch { return null; }
        }

        /// <summary>
        /// Changes only the in-memory object, so callers must call Save afterwards. Example: 168
        /// hours issued at time T expires at T plus 7 days, and renewal becomes due at T plus 84
        /// hours.
        /// </summary>
        public void SetDeviceToken(string token, int expiresInHours)
        {
            DeviceTokenProtected = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(token), null, DataProtectionScope.CurrentUser));
            DeviceTokenIssuedUtc = DateTime.UtcNow;
            DeviceTokenExpiresUtc = DateTime.UtcNow.AddHours(expiresInHours);
        }

        public void ClearDeviceToken()
        {
            // Clearing the timestamps along with the token keeps the renewal span at zero; Save is
            // still needed to persist the change.
            DeviceTokenProtected = "";
            DeviceTokenIssuedUtc = default(DateTime);
            DeviceTokenExpiresUtc = default(DateTime);
        }
    }

    /// <summary>
    /// Why a suggestion attempt produced no suggestion. <see cref="Quiet"/> marks "nothing to offer"
    /// (suggestions off, not yet authorized) versus a failure worth surfacing.
    /// </summary>
    public class SuggestionUnavailableException : Exception
    {
        /// <summary>
        /// True for the cases thrown here as no-suggestion states (disabled, no token, unreachable
        /// server, 503) and false for failures whose message is meant for the user.
        /// </summary>
        public bool Quiet { get; }
        public SuggestionUnavailableException(string message, bool quiet = false) : base(message) => Quiet = quiet;
    }

    /// <summary>
    /// Returned by StartPairingAsync and passed back into WaitForPairingAsync, which sends
    /// DeviceCode on each poll; UserCode is only carried to the caller.
    /// </summary>
    public class DevicePairingSession
    {
        public string DeviceCode { get; set; }
        public string UserCode { get; set; }
        public int ExpiresInSeconds { get; set; }
        public int PollIntervalSeconds { get; set; }
    }

    /// <summary>
    /// The app's single conversation layer with the dashboard: device credential management
    /// (pairing, sign-in, token renewal, revocation) and the suggestion call itself.
    /// </summary>
    public class DashboardSuggestionService
    {
        // One shared client: SendAsync-based so every request carries its own Authorization header
        // (DefaultRequestHeaders would bleed the bearer token and Content-Type into every call).
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public SuggestionSettings Settings { get; }

        public DashboardSuggestionService()
        {
            // Settings are loaded once per service instance. When suggestions are enabled and a
            // token decrypts, renewal starts without being awaited; it catches its own exceptions,
            // so construction neither waits on nor fails from the network.
            Settings = SuggestionSettings.Load();
            if (Settings.Enabled && Settings.GetDeviceToken() != null)
                _ = TryRenewDeviceTokenAsync();
        }

        public bool Enabled { get { return Settings.Enabled; } }
        /// <summary>
        /// Decrypts the stored token on every read and checks only that it exists and decrypts, not
        /// whether it has expired.
        /// </summary>
        public bool HaveCredential { get { return Settings.GetDeviceToken() != null; } }

        public string DescribeAuthState()
        {
            if (!Settings.Enabled) return "Suggestions are disabled.";
            if (HaveCredential)
            {
                // Any TokenOrigin other than "login", including an empty one, is reported as
                // paired.
                string via = Settings.TokenOrigin == "login" ? "authorized by sign-in" : "paired";
                return "This machine is " + via + " (token renews through " + Settings.DeviceTokenExpiresUtc.ToLocalTime().ToString("g") + ").";
            }
            return "Enabled, but this machine is not authorized yet.";
        }

        private static string ErrorText(string body, string fallback)
        {
            try
            {
                // Any failure (an empty or non-JSON body, a non-object root, a non-string error
                // value) lands in the catch and yields the fallback, as does a missing or empty
                // error field.
                string error = (string)JObject.Parse(body)?["error"];
                return string.IsNullOrEmpty(error) ? fallback : error;
            }
            catch { return fallback; }
        }

        public async Task<DevicePairingSession> StartPairingAsync(string deviceName, CancellationToken ct)
        {
            // No bearer token is sent; the device name and fixed service id describe the request,
            // and any non-200 throws with the server's error text when present.
            var (status, body) = await PostAsync("/api/deviceauth/start",
                new JObject { ["service"] = "mapper-suggest", ["deviceName"] = deviceName }, null, ct);
            if (status != HttpStatusCode.OK)
                throw new SuggestionUnavailableException(ErrorText(body, "Could not start pairing (" + (int)status + ")."));
            JObject j = JObject.Parse(body);
            // Expiry defaults to 600 seconds. The poll interval defaults to 5 and is raised to at
            // least 2, so a server value of 1 becomes 2.
            return new DevicePairingSession
            {
                DeviceCode = (string)j["deviceCode"],
                UserCode = (string)j["userCode"],
                ExpiresInSeconds = (int?)j["expiresInSeconds"] ?? 600,
                PollIntervalSeconds = Math.Max(2, (int?)j["pollIntervalSeconds"] ?? 5)
            };
        }

        /// <summary>
        /// Polls the pairing session until the user approves, denies, or it expires. Returns null
        /// on success (credential stored), or a user-displayable failure message.
        /// </summary>
        public async Task<string> WaitForPairingAsync(DevicePairingSession session, string deviceName, CancellationToken ct)
        {
            // The deadline counts from the start of waiting. Each loop sleeps before polling, so
            // with 600 s and a 5 s interval there are at most 120 polls.
            DateTime deadline = DateTime.UtcNow.AddSeconds(session.ExpiresInSeconds);
            while (DateTime.UtcNow < deadline)
            {
                // Task.Delay honours ct, so cancellation throws out of the method instead of
                // returning a message; a network failure inside PostAsync also ends the loop by
                // throwing.
                await Task.Delay(TimeSpan.FromSeconds(session.PollIntervalSeconds), ct);
                var (status, body) = await PostAsync("/api/deviceauth/token",
                    new JObject { ["deviceCode"] = session.DeviceCode }, null, ct);
                if (status != HttpStatusCode.OK) continue;   // transient hiccup → keep polling till the deadline
                JObject j = JObject.Parse(body);
                // Any other status, such as a pending reply or a missing field, falls through and
                // polls again.
                switch ((string)j["status"])
                {
                    case "ok":
                        // Token, device name and origin are stored together and saved before
                        // success is reported; expiry defaults to 168 hours when omitted.
                        Settings.SetDeviceToken((string)j["token"], (int?)j["expiresInHours"] ?? 168);
                        Settings.DeviceName = deviceName;
                        Settings.TokenOrigin = "pairing";
                        Settings.Save();
                        return null;
                    case "denied":
                        return "Pairing was denied or expired — start again.";
                }
            }
            return "Pairing timed out — start again.";
        }

        public async Task<string> LoginAuthorizeAsync(string username, string password, string deviceName)
        {
            // Runs with CancellationToken.None, so only the 60-second client timeout bounds it,
            // and network failures throw instead of returning a message.
            var (status, body) = await PostAsync("/api/deviceauth/login",
                new JObject { ["username"] = username, ["password"] = password, ["service"] = "mapper-suggest", ["deviceName"] = deviceName }, null, CancellationToken.None);
            switch (status)
            {
                case HttpStatusCode.OK:
                    JObject j = JObject.Parse(body);
                    Settings.SetDeviceToken((string)j["token"], (int?)j["expiresInHours"] ?? 168);
                    Settings.DeviceName = deviceName;
                    Settings.TokenOrigin = "login";
                    Settings.Save();
                    return null;
                case HttpStatusCode.Unauthorized:
                    return "Invalid username or password.";
                case HttpStatusCode.Forbidden:
                    return "Your account level cannot authorize suggestions.";
                case HttpStatusCode.ServiceUnavailable:
                    return "The dashboard could not issue a token right now — try again shortly.";
                default:
                    return ErrorText(body, "Authorization failed (" + (int)status + ").");
            }
        }

        /// <summary>
        /// Only the local copy is cleared; no request is sent to the dashboard.
        /// </summary>
        public void Unpair()
        {
            Settings.ClearDeviceToken();
            Settings.Save();
        }

        /// <summary>
        /// Renews the token once it's past half its life (best effort — a dropped attempt costs
        /// nothing, the next run retries). A revoked token is cleared.
        /// </summary>
        public async Task TryRenewDeviceTokenAsync()
        {
            try
            {
                string token = Settings.GetDeviceToken();
                if (token == null) return;
                // Example: issued at 10:00 with a 168-hour life, the midpoint falls 84 hours after
                // issue, and calls before then return without a request. A zero or negative span
                // also returns early.
                TimeSpan total = Settings.DeviceTokenExpiresUtc - Settings.DeviceTokenIssuedUtc;
                if (total <= TimeSpan.Zero) return;
                if (DateTime.UtcNow < Settings.DeviceTokenIssuedUtc + TimeSpan.FromTicks(total.Ticks / 2)) return;   // still fresh
                // Sends an empty JSON object with the current token as bearer; a 200 whose status
                // is not "ok" leaves the stored token unchanged.
                var (status, body) = await PostAsync("/api/deviceauth/renew", new JObject(), token, CancellationToken.None);
                if (status == HttpStatusCode.OK)
                {
                    JObject j = JObject.Parse(body);
                    if ((string)j["status"] == "ok")
                    {
                        Settings.SetDeviceToken((string)j["token"], (int?)j["expiresInHours"] ?? 168);
                        Settings.Save();
                    }
                }
                else if (status == HttpStatusCode.Unauthorized)
                {
                    // Only a 401 clears the token. Other statuses, timeouts and network errors
                    // fall to the catch, which keeps the token for a later attempt.
                    Settings.ClearDeviceToken();
                    Settings.Save();
                }
            }
            catch { /* best effort */ }
        }

        /// <summary>
        /// One suggestion call. Throws <see cref="SuggestionUnavailableException"/> for anything
        /// expected — disabled, unauthorized, the rate limit, network trouble.
        /// </summary>
        public async Task<MappingSuggestion> SuggestAsync(MappingSuggestionRequest request, CancellationToken ct)
        {
            // Both checks run before any request, so being disabled or unauthorized costs no
            // network traffic and throws quietly.
            if (!Settings.Enabled)
                throw new SuggestionUnavailableException("Suggestions are disabled.", quiet: true);
            string token = Settings.GetDeviceToken();
            if (token == null)
                throw new SuggestionUnavailableException("This machine is not authorized — open suggestion settings.", quiet: true);

            JObject payload = new JObject
            {
                ["delimiter"] = request.Delimiter,
                ["sample"] = request.Sample
            };
            // A null vocabulary leaves the key out of the payload instead of sending null.
            if (request.Vocabulary != null)
                payload["vocabulary"] = new JArray(request.Vocabulary);

            var (status, body) = await PostAsync("/api/mapper/suggest-mapping", payload, token, ct);
            switch (status)
            {
                case HttpStatusCode.OK:
                    return JsonConvert.DeserializeObject<MappingSuggestion>(body);
                case HttpStatusCode.Unauthorized:
                    // Token died mid-session (renewal failed, or a revocation): drop it; sign in
                    // or pair again in settings.
                    Settings.ClearDeviceToken();
                    // Persisting the cleared token stops the next start from trying to renew it.
                    Settings.Save();
                    throw new SuggestionUnavailableException("This machine's authorization has expired or was revoked — sign in or pair again in suggestion settings.");
                case HttpStatusCode.Forbidden:
                    throw new SuggestionUnavailableException("Your account level cannot use suggestions.");
                // 429 is the too-many-requests status, matched by its number.
                case (HttpStatusCode)429:
                    throw new SuggestionUnavailableException("Suggestion rate limit reached — try again later.");
                case HttpStatusCode.BadGateway:
                    throw new SuggestionUnavailableException(ErrorText(body, "The suggestion engine failed — try once more."));
                // This is the only status here that throws a quiet exception.
                case HttpStatusCode.ServiceUnavailable:
                    throw new SuggestionUnavailableException("Suggestions are currently unavailable.", quiet: true);
                default:
                    throw new SuggestionUnavailableException(ErrorText(body, "Suggestion request failed (" + (int)status + ")."));
            }
        }

        /// <summary>
        /// The shared transport: plain network/time failures become
        /// <see cref="SuggestionUnavailableException"/>, while a caller cancellation propagates
        /// untouched.
        /// </summary>
        private async Task<(HttpStatusCode status, string body)> PostAsync(string path, JObject payload, string bearer, CancellationToken ct)
        {
            using (var message = new HttpRequestMessage(HttpMethod.Post, Settings.BaseUrl.TrimEnd('/') + path))
            {
                message.Content = new StringContent(payload.ToString(Formatting.None), Encoding.UTF8, "application/json");
                if (bearer != null)
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
                try
                {
                    // SendAsync does not throw for error statuses, so every status comes back with
                    // its body for the caller to map.
                    using (HttpResponseMessage response = await http.SendAsync(message, ct))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        return (response.StatusCode, body);
                    }
                }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                {
                    // HttpClient reports its 60-second timeout as an OperationCanceledException
                    // while ct is not cancelled; the filter turns only that case into a timeout
                    // message and lets caller cancellation propagate.
                    throw new SuggestionUnavailableException("The suggestion server did not respond in time.");
                }
                catch (HttpRequestException)
                {
                    throw new SuggestionUnavailableException("Could not reach the suggestion server.", quiet: true);
                }
            }
        }
    }

    /// <summary>
    /// Adapts the app's dashboard client to the shared <see cref="IMappingSuggestionProvider"/>
    /// contract by wrapping an existing <see cref="DashboardSuggestionService"/>.
    /// </summary>
    public class CloudSuggestionProvider : IMappingSuggestionProvider
    {
        private readonly DashboardSuggestionService service;
        public CloudSuggestionProvider(DashboardSuggestionService service) { this.service = service; }
        public string Name { get { return "dashboard AI"; } }
        /// <summary>
        /// Straight pass-through, so the service's exceptions, including
        /// SuggestionUnavailableException, reach the caller unchanged.
        /// </summary>
        public Task<MappingSuggestion> SuggestAsync(MappingSuggestionRequest request, CancellationToken cancellationToken)
        {
            return service.SuggestAsync(request, cancellationToken);
        }
    }
}
