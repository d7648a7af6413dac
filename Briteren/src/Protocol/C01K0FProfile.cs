/*
 * Stores a profile status and a start-to-stop window as hour and minute bytes.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K0FProfile
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Here 0 means open, the reverse of the status codes in C01K0ANotify.
        /// </summary>
        public byte Status { get; set; } // 0 open 1 close
        public byte StartHour { get; set; }
        public byte StartMin { get; set; }
        public byte StopHour { get; set; }
        public byte StopMin { get; set; }
    }
}
