namespace Briteren.Protocol
{
    /// <summary>
    /// Not a table; it carries the kind of heart reading.
    /// </summary>
    public class HeartStatus
    {
        //0 Resp 1 Aync 2 Auto Measure
        public byte Status { get; set; }
    }
}
