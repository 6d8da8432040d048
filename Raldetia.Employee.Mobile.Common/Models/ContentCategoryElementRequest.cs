/*
 * Display wrapper around one content element, exposing its name, its unescaped icon and a colour.
 */
using System.Drawing;
using System.Text.RegularExpressions;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class ContentCategoryElementRequest
    {
        ContentCategory ContentCategory { get; set; }

        public override string ToString() => ContentCategoryElement?.Name;

        public ContentCategoryElement ContentCategoryElement { get; set; }

        public string ContentCategoryElementName => ContentCategoryElement?.Name;

        public string ContentCategoryElementIcon => ContentCategoryElement?.Icon is string icon ? Regex.Unescape(icon) : null;

        public Color ContentCategoryElementColor { get; set; }
    }
}
