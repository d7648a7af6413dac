using SQLite;
using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// One motion record uploaded by the device; IsCal is 1 once it is counted into Health and Sport.
    /// </summary>
    public class C05K02Sport
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 StartTime { get; set; }
        public UInt32 StopTime { get; set; }
        public UInt16 Step { get; set; }
        public UInt16 Distance { get; set; }
        public UInt16 Kcal { get; set; }
        public byte IsCal { get; set; }
    }
}
