// Issue 7: settings and phone jobs from the app's start, with the stand-in watch played by the test.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Service.Notification;
using Android.StandIn;
using Briteren.Protocol;
using Resource = Briteren.Resources.Resource;
using Xamarin.Forms;
using Xunit;
using static Briteren.Tests.AppHost;

namespace Briteren.Tests
{
    [Collection("app")]
    public class SettingsTests
    {
        /// <summary>
        /// Read through Current on every use, so after a restart it is whatever JHProtocol instance
        /// Current returns at that moment.
        /// </summary>
        static JHProtocol P => JHProtocol.Current();


        /// <summary>The watch answers the time frame MinePage's link check sends.</summary>
        static void TimeReply() => Play(1, 0, 0, (byte)'A', (byte)'5', (byte)'X', (byte)'X', 1, 0, 2, 240, 0, 24, 1);

        /// <summary>
        /// Connects, opens the Mine tab, lets the page send its link-check time frame, and answers
        /// it, so each test starts with that check already done.
        /// </summary>
        static MinePage Mine()
        {
            Connect();
            Tap(Resource.Mine);
            var mine = WaitFor<MinePage>();
            Settle(100);
            TimeReply();
            return mine;
        }

        static void Drop()
        {
            Watch.Drop();
            WaitFor(() => !P.btConnect, "disconnect");
        }

        /// <summary>The app's process ends (and with it the link); it is started again and reconnects.</summary>
        static void Restart()
        {
            Drop();
            Start();
            Connect();
        }


        /// <summary>
        /// Sets every named EntryCell in one Run call; the cells are found by their x:Name on the
        /// page.
        /// </summary>
        static void Entries(Page page, params (string name, string text)[] cells) =>
            Run(() => { foreach (var c in cells) page.FindByName<EntryCell>(c.name).Text = c.text; });

        /// <summary>
        /// n is the alert count taken before the action; the alert at index n is the first one
        /// raised after it, so earlier alerts never match.
        /// </summary>
        static Alert AlertAfter(int n)
        {
            WaitFor(() => Host.Alerts.Count > n, "an alert");
            return Host.Alerts[n];
        }

        /// <summary>
        /// Two bytes in machine order; for example, 7001 is 0x1B59 and gives { 0x59, 0x1B } on a
        /// little-endian host.
        /// </summary>
        static byte[] U16(int v) => BitConverter.GetBytes((ushort)v);

        [Fact]
        public void GoalsAreSentUsedByTheRingsAndKeptAfterARestart_OutOfRangeRefused()
        {
            Mine();
            Tap(Resource.GoalSet);
            var page = WaitFor<SetGoal>();
            int sent = Sent(1, 2).Length, alerts = Host.Alerts.Count;
            // Minutes 241 is the value the app refuses here; the other three values stay and are
            // reused in the accepted submit.
            Entries(page, ("KCalGoalCell", "321"), ("StepGoalCell", "7001"), ("DistanceGoalCell", "4321"), ("TotalMinGoalCell", "241"));
            Tap(Resource.OK);
            Assert.Equal(Resource.InvalidValue, AlertAfter(alerts).Message);
            // A refusal sends no frame and leaves the page open.
            Assert.Equal(sent, Sent(1, 2).Length);
            Assert.True(Shows<SetGoal>());

            Entries(page, ("TotalMinGoalCell", "45"));
            Tap(Resource.OK);
            // The goal frame is step, kcal, distance and minutes as two-byte values, then one zero
            // byte: nine bytes in all.
            Assert.Equal(U16(7001).Concat(U16(321)).Concat(U16(4321)).Concat(U16(45)).Concat(new byte[] { 0 }), WaitSent(1, 2, sent));
            WaitFor(() => !Shows<SetGoal>(), "the page closed");
            // A tuple, so one Assert compares all four goals at once.
            Func<GoalViewModel, (int, int, int, int)> goals = g => (g.Step, g.Kcal, g.Distance, g.Minutes);
            Assert.Equal((7001, 321, 4321, 45), goals(GoalViewModel.Current));

            Restart();
            // A fresh view model filled by readGoal shows that the goals were read back from
            // storage after the restart, not kept in GoalViewModel.Current.
            var read = new GoalViewModel();
            read.readGoal();
            Assert.Equal((7001, 321, 4321, 45), goals(read));
        }

        [Fact]
        public void UserInfoIsSentStoredAndCarriedByTheNextTimeFrame_OutOfRangeRefused()
        {
            Mine();
            Tap(Resource.Personal);
            var page = WaitFor<SetUserInfo>();
            int sent = Sent(1, 3).Length, alerts = Host.Alerts.Count;
            // Weight 150 is the refused value; height 181 stays for the accepted submit.
            Entries(page, ("WeightCell", "150"), ("HeightCell", "181"));
            Tap(Resource.OK);
            Assert.Equal(Resource.InvalidValue, AlertAfter(alerts).Message);
            Assert.Equal(sent, Sent(1, 3).Length);

            // Counted before the valid submit, so the time frame sent on the way back to MinePage
            // is the one found.
            int times = Sent(1, 0).Length;
            Entries(page, ("WeightCell", "73"));
            Tap(Resource.OK);
            // Height comes before weight in this frame, then two zero bytes.
            Assert.Equal(new byte[] { 181, 73, 0, 0 }, WaitSent(1, 3, sent));
            var info = SqliteUtil.Current.QueryUserInfo();
            Assert.Equal((73, 181), (info.Weight, info.Height));
            // Back on MinePage the link check sends the time again, with the new weight and height.
            var time = WaitSent(1, 0, times);
            // Bytes 7 and 8 of the time frame are weight and height; TimeReply answers the check
            // so it does not stay pending.
            Assert.Equal((73, 181), (time[7], time[8]));
            TimeReply();
        }

        [Fact]
        public void UnitSwitchesAreStoredAndShownWhenReopened()
        {
            Mine();
            var before = SqliteUtil.Current.QueryC01K04Unit();
            Tap(Resource.Unit);
            var page = WaitFor<UnitPage>();
            Run(() =>
            {
                // Each switch chosen is the one opposite the stored value, so every setting flips
                // whatever state the test starts from.
                page.FindByName<SwitchCell>(before.Distance == 0 ? "MileCell" : "KMCell").On = true;
                page.FindByName<SwitchCell>(before.Weight == 0 ? "LBCell" : "KGCell").On = true;
                page.FindByName<SwitchCell>(before.TimeForat == 0 ? "H12Cell" : "H24Cell").On = true;
            });
            var unit = SqliteUtil.Current.QueryC01K04Unit();
            // 1 - x turns 0 into 1 and 1 into 0; the stored values must change as soon as the
            // switches do, with no page closing between.
            Assert.Equal((1 - before.Distance, 1 - before.Weight, 1 - before.TimeForat), (unit.Distance, unit.Weight, unit.TimeForat));

            Tap("back");
            WaitFor<MinePage>();
            Tap(Resource.Unit);
            page = WaitFor<UnitPage>();
            // On reopening, MileCell, LBCell and H12Cell are on exactly when their stored value is
            // 1.
            Assert.Equal(new[] { unit.Distance == 1, unit.Weight == 1, unit.TimeForat == 1 },
                Run(() => new[] { "MileCell", "LBCell", "H12Cell" }.Select(n => page.FindByName<SwitchCell>(n).On).ToArray()));
        }

        [Fact]
        public void MineSwitchesSendTheirStateAndStoreItOnTheWatchsReply()
        {
            var mine = Mine();
            // Each switch is paired with the second key of its frame in group 1.
            var cells = new[] { ("FindDeviceCell", (byte)30), ("MotionLightCell", (byte)19), ("LongSiteCell", (byte)5) };
            var sent = cells.Select(c => Sent(1, c.Item2).Length).ToArray();
            // Want is the opposite of each switch's current state, so the test always flips them.
            var want = Run(() => cells.Select(c => !mine.FindByName<SwitchCell>(c.Item1).On).ToArray());
            Run(() => { for (int i = 0; i < 3; i++) mine.FindByName<SwitchCell>(cells[i].Item1).On = want[i]; });
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(new[] { (byte)(want[i] ? 1 : 0) }, WaitSent(1, cells[i].Item2, sent[i]));
                // The watch's reply of 1 comes after the app's frame; the storage check below
                // waits for these replies.
                Play(1, cells[i].Item2, 1);
            }
            WaitFor(() => { var s = SqliteUtil.Current.QuerySetting(); return new[] { s.FindDevice, s.MotionLight, s.LongSite }.SequenceEqual(want); },
                "the states stored", 5);

            Restart();
            Tap(Resource.Mine);
            mine = WaitFor<MinePage>();
            // After the restart the switches are drawn from the stored states, not from the
            // earlier page.
            Assert.Equal(want, Run(() => cells.Select(c => mine.FindByName<SwitchCell>(c.Item1).On).ToArray()));
            TimeReply();
        }

        [Fact]
        public void UnbindAfterConfirmingForgetsTheWatchWithoutReconnecting_AndTheWatchCanBeBoundAgain()
        {
            Mine();
            int sent = Sent(3, 7).Length;
            // Queued before the tap, so the confirmation dialog the Device cell opens gets a yes.
            Host.Answers.Enqueue(true);
            Tap(Resource.Device);
            // The unbind frame carries 0; the watch's reply of 1 lets the app drop the link.
            Assert.Equal(new byte[] { 0 }, WaitSent(3, 7, sent));
            Play(3, 7, 1);
            WaitFor(() => !P.btConnect && !Watch.IsConnected, "disconnect");
            Assert.True(string.IsNullOrEmpty(SqliteUtil.Current.QueryBtInfo().Guid));
            // With the Guid cleared, autoConnect has no watch to reach; the one-second settle
            // gives it time to try before the check.
            Run(() => DoSportPage.Instance.autoConnect());
            Settle(1000);
            Assert.False(Watch.IsConnected);

            Connect();
            // Connecting again binds the watch and stores its ID as the Guid.
            Assert.Equal(Watch.ID.ToString(), SqliteUtil.Current.QueryBtInfo().Guid);
        }

        [Fact]
        public void FindPhoneVibratesAndAcksUntilAPageIsOpened()
        {
            Connect();
            Tap(Resource.Clock);
            WaitFor<ClockPrewOpt>();
            int sent = Sent(1, 13).Length;
            // The watch's find-phone frame has no payload; the app answers with 1 and keeps
            // vibrating until another page opens.
            Play(1, 13);
            Assert.Equal(new byte[] { 1 }, WaitSent(1, 13, sent));
            WaitFor(() => Xamarin.Essentials.Vibration.IsVibrating, "vibration", 5);
            Tap(Resource.Mine);
            WaitFor<MinePage>();
            WaitFor(() => !Xamarin.Essentials.Vibration.IsVibrating, "vibration stopped", 2);
            Assert.False(P.isFindPhoneVib);
        }

        /// <summary>The phone posts a notification, When in UTC milliseconds as Android gives it.</summary>
        static void Post(string pkg, string ticker, double hoursAgo = 0) =>
            new AllaRel().OnNotificationPosted(new StatusBarNotification(pkg, new Notification
            { TickerText = ticker, When = (long)(DateTime.UtcNow.AddHours(-hoursAgo) - new DateTime(1970, 1, 1)).TotalMilliseconds }));

        [Fact]
        public void NotificationsAreForwardedInPacks_AndAnAppSwitchedOffIsNot()
        {
            const string pkg = "org.standin.chat";
            Mine();
            // Seventy UTF-16 characters make 140 bytes; the leading space is kept because the
            // stored content is everything after "Ann:".
            string text = " " + new string('w', 69);
            var content = Encoding.Unicode.GetBytes(text);
            int[] sent = { Sent(5, 25).Length, Sent(5, 26).Length };
            Post(pkg, "Ann:" + text);
            WaitFor(() => SqliteUtil.Current.QueryNotifyAppByPackname(pkg)?.name == pkg, "the app stored");
            Assert.Contains(SqliteUtil.Current.QueryC05K19Notify(), n => n.pkg == pkg && n.Content == text);

            var announce = WaitSent(5, 25, sent[0], 5);
            // The announce frame starts with the pack count and byte length: 140 bytes in 120-byte
            // packs is 2 packs.
            Assert.Equal(U16(2).Concat(U16(content.Length)), announce.Take(4));
            Play(5, 25, 1);
            // Each watch reply brings the next pack: 120 bytes first, then the last 20; after the
            // second reply the row is removed.
            Assert.Equal(content.Take(120), WaitSent(5, 26, sent[1]));
            Play(5, 26, 1, 1);
            Assert.Equal(content.Skip(120), WaitSent(5, 26, sent[1] + 1));
            Play(5, 26, 1, 2);
            WaitFor(() => !SqliteUtil.Current.QueryC05K19Notify().Any(n => n.pkg == pkg), "the row removed", 3);

            Tap(Resource.NotifyList);
            var page = WaitFor<NotifyAppPage>();
            Run(() =>
            {
                // These casts follow the page's layout exactly and break if the layout changes.
                var list = (ListView)((StackLayout)((ScrollView)page.Content).Content).Children[0];
                var cell = ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>()
                    .First(c => ((NotifyAppItemModel)c.BindingContext).packname == pkg);
                var box = ((StackLayout)((StackLayout)cell.View).Children[0]).Children.OfType<CheckBox>().Single();
                Assert.True(box.IsChecked);
                // Unchecking marks the app off in storage, so a later notification from it is not
                // stored.
                box.IsChecked = false;
            });
            Assert.True(SqliteUtil.Current.QueryNotifyAppByPackname(pkg).off);
            Post(pkg, "Ann: muted");
            Assert.DoesNotContain(SqliteUtil.Current.QueryC05K19Notify(), n => n.pkg == pkg);

            // One older than four hours is dropped, not announced.
            sent[0] = Sent(5, 25).Length;
            // The app row is still stored for the older notification, though the notification
            // itself is removed and never announced.
            Post("org.standin.news", "News: yesterday's", 5);
            WaitFor(() => SqliteUtil.Current.QueryNotifyAppByPackname("org.standin.news") != null, "the app stored");
            WaitFor(() => !SqliteUtil.Current.QueryC05K19Notify().Any(n => n.pkg == "org.standin.news"), "the old one removed", 5);
            Assert.Equal(sent[0], Sent(5, 25).Length);

            Tap("back");
            WaitFor<MinePage>();
            int intents = Host.Intents.Count;
            Tap(Resource.NotifySwitch);
            // The NotifySwitch cell opens the system's notification listener settings rather than
            // a page of the app.
            Assert.Contains(Host.Intents.Skip(intents), i => i.Action == "android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS");
        }

        [Fact]
        public void ANotificationPostedWhileDisconnectedWaitsForTheWatch()
        {
            const string pkg = "org.standin.mail";
            Connect();
            // While the watch is away, repeated ticks must leave the notification stored instead
            // of dropping it.
            Away(() =>
            {
                Post(pkg, "Bo: back soon");
                WaitFor(() => SqliteUtil.Current.QueryC05K19Notify().Any(n => n.pkg == pkg), "the notification stored");
                // The app's 2 s and 10 s notification ticks, while the watch is away.
                for (int i = 0; i < 4; i++) Run(() => P.sendC05K19Notify());
                Assert.Contains(SqliteUtil.Current.QueryC05K19Notify(), n => n.pkg == pkg);
            });
            Connect();
            int sent = Sent(5, 25).Length;
            Run(() => P.sendC05K19Notify());
            // " back soon" is 10 UTF-16 characters, 20 bytes, so one pack; a single pack reply
            // below completes delivery.
            WaitSent(5, 25, sent, 3);
            Play(5, 25, 1);
            Play(5, 26, 1, 1);
            WaitFor(() => !SqliteUtil.Current.QueryC05K19Notify().Any(n => n.pkg == pkg), "delivered", 3);
        }

        [Fact]
        public void RemoteCameraOpensOnThePageShownTakesAPictureAndCloses()
        {
            Connect();
            var activity = (Activity)Xamarin.Forms.Forms.Context;
            var camera = Plugin.CustomCamera.CrossCustomCamera.Current.CustomCameraView;
            // The same frame with 2 first opens the camera page, then takes a picture; 0 closes
            // it.
            Play(4, 3, 2);
            WaitFor<CameraPage>();
            WaitFor(() => P.camera.opt == 1, "the camera ready");
            Assert.NotNull(activity.FindViewById<Android.Widget.ImageView>(Briteren.Droid.Resource.Id.imageView));
            int pictures = camera.Pictures.Count;
            Play(4, 3, 2);
            WaitFor(() => camera.Pictures.Count > pictures, "a picture");
            var picture = camera.Pictures.Last();
            // The picture lands under the app's data directory, in storage/DCIM/Camera.
            Assert.Equal(Path.Combine(Android.Content.Context.DataDir, "storage", "DCIM", "Camera"), Path.GetDirectoryName(picture));
            Assert.True(File.Exists(picture));
            Play(4, 3, 0);
            WaitFor(() => activity.IsFinishing, "the camera closed", 3);
        }

        /// <summary>Taps the button, then answers the picker the app starts as the phone's gallery or camera does.</summary>
        static string Crop(CuteImagePage page, string button, string action)
        {
            // The pending result at this index is the picker the tap starts; its "output" extra is
            // the file the app expects to be written.
            int pending = Host.PendingResults.Count;
            Tap(button);
            WaitFor(() => Host.PendingResults.Count > pending, action);
            var r = Host.PendingResults[pending];
            Assert.Equal(action, r.Intent.Action);
            var output = ((Android.Net.Uri)r.Intent.Extras["output"]).Path;
            // 300 bytes running 0 to 255 and then 0 to 43, standing in for the picked image.
            File.WriteAllBytes(output, Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
            r.Reply(Result.Ok);
            // Success means the page's PickImage shows the very file written above.
            WaitFor(() => Run(() => (page.FindByName<Image>("PickImage").Source as FileImageSource)?.File) == output, "the picture shown", 10);
            return output;
        }

        [Fact]
        public void CustomWatchFaceIsCroppedConvertedAndUploaded_NotConnectedIsRefused()
        {
            Connect();
            Tap(Resource.Clock);
            WaitFor<ClockPrewOpt>();
            Tap(Resource.CustomWatch);
            var page = WaitFor<CuteImagePage>();
            Crop(page, Resource.FromAlbum, "android.intent.action.PICK");
            // The converted face, bgp_w0, is written beside the camera output and is what gets
            // uploaded.
            var face = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Crop(page, Resource.FromCamera, "android.media.action.IMAGE_CAPTURE")), "bgp_w0"));

            int sent = Sent(8, 1).Length, written = Watch.Written.Count;
            Tap(Resource.Set);
            var descriptor = WaitSent(8, 1, sent);
            // Ceiling division into 125-byte packs; for example, 300 bytes gives (300 + 124) / 125
            // = 3.
            int packs = (face.Length + 124) / 125;
            // The descriptor starts with the pack count and the byte length; the file name starts
            // at byte 48.
            Assert.Equal(U16(packs).Concat(BitConverter.GetBytes((uint)face.Length)), descriptor.Take(6));
            Assert.Equal("bgp_w0", Encoding.ASCII.GetString(descriptor, 48, descriptor.Length - 48));
            Play(8, 1, 0, 0, 0);
            // Data packs are the written frames whose first byte is not 8; each starts with a
            // two-byte pack index and one more byte before the data.
            Func<byte[][]> raw = () => Watch.Written.ToArray().Skip(written).Where(f => f[0] != 8).ToArray();
            WaitFor(() => raw().Length >= packs, "the data packs", 5);
            Assert.Equal(face, raw().SelectMany(f => f.Skip(3)));
            // Pack indexes run 0, 1, 2 and so on, in order, with none repeated.
            Assert.Equal(Enumerable.Range(0, packs), raw().Select(f => (int)BitConverter.ToUInt16(f, 0)));
            Play(8, 2, 0xFF, 0xFF, 0xFF, 0xFF);
            WaitFor(() => Run(() => page.FindByName<Label>("sendText").Text) == Resource.SendSucc, "success shown", 5);
            // The progress bar ends at exactly 1.0 once the watch confirms.
            Assert.Equal(1.0, Run(() => page.FindByName<ProgressBar>("progressBar").Progress));

            Away(() =>
            {
                int alerts = Host.Alerts.Count;
                Tap(Resource.Set);
                // With the watch away, Set is refused with a NoConnection alert rather than
                // starting an upload.
                Assert.Equal(Resource.NoConnection, AlertAfter(alerts).Title);
            });

            // Each crop calls back its own request only, not an earlier one again.
            var calls = new System.Collections.Generic.List<string>();
            // Two crop requests in turn; the 1500 ms settle after them would let a repeated
            // earlier callback show in the list.
            foreach (var request in new[] { "first", "second" })
            {
                int pending = Host.PendingResults.Count;
                Run(() => DependencyService.Get<Briteren.Services.ICutImageHandle>().StartCutImage(_ => calls.Add(request), 1));
                WaitFor(() => Host.PendingResults.Count > pending, "the gallery");
                Host.PendingResults[pending].Reply(Result.Ok);
                WaitFor(() => Run(() => calls.Contains(request)), request + " called back", 5);
            }
            Settle(1500);
            Assert.Equal(new[] { "first", "second" }, Run(() => calls.ToArray()));
        }

        [Fact]
        public void PrivacyPageShowsTheTerms_AgreeStoresConsent_NoEndsTheApp()
        {
            Mine();
            Tap(Resource.UserServ);
            var page = WaitFor<UserServPriv>();
            // Reached from Mine, the terms page shows the content with no Agree button.
            Assert.Equal(Resource.UserServContent, Run(() => ((Label)((StackLayout)((ScrollView)page.Content).Content).Children[0]).Text));
            Assert.False(Run(() => page.FindByName<Button>("AgreeBtn").IsVisible));
            Tap("back");
            WaitFor<MinePage>();

            // Both answers are tried, each starting from a cleared consent.
            foreach (var agree in new[] { true, false })
            {
                // The consent dialog's link starts the app without consent; MainPage then shows the page with its buttons.
                ClearConsent();
                int dialogs = Host.Dialogs.Count;
                Launch();
                // The dialog at this index is the consent dialog raised by this launch; its first
                // link opens the terms.
                var link = Dialog(dialogs).Links.First();
                Run(() => link.PerformClick());
                page = WaitFor<UserServPriv>();
                Assert.True(Run(() => page.FindByName<Button>("AgreeBtn").IsVisible && page.FindByName<Button>("NoBtn").IsVisible));
                Tap(agree ? Resource.Agree : Resource.No);
                if (agree)
                {
                    WaitFor(() => !Shows<UserServPriv>() && Shows<MainPage>(), "the page closed");
                    // Agreeing stores consent through the platform setting that
                    // GetPlatformSettingPriva reads.
                    Assert.True(Run(() => DependencyService.Get<IGetPlatformSetting>().GetPlatformSettingPriva()));
                }
                else
                    WaitFor(() => Host.Killed, "the app ended");
            }
            // Connecting again brings the app back after No ended it, with Host.Killed false, so
            // later tests find it running.
            Connect();
            Assert.False(Host.Killed);
        }
    }
}
