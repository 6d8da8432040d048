/*
 * An empty subclass of the Forms ViewCell; its constructor adds nothing to the base cell.
 */
using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.Controls
{
    public class TransparentViewCell : ViewCell
    {
        public TransparentViewCell()
        {
        }
    }
}
