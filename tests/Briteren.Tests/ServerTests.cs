// Issue 4: the weather sent to the watch and the built-in watch faces, against stubs/Servers reached as
// the HTTP proxy.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Android.StandIn;
using Briteren.Protocol;
using Briteren.Servers;
using Xamarin.Forms;
using Xunit;

namespace Briteren.Tests
{
    [Collection("app")]
    public class ServerTests
    {
        static readonly Server server = StartServer();

        /// <summary>The server's data, plus a face "003" whose watch file is missing.</summary>
        static Server StartServer()
        {
            var data = Directory.CreateTempSubdirectory("briteren-data-").FullName;
            foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            Directory.CreateDirectory(Path.Combine(data, "ClockJL", "A5XX", "003"));
            File.Copy(Path.Combine(data, "ClockJL", "A5XX", "001", "p.jpg"), Path.Combine(data, "ClockJL", "A5XX", "003", "p.jpg"));
            var s = Server.Start(0, data);
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + s.Port);
            return s;
        }

        /// <summary>Starts the app again (a new App, so its first resume asks for the weather) with the watch bound.</summary>
        static void Restart(string location)
        {
            Assert.NotNull(server);
            AppHost.Connect();
            AppHost.Watch.Drop();
            AppHost.WaitFor(() => !JHProtocol.Current().btConnect, "disconnect");
            Environment.SetEnvironmentVariable("BRITEREN_LOCATION", location);
            AppHost.Start();
        }

        [Fact]
        public void FirstResumeSendsTheDistrictsWeatherAndTheWatchsRequestIsAnsweredFromIt()
        {
            int sent = AppHost.Sent(3, 18).Length;
            Restart("31.23,121.47");
            // Shanghai Huangpu: 25 degrees, "晴" is sky code 0.
            Assert.Equal(new byte[] { 25, 0 }, AppHost.WaitSent(3, 18, sent));
            var stored = SqliteUtil.Current.QueryC03K12TodayWeather();
            Assert.Equal(new byte[] { 25, 0 }, new[] { stored.Temperature, stored.Type });

            AppHost.Play(3, 18);
            Assert.Equal(new byte[] { 25, 0 }, AppHost.WaitSent(3, 18, sent + 1));
        }

        [Fact]
        public void BelowZeroIsSentAsASignedByteAndTheLocationIsSentTheSameInAnyCulture()
        {
            int sent = AppHost.Sent(3, 18).Length;
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE"); // a decimal comma
            try
            {
                Restart("39.93,116.42");
                // Beijing Dongcheng: -3 degrees is 253, "多云" is sky code 2.
                Assert.Equal(new byte[] { 253, 2 }, AppHost.WaitSent(3, 18, sent));
            }
            finally { CultureInfo.DefaultThreadCurrentCulture = culture; }
        }

        [Fact]
        public void AbroadDistrictUsesTheAbroadWeatherAndSnowIsSkyCode3()
        {
            int sent = AppHost.Sent(3, 18).Length;
            Restart("35.68,139.76");
            Assert.Equal(new byte[] { 2, 3 }, AppHost.WaitSent(3, 18, sent));
        }

        [Fact]
        public void WithoutALocationNoWeatherIsSent()
        {
            int sent = AppHost.Sent(3, 18).Length;
            Restart(null);
            AppHost.WaitFor(() => JHProtocol.Current().btConnect, "reconnect");
            System.Threading.Thread.Sleep(3000);
            Assert.Equal(sent, AppHost.Sent(3, 18).Length);
        }

        [Fact]
        public void BuiltInFacesAreListedAndTheChosenOneIsUploaded()
        {
            Assert.NotNull(server);
            AppHost.Connect();
            AppHost.Tap("Clock");
            AppHost.WaitFor<ClockPrewOpt>();
            AppHost.Tap(Briteren.Resources.Resource.UseBuildInWatch);
            var clocks = (ClocksViewModel)AppHost.WaitFor<ClockPage>().BindingContext;
            AppHost.WaitFor(() => AppHost.Run(() => clocks.Clocks?.Count == 3), "the faces listed");
            Assert.Equal(new[] { "001", "002", "003" }, AppHost.Run(() => clocks.Clocks.Select(m => m.Name).ToArray()));

            // A face whose watch file is missing shows the load failure.
            int alerts = Host.Alerts.Count;
            var missing = Choose(clocks, "003");
            AppHost.Tap(Briteren.Resources.Resource.Set);
            AppHost.WaitFor(() => Host.Alerts.Count > alerts, "the load failure");
            Assert.Equal("get watchData fail", Host.Alerts[alerts].Title);
            AppHost.Tap("back");

            var page = Choose(clocks, "001");
            int descriptors = AppHost.Sent(8, 1).Length, written = AppHost.Watch.Written.Count;
            AppHost.Tap(Briteren.Resources.Resource.Set);
            var descriptor = AppHost.WaitSent(8, 1, descriptors);
            // 300 bytes in 125-byte packs: 3 packs; then the name.
            Assert.Equal(new byte[] { 3, 0, 44, 1, 0, 0 }, descriptor.Take(6).ToArray());
            Assert.Equal("001", System.Text.Encoding.ASCII.GetString(descriptor.Skip(48).ToArray()));

            AppHost.Play(8, 1, 0, 0, 0);
            AppHost.WaitFor(() => AppHost.Watch.Written.Skip(written).Count(f => f.Length == 128 || f.Length == 3 + 50) >= 3, "the packs");
            AppHost.Play(8, 2, 0xFF, 0xFF, 0xFF, 0xFF);
            AppHost.WaitFor(() => AppHost.Run(() => page.FindByName<Label>("sendText").Text) == Briteren.Resources.Resource.SendSucc, "success shown");

            // The link gone as an upload starts: refused, and the app is not left busy (the Sport tab asks for live data).
            AppHost.ToRoot();
            AppHost.Away(() => AppHost.Run(() => JHProtocol.Current().sendWatch(1)));
            AppHost.Connect();
            int asks = AppHost.Sent(3, 9).Length;
            AppHost.Tap("Sport");
            AppHost.WaitFor(() => AppHost.Sent(3, 9).Skip(asks).Any(p => p.SequenceEqual(new byte[] { 1, 6, 10 })), "live data asked", 5);
        }

        /// <summary>Chooses a face in the list as the CollectionView does, and waits for its page.</summary>
        static ClockOperator Choose(ClocksViewModel clocks, string name)
        {
            AppHost.Run(() =>
            {
                clocks.SelectedClock = clocks.Clocks.First(m => m.Name == name);
                clocks.ClockSelectionChangedCommand.Execute(null);
            });
            return AppHost.WaitFor<ClockOperator>();
        }
    }
}
