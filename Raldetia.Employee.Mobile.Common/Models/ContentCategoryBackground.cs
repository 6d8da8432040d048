/*
 * Record pairing the inherited Id with one background image URL.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class ContentCategoryBackground : BaseDataObject
    {
        public string ImageUrl { get; set; }
    }
}
