/*
 * Content category record holding names, a header background colour, a background image and an
 * Order number.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class ContentCategory : BaseDataObject
    {
        public string HeaderBackgroundColour { get; set; }
        public string BackgroundImage { get; set; }
        public string Nickname { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
    }
}
