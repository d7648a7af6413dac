/*
 * Stores a data grab request in one SQLite row: a start or stop status, a data type, and 16-bit
 * Seconds and Interval values.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class C01K1BDataGrab
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 Stop 1 Start
        public byte DataType { get; set; } // 0 RAW 1 PPG 2 ECG
        public UInt16 Seconds { get; set; }
        public UInt16 Interval { get; set; }
}
}
