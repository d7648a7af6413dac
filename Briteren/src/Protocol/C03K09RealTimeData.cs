/*
 * Carries real-time data status, type and interval bytes without SQLite key attributes.
 */
using System;

namespace Briteren.Protocol
{    
    public class C03K09RealTimeData
    {
        public byte Status { get; set; }
        public byte Type { get; set; }
        public byte Interval { get; set; }
    }
}
