using Xamarin.Forms;

namespace Briteren.Control
{
    /// <summary>
    /// A button that also carries an icon and a caption with its own colour and size.
    /// </summary>
    public class StartButton : Button
    {
        public string Image { get; set; }
        public string Label { get; set; }
        public Color LabelColor { get; set; }
        public double LabelFontSize { get; set; }
        public int BorderRadius { get; set; }
    }
}
