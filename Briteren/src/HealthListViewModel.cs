/*
 * Turns one Health record into display strings for a list row, and into a radial gauge chart that
 * compares the record's totals with the shared goal from GoalViewModel.Current. Every getter reads
 * the model again on each call, and GoalsChart builds a new chart each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microcharts;
using Xamarin.Forms;

namespace Briteren
{
    public class HealthListViewModel
    {
        /// <summary>
        /// No change notification is raised here, so replacing the model or changing its fields
        /// refreshes a bound view only when it reads again. The text getters use model without a
        /// null check, while GoalsChart treats a null model as empty.
        /// </summary>
        public Briteren.Protocol.Health model;

        public HealthListViewModel(Briteren.Protocol.Health model)
        {
            this.model = model;
        }

        public String Date
        {
            get
            {
                // Date is read as a packed yyyyMMdd integer, e.g. 20240315 gives "2024/03/15"; D2
                // only pads, so the year keeps all its digits.
                return String.Format("{0:D2}", model.Date / 10000) + "/"
                     + String.Format("{0:D2}", model.Date / 100 % 100) + "/"
                     + String.Format("{0:D2}", model.Date % 100);
            }
        }

        public String TotalMin
        {
            get
            {
                // Minutes are zero-padded, so 125 shows as "2:05".
                return String.Format("{0}:{1:D2}", model.TotalMin / 60, model.TotalMin % 60);
            }

        }

        public String Step
        {
            get
            {
                return model.Step.ToString();
            }
        }

        public String Distance
        {
            get
            {
                return (model.Distance+"");
            }
        }

        public String Kcal
        {
            get
            {
                return model.Kcal.ToString();
            }
        }

        /// <summary>
        /// GoalViewModel.Current loads the stored goal on first access, so the goals are whatever
        /// that load found.
        /// </summary>
        public Chart GoalsChart
        {

            get
            {
                // With a null model, the nullable division yields null and GetValueOrDefault gives
                // 0. That entry is then 0 even when its goal is also 0.
                var chart = new Microcharts.RadialGaugeChart();
                // Each gauge value is the ratio of today's figure to its goal, capped at 1 so an
                // exceeded goal shows a full ring; e.g. 6000 steps against a goal of 8000 gives
                // 0.75.
                chart.Entries = new[]
                 {
                    new Microcharts.Entry(Math.Min(1f,((float?)(model?.TotalMin)/ (float)( GoalViewModel.Current.Minutes)).GetValueOrDefault()))
                    {
                        Color = Config.TimeColor,
                        TextColor=Config.TimeColor,
                        Label = Resources.Resource.Time,
                        ValueLabel = $"{model?.TotalMin??0}/{GoalViewModel.Current?.Minutes??0}",
                     },
                    new Microcharts.Entry(Math.Min(1f,((float?)(model?.Distance)/ (float)( GoalViewModel.Current.Distance)).GetValueOrDefault()))
                    {
                        Color = Config.DistanceColor,
                        TextColor = Config.DistanceColor,
                        Label = Resources.Resource.Distance,
                        ValueLabel =$"{model?.Distance??0}/{GoalViewModel.Current?.Distance??0}",
                    },

                    new Microcharts.Entry(Math.Min(1f,((float?)(model?.Step)/ (float)( GoalViewModel.Current.Step)).GetValueOrDefault()))
                    {
                        Color = Config.StepColor,
                        TextColor = Config.StepColor,
                        Label = Resources.Resource.Step,
                        ValueLabel =$"{model?.Step??0}/{GoalViewModel.Current?.Step??0}",
                    },

                    new Microcharts.Entry(Math.Min(1f,((float?)(model?.Kcal)/ (float)( GoalViewModel.Current.Kcal)).GetValueOrDefault()))
                    {
                        // Unlike the other three labels, this one has no ?? fallback, so a null
                        // model prints nothing before the slash. It also reads Current.Kcal
                        // without ?., as all four ratios above do.
                        Color = Config.KCalColor,
                        TextColor = Config.KCalColor,
                        Label = Resources.Resource.Calories,
                        ValueLabel = $"{model?.Kcal}/{GoalViewModel.Current.Kcal}",

                    },


                };
                // A transparent background lets whatever is behind the chart show through.
                chart.BackgroundColor = SkiaSharp.SKColors.Transparent;

                chart.LabelTextSize = 26f;
                return chart;

            }

        }
    }
}
