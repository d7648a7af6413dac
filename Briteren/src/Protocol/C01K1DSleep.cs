/*
 * Stores a sleep on/off flag with start and end hours as 16-bit values.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C01K1DSleep
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool Status { get; set; }
        public UInt16 StartHour { get; set; }
        public UInt16 EndHour { get; set; }
    }
}
