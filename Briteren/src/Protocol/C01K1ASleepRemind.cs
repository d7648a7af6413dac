using SQLite;

namespace Briteren.Protocol
{   
    /// <summary>
    /// Bedtime reminder time, with a lead time picked from a fixed code list.
    /// </summary>
    public class C01K1ASleepRemind
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Hour { get; set; }
        public byte Min { get; set; }
        public byte Remind { get; set; } // 0 Close 1 5Min 2 10Min 3 15Min 4 30Min 5 1Hour 6 2Hour 7 3Hour
    }
}
