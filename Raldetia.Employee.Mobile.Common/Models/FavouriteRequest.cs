/*
 * Wraps one favourite string; ToString returns it unchanged.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class FavouriteRequest
    {
        public override string ToString() => Favourite;

        public string Favourite { get; set; }
    }
}
