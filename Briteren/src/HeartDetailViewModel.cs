/*
 * Builds a per-hour heart-rate chart for one day. The day is stored as a yyyymmdd number in date.
 * Hearts reads that day's readings from SqliteUtil and averages them by hour, and HeartChart turns
 * those averages into a Microcharts line chart. Title formats the day for display. Update raises
 * change notices so bound views read the properties again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mvvmicro;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Briteren.Protocol;
using Microcharts;
using SkiaSharp;

namespace Briteren
{
    public class HeartDetailViewModel : ViewModelBase
    {
        public static HeartDetailViewModel instance = null;
        /// <summary>
        /// Day key in yyyymmdd form, e.g. 20200205. Both constructors and the Date setter write it.
        /// </summary>
        private uint date = 20200205;
        public string _title = "";

        public class HeartAverage
        {
            public int hour;
            public int val;
            public HeartAverage(int h, int v)
            {
                hour = h;
                val = v;
            }
        };


        /// <summary>
        /// Walks the readings in the order the query returns them and averages each run of
        /// consecutive readings that share an hour, using integer division. For example, readings
        /// at 10:05 (70), 10:40 (81) and 11:15 (90) give (10, 75) and (11, 90). The sum resets only
        /// when the hour changes, so an hour that reappears later forms a second entry.
        /// </summary>
        public IEnumerable<HeartAverage> Hearts
        {
            get
            {
                int hour = -1;
                int val = 0;
                int count = 0;
               
                List<HeartAverage> heartAverages = new List<HeartAverage>();

                List<C06K01RealTimeHeart> data = SqliteUtil.Current.QueryC06K01RealTimeHeartByDate(date);
                if (data.Count > 0)
                {
                    foreach (C06K01RealTimeHeart c in data)
                    {
                        // StartTime is a timestamp. The first reading seeds hour so that it is not
                        // taken as an hour change.
                        DateTime dtTemp = DatetimeToTimestamp.GetDateTime((int)c.StartTime);
                        if (hour == -1)
                        {
                            hour = dtTemp.Hour;
                        }
                        if (dtTemp.Hour != hour)
                        {
                            // A run with a zero sum is not emitted; either way the new hour starts a
                            // run of its own.
                            if (count > 0 && val > 0)
                            {
                                heartAverages.Add(new HeartAverage(hour, val / count));
                            }
                            hour = dtTemp.Hour;
                            val = c.Value;
                            count = 1;
                        }
                        else
                        {
                            val += c.Value;
                            count += 1;
                        }
                    }
                    // No hour change inside the loop closes the last run, so it is emitted here.
                    if (count > 0 && val > 0)
                    {
                        heartAverages.Add(new HeartAverage(hour, val / count));
                    }
                }
                return heartAverages;
            }
        }


        public HeartDetailViewModel(uint date)
        {
            this.date = date;
            instance = this;
        }

        public HeartDetailViewModel()
        {
            date = 20200205;
            instance = this;
        }

        public uint Date
        {
            get
            {
                return date;
            }
            set {
                date = value;
            }
        }

        



        public string Title
        {
            get
            {
                // Splits the yyyymmdd key into year, month and day: 20200305 gives 2020/03/05.
                // Keys below 20200205 give an empty title.
                if (date >= 20200205)
                    return String.Format("{0:D2}", date / 10000) + "/" + String.Format("{0:D2}", (date % 10000) / 100) + "/" + String.Format("{0:D2}", (date % 100));
                return "";
            }
            set
            {
                _title = value;
            }
        }

        public Chart HeartChart
        {
            get
            {
                // Each read of Hearts runs a new query, and Select is lazy, so the entries query
                // again when the chart enumerates them. With no hourly averages there is no chart,
                // and null is returned.
                if (Hearts.Count() != 0)
                {
                    var chart = new LineChart();
                    chart.Entries = Hearts?.Select(x => new Microcharts.Entry(x.val)
                    {
                        Color = Config.AccentColor,
                        TextColor = Config.AccentColor,
                        Label = x.hour.ToString(),
                        ValueLabel = x.val.ToString()
                    }) ?? Array.Empty<Microcharts.Entry>();
                    chart.LineMode = LineMode.Straight;
                    chart.PointMode = PointMode.Circle;
                    chart.LineSize = 4;
                    chart.BackgroundColor = SKColors.Transparent;
                    chart.LabelTextSize = 36;
                    return chart;
                }
                return null;
            }
        }

        /// <summary>
        /// Hearts and HeartChart are computed on read, so these notices are what make a bound view
        /// pick up a new Date or new data.
        /// </summary>
        public void Update()
        {
            RaiseProperty("Date");
            RaiseProperty("Hearts");
            RaiseProperty("HeartChart");
        }
    }
}
