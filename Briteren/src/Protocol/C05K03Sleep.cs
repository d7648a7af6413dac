using SQLite;
using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// One night's sleep record (Sdate is yyyyMMdd; start and stop are hhmm).
    /// </summary>
    public class C05K03Sleep
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 Sdate { get; set; }
        public UInt16 StartTime { get; set; }
        public UInt16 StopTime { get; set; }
        public UInt16 DeepMin { get; set; }
        public UInt16 LightMin { get; set; }
        public byte AwakeTimes { get; set; }
        public byte quality { get; set; }
    }
}
