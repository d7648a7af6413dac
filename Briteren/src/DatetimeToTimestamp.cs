/*
 * Converts between DateTime and whole seconds since the 1970 epoch. GetTimeStamp subtracts the
 * epoch directly, so DateTime.Now gives local wall-clock seconds.
 */
using System;

namespace Briteren
{
    public class DatetimeToTimestamp
    {
       //时间转时间戳
        public static int GetTimeStamp(DateTime dt)
        {
            DateTime dateStart = new DateTime(1970, 01, 01, 0, 0, 0);
            return Convert.ToInt32((dt - dateStart).TotalSeconds);
        }

        //时间戳转时间
        public static DateTime GetDateTime(int timeStamp)
        {
            DateTime dateStart = new DateTime(1970, 01, 01);
            DateTime dtStart = TimeZoneInfo.ConvertTime(dateStart, TimeZoneInfo.Local);
            // The long literal makes the product 64-bit, so 60 s becomes 600,000,000 ticks without
            // int overflow.
            long lTime = timeStamp * 10000000L;
            TimeSpan sinceEpoch = new TimeSpan(lTime);//由自1970-1-1 00:00:00至当前时间的百纳秒数(1百纳秒等于100纳秒)
            return dtStart.Add(sinceEpoch);
        }
    }
}
