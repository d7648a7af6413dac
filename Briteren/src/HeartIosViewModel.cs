/*
 * Drives a timed heart-rate measurement screen and shows summary values for heart rate, sleep and
 * temperature. StartProgress switches the screen to its testing state and runs a one-second timer
 * for totalSecs ticks while advancing Progress. At the end it shows the result and, if JHProtocol
 * reports an uploaded heart reading, copies HeartVal from it. LatestHeartVal, SleepVal and TempVal
 * read SqliteUtil on each access and are refreshed through Update.
 */
using System;
using System.Collections.Generic;
using Briteren.Protocol;
using Microcharts;
using Mvvmicro;
using Xamarin.Forms;

namespace Briteren
{
    public class HeartIosViewModel : ViewModelBase
    {
        private double _progress;
        private string _LabelTest;
        private string _HeartVal;
        private bool _TestVisible;
        private bool _HearVisible;
        private bool _ResultVisible;

        public double Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                RaiseProperty("Progress");
            }
        }

        public string LabelTest
        {
            get
            {
                return _LabelTest;
            }
            set
            {
                _LabelTest = value;
                RaiseProperty("LabelTest");
            }
        }

        public string HeartVal
        {
            get
            {
                // The unit is always appended, so an unset value shows as " bpm".
                return _HeartVal + " bpm";
            }
            set
            {
                _HeartVal = value;
                RaiseProperty("HeartVal");
            }
        }

        public string LatestHeartVal   
        {
            get
            {
                // With no reading today, the value comes from a new, default-constructed record.
                // Otherwise it comes from the first row the query returns.
                C06K01RealTimeHeart c = new C06K01RealTimeHeart();
                List<C06K01RealTimeHeart> data = SqliteUtil.Current.QueryC06K01RealTimeHeartToday();
                if (data.Count > 0) c = data[0];
                return c.Value.ToString();
            }
        }

        public string SleepVal
        {
            get
            {
                C05K03Sleep s = SqliteUtil.Current.QueryC05K03Sleep();
                // Shows the latest sleep record's deep-sleep minutes divided by 60.
                return (s.DeepMin / 60).ToString();
            }
        }

        public string TempVal
        {
            get
            {
                C06K17RealTimeTemp c = SqliteUtil.Current.QueryC06K17RealTimeTemp();
                // Splits Value at its last decimal digit, so it is shown in tenths of a degree.
                return (c.Value / 10).ToString() + "." + (c.Value % 10).ToString();
            }
        }

        public bool TestVisible
        {
            get
            {
                return _TestVisible;
            }
            set
            {
                _TestVisible = value;
                RaiseProperty("TestVisible");
            }
        }

        public bool StartVisible
        {
            get
            {
                return _isStartVisible;
            }
            set
            {
                _isStartVisible = value;
                RaiseProperty("StartVisible");
            }
        }

        public bool HeartVisible
        {
            get
            {
                return _HearVisible;
            }
            set
            {
                _HearVisible = value;
                RaiseProperty("HeartVisible");
            }
        }

        public bool ResultVisible
        {
            get
            {
                return _ResultVisible;
            }
            set
            {
                _ResultVisible = value;
                RaiseProperty("ResultVisible");
            }
        }

        int currSecs = 0;
        static public HeartIosViewModel Instance = null;
        /// <summary>
        /// Length of a measurement in one-second ticks, shared by all instances.
        /// </summary>
        public static int totalSecs = 45;
        bool _isStartVisible = true;

        public HeartIosViewModel()
        {
            Instance = this;
            HeartVisible = false;
        }

        public void StartProgress()
        {
            // Resets the tick count and shows the testing state before the timer starts. A second
            // call while a timer is running starts another timer that shares currSecs.
            currSecs = 0;
            Progress = 0;
            StartVisible = ResultVisible = HeartVisible = false;
            TestVisible = true;
            LabelTest = Resources.Resource.Testing;
            Device.BeginInvokeOnMainThread(() =>
            {
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    currSecs += 1;
                    // Ticks 1 to 44 of 45 set Progress to currSecs/totalSecs, e.g. 9/45 = 0.2, and
                    // keep the timer running.
                    if (currSecs < totalSecs)
                    {
                        Progress = (double)currSecs / totalSecs;
                        return true;
                    }
                    // On tick 45 the bar is full and the result and start button come back. The
                    // heart value is shown only if the device reported an upload.
                    Progress = 1;
                    StartVisible = ResultVisible = true;
                    TestVisible = false;
                    if (JHProtocol.Current().isHeartUpload)
                    {
                        HeartVal = JHProtocol.Current().HeartVal.ToString();
                        HeartVisible = true;
                        RaiseProperty("LatestHeartVal");
                    }
                    return false; // runs again, or false to stop
                });
            });
        }

        /// <summary>
        /// Raises notices for the values read from the database or the protocol so bound labels
        /// read them again.
        /// </summary>
        public void Update()
        {
            RaiseProperty("HeartVal");
            RaiseProperty("LatestHeartVal");
            RaiseProperty("TempVal");
            RaiseProperty("SleepVal");
        }
    }
}
