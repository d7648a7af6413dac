/*
 * Runs a timed heart-rate measurement and lists one day's stored heart readings. HeartDate picks
 * the day, and Hearts queries SqliteUtil for it on each read, wrapping each record in
 * HeartItemModel. StartProgress ticks once a second for totalSecs seconds while advancing
 * Progress. It then shows the result and re-reads Hearts if JHProtocol reports an uploaded
 * reading. HeartItemModel formats a record's value, time and blood pressure as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briteren.Protocol;
using Microcharts;
using Mvvmicro;
using Xamarin.Forms;

namespace Briteren
{
    public class HeartViewModel : ViewModelBase
    {
        private double _progress;
        private string _LabelTest;
        private string _HeartVal;
        private bool _TestVisible;
        private bool _HearVisible;
        private bool _ResultVisible;

        /// <summary>
        /// Day whose readings Hearts lists. It starts as the current date and time.
        /// </summary>
        private DateTime _heartDate;

        public IEnumerable<HeartItemModel> Hearts
        {
            get
            {
                // Packs the date into the yyyymmdd key the query uses: 5 March 2020 gives
                // 2020*10000 + 3*100 + 5 = 20200305. Rows come back wrapped and in reverse of the
                // query's order.
                uint date = (uint)(_heartDate.Year * 10000 + _heartDate.Month * 100 + _heartDate.Day);
                return SqliteUtil.Current.QueryC06K01RealTimeHeartByDate(date).Select(x => new HeartItemModel(x)).Reverse();
            }
        }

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

        public DateTime HeartDate
        {
            get
            {
                return _heartDate;
            }
            // Only HeartDate is announced here. Hearts is re-read only after Update raises its
            // notice.
            set
            {
                _heartDate = value;
                RaiseProperty("HeartDate");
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
        static public HeartViewModel Instance = null;
        /// <summary>
        /// Measurement length in one-second ticks, shared by every instance.
        /// </summary>
        public static int totalSecs = 45;
        bool _isStartVisible = true;

        public HeartViewModel()
        {
            Instance = this;
            HeartVisible = false;
            _heartDate = DateTime.Now;
        }

        public void StartProgress()
        {
            // Resets the count and shows the testing state. A second call while a timer is running
            // starts another timer that shares currSecs.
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
                    // Before the last tick, Progress is currSecs/totalSecs, e.g. 18/45 = 0.4, and
                    // returning true keeps the timer running.
                    if (currSecs < totalSecs)
                    {
                        Progress = (double)currSecs / totalSecs;
                        return true;
                    }
                    Progress = 1;
                    StartVisible = ResultVisible = true;
                    TestVisible = false;
                    // Only a reading reported by the device is shown. Hearts is re-read so the
                    // list can include it.
                    if (JHProtocol.Current().isHeartUpload)
                    {
                        HeartVal = JHProtocol.Current().HeartVal.ToString();
                        HeartVisible = true;
                        RaiseProperty("Hearts");
                    }
                    return false; // runs again, or false to stop
                });
            });
        }

        public void Update()
        {
            RaiseProperty("Hearts");
            RaiseProperty("HeartDate");
        }
    }

    /// <summary>
    /// Read-only string view of one stored heart reading, used for list binding.
    /// </summary>
    public class HeartItemModel
    {
        C06K01RealTimeHeart model;

        public HeartItemModel(C06K01RealTimeHeart model)
        {
            this.model = model;
        }

        public string val
        {
            get
            {
                return model.Value.ToString();
            }
        }
        public string xueyang
        {
            get
            {
                return model.xueyang.ToString();
            }
        }
        public string StartTime
        {
            get
            {
                // Formats the timestamp, drops the date part and keeps hours and minutes:
                // 2020-03-05 08:07:09 gives 08:07.
                string sTime = DatetimeToTimestamp.GetDateTime((int)model.StartTime).ToString("yyyy-MM-dd HH:mm:ss");
                sTime = sTime.Substring(sTime.IndexOf(" ") + 1);
                return sTime.Substring(0, 5);
            }
        }
        public string bloodpress
        {
            get
            {
                // The diastolic value comes first, then the systolic one, e.g. 80/120.
                return model.DiastolicPressure.ToString() + "/" + model.SystolicPressure.ToString();
            }
        }
    }
}
