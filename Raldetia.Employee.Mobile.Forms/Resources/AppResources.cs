using System.Resources;

namespace Raldetia.Employee.Mobile.Forms.Resources
{
    /// <summary>
    /// Typed access to AppResources.resx, whose manifest name is this class's full name.
    /// </summary>
    public class AppResources
    {
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(AppResources));

        public static string Settings => ResourceManager.GetString("Settings");

        public static string Logout => ResourceManager.GetString("Logout");
    }
}
