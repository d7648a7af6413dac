// Issue 3: the app starts from SplashScreen on the Android stand-in: consent, MainPage, binding a watch.
using System.IO;
using System.Linq;
using Android.StandIn;
using Briteren.Protocol;
using Xamarin.Forms;
using Xunit;

namespace Briteren.Tests
{
    /// <summary>
    /// Tests in the "app" collection run one at a time under xUnit, because they share AppHost and
    /// Host state.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void ConsentAgreedIsStoredAndThePrivacyPageStaysAway()
        {
            AppHost.ClearConsent();
            // Host lists keep growing across tests, so the counts are taken here and later checks
            // use Skip or Dialog with them to look only at new entries.
            int dialogs = Host.Dialogs.Count, shown = Host.Shown.Count, intents = Host.Intents.Count;
            AppHost.Launch();
            var dialog = AppHost.Dialog(dialogs);
            // The consent dialog must show exactly "Agree" as its positive button and "Cancel" as
            // its negative one.
            Assert.Equal(new[] { "Agree", "Cancel" }, new[] { dialog.PositiveText, dialog.NegativeText });
            dialog.Press(true);
            AppHost.WaitFor<DoSportPage>();
            AppHost.Settle();
            // After agreeing, the privacy setting read through DependencyService must be true.
            Assert.True(AppHost.Run(() => DependencyService.Get<IGetPlatformSetting>().GetPlatformSettingPriva()));
            Assert.DoesNotContain("UserServPriv", Host.Shown.Skip(shown));
            // Agreeing must also start at least one intent that opens the notification listener
            // settings.
            Assert.Contains(Host.Intents.Skip(intents), i => i.Action == "android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");

            // The next start skips the dialog.
            dialogs = Host.Dialogs.Count;
            AppHost.Launch();
            AppHost.WaitFor<MainPage>();
            // An unchanged dialog count shows that the second launch raised no consent dialog.
            Assert.Equal(dialogs, Host.Dialogs.Count);
        }

        [Fact]
        public void ConsentRefusedEndsTheProcess()
        {
            AppHost.ClearConsent();
            int dialogs = Host.Dialogs.Count, activities = Host.Activities.Count;
            AppHost.Launch();
            AppHost.Dialog(dialogs).Press(false);
            AppHost.WaitFor(() => Host.Killed, "process end");
            // Only SplashScreen was started after the snapshot, so no later activity opened after
            // refusal.
            Assert.Equal(new[] { "SplashScreen" }, Host.Activities.Skip(activities).Select(a => a.GetType().Name));
            // Refusal must leave no settings prefs file under the app's home folder.
            Assert.False(File.Exists(Path.Combine(AppHost.Home, ".briteren", "shared_prefs", "setting.prefs")));
        }

        [Fact]
        public void BindingAWatchConnectsSendsTheTimeAndReconnectsOnTheNextStart()
        {
            var watch = AppHost.Watch;
            AppHost.Start();
            AppHost.Tap("Mine");
            AppHost.WaitFor<MinePage>();
            AppHost.Tap("Device");
            var list = AppHost.WaitFor<DeviceList>();
            AppHost.WaitFor(() => AppHost.Run(() => list.FindByName<ListView>("listView").ItemsSource.Cast<object>().Contains(watch)), "the watch listed");
            AppHost.Tap(watch.Name);

            // ToArray copies the frames before scanning them, and the lock at the clear below
            // guards the same list.
            AppHost.WaitFor(() => watch.Written.ToArray().Any(f => f[0] == 1 && f[1] == 0), "time frame (cmd 1 key 0)");
            // Single throws unless the watch exposes exactly one service.
            var service = watch.Services.Single();
            Assert.Contains("0000ae3a", service.ID.ToString());
            Assert.Contains("0000ae3b", JHProtocol.Current().chrct_ctrl_w.ID.ToString());
            Assert.Contains("0000ae3c", JHProtocol.Current().chrct_ctrl_r.ID.ToString());
            var bound = SqliteUtil.Current.QueryBtInfo();
            Assert.Equal(watch.Name, bound.Name);
            Assert.Equal(watch.ID.ToString(), bound.Guid);

            // The app's process ends (the link with it); the next start reconnects by itself.
            watch.Drop();
            AppHost.WaitFor(() => !JHProtocol.Current().btConnect, "disconnect");
            // Clearing here means the check below can only pass on a time frame sent over the new
            // connection.
            lock (watch.Written) watch.Written.Clear();
            AppHost.Start();
            AppHost.WaitFor(() => watch.IsConnected && watch.Written.ToArray().Any(f => f[0] == 1 && f[1] == 0), "reconnect and time frame");
        }
    }
}
