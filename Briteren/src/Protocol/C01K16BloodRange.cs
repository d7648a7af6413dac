/*
 * Stores a blood range selection as one byte in a SQLite row.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class C01K16BloodRange
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Range { get; set; } // 0 1 2
    }
}
