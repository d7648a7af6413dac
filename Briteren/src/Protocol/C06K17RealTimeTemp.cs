/*
 * Stores one temperature reading as a 16-bit value with a 32-bit start time.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C06K17RealTimeTemp
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        //-32 - 63
        public UInt16 Value { get; set; }
        public UInt32 StartTime { get; set; } // Time
    }
}
