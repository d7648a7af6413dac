using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// Sport start and stop state, sport type, and a GPS flag.
    /// </summary>
    public class MoveStatus
    {
        public byte Status { get; set; }
        public byte Type { get; set; }
        public byte UseGps { get; set; }
    }
}
