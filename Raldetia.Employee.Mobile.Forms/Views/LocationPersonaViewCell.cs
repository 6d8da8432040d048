using Xamarin.Forms;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    /// <summary>
    /// Item view of SettingsPage's location and persona lists: shows the item's Name.
    /// </summary>
    public class LocationPersonaViewCell : ContentView
    {
        public LocationPersonaViewCell()
        {
            var name = new Label { Margin = new Thickness(20, 10), FontSize = 15 };
            name.SetBinding(Label.TextProperty, "Name");
            Content = name;
        }
    }
}
