using Xamarin.Forms;

namespace Briteren.Control
{
    /// <summary>
    /// A button that also carries a caption with its own colour and size.
    /// </summary>
    public class StartButton : Button
    {
        public string Label { get; set; }
        public Color LabelColor { get; set; }
        public double LabelFontSize { get; set; }
    }
}
