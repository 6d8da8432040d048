/*
 * Display wrapper for a category; ToString and the name and header colour properties all return
 * null when ContentCategory is unset.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class ContentCategoryRequest
    {
        public override string ToString()
        {
            return ContentCategory?.Name;
        }
        public ContentCategory ContentCategory { get; set; }

        public string ContentCategoryName => ContentCategory?.Name;

        public string ContentCategoryHeaderBackgroundColour => ContentCategory?.HeaderBackgroundColour;
    }
}
