/*
 * Contract for persisted user choices, sync times, favourites and splash options; SettingsService
 * backs each property with its own stored key, read and written on every access.
 */
using System.Collections.Generic;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface ISettingsService
    {
        string Country { get; set; }
        string Persona { get; set; }
        Dictionary<string, string> SyncTimes { get; set; }
        List<string> Favourites { get; set; }
        bool OpenMenuOnLaunch { get; set; }
        string BackgroundImage { get; set; }
        string LogoImage { get; set; }
        bool AnimationPageTransitions { get; set; }
        bool DataUpdated { get; set; }
        bool OpenMenuOnBackNavigation { get; set; }
    }
}
