using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// Sport start and stop state, sport type, and a GPS flag.
    /// </summary>
    public class C03K0CMoveStatus
    {
        // Type indexes as SetSportParam sets them (walk is 0).
        public const byte RunWalk_Run = 1;
        public const byte RunWalk_Ride = 2;
        public const byte RunWalk_Climb = 3;

        public byte Status { get; set; }
        public byte Type { get; set; }
        public byte UseGps { get; set; }
    }
}
