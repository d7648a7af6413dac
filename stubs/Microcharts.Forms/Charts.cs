// Stand-in for the Microcharts chart types (the package is not served here): they hold the data, drawing is a renderer's.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
        public SKColor TextColor { get; set; }
    }

    /// <summary>
    /// Nothing here draws; Microcharts' Chart draws its entries onto a SkiaSharp canvas itself.
    /// </summary>
    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; }
        public SKColor BackgroundColor { get; set; }
        public float LabelTextSize { get; set; }
        public float MinValue { get; set; }
    }

    public class RadialGaugeChart : Chart
    {
    }

    public enum PointMode
    {
        None,
        Circle,
        Square,
    }

    public class PointChart : Chart
    {
        public PointMode PointMode { get; set; }
        public float PointSize { get; set; }
    }

    public enum LineMode
    {
        None,
        Spline,
        Straight,
    }

    public class LineChart : PointChart
    {
        public LineMode LineMode { get; set; }
        public float LineSize { get; set; }
    }
}
