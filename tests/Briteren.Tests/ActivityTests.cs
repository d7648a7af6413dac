// Issue 5: the activity jobs from the app's start: today's figures, workouts, history sync and the home list, day detail.
using System;
using System.Linq;
using Android.StandIn;
using Briteren.Protocol;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using Xunit;

namespace Briteren.Tests
{
    [Collection("app")]
    public class ActivityTests
    {
        /// <summary>
        /// The view model the Sport tab binds, taken from its static instance; the tests read its
        /// strings directly from the test thread after waiting.
        /// </summary>
        static DoSportViewModel Vm => DoSportViewModel.Instacne;

        /// <summary>
        /// Packs a date as year*10000 + month*100 + day, the key the stored records and home rows
        /// use; month 3, day 7 ends in 0307.
        /// </summary>
        static uint Day(DateTime d) => (uint)(d.Year * 10000 + d.Month * 100 + d.Day);

        /// <summary>The watch sends one 501 history record (start, stop, step, distance, kcal).</summary>
        static uint PlayRecord(DateTime start, int minutes, ushort step, ushort dist, ushort kcal)
        {
            // e is the stop stamp, the start plus the minutes in seconds: 30 minutes gives s +
            // 1800.
            uint s = (uint)DatetimeToTimestamp.GetTimeStamp(start), e = s + (uint)minutes * 60;
            // The payload is 14 bytes: start and stop as 4-byte values, then steps, distance and
            // kcal as 2-byte values, each in BitConverter's byte order.
            AppHost.Play(5, 1, BitConverter.GetBytes(s).Concat(BitConverter.GetBytes(e)).Concat(BitConverter.GetBytes(step))
                .Concat(BitConverter.GetBytes(dist)).Concat(BitConverter.GetBytes(kcal)).ToArray());
            // The start stamp is returned because the app acknowledges each record by echoing it,
            // which the history test matches.
            return s;
        }

        /// <summary>
        /// The home page's content is a StackLayout holding exactly one ListView; Single throws if
        /// that layout holds none or several.
        /// </summary>
        static ListView HomeList(HomePage home) => ((StackLayout)home.Content).Children.OfType<ListView>().Single();

        /// <summary>
        /// Runs on the main thread and gives null while the day has no row, so WaitFor can poll it.
        /// </summary>
        static HealthListViewModel Row(HomePage home, uint day) => AppHost.Run(() =>
            HomeList(home).ItemsSource.Cast<HealthListViewModel>().FirstOrDefault(h => h.model.Date == day));

        /// <summary>Taps the home list's row for the day (it shows the date as yyyy/MM/dd).</summary>
        static SportPage TapDay(HomePage home, uint day)
        {
            // Rebuilds the row text from the packed day: day/10000 is the year, day/100%100 the
            // month and day%100 the day, the last two padded to two digits.
            AppHost.Tap($"{day / 10000}/{day / 100 % 100:D2}/{day % 100:D2}");
            SportPage page = null;
            // Waits for the SportPage whose view model holds this day, so a page of another day
            // does not satisfy the wait.
            AppHost.WaitFor(() => (page = Host.OnScreen().OfType<SportPage>().FirstOrDefault(p => AppHost.Run(() => ((SportViewModel)p.BindingContext).Date) == day)) != null, "SportPage of " + day);
            return page;
        }

        static HomePage ShowHome()
        {
            // Goes through tab 2 before Record so the home tab appears anew and reloads its rows.
            AppHost.Tap("2");
            AppHost.Tap("Record");
            return AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void SportTabAsksForLiveDataShowsAndStoresA606AndStopsAskingWhenLeft()
        {
            AppHost.Connect();
            AppHost.Tap("2");
            AppHost.Settle(100);
            // Counts the earlier 3/9 frames so WaitSent returns the one the Sport tab sends.
            int before = AppHost.Sent(3, 9).Length;
            AppHost.Tap("Sport");
            // First byte 1 turns live data on; leaving the tab sends the same frame with 0.
            Assert.Equal(new byte[] { 1, 6, 10 }, AppHost.WaitSent(3, 9, before));

            // Workout: 120 steps, 80 m, 5 kcal, 3 min; today: 4321 steps, 350 m, 150 kcal, 45 min.
            AppHost.Play(6, 6, 120, 0, 80, 0, 5, 0, 3, 0, 0xE1, 0x10, 0x5E, 0x01, 150, 0, 45, 0);
            // The frame above holds eight little-endian 2-byte fields, workout first, then today:
            // 0xE1,0x10 reads as 0x10E1 = 4321 and 0x5E,0x01 as 350. Waiting on the step text
            // makes sure the frame was handled before the other fields are read.
            AppHost.WaitFor(() => Vm.Step == "120", "live steps");
            // Speed is minutes per kilometre with only its whole part kept: 3 / 0.08 = 37.5 shows
            // as 37.
            Assert.Equal(new[] { "80", "5", "3", "37" }, new[] { Vm.Distance, Vm.KCal, Vm.TimeUsed, Vm.Speed }); // 37.5 min/km
            var goal = GoalViewModel.Current;
            // Each chart entry is today's figure over the goal, capped at 1, in the order minutes,
            // distance, steps, kcal.
            Assert.Equal(new[] { Math.Min(1f, 45f / goal.Minutes), Math.Min(1f, 350f / goal.Distance), Math.Min(1f, 4321f / goal.Step), Math.Min(1f, 150f / goal.Kcal) },
                Vm.TodayGoalsChart.Entries.Select(e => e.Value));
            // Today's totals and the workout figures are stored as two separate records.
            var today = SqliteUtil.Current.QueryC06K0CTodayMove();
            Assert.Equal(new[] { 4321, 350, 150, 45 }, new int[] { today.Step, today.Distance, today.Kcal, today.Min });
            var live = SqliteUtil.Current.QueryC06K06RealTimeMove();
            Assert.Equal(new[] { 120, 80, 5, 3 }, new int[] { live.Step, live.Distance, live.Kcal, live.Min });
            // Over a kilometre the pace is taken over the whole distance: 20 min over 2500 m is 8 min/km.
            AppHost.Play(6, 6, 0xB8, 0x0B, 0xC4, 0x09, 150, 0, 20, 0, 0xE1, 0x10, 0x5E, 0x01, 150, 0, 45, 0);
            // This frame's first fields read 0x0BB8 = 3000 steps and 0x09C4 = 2500 m.
            AppHost.WaitFor(() => Vm.Step == "3000", "live steps");
            Assert.Equal("8", Vm.Speed);

            AppHost.Tap("2");
            // Leaving the tab must leave the newest 3/9 frame with first byte 0.
            AppHost.WaitFor(() => AppHost.Sent(3, 9).Last().SequenceEqual(new byte[] { 0, 6, 10 }), "3/9 off");
        }

        [Fact]
        public void WorkoutStartsWithTheChosenSportAndStopsAfterConfirming()
        {
            AppHost.Connect();
            AppHost.Tap("Sport");
            var sport = AppHost.WaitFor<DoSportPage>();
            // The button text follows the watch's report, so the test plays one before looking for
            // START.
            AppHost.Play(3, 9, 3, 6, 8, 0); // the watch reports no workout
            AppHost.WaitFor(() => AppHost.Run(() => sport.OptText) == "START", "start button");

            AppHost.Tap("START");
            var param = AppHost.WaitFor<SetSportParam>();
            // 3/12 frames carry start or stop: first byte 1 to start and 0 to stop, second byte
            // the sport code.
            int before = AppHost.Sent(3, 12).Length;
            AppHost.Run(() => param.FindByName<SwitchCell>("RunCell").On = true);
            AppHost.Tap(Briteren.Resources.Resource.StartMove);
            // Starting with the Run switch on sends sport code 1.
            Assert.Equal(new byte[] { 1, 1, 0 }, AppHost.WaitSent(3, 12, before));
            AppHost.WaitFor<DoSportPage>();

            // The watch's reply differs from the later stop reply only in its second-to-last byte,
            // 1 here and 0 there; its last byte is the sport code.
            AppHost.Play(3, 12, 0, 0x00, 0xF1, 0x53, 0x65, 1, 1);
            AppHost.WaitFor(() => AppHost.Run(() => sport.OptText) == "Move Stop", "stop button");
            Assert.Equal("Run", Vm.TextMoveType);

            // Queues the answer the confirmation alert gets, so the stop goes ahead.
            Host.Answers.Enqueue(true);
            AppHost.Tap("Move Stop");
            // before + 1 skips the start frame sent above.
            Assert.Equal(new byte[] { 0, 1, 0 }, AppHost.WaitSent(3, 12, before + 1));
            AppHost.Play(3, 12, 0, 0x00, 0xF1, 0x53, 0x65, 0, 1);
            AppHost.WaitFor(() => AppHost.Run(() => sport.OptText) == "START", "start button again");
        }

        [Fact]
        public void AWorkoutTheWatchReportsKeepsItsSportAndStopsOnlyOnYes()
        {
            AppHost.Connect();
            AppHost.Tap("Sport");
            var sport = AppHost.WaitFor<DoSportPage>();
            AppHost.Play(3, 9, 1, 6, 3, 0); // the watch is riding (device code 3)
            AppHost.WaitFor(() => AppHost.Run(() => sport.OptText) == "Move Stop", "stop button");
            // The shown sport comes from the watch's report, code 3 showing as Ride.
            Assert.Equal("Ride", Vm.TextMoveType);

            int before = AppHost.Sent(3, 12).Length, alerts = Host.Alerts.Count;
            // No to the confirmation: the alert titled Move Stop shows, but no 3/12 frame is
            // written.
            Host.Answers.Enqueue(false);
            AppHost.Tap("Move Stop");
            AppHost.Settle();
            Assert.Equal("Move Stop", Host.Alerts[alerts].Title);
            Assert.Equal(before, AppHost.Sent(3, 12).Length);

            Host.Answers.Enqueue(true);
            AppHost.Tap("Move Stop");
            // Yes stops the reported sport, code 3, though it was never chosen in the app.
            Assert.Equal(new byte[] { 0, 3, 0 }, AppHost.WaitSent(3, 12, before));
            AppHost.Play(3, 12, 0, 0x00, 0xF1, 0x53, 0x65, 0, 3);
            AppHost.WaitFor(() => AppHost.Run(() => sport.OptText) == "START", "start button");
        }

        [Fact]
        public void WithoutAConnectionTheWorkoutButtonOnlyAlerts()
        {
            AppHost.Connect();
            AppHost.Tap("Sport");
            var sport = AppHost.WaitFor<DoSportPage>();
            int before = AppHost.Sent(3, 12).Length, alerts = Host.Alerts.Count;
            // Away drops the link and keeps the watch out of range while the checks run.
            AppHost.Away(() =>
            {
                // Clicks OptBtn through its controller rather than by its text.
                AppHost.Run(() => ((IButtonController)sport.FindByName<Button>("OptBtn")).SendClicked());
                AppHost.Settle();
                // Exactly one new alert, titled No Connection; the page stays and no 3/12 frame is
                // written.
                Assert.Equal("No Connection", Host.Alerts.Skip(alerts).Single().Title);
                Assert.True(AppHost.Shows<DoSportPage>());
                Assert.Equal(before, AppHost.Sent(3, 12).Length);
            });
            // Brings the link back once Away has returned the watch to range.
            AppHost.Connect();
        }

        [Fact]
        public void HomeSyncsHistoryStoresEachRecordOnceAndListsDaysInTheChosenRange()
        {
            AppHost.Connect();
            int asks = AppHost.Sent(5, 1).Length;
            var home = ShowHome();
            // Showing home asks the watch for history with a 5/1 frame of four zero bytes, waited
            // for up to 5 s.
            Assert.Equal(new byte[4], AppHost.WaitSent(5, 1, asks, 5));

            var d1 = DateTime.Today.AddDays(-3);
            var d2 = DateTime.Today.AddDays(-2);
            int acks = AppHost.Sent(5, 1).Length;
            // Each record is acked with its start stamp, which PlayRecord returns.
            uint s1 = PlayRecord(d1.AddHours(10).AddMinutes(15), 30, 1200, 90, 45);
            uint s1b = PlayRecord(d1.AddHours(11), 95, 800, 60, 30);
            PlayRecord(d1.AddHours(10).AddMinutes(15), 30, 1200, 90, 45); // sent again
            uint old = PlayRecord(new DateTime(2021, 1, 1, 8, 0, 0), 10, 99, 9, 9); // before the watch was made
            uint s2 = PlayRecord(d2.AddHours(9), 20, 300, 20, 10);
            // Reads each later 5/1 payload's first four bytes as a stamp, dropping the zero ones.
            uint[] Acks() => AppHost.Sent(5, 1).Skip(acks).Select(p => BitConverter.ToUInt32(p, 0)).Where(t => t != 0).ToArray(); // 0 = a new request
            AppHost.WaitFor(() => Acks().Length >= 5, "acks");
            // Every record is acked in the order played, the repeat and the old one too, yet only
            // the two distinct records of d1 are stored and the old one is not.
            Assert.Equal(new[] { s1, s1b, s1, old, s2 }, Acks());
            Assert.Equal(new[] { s1, s1b }, SqliteUtil.Current.QueryC05K02SportsOneDay(Day(d1)).Select(r => r.StartTime));
            Assert.Null(SqliteUtil.Current.QueryC05K02SportByStartTime(old));

            home = ShowHome(); // the tab folds the records into days as it appears
            // Allows 10 s for both rows to appear.
            AppHost.WaitFor(() => Row(home, Day(d1)) != null && Row(home, Day(d2)) != null, "both days listed", 10);
            var r1 = Row(home, Day(d1));
            // d1's row sums its two records: 1200+800 = 2000 steps, 90+60 = 150 m, 45+30 = 75 kcal
            // and 30+95 = 125 min shown as 2:05; the repeated record adds nothing.
            Assert.Equal(new[] { d1.ToString("yyyy/MM/dd"), "2000", "150", "75", "2:05" }, new[] { r1.Date, r1.Step, r1.Distance, r1.Kcal, r1.TotalMin });

            // DatePickerPage (opened by the date label): OK keeps the chosen range, Recent the latest days.
            DatePickerPage OpenPicker()
            {
                // Tap finds the label by its text, so the text is read first on the main thread.
                AppHost.Tap(AppHost.Run(() => HomeViewModel.Instacne.DateLabel));
                return AppHost.WaitFor<DatePickerPage>();
            }
            var picker = OpenPicker();
            // Setting both ends to d1 narrows the range to one day.
            AppHost.Run(() => { picker.FindByName<DatePicker>("startDatePicker").Date = d1; picker.FindByName<DatePicker>("endDatePicker").Date = d1; });
            AppHost.Tap("OK");
            AppHost.WaitFor<HomePage>();
            // Waits until every row is d1, so d2 has dropped out.
            AppHost.WaitFor(() => AppHost.Run(() => HomeList(home).ItemsSource.Cast<HealthListViewModel>().All(h => h.model.Date == Day(d1))), "only the chosen day");
            Assert.NotNull(Row(home, Day(d1)));

            picker = OpenPicker();
            AppHost.Tap("Recent");
            AppHost.WaitFor<HomePage>();
            // Recent brings d2 back and sets the label to Recent.
            AppHost.WaitFor(() => Row(home, Day(d2)) != null, "latest days again");
            Assert.Equal("Recent", AppHost.Run(() => HomeViewModel.Instacne.DateLabel));
        }

        [Fact]
        public void TappingADayShowsItsHoursAndAnotherDayShowsThatDay()
        {
            AppHost.Connect();
            // Two days with one record each, one late and one early in the day.
            var late = DateTime.Today.AddDays(-6).AddHours(22).AddMinutes(10);
            var early = DateTime.Today.AddDays(-5).AddHours(8).AddMinutes(5);
            PlayRecord(late, 20, 500, 40, 25);
            PlayRecord(early, 10, 700, 50, 35);
            var home = ShowHome();
            AppHost.WaitFor(() => Row(home, Day(late)) != null && Row(home, Day(early)) != null, "both days listed", 10);

            foreach (var (day, hour, step) in new[] { (late, 22, 500), (early, 8, 700) })
            {
                var page = TapDay(home, Day(day));
                var vm = AppHost.Run(() => (SportViewModel)page.BindingContext);
                var hours = AppHost.Run(() => vm.Sports);
                // The day detail has 24 hourly rows.
                Assert.Equal(24, hours.Count);
                // All of the day's steps fall in the start hour: the 20-minute record from 22:10
                // ends before 23:00.
                Assert.Equal(step, hours.Sum(h => h.Step));
                Assert.Equal(step, hours.Single(h => h.Hour == hour).Step);
                // The day's total equals the single record's steps.
                Assert.Equal(step.ToString(), AppHost.Run(() => vm.Day.Step));
                // Going back before the next day checks that a new page shows that day, not the
                // first one.
                AppHost.Tap("back");
                AppHost.WaitFor<HomePage>();
            }
        }
    }
}
