/*
 * Persists user choices and splash options as key-value pairs through CrossSettings.Current, with
 * one key per property. Every getter reads the store and every setter writes to it immediately,
 * with no cached copy. Collections are stored as JSON text, and the splash-related options fall
 * back to Splash.Default when never set.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Fetched on each use rather than held in a field.
        /// </summary>
        private static ISettings Settings => CrossSettings.Current;

        /// <summary>
        /// Defaults to an empty string until set; SplashService and PersonaService use it as the
        /// folder name below SyncData.
        /// </summary>
        public string Country
        {
            get => Settings.GetValueOrDefault("Country", string.Empty);
            set => Settings.AddOrUpdateValue("Country", value);
        }

        public string Persona
        {
            get => Settings.GetValueOrDefault("Persona", string.Empty);
            set => Settings.AddOrUpdateValue("Persona", value);
        }

        /// <summary>
        /// Stored as a JSON string, and the getter deserializes a fresh dictionary each time, so
        /// changes to the returned object persist only once it is assigned back.
        /// </summary>
        public Dictionary<string, string> SyncTimes
        {
            get
            {
                var syncTimesStr = Settings.GetValueOrDefault("SyncTimes", string.Empty);

                // An empty or missing value yields an empty dictionary instead of null.
                return string.IsNullOrEmpty(syncTimesStr) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(syncTimesStr);
            }
            set
            {
                var syncTimesJson = JsonConvert.SerializeObject(value);
                Settings.AddOrUpdateValue("SyncTimes", syncTimesJson);
            }
        }

        /// <summary>
        /// Uses the same JSON round trip as SyncTimes, so edit a copy and reassign it, e.g. var f =
        /// Favourites; f.Add(name); Favourites = f;
        /// </summary>
        public List<string> Favourites
        {
            get
            {
                var favouritesStr = Settings.GetValueOrDefault("Favourites", string.Empty);

                return string.IsNullOrEmpty(favouritesStr) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(favouritesStr);
            }
            set
            {
                var favouritesJson = JsonConvert.SerializeObject(value);
                Settings.AddOrUpdateValue("Favourites", favouritesJson);
            }
        }

        public bool OpenMenuOnLaunch
        {
            // Each Splash-backed default builds a new Splash just to read one field.
            get => Settings.GetValueOrDefault("OpenMenuOnLaunch", Splash.Default.OpenMenuOnLaunch);
            set => Settings.AddOrUpdateValue("OpenMenuOnLaunch", value);
        }

        public string BackgroundImage
        {
            get => Settings.GetValueOrDefault("BackgroundImage", Splash.Default.BackgroundImage);
            set => Settings.AddOrUpdateValue("BackgroundImage", value);
        }

        public string LogoImage
        {
            get => Settings.GetValueOrDefault("LogoImage", Splash.Default.LogoImage);
            set => Settings.AddOrUpdateValue("LogoImage", value);
        }

        public bool AnimationPageTransitions
        {
            get => Settings.GetValueOrDefault("AnimationPageTransitions", Splash.Default.AnimationPageTransitions);
            set => Settings.AddOrUpdateValue("AnimationPageTransitions", value);
        }

        public bool DataUpdated
        {
            get => Settings.GetValueOrDefault("DataUpdated", false);
            set => Settings.AddOrUpdateValue("DataUpdated", value);
        }

        public bool OpenMenuOnBackNavigation
        {
            get => Settings.GetValueOrDefault("OpenMenuOnBackNavigation", Splash.Default.OpenMenuOnBackNavigation);
            set => Settings.AddOrUpdateValue("OpenMenuOnBackNavigation", value);
        }
    }
}
