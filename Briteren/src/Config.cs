/*
 * Holds the colours as parsed SKColor values, built once when the class is first used.
 */
using SkiaSharp;

namespace Briteren
{
    /// <summary>
    /// Chart colours shared by the view models.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// SKColor.Parse reads "#RRGGBB" as opaque; a string it can't parse throws when Config is
        /// first touched.
        /// </summary>
        public static readonly SKColor TimeColor = SKColor.Parse("#2C9AF5");
        public static readonly SKColor DistanceColor = SKColor.Parse("#4CD964");
        public static readonly SKColor StepColor = SKColor.Parse("#FF9500");
        public static readonly SKColor KCalColor = SKColor.Parse("#FF3B30");
        public static readonly SKColor AccentColor = SKColor.Parse("#FF2D55");
    }
}
