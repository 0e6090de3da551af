using System.Net;
using System.Net.Sockets;
using DashboardStandIn;
using Newtonsoft.Json;

namespace AlviDex.Tests
{
    /// <summary>
    /// DashboardSuggestionService against the dashboard stand-in on 127.0.0.1. The service reads
    /// ./Parameters/MapperSuggestionSettings.json, so each test works in a folder of its own.
    /// </summary>
    public sealed class DashboardTests : IDisposable
    {
        private readonly string startFolder = Environment.CurrentDirectory;
        private readonly TempFolder folder = new TempFolder();
        private readonly StandInServer server;
        private readonly int port;

        public DashboardTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer(port, "staff", "secret", TextWriter.Null);
            // Set last, so the relative Parameters path written in Service lands inside this
            // test's folder.
            Environment.CurrentDirectory = folder.Path;
        }

        public void Dispose()
        {
            // Restored first so the temp folder is no longer the working directory when it is
            // deleted.
            Environment.CurrentDirectory = startFolder;
            server.Dispose();
            folder.Dispose();
        }

        private DashboardSuggestionService Service(bool enabled)
        {
            Directory.CreateDirectory("Parameters");
            File.WriteAllText("Parameters/MapperSuggestionSettings.json",
                JsonConvert.SerializeObject(new SuggestionSettings { Enabled = enabled, BaseUrl = $"http://127.0.0.1:{port}" }));
            return new DashboardSuggestionService();
        }

        [Fact]
        public async Task SignInWithAWrongPasswordIsRefused()
        {
            // A refused sign-in comes back as the returned message rather than as an exception.
            Assert.Equal("Invalid username or password.", await Service(true).LoginAuthorizeAsync("staff", "wrong", "bench"));
        }

        [Fact]
        public async Task SignInWithTheStaffAccountStoresTheTokenWhereDpapiIs()
        {
            DashboardSuggestionService service = Service(true);
            // The token is kept with DPAPI, which .NET supports only on Windows. Elsewhere the
            // correct sign-in is expected to throw PlatformNotSupportedException, and on Windows a
            // null result means success.
            if (OperatingSystem.IsWindows())
            {
                Assert.Null(await service.LoginAuthorizeAsync("staff", "secret", "bench"));
                Assert.True(service.HaveCredential);
            }
            else
            {
                await Assert.ThrowsAsync<PlatformNotSupportedException>(() => service.LoginAuthorizeAsync("staff", "secret", "bench"));
            }
        }

        [Fact]
        public async Task PairingGivesTheStandInsCodeAndADeniedCodeEndsThePairing()
        {
            DashboardSuggestionService service = Service(true);

            DevicePairingSession session = await service.StartPairingAsync("bench", CancellationToken.None);
            Assert.True(server.Decide(session.UserCode, approve: false));

            Assert.Equal("Pairing was denied or expired — start again.",
                         await service.WaitForPairingAsync(session, "bench", CancellationToken.None));
        }

        [Fact]
        public async Task SuggestionsWhenDisabledAreQuietlyUnavailable()
        {
            var error = await Assert.ThrowsAsync<SuggestionUnavailableException>(
                () => Service(false).SuggestAsync(new AlviDexLib.MappingSuggestionRequest { Sample = "" }, CancellationToken.None));
            Assert.True(error.Quiet);
        }
    }
}
