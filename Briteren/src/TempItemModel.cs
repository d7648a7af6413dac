/*
 * Formats one stored temperature record for a list: the value, stored in tenths of a degree,
 * becomes degrees, and the timestamp becomes hours and minutes.
 */
using System;
using Briteren.Protocol;

namespace Briteren
{
    public class TempItemModel
    {
        C06K17RealTimeTemp model;

        public TempItemModel(C06K17RealTimeTemp model)
        {
            this.model = model;
        }

        public string Temperature
        {
            get
            {
                // Dividing by 10 turns tenths into degrees: 367 gives 36.7°.
                return (model.Value / 10.0f).ToString() + "°";
            }
        }
        public string StartTime
        {
            get
            {
                // Keeps only the HH:mm part of the formatted timestamp, e.g. 08:07.
                string sTime = DatetimeToTimestamp.GetDateTime((int)model.StartTime).ToString("yyyy-MM-dd HH:mm:ss");
                sTime = sTime.Substring(sTime.IndexOf(" ") + 1);
                return sTime.Substring(0, 5);
            }
        }
    }
}
