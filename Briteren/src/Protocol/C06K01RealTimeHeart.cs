/*
 * Stores one heart reading as a SQLite row: a heart value, a blood pressure pair and blood oxygen
 * as bytes, with a 32-bit time and date.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C06K01RealTimeHeart
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Value { get; set; }
        public byte DiastolicPressure { get; set; } //Recesion press
        public byte SystolicPressure { get; set; } //Ejection press
        public byte xueyang { get; set; } //Blood oxygen
        public UInt32 StartTime { get; set; } // Time
        public UInt32 Date { get; set; } // Date
    }
}
