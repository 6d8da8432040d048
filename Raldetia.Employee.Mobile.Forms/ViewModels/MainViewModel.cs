/*
 * Builds the side menu as two items, Settings and Logout, each pairing a localized title with the
 * page type to open. Logout opens CategoriesPage.
 */
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Forms.Resources;
using Raldetia.Employee.Mobile.Forms.Views;

namespace Raldetia.Employee.Mobile.Forms.ViewModels
{
    public class MainViewModel : BasePageViewModel
    {
        public ObservableCollection<MasterPageItem> MenuList { get; set; }

        public override Task InitAsync()
        {
            // Create menu list
            MenuList = new ObservableCollection<MasterPageItem>()
            {
                new MasterPageItem() {Title = AppResources.Settings, TargetType = typeof(SettingsPage)},
                new MasterPageItem() {Title =  AppResources.Logout, TargetType = typeof(CategoriesPage)}
            };

            // Returns a task that has already completed, because the list is built without waiting
            // on anything.
            return Task.FromResult(MenuList);
        }
    }
}
