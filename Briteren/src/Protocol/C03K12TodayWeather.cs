/*
 * Stores today's weather as a temperature byte and a type byte; the constructor presets a
 * temperature of 27 and type 2.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C03K12TodayWeather
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        //+ -32
        public byte Temperature { get; set; }
        public byte Type { get; set; }
        public C03K12TodayWeather()
        {
            Temperature = 27;
            Type = 2;
        }
    }
}
