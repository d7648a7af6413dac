/*
 * Supplies the view models that bind stored records and device state to pages: daily goals, a live
 * exercise session, the device name on the profile page and a timed temperature test.
 * GoalViewModel loads its goal values once from SqliteUtil through a lazily created shared object
 * and writes them back on save. DoSportViewModel divides today's totals by those goals to build
 * its chart. DoSportViewModel, MineViewModel and TempViewModel each publish their last constructed
 * object through a static field. Most of their display properties read JHProtocol.Current() state
 * on every get, so bound views refresh only when RaiseProperty is called for that property name.
 */
using System;
using System.Collections.Generic;
using Microcharts;
using Xamarin.Forms;
using Briteren.Resources;
using Briteren.Protocol;
using Mvvmicro;
using System.Linq;

namespace Briteren
{
    #region View Models

    /// <summary>
    /// Plain holder with no change notification; its values are whatever readGoal or the setters
    /// last left in them.
    /// </summary>
    public class GoalViewModel
    {

        private static GoalViewModel instance = null;

        public static GoalViewModel Current
        {
            get
            {
                // The first access creates the shared object and loads it from storage. Later
                // accesses return that same object without rereading, so new stored values only
                // show after readGoal is called again.
                if (instance == null)
                {
                    instance = new GoalViewModel();
                    instance.readGoal();
                }
                return instance;
            }
        }
        /// <summary>
        /// An object built here directly starts with every goal at zero and is separate from
        /// Current.
        /// </summary>
        public GoalViewModel() 
        {
        }

        public UInt16 Distance { get; set; }
        public UInt16 Kcal { get; set; }
        public UInt16 Step { get; set; }
        public Byte Sleep { get; set; }
        public UInt16 Minutes { get; set; }
        public void readGoal()
        {
            var tmp = SqliteUtil.Current.QueryGoal();
            // When no goal record is stored, the properties keep their previous values, which are
            // zero on a new object.
            if (tmp != null)
            {

                Step = tmp.Step;
                Kcal = tmp.Kcal;
                Distance = tmp.Dis;
                Sleep = tmp.Sleep;
                Minutes = tmp.Min;
            }
        }
        public void saveGoal()
        {
            // Reuses the stored row so UpdateGoal receives the existing record; a new record is
            // created only when none exists yet.
            C01K02Goal gol = SqliteUtil.Current.QueryGoal();
            if (gol == null)
                gol = new C01K02Goal();
            gol.Step = Step;
            gol.Kcal = Kcal;
            gol.Dis = Distance;
            gol.Sleep = Sleep;
            gol.Min = Minutes;
            SqliteUtil.Current.UpdateGoal(gol);
            
        }
    } 
    public class DoSportViewModel : ViewModelBase    { 
        public static DoSportViewModel Instacne;
        public DoSportViewModel()
        {
            // Instacne always points at the most recently constructed object, so an earlier page's
            // view model stops being reachable through it.
            Instacne = this;
            var date=DateTime.Now;
            // Packs the date as YYYYMMDD digits. Assigning the field instead of Date keeps the
            // constructor from calling Update.
            this.date = (UInt32)(date.Year*10000+date.Month*100+date.Day);
            todayHealth = new Health();

            var tmp = SqliteUtil.Current.QueryC06K0CTodayMove();
            // If no record for today is stored, todayHealth stays a freshly created Health.
            if (tmp != null) {
                todayHealth.Step = tmp.Step;
                todayHealth.Distance = tmp.Distance;
                todayHealth.Kcal = tmp.Kcal;
                todayHealth.TotalMin = tmp.Min;
            }
            // Step, Distance, KCal, RealHeart, AvgHeart, Speed and TimeUsed all read this protocol
            // field on each get, not a copy held here.
            JHProtocol.Current().realTimeMove = SqliteUtil.Current.QueryC06K06RealTimeMove();
        }


        UInt32 date;

        public UInt32 Date
        {
            get { return date; }
            set
            {
                // Update runs only when Set reports a real change; assigning the same date raises
                // nothing.
                if (this.Set(ref date, value, nameof(Date)).HasChanged) { Update(); }
            }
        }

        public Health todayHealth;

        public String Step { get
            {
                return JHProtocol.Current().realTimeMove.Step.ToString();
            
            } 
        }

        public String Distance
        {
            
            get
            {
                return JHProtocol.Current().realTimeMove.Distance.ToString();

            }
        }

        public String KCal
        {
            get
            {
                return JHProtocol.Current().realTimeMove.Kcal.ToString();
            }
        }

        public String RealHeart
        {
            get

            {
                return JHProtocol.Current().realTimeMove.Heart.ToString();
            }
        }

        public String AvgHeart
        {
            get
            {
                return JHProtocol.Current().realTimeMove.AvgHeart.ToString();
            }
        }

        public String Speed
        {
            get {
                // Zero distance returns early, so the divisions below never divide by zero.
                if (JHProtocol.Current().realTimeMove.Distance == 0) return ("0");
                else if (JHProtocol.Current().realTimeMove.Distance > 1000) { 
                    // Minutes per kilometre over the whole distance, e.g. Min 20 over 2500 yields 8.
                    UInt16 dis = (UInt16)(JHProtocol.Current().realTimeMove.Distance / 1000);
                    if (dis == 0) return "0";
                    else return (JHProtocol.Current().realTimeMove.Min * 1000 / JHProtocol.Current().realTimeMove.Distance).ToString();
                }
                else
                {
                    // For Distance from 1 to 1000 the minutes are scaled up to a kilometre before
                    // dividing, e.g. Min 3 over 80 yields 37.
                    return ((UInt32)(JHProtocol.Current().realTimeMove.Min * 1000 / JHProtocol.Current().realTimeMove.Distance)).ToString();
                }
            }
        }

        public String ButtonText { get {
                // Until the device has answered a move-status request, the button shows Starting
                // whatever Status holds.
                if (JHProtocol.Current().isMoveStatusRsp == false) return Resources.Resource.Starting;
                if (JHProtocol.Current().moveStatus.Status == 1)
                {
                    // With Status 1 the button offers to stop; any other status offers Start.
                    return Resources.Resource.StopMove;
                }
                else
                {
                    return Resources.Resource.Start;
                }
            
            } } 
        public String TimeUsed 
        {
            get {
                return JHProtocol.Current().realTimeMove.Min.ToString(); ; 
            }
        }

        public String ImgMoveType
        {

            get
            {
                // Same Status 1 test as ButtonText. Walk is the fallback image for any type other
                // than run, ride or climb, and any other status shows the free-exercise image.
                if (JHProtocol.Current().moveStatus.Status == 1)
                {
                    var img = "vwalk.jpg";
                    if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Run) img = "vrun.jpg";
                    else if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Ride) img = "vride.jpg";
                    else if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Climb) img = "vclimb.jpg";
                    return img;
                }
                else
                    return "vfree.jpg";
                
			}}
        public String TextMoveType
        {

            get
            {
                // Mirrors ImgMoveType with localized text, with Walk as the fallback and
                // FreeExercise for any status other than 1.
                if (JHProtocol.Current().moveStatus.Status == 1)
                {
                    var text = Resource.Walk;
                    if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Run) text = Resource.Run;
                    else if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Ride) text = Resource.Ride;
                    else if (JHProtocol.Current().moveStatus.Type == Briteren.Protocol.C03K0CMoveStatus.RunWalk_Climb) text = Resource.Climb;
                    return text;
                }
                else
                    return Resource.FreeExercise;

            }
        }

        /// <summary>
        /// A new chart is built on every get, so raising TodayGoalsChart redraws it from the
        /// current todayHealth and goal values.
        /// </summary>
        public Chart TodayGoalsChart
        {
            
            get {
           
                var chart = new Microcharts.RadialGaugeChart();
                // Each ring is actual divided by goal, capped at 1 so a goal already met draws a
                // full ring. For example, 15 of 30 minutes gives 0.5, while 45 of 30 gives 1.5 and
                // is clamped to 1. The value label shows the raw actual/goal pair.
                chart.Entries = new[]
                 {
                    new Microcharts.Entry(Math.Min(1f,(float)(todayHealth?.TotalMin??0)/ (float)( GoalViewModel.Current.Minutes)))
                    {
                        Color = Config.TimeColor,
                        TextColor=Config.TimeColor,
                        Label = Resources.Resource.Time,
                        ValueLabel = $"{todayHealth?.TotalMin??0}/{GoalViewModel.Current?.Minutes??0}",
                     },
                    new Microcharts.Entry(Math.Min(1f,(float)(todayHealth?.Distance??0)/ (float)( GoalViewModel.Current.Distance)))
                    {
                        Color = Config.DistanceColor,
                        TextColor = Config.DistanceColor,
                        Label = Resources.Resource.Distance,
                        ValueLabel =$"{todayHealth?.Distance??0}/{GoalViewModel.Current?.Distance??0}",
                    },

                    new Microcharts.Entry(Math.Min(1f,(float)(todayHealth?.Step??0)/ (float)( GoalViewModel.Current.Step)))
                    {
                        Color = Config.StepColor,
                        TextColor = Config.StepColor,
                        Label = Resources.Resource.Step,
                        ValueLabel =$"{todayHealth?.Step??0}/{GoalViewModel.Current?.Step??0}",
                    },

                    new Microcharts.Entry(Math.Min(1f,(float)(todayHealth?.Kcal??0)/ (float)( GoalViewModel.Current.Kcal)))
                    {
                        Color = Config.KCalColor,
                        TextColor = Config.KCalColor,
                        Label = Resources.Resource.Calories,
                        ValueLabel = $"{todayHealth?.Kcal??0}/{(int)GoalViewModel.Current.Kcal}",

                    },


                };
                chart.BackgroundColor = SkiaSharp.SKColors.Transparent;
             
                // Fixed label size for the four ring captions; the background is transparent so
                // the page colour shows through.
                chart.LabelTextSize = 36f;
                return chart;

            }

            }

        /// <summary>
        /// Notifies every display property at once so bound views re-read them. The Date setter
        /// calls it, and it can also be called directly after protocol data changes.
        /// </summary>
        public void Update() {

            RaiseProperty(nameof(todayHealth));
            RaiseProperty(nameof(TodayGoalsChart));
            RaiseProperty(nameof(Step));
            RaiseProperty(nameof(Distance));
            RaiseProperty(nameof(KCal));
            RaiseProperty(nameof(RealHeart));
            RaiseProperty(nameof(AvgHeart));
            RaiseProperty(nameof(Speed));
            RaiseProperty(nameof(ButtonText));
            RaiseProperty(nameof(ImgMoveType));
            RaiseProperty(nameof(TextMoveType));
            RaiseProperty(nameof(TimeUsed));
        }

        /// <summary>
        /// Refreshes only the goal chart, leaving the live-session fields as they are.
        /// </summary>
        public void UpdateTodayGoalsChart()
        {
           
            RaiseProperty(nameof(TodayGoalsChart));

        }
        /// <summary>
        /// Raises only the todayHealth name; the chart is not redrawn by this call.
        /// </summary>
        public void UpdateTodayMove() { RaiseProperty(nameof(todayHealth)); }
    }

    
    public class MineViewModel:ViewModelBase
    {
        public static MineViewModel Instance =null;
        public MineViewModel()
        {
            Instance = this;
            // Goes through the setter so the connection suffix and the change notification both
            // apply.
            Instance.btName = JHProtocol.Current().btName;
        }
        string _btName;
        public string btName
        {
            get => _btName;
            set
            {
                
                _btName = value;
                // Connection state is read only when a value is assigned. Later connects or
                // disconnects change nothing until btName is set again. The getter returns the
                // decorated text, so assigning it back appends the suffix a second time.
                if (JHProtocol.Current().btConnect)
                {
                    _btName = _btName + "," + Resource.TapDisconnect;
                }
                RaiseProperty(nameof(btName));



            }
        }
        
    }
    public class TempViewModel : ViewModelBase
    {
        static public TempViewModel Instance = null;
        /// <summary>
        /// Test length in seconds; it is static, so every TempViewModel object shares it.
        /// </summary>
        static public int totalSecs = 45;
        double _progress = 0;
        string _LabelTest;
        string _TempVal;
        bool _TestVisible = false;
        bool _TempVisible = false;
        bool _ResultVisible = false;

        int currSecs = 0;

        #region UI Properties
        public IEnumerable<TempItemModel> Temps {
            get {
                // Queries today's records on every get. Select is deferred, so each record is
                // wrapped in a TempItemModel only as the view enumerates the sequence.
                return SqliteUtil.Current.QueryC06K17RealTimeTempToday().Select(x => new TempItemModel(x));
            }
        
        }



        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                RaiseProperty(nameof(Progress));
            }

        }
        public string LabelTest
        {
            get => _LabelTest;
            set
            {

                _LabelTest = value;
                RaiseProperty(nameof(LabelTest));
            }
        }

        public string TempVal
        {
            // Before any reading is assigned, _TempVal is null and the getter returns just the
            // degree suffix.
            get => _TempVal+" °";
            set
            {

                _TempVal = value;
                RaiseProperty(nameof(TempVal));
            }
        }
        public bool TestVisible
        {
            get => _TestVisible;
            set
            {
            
                _TestVisible =value;
                RaiseProperty(nameof(TestVisible));
            }
        }
        bool _isStartVisible = true;
        public bool StartVisible
        {
            get => _isStartVisible;
            set
            {

                _isStartVisible = value;
                RaiseProperty(nameof(StartVisible));
            }
        }
        public bool TempVisible
        {
            get => _TempVisible;
            set
            {
                _TempVisible = value;
                RaiseProperty(nameof(TempVisible));
            }
        }
        public bool ResultVisible {
            get => _ResultVisible;
            set
            {

                _ResultVisible = value;
                RaiseProperty(nameof(ResultVisible));
            }

        }
        #endregion

        public TempViewModel()
        {
            Instance = this;
            TempVisible = false;
        }
        public void StartProgress()
        {
            currSecs = 0;
            Progress = 0;
            // Hides start, result and reading so that only the testing view shows while the
            // countdown runs.
            StartVisible=ResultVisible=TempVisible= false;
            TestVisible = true;
            LabelTest = Resource.Testing;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Ticks once per second on the UI thread; the callback's return value decides
                // whether the timer fires again.
                Device.StartTimer( new TimeSpan(0, 0, 1), () =>
                {
                    currSecs++;
                    if (currSecs < totalSecs)
                    {
                        // Progress is the fraction of the test elapsed; for example, the 9th tick
                        // gives 9 / 45 = 0.2.
                        Progress = (double)currSecs / totalSecs;
                        return true; // True = Repeat again, False = Stop the timer
                    }
                    else
                    {
                        // Reached on the 45th tick: the bar is filled, start and result are shown
                        // again, and the testing view is hidden.
                        Progress = 1;
                        
                        StartVisible = ResultVisible = true;
                        TestVisible = false;
                       
                        // Without an uploaded reading, the result area is shown with TempVisible
                        // still false and TempVal left as it was.
                        if (JHProtocol.Current().isTempUpload)
                        {
                            // The protocol value is in tenths of a degree, so 365 becomes "36.5".
                            TempVal = (JHProtocol.Current().TempVal / 10f).ToString(); ;
                            TempVisible = true;
                            RaiseProperty(nameof(Temps));
                            
                        }
                        
                        // Returning false stops the timer after the final tick.
                        return false;
                    }
                });
            });

        }

        /// <summary>
        /// Lets other code make bound lists re-run the Temps query when new temperature records
        /// arrive.
        /// </summary>
        public void UpdateTemps()
        {
            RaiseProperty(nameof(Temps));
        }
    }
    #endregion

}
