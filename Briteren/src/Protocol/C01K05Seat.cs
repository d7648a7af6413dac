/*
 * Stores two time windows, each as start and end hour and minute bytes, plus an interval code and
 * a repeat byte, in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K05Seat
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Time1StartHour { get; set; }
        public byte Time1StartMin { get; set; }
        public byte Time1EndHour { get; set; }
        public byte Time1EndMin { get; set; }
        /// <summary>
        /// The second window mirrors the first, field for field.
        /// </summary>
        public byte Time2StartHour { get; set; }
        public byte Time2StartMin { get; set; }
        public byte Time2EndHour { get; set; }
        public byte Time2EndMin { get; set; }
        public byte Interval { get; set; } // 0 Hour3 1 Hour2
        /// <summary>
        /// Repeat pattern byte.
        /// </summary>
        public byte Repeate { get; set; }
    }
}
