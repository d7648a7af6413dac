using SQLite;
using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// One hour's totals of a day (Date is yyyyMMdd, Hour 0 - 23).
    /// </summary>
    public class Sport
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 Date { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public UInt16 Step { get; set; }
        public UInt16 Distance { get; set; }
        public UInt16 Kcal { get; set; }
    }
}
