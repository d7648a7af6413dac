/*
 * Plain mutable record of a clock entry's text fields, image link and favorite flag.
 */
namespace Briteren
{
    public class ClockModel
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public string Details { get; set; }
        public string ImageUrl { get; set; }
        public bool IsFavorite { get; set; }
    }
}
