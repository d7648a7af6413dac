/*
 * Persists one clock entry as a SQLite row with an auto-incremented Id; its time and flags are
 * each stored as one byte.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{
    public class C01K01Clock
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Type { get; set; }
        public byte Hour { get; set; }
        public byte Minute { get; set; }
        public byte Rpeate { get; set; }
        public byte Sleep { get; set; }
    }
}
