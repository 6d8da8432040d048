/*
 * Splash and navigation options read from Splash.json, with built-in defaults.
 */
namespace Raldetia.Employee.Mobile.Common.Models
{
    public class Splash : BaseDataObject
    {
        public bool OpenMenuOnLaunch { get; set; }
        public string BackgroundImage { get; set; }
        public string LogoImage { get; set; }
        public bool AnimationPageTransitions { get; set; }
        public bool OpenMenuOnBackNavigation { get; set; }
        /// <summary>
        /// Returns a new instance on each access, so SplashService can overwrite BackgroundImage
        /// and SettingsService can read defaults without sharing state.
        /// </summary>
        public static Splash Default => new Splash
        {
            OpenMenuOnLaunch = true,
            BackgroundImage = "splash.png",
            LogoImage = "startup.png",
            AnimationPageTransitions = true,
            OpenMenuOnBackNavigation = true,
        };
    }
}
