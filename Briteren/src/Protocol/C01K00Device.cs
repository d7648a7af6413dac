/*
 * Stores one device record as a SQLite row whose Id the database assigns on insert; the
 * constructor presets a 240 by 280 screen and client version 2.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class C01K00Device
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ClockDir { get; set; }
        public byte ClientVer { get; set; }
        public UInt16 DriverSpace { get; set; }
        public UInt16 LcdWidth { get; set; }
        public UInt16 LcdHeight { get; set; }
        public C01K00Device()
        {
            LcdWidth = 240;
            LcdHeight = 280;
            ClientVer = 2;
        }
    }
}
