// Starts the app the way stubs/Launcher does (SplashScreen through the Android stand-in's activity start),
// with HOME at a scratch folder and one stand-in watch in range, and helps tests wait for what it does.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.StandIn;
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

        /// <summary>Lets the main thread finish what is queued (and what that queues).</summary>
        public static void Settle(int ms = 300)
        {
            Thread.Sleep(ms);
            Host.Run(() => { });
        }
    }
}
