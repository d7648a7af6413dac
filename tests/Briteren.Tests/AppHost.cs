// Starts the app the way stubs/Launcher does (SplashScreen through the Android stand-in's activity start),
// with HOME at a scratch folder and one stand-in watch in range, and helps tests wait for what it does.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.StandIn;
using Briteren.Protocol;
using Briteren.Droid;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Briteren.Tests
{
    /// <summary>Tests that start the app share its process-wide state, so they run one at a time.</summary>
    [CollectionDefinition("app")]
    public class AppCollection { }

    public static class AppHost
    {
        /// <summary>One HOME for the test process: the app caches its database path once per process.</summary>
        public static readonly string Home = Directory.CreateTempSubdirectory("briteren-").FullName;
        public static readonly StandInWatch Watch = new StandInWatch("Stand-in watch", new Guid("5ec0a7c4-0000-4000-8000-00000000a7c4"));

        static AppHost()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            lock (Adapter.InRange) Adapter.InRange.Add(Watch);
        }

        /// <summary>Forgets the stored consent, as on a first start.</summary>
        public static void ClearConsent() => File.Delete(Path.Combine(Home, ".briteren", "shared_prefs", "setting.prefs"));

        /// <summary>Starts SplashScreen on a fresh main thread, as the launcher does.</summary>
        public static Activity Launch() => Host.Launch(Host.MainLauncher(typeof(MainActivity).Assembly));

        /// <summary>Starts the app, agrees to the consent dialog if it shows, and waits for MainPage on screen.</summary>
        public static MainPage Start()
        {
            int dialogs = Host.Dialogs.Count;
            Launch();
            WaitFor(() => Host.Dialogs.Count > dialogs || Shows<MainPage>(), "consent dialog or MainPage");
            if (Host.Dialogs.Count > dialogs) Host.Dialogs.Last().Press(true);
            return WaitFor<MainPage>();
        }

        /// <summary>The consent dialog shown after the given count of dialogs.</summary>
        public static AlertDialog Dialog(int after)
        {
            WaitFor(() => Host.Dialogs.Count > after, "a dialog");
            return Host.Dialogs[after];
        }

        public static bool Shows<T>() where T : Page => Host.OnScreen().OfType<T>().Any();

        /// <summary>Waits until a page of type T is on screen and returns it.</summary>
        public static T WaitFor<T>() where T : Page
        {
            WaitFor(() => Shows<T>(), typeof(T).Name + " on screen");
            return Host.OnScreen().OfType<T>().First();
        }

        public static void Run(Action action) => Host.Run(action);
        public static T Run<T>(Func<T> f) => Host.Run(f);

        /// <summary>Taps what a user would: a tab's title or number, a button, table cell or list item by its text; "back".</summary>
        public static void Tap(string text) => Host.Run(() => Host.Command(text));

        /// <summary>Polls the condition (on the test thread) until it holds, or fails after the timeout.</summary>
        public static void WaitFor(Func<bool> condition, string what, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("waited for " + what);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The app on screen with the watch bound and connected, the watch having answered the time
        /// frame (clock directory A5XX); starts the app and binds the watch when needed.
        /// </summary>
        public static MainPage Connect()
        {
            var main = !Host.Killed && Shows<MainPage>() ? Host.OnScreen().OfType<MainPage>().First() : Start();
            ToRoot();
            if (!JHProtocol.Current().btConnect)
            {
                if (string.IsNullOrEmpty(SqliteUtil.Current.QueryBtInfo().Guid))
                {
                    Tap("Mine");
                    WaitFor<MinePage>();
                    Tap("Device");
                    var list = WaitFor<DeviceList>();
                    WaitFor(() => Run(() => list.FindByName<ListView>("listView").ItemsSource.Cast<object>().Contains(Watch)), "the watch listed");
                    Tap(Watch.Name);
                }
                else
                    Run(() => DoSportPage.Instance.autoConnect());
                WaitFor(() => JHProtocol.Current().btConnect, "connection");
                WaitFor<MainPage>();
            }
            Play(1, 0, 0, (byte)'A', (byte)'5', (byte)'X', (byte)'X', 1, 0, 2, 240, 0, 24, 1);
            WaitFor(() => JHProtocol.Current().isTimeRsp, "time reply");
            return main;
        }

        /// <summary>Takes the watch out of range (the link drops, no scan finds it) while the action runs.</summary>
        public static void Away(Action action)
        {
            lock (Adapter.InRange) Adapter.InRange.Remove(Watch);
            try
            {
                Watch.Drop();
                WaitFor(() => !JHProtocol.Current().btConnect, "disconnect");
                action();
            }
            finally
            {
                lock (Adapter.InRange) Adapter.InRange.Add(Watch);
            }
        }

        /// <summary>Pops pushed and modal pages back to MainPage.</summary>
        public static void ToRoot()
        {
            Run(() =>
            {
                var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
                while (nav.ModalStack.Count > 0) nav.PopModalAsync(false);
                nav.PopToRootAsync(false);
            });
            Settle(100);
        }

        /// <summary>A frame as the watch sends it: cmd, key, total length, payload, 0xFF ^ every earlier byte.</summary>
        public static byte[] Frame(byte cmd, byte key, params byte[] payload) => StandInWatch.Frame(cmd, key, payload);

        /// <summary>Plays the watch: sends one frame to the app (spaced, as the app drops a repeat within 50 ms).</summary>
        public static void Play(byte cmd, byte key, params byte[] payload)
        {
            Watch.Notify(Frame(cmd, key, payload));
            Thread.Sleep(60);
        }

        /// <summary>The payloads of the frames the app has written with this cmd and key, oldest first.</summary>
        public static byte[][] Sent(byte cmd, byte key)
        {
            lock (Watch.Written)
                return Watch.Written.Where(f => f.Length >= 4 && f[0] == cmd && f[1] == key && f[2] == f.Length)
                    .Select(f => f.Skip(3).Take(f.Length - 4).ToArray()).ToArray();
        }

        /// <summary>Waits for the app to write a new frame with this cmd and key and returns its payload.</summary>
        public static byte[] WaitSent(byte cmd, byte key, int before, int seconds = 15)
        {
            WaitFor(() => Sent(cmd, key).Length > before, "frame " + cmd + "/" + key, seconds);
            return Sent(cmd, key)[before];
        }

        /// <summary>Lets the main thread finish what is queued (and what that queues).</summary>
        public static void Settle(int ms = 300)
        {
            Thread.Sleep(ms);
            Host.Run(() => { });
        }
    }
}
