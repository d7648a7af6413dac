/*
 * Stores seven 16-bit sensor values (PPG, ECG, GSensor, Temp and three extras), each 0 to 65535,
 * in one SQLite row.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{    
    public class C01K18SensorHZ
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt16 PPG { get; set; }
        public UInt16 ECG { get; set; }
        public UInt16 GSensor { get; set; }
        public UInt16 Temp { get; set; }
        public UInt16 Ext1 { get; set; }
        public UInt16 Ext2 { get; set; }
        public UInt16 Ext3 { get; set; }
}
}
