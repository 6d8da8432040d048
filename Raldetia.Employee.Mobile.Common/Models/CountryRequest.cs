/*
 * Display wrapper for a country with a colour; the name and ToString return null when Country is
 * unset.
 */
using System.Drawing;

namespace Raldetia.Employee.Mobile.Common.Models
{
    public class CountryRequest
    {
        public override string ToString() => Country?.Name;

        public Country Country { get; set; }

        public string CountryName => Country?.Name;

        public Color BackgroundColor { get; set; }
    }
}
