/*
 * Country record with a name and an optional background image.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class Country : BaseDataObject
    {
        public string Name { get; set; }
        public string BackgroundImage { get; set; }
    }
}
