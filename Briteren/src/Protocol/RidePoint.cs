using System;

namespace Briteren.Protocol
{
    /// <summary>
    /// One point of a ride: the time since the start and the distance in metres.
    /// </summary>
    public class RidePoint
    {
        public TimeSpan Time { get; set; }
        public double Distance { get; set; }
    }
}
