/*
 * Stores a system type byte and a version string as one SQLite row.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class C01K09System
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Type { get; set; }
        public String Ver { get; set; }
    }
}
