/*
 * Settings page that takes its view model from the binding context set in XAML and starts that
 * model's initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Raldetia.Employee.Mobile.Forms.ViewModels;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsViewModel ViewModel { get; }

        public SettingsPage()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which sets BindingContext; a null context makes the
            // next line throw.
            ViewModel = (SettingsViewModel)BindingContext;

            ViewModel.InitAsync();
        }
    }
}
