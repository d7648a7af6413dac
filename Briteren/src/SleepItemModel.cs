/*
 * Formats one stored sleep record for a list row: the date, start and stop times, a quality label,
 * minute counts and a total duration. It also picks an image name from the ratio of deep to light
 * sleep. Every value is computed from the wrapped record on each read.
 */
using System;
using Briteren.Protocol;

namespace Briteren
{
    public class SleepItemModel
    {
        C05K03Sleep model;

        public SleepItemModel(C05K03Sleep model)
        {
            this.model = model;
        }

        public string Date
        {
            get
            {
                uint date = model.Sdate;
                // Splits the yyyymmdd Sdate: 20200305 gives 2020/03/05.
                return String.Format("{0:D2}", date / 10000) + "/" + String.Format("{0:D2}", (date % 10000) / 100) + "/" + String.Format("{0:D2}", (date % 100));
            }
        }

        /// <summary>
        /// sleep3 - sleep3.png
        /// </summary>
        public string Img
        {
            get
            {
                // Zero light sleep counts as 1 here to avoid dividing by zero; the model keeps 0.
                int lightMin = model.LightMin == 0 ? 1 : model.LightMin;
                // The ratio of deep to light minutes picks the image: 90 deep and 30 light give 3,
                // which is not above 3, so the result is sleep2. A record with no deep sleep shows
                // awake whatever the ratio.
                float t = model.DeepMin / (float)lightMin;
                if (model.DeepMin > 0)
                {
                    if (t > 3) return "sleep3";
                    else if (t > 2) return "sleep2";
                    else return "sleep1";
                }
                else
                {
                    return "awake";
                }
            }
        }

        public string StartTime
        {
            get
            {
                // StartTime is in hhmm form. Minutes are not zero-padded, so 2305 shows as 23:5.
                int h = model.StartTime / 100;
                int m = model.StartTime % 100;
                return h.ToString() + ":" + m.ToString();
            }
        }

        public string StopTime
        {
            get
            {
                // Same hhmm split as StartTime, so 0615 shows as 6:15.
                int h = model.StopTime / 100;
                int m = model.StopTime % 100;
                return h.ToString() + ":" + m.ToString();
            }
        }

        public string Quality
        {
            get
            {
                // Quality 3, 2 and 1 map to excellent, good and poor at 100, 60 and 30 percent. Any
                // other value shows as awake with 0%.
                if (model.quality == 3) return Resources.Resource.Excellent + "(100%)";
                else if (model.quality == 2) return Resources.Resource.Good + "(60%)";
                else if (model.quality == 1) return Resources.Resource.Poor + "(30%)";
                else return Resources.Resource.Awake + "(0%)";
            }
        }

        public string DeepMin
        {
            get
            {
                return model.DeepMin.ToString() ?? "";
            }
        }

        public string LightMin
        {
            get
            {
                return model.LightMin.ToString() ?? "";
            }
        }

        public string AwakeTimes
        {
            get
            {
                return model.AwakeTimes.ToString() ?? "";
            }
        }

        public string TotalMin
        {
            get
            {
                int sh = model.StartTime / 100;
                int sm = model.StartTime % 100;
                int eh = model.StopTime / 100;
                int em = model.StopTime % 100;
                int hours, minutes;
                // When start comes before stop, both times fall on the same night: 2230 to 2345
                // gives 1 hour 15, and a borrow applies when the stop minutes are smaller.
                if (model.StartTime < model.StopTime)
                {
                    hours = eh - sh;
                    minutes = em - sm;
                    if (em < sm)
                    {
                        hours--;
                        minutes += 60;
                    }
                }
                else
                {
                    // Otherwise the span crosses midnight: 2230 to 0615 gives hours 6 + (23 - 22)
                    // = 7 and minutes 15 + (60 - 30) = 45. Equal start and stop times also land
                    // here and give 24 hours 0 minutes.
                    hours = eh + (23 - sh);
                    minutes = em + (60 - sm);
                    if (minutes >= 60)
                    {
                        hours++;
                        minutes -= 60;
                    }
                }
                return hours.ToString() + Resources.Resource.Hour + minutes.ToString() + Resources.Resource.Minute;
            }
        }

    }
}
