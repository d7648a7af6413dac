/*
 * Supplies the sleep screen with a list of recent sleep records and a line chart of deep-sleep
 * minutes. LastSleeps and Sleeps query SqliteUtil on every read. LastSleepsChart builds its
 * entries from LastSleeps through CreateEntry. Update raises notices so bound views read all three
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briteren.Protocol;
using Microcharts;
using Mvvmicro;
using SkiaSharp;


namespace Briteren
{
    public class SleepViewModel : ViewModelBase
    {
        static public SleepViewModel Instacne;
        public SleepViewModel()
        {
            Instacne = this;
        }

        public IEnumerable<C05K03Sleep> LastSleeps
        {
            get
            {
                // At most 8 records, in reverse of the order the query returns them.
                return SqliteUtil.Current.QueryC05K03Sleep(8, 0).Take(8).Reverse();
            }
        }

        public IEnumerable<SleepItemModel> Sleeps
        {
            get
            {
                return SqliteUtil.Current.QueryC05K03Sleep(20, 0).Select(x => new SleepItemModel(x));
            }
        }


        private Entry CreateEntry(C05K03Sleep sleep)
        {
            // The label is month/day taken from the yyyymmdd Sdate: 20200305 gives 03/05.
            string label = String.Format("{0:D2}", (sleep.Sdate % 10000) / 100) + "/" + String.Format("{0:D2}", (sleep.Sdate % 100));
            SKColor color = SKColors.White.WithAlpha(0xB4);
            // This changes the record passed in: zero light minutes become 1.
            if (sleep.LightMin == 0) sleep.LightMin = 1;
            string val = sleep.DeepMin.ToString();
            return new Entry(sleep.DeepMin)
            {
                ValueLabel = val,
                TextColor = color,
                Label = label,
                Color = SKColors.LightGoldenrodYellow.WithAlpha(0xE1)
            };
        }

        public Chart LastSleepsChart
        {
            get
            {
                // This sequence is lazy. Count, the chart and Min each enumerate it, and each
                // enumeration runs the query again.
                var data = LastSleeps.Select(CreateEntry);
                if (data.Count() == 0) return null;

                var chart = new LineChart();
                chart.Entries = data;
                chart.LineMode = LineMode.Straight;
                chart.PointMode = PointMode.Circle;
                chart.PointSize = 20;
                // Sets the floor just under the smallest value so the lowest point sits just above
                // the chart's minimum.
                chart.MinValue = data.Min(x => x.Value) - 0.1f;
                chart.LineSize = 4;
                chart.BackgroundColor = SKColors.Transparent;
                chart.LabelTextSize = 36;

                return chart;
            }
        }

        public void Update()
        {
            RaiseProperty("Sleeps");
            RaiseProperty("LastSleeps");
            RaiseProperty("LastSleepsChart");
        }
    }
}
