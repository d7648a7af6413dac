// Issue 6: the health jobs from the app's start: heart rate, heart-rate interval, sleep, sleep schedule, temperature.
using System;
using System.Linq;
using Android.StandIn;
using Briteren.Protocol;
using Microcharts.Forms;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using Xunit;

namespace Briteren.Tests
{
    /// <summary>
    /// Joins the "app" collection, so these tests run one at a time against the one app process.
    /// </summary>
    [Collection("app")]
    public class HealthTests
    {
        /// <summary>
        /// Stamp, Day and U32 build the fields the frames carry: a timestamp, a yyyyMMdd number,
        /// and four bytes in BitConverter's order.
        /// </summary>
        static uint Stamp(DateTime t) => (uint)DatetimeToTimestamp.GetTimeStamp(t);
        static uint Day(DateTime t) => (uint)(t.Year * 10000 + t.Month * 100 + t.Day);
        static byte[] U32(uint v) => BitConverter.GetBytes(v);
        /// <summary>
        /// An 8-byte heart sample: bpm, then two bytes the list shows as blood pressure 80/120 and
        /// one it shows as 98, then the stamp.
        /// </summary>
        static byte[] Heart(byte bpm, uint time) => new byte[] { bpm, 80, 120, 98 }.Concat(U32(time)).ToArray();
        /// <summary>
        /// A 13-byte sleep record: date as yyyyMMdd, start and stop as hhmm numbers (2330 is
        /// 23:30), deep and light minutes, then the awake count.
        /// </summary>
        static byte[] Sleep(uint date, ushort start, ushort stop, ushort deep, ushort light, byte awake) =>
            U32(date).Concat(BitConverter.GetBytes(start)).Concat(BitConverter.GetBytes(stop))
                .Concat(BitConverter.GetBytes(deep)).Concat(BitConverter.GetBytes(light)).Concat(new[] { awake }).ToArray();

        /// <summary>Opens a Health sub-tab afresh (through another tab, so it appears).</summary>
        static T OpenHealth<T>(string title) where T : Page
        {
            // Going to Mine first makes the Health tab appear again when tapped, so its sub-tab
            // reloads.
            AppHost.Tap("Mine");
            AppHost.WaitFor<MinePage>();
            AppHost.Tap("Health");
            AppHost.Tap(title);
            return AppHost.WaitFor<T>();
        }

        /// <summary>
        /// Searches depth first through logical children, checking the element itself first; gives
        /// null when nothing matches.
        /// </summary>
        static T Find<T>(Element e, Func<T, bool> match) where T : Element =>
            e is T t && match(t) ? t : ((IElementController)e).LogicalChildren.Select(c => Find(c, match)).FirstOrDefault(x => x != null);

        /// <summary>
        /// Looks only at alerts added after before and reads the list under its lock; fails after 5
        /// s.
        /// </summary>
        static void WaitAlert(int before, string title) =>
            AppHost.WaitFor(() => { lock (Host.Alerts) return Host.Alerts.Skip(before).Any(a => a.Title == title); }, "alert " + title, 5);

        [Fact]
        public void HeartRateMeasuresStoresAcksAndShowsTheDayAndItsHourlyChart()
        {
            AppHost.Connect();
            var page = OpenHealth<HeartPage>("Heart Rate");
            var vm = AppHost.Run(() => (HeartViewModel)page.BindingContext);
            // Shortens totalSecs to 2 so the result comes within the 5 s wait; the finally puts
            // the old value back for later tests.
            int secs = HeartViewModel.totalSecs;
            HeartViewModel.totalSecs = 2;
            try
            {
                int asks = AppHost.Sent(3, 1).Length, acks = AppHost.Sent(6, 1).Length;
                AppHost.Tap("Test");
                // Test asks the watch to measure with a 3/1 frame of payload 1.
                Assert.Equal(new byte[] { 1 }, AppHost.WaitSent(3, 1, asks));
                AppHost.Play(3, 1, 1);  // the worn watch's status reply
                // The status reply alone switches the page to measuring: Test shown, Start hidden.
                Assert.True(AppHost.Run(() => vm.TestVisible && !vm.StartVisible));

                var now = DateTime.Now;
                uint t = Stamp(now);
                // The same sample twice, 60 ms apart so it is not dropped as a repeat: both are
                // acked with the stamp, yet it is stored once.
                AppHost.Play(6, 1, Heart(75, t));
                AppHost.Play(6, 1, Heart(75, t));
                Assert.Equal(U32(t), AppHost.WaitSent(6, 1, acks + 1));
                Assert.Single(SqliteUtil.Current.QueryC06K01RealTimeHeartByDate(Day(now)), h => h.StartTime == t);
                // The result shows once the shortened measurement ends.
                AppHost.WaitFor(() => AppHost.Run(() => vm.HeartVisible && vm.StartVisible && !vm.TestVisible), "the result", 5);
                Assert.Equal("75 bpm", vm.HeartVal);
                // The list row shows the sample's other bytes and its time as HH:mm.
                Assert.Contains(vm.Hearts, h => h.val == "75" && h.bloodpress == "80/120" && h.xueyang == "98" && h.StartTime == DatetimeToTimestamp.GetDateTime((int)t).ToString("HH:mm"));

                // Yesterday's samples from the watch; the picker shows that day, its detail the hourly averages.
                var y = now.Date.AddDays(-1);
                // Three samples yesterday, at 10:05, 10:40 and 11:10.
                foreach (var (bpm, at) in new[] { (70, y.AddMinutes(605)), (81, y.AddMinutes(640)), (60, y.AddMinutes(670)) })
                    AppHost.Play(6, 1, Heart((byte)bpm, Stamp(at)));
                // Waits for their three acks after the two above.
                AppHost.WaitSent(6, 1, acks + 4);
                // Picking another day shows the TODAY button and that day's samples, newest first.
                AppHost.Run(() => page.FindByName<DatePicker>("HeartDatePicker").Date = y);
                Assert.True(AppHost.Run(() => page.FindByName<Button>("btnToday").IsVisible));
                Assert.Equal(new[] { "60", "81", "70" }, vm.Hearts.Select(h => h.val));

                AppHost.Tap("See Detail");
                var detail = AppHost.WaitFor<HeartDetailPage>();
                var entries = AppHost.Run(() => Find<ChartView>(detail, c => true).Chart.Entries.Select(e => (e.Label, e.Value)).ToArray());
                // The detail averages each hour and keeps the whole part: (70+81)/2 = 75.5 gives
                // 75 for hour 10, and 60 stands alone in hour 11.
                Assert.Equal(new[] { ("10", 75f), ("11", 60f) }, entries);

                AppHost.Tap("back");
                AppHost.WaitFor<HeartPage>();
                // TODAY returns to today, hiding the button and listing the 75 again.
                AppHost.Tap("TODAY");
                Assert.False(AppHost.Run(() => page.FindByName<Button>("btnToday").IsVisible));
                Assert.Contains(vm.Hearts, h => h.val == "75");
            }
            finally { HeartViewModel.totalSecs = secs; }
        }

        [Fact]
        public void AHeartSampleIsStoredByItsOwnValueNotByTheNewestSamplesValue()
        {
            AppHost.Connect();
            int acks = AppHost.Sent(6, 1).Length;
            // newest is ten seconds ago; older is a fixed past time.
            uint newest = Stamp(DateTime.Now) - 10, older = Stamp(new DateTime(2021, 3, 1, 8, 0, 0));
            AppHost.Play(6, 1, Heart(0, newest));  // a failed measurement, newest
            AppHost.Play(6, 1, Heart(72, older));  // a real reading from earlier
            // The second new ack carries the older stamp.
            Assert.Equal(U32(older), AppHost.WaitSent(6, 1, acks + 1));
            // The zero-bpm sample leaves no row, while the older one is stored with its own 72.
            Assert.Null(SqliteUtil.Current.QueryC06K01RealTimeHeartByStartTime(newest));
            Assert.Equal((byte?)72, SqliteUtil.Current.QueryC06K01RealTimeHeartByStartTime(older)?.Value);
        }

        [Fact]
        public void HeartRateIntervalIsSentAndStoredOnTheWatchsReply()
        {
            AppHost.Connect();
            AppHost.Tap("Mine");
            AppHost.WaitFor<MinePage>();
            AppHost.Tap("Set Heartrate Measuring");
            var page = AppHost.WaitFor<SetHeartGapPage>();
            // Flips the stored switch so both the sent frame and the stored setting show a change.
            bool on = !SqliteUtil.Current.QuerySetting().HeartOn;
            int before = AppHost.Sent(1, 12).Length;
            AppHost.Run(() =>
            {
                page.FindByName<EntryCell>("HeartGapCell").Text = "17";
                page.FindByName<SwitchCell>("HeartOnCell").On = on;
            });
            AppHost.Tap("OK");
            // 1/12 carries the switch as 1 or 0, then the interval.
            Assert.Equal(new byte[] { (byte)(on ? 1 : 0), 17 }, AppHost.WaitSent(1, 12, before));
            AppHost.WaitFor<MainPage>();
            AppHost.Play(1, 12, 1);
            // The stored setting is waited for after the watch's 1/12 reply is played.
            AppHost.WaitFor(() => SqliteUtil.Current.QuerySetting() is var s && s.HeartGap == 17 && s.HeartOn == on, "the setting stored", 5);
        }

        [Fact]
        public void AnOutOfRangeOrNonNumericIntervalIsRefusedAndNothingIsSent()
        {
            AppHost.Connect();
            AppHost.Tap("Mine");
            AppHost.WaitFor<MinePage>();
            AppHost.Tap("Set Heartrate Measuring");
            var page = AppHost.WaitFor<SetHeartGapPage>();
            int before = AppHost.Sent(1, 12).Length;
            // 61 is refused as out of range and x as not a number, each with its own message.
            foreach (var text in new[] { "61", "x" })
            {
                int alerts = Host.Alerts.Count;
                AppHost.Run(() => page.FindByName<EntryCell>("HeartGapCell").Text = text);
                AppHost.Tap("OK");
                // Both alerts have an empty title, so only the message tells them apart.
                WaitAlert(alerts, "");
                lock (Host.Alerts) Assert.StartsWith(text == "x" ? "Parameter has 0 value" : "Input value is illegal", Host.Alerts.Last().Message);
            }
            AppHost.Settle();
            // Neither entry sent a 1/12 frame, and the page stayed open.
            Assert.Equal(before, AppHost.Sent(1, 12).Length);
            Assert.True(AppHost.Shows<SetHeartGapPage>());
        }

        [Fact]
        public void SleepRecordsAreAskedForStoredAckedListedAndCharted()
        {
            AppHost.Connect();
            int before = AppHost.Sent(5, 3).Length;
            var page = OpenHealth<SleepPage>("Sleep");
            // Opening Sleep asks for sleep records with a 5/3 frame of four zero bytes.
            Assert.Equal(new byte[4], AppHost.WaitSent(5, 3, before));
            var vm = AppHost.Run(() => (SleepViewModel)page.BindingContext);
            var chart = AppHost.Run(() => Find<ChartView>(page, c => true));

            var nights = new[] { (DateTime.Now.AddDays(-2), (ushort)200), (DateTime.Now.AddDays(-1), (ushort)180) };
            foreach (var (night, deep) in nights)
            {
                uint d = Day(night);
                int acks = AppHost.Sent(5, 3).Length;
                AppHost.Play(5, 3, Sleep(d, 2330, 700, deep, 150, 2));
                // Each record is acked with its date.
                Assert.Equal(U32(d), AppHost.WaitSent(5, 3, acks));
                var row = SqliteUtil.Current.QueryC05K03Sleep(d);
                Assert.Equal(((ushort)2330, (ushort)700, deep, (ushort)150, (byte)2), (row.StartTime, row.StopTime, row.DeepMin, row.LightMin, row.AwakeTimes));
                // The list shows start and stop as hour:minute without padding the minute, so 700
                // shows as 7:0.
                Assert.Contains(vm.Sleeps, s => s.Date == night.ToString("yyyy/MM/dd") && s.StartTime == "23:30" && s.StopTime == "7:0"
                    && s.DeepMin == deep.ToString() && s.LightMin == "150" && s.AwakeTimes == "2");
                string label = night.ToString("MM/dd");
                // The chart labels each night MM/dd with its deep minutes; Chart may still be
                // null, hence the comparison with true.
                AppHost.WaitFor(() => AppHost.Run(() => chart.Chart?.Entries.Any(e => e.Label == label && e.Value == deep) == true), "the night on the chart", 5);
            }
        }

        [Fact]
        public void SleepScheduleFromMineIsSentStoredAndAnswered()
        {
            AppHost.Connect();
            AppHost.Tap("Mine");
            AppHost.WaitFor<MinePage>();
            AppHost.Tap("Sleep");
            var page = AppHost.WaitFor<SetSleepPage>();
            int before = AppHost.Sent(1, 29).Length;
            AppHost.Run(() =>
            {
                page.FindByName<Switch>("_switch").IsToggled = true;
                page.FindByName<TimePicker>("_timePickerStart").Time = new TimeSpan(22, 30, 0);
                page.FindByName<TimePicker>("_timePickerEnd").Time = new TimeSpan(6, 45, 0);
            });
            AppHost.Tap("OK");
            // The payload is the switch, then start and stop as hhmm in two little-endian bytes:
            // 0xB6,0x08 is 0x08B6 = 2230 and 0x85,0x02 is 0x0285 = 645.
            Assert.Equal(new byte[] { 1, 0xB6, 0x08, 0x85, 0x02 }, AppHost.WaitSent(1, 29, before));
            AppHost.WaitFor<MainPage>();
            var stored = SqliteUtil.Current.QueryC01K1DSleep();
            // The schedule is already stored on OK, before the watch replies.
            Assert.Equal((true, (ushort)2230, (ushort)645), (stored.Status, stored.StartHour, stored.EndHour));
            AppHost.Play(1, 29, 1);
            // isSleepRsp turns true once the watch's 1/29 reply is handled.
            AppHost.WaitFor(() => JHProtocol.Current().isSleepRsp, "the reply taken", 5);

            // The watch gone before OK: the alert shows and the page stays with its edits.
            AppHost.Tap("Sleep");
            AppHost.WaitFor<SetSleepPage>();
            // Away drops the link before OK is tapped.
            AppHost.Away(() =>
            {
                int alerts = Host.Alerts.Count;
                AppHost.Tap("OK");
                WaitAlert(alerts, "No Connection");
                AppHost.Settle();
                Assert.True(AppHost.Shows<SetSleepPage>());
            });
            // Reconnects once the watch is back in range.
            AppHost.Connect();
        }

        [Fact]
        public void TemperatureMeasuresStoresShowsInDegreesListsAndAcks()
        {
            AppHost.Connect();
            var page = OpenHealth<TemperaturePage>("Temperature");
            var vm = AppHost.Run(() => (TempViewModel)page.BindingContext);
            int secs = TempViewModel.totalSecs;
            TempViewModel.totalSecs = 2;
            try
            {
                // Waits until more than 2 s have passed since the last stored temperature, as a
                // closer reading is acked but not stored.
                AppHost.WaitFor(() => Stamp(DateTime.Now) - JHProtocol.Current().lastUploadTempTimestamp > 2, "2 s after the last temperature", 5);
                int asks = AppHost.Sent(3, 23).Length, acks = AppHost.Sent(6, 11).Length;
                // Counts today's 36.5 readings already stored, so the new one shows as one more.
                int stored = SqliteUtil.Current.QueryC06K17RealTimeTempToday().Count(x => x.Value == 365);
                AppHost.Tap("Test");
                // Test asks the watch to measure with a 3/23 frame of payload 1.
                Assert.Equal(new byte[] { 1 }, AppHost.WaitSent(3, 23, asks));
                AppHost.Play(3, 23, 1);  // the worn watch's status reply
                Assert.True(AppHost.Run(() => vm.TestVisible && !vm.StartVisible));
                // The reading is a little-endian value in tenths of a degree: 0x6D,0x01 is 0x016D
                // = 365, shown as 36.5.
                AppHost.Play(6, 11, 0x6D, 0x01);
                // A temperature is acked with the single byte 1, not with a stamp.
                Assert.Equal(new byte[] { 1 }, AppHost.WaitSent(6, 11, acks));
                Assert.Equal(stored + 1, SqliteUtil.Current.QueryC06K17RealTimeTempToday().Count(x => x.Value == 365));
                AppHost.WaitFor(() => AppHost.Run(() => vm.TempVisible && !vm.TestVisible), "the result", 5);
                Assert.Equal("36.5 °", vm.TempVal);
                Assert.Contains(vm.Temps, x => x.Temperature == "36.5°");
            }
            finally { TempViewModel.totalSecs = secs; }
        }

        [Fact]
        public void UploadRulesZeroSleepDateIgnoredSameNightReplacedCloseTemperatureAckedNotStored()
        {
            AppHost.Connect();
            int acks = AppHost.Sent(5, 3).Length;
            // A sleep record with date 0 is neither acked nor stored; the next two share one date.
            AppHost.Play(5, 3, Sleep(0, 2200, 600, 100, 100, 1));
            AppHost.Play(5, 3, Sleep(20210310, 2200, 600, 100, 100, 1));
            AppHost.Play(5, 3, Sleep(20210310, 2300, 630, 90, 120, 3));
            // Waits for the second ack, then settles so that a late third ack would show.
            AppHost.WaitSent(5, 3, acks + 1);
            AppHost.Settle();
            // Exactly two acks, both carrying the shared date.
            Assert.Equal(new[] { U32(20210310), U32(20210310) }, AppHost.Sent(5, 3).Skip(acks));
            // The later record for the same night replaces the first: its start 2300 is kept.
            Assert.Equal((ushort)2300, SqliteUtil.Current.QueryC05K03Sleep(20210310).StartTime);
            // Only one row for that date is stored.
            Assert.Single(SqliteUtil.Current.QueryC05K03Sleep(100, 0), s => s.Sdate == 20210310);

            acks = AppHost.Sent(6, 11).Length;
            AppHost.Play(6, 11, 0x74, 0x01); // 37.2
            AppHost.Play(6, 11, 0x7C, 0x01); // 38.0, within 2 s
            // Both temperatures are acked.
            AppHost.WaitSent(6, 11, acks + 1);
            var today = SqliteUtil.Current.QueryC06K17RealTimeTempToday();
            // The second, within 2 s of the first, is not stored.
            Assert.DoesNotContain(today, x => x.Value == 380);
        }

        [Fact]
        public void WithoutAConnectionTheMeasurementsAndSleepScheduleShowTheNoConnectionAlert()
        {
            AppHost.Connect();
            var heart = OpenHealth<HeartPage>("Heart Rate");
            AppHost.Away(() =>
            {
                // Counts frames and alerts first, so the checks see only what happens while the
                // watch is away.
                int heartAsks = AppHost.Sent(3, 1).Length, tempAsks = AppHost.Sent(3, 23).Length, alerts = Host.Alerts.Count;
                AppHost.Tap("Test");
                WaitAlert(alerts, "No Connection");
                // The Heart page does not switch to measuring.
                Assert.False(AppHost.Run(() => ((HeartViewModel)heart.BindingContext).TestVisible));

                alerts = Host.Alerts.Count;
                AppHost.Tap("Temperature");
                AppHost.WaitFor<TemperaturePage>();
                AppHost.Tap("Test");
                WaitAlert(alerts, "No Connection");

                alerts = Host.Alerts.Count;
                AppHost.Tap("Mine");
                AppHost.WaitFor<MinePage>();
                // Sleep on Mine alerts instead of opening SetSleepPage.
                AppHost.Tap("Sleep");
                WaitAlert(alerts, "No Connection");
                AppHost.Settle();
                Assert.False(AppHost.Shows<SetSleepPage>());
                // No measurement request reached the watch.
                Assert.Equal((heartAsks, tempAsks), (AppHost.Sent(3, 1).Length, AppHost.Sent(3, 23).Length));
            });
            // Reconnects once the watch is back in range.
            AppHost.Connect();
        }
    }
}
