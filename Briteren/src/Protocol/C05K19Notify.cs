/*
 * Stores one notification in a SQLite row, with a 32-bit timestamp, content text, a package name
 * and a send count.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class C05K19Notify
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public UInt32 Timestamp { get; set; }
        public String Content { get; set; }
        public String pkg { get; set; }
        public byte sendtimes { get; set; }//send times = 0 means cancel
    }
}
