/*
 * Holds one health item's id, label text, image, value and unit in public fields, with read-only
 * properties Text, Img, Val and Unit that return those fields for binding.
 */
namespace Briteren
{
    public class HealthTypeItemModel
    {
        public string id;
        public string tText;
        public string tImg;
        public string tVal;
        public string tUnit;

        public HealthTypeItemModel()
        {
        }

        public string Text
        {
            get { return tText; }
        }
        public string Img
        {
            get { return tImg; }
        }
        public string Val
        {
            get { return tVal; }
        }
        public string Unit
        {
            get { return tUnit; }
        }
    }
}
