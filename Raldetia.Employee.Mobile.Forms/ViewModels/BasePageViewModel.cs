/*
 * Empty view model base for pages, inheriting everything from BaseViewModel.
 */
using Toolbox.Portable.Mvvm;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class BasePageViewModel : BaseViewModel
    {
    }
}
