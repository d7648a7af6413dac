/*
 * Stores one Name string in a SQLite row with an auto-incremented Id.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{    
    public class C01K17BtName
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public String Name { get; set; }
    }
}
