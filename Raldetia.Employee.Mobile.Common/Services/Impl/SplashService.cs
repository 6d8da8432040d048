/*
 * Builds the splash settings for a country: Splash.json gives the base, then a matching
 * Countries.json entry may replace the background image. Both files come from the stored country's
 * SyncData folder, and a missing file yields a default.
 */
using System.Collections.Generic;
using System.IO;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class SplashService : ISplashService
    {
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();

        public Splash GetSplashDataAsync(string countryName)
        {
            var splash = ReadDataFromFile(AppConstants.SplashFile, Splash.Default);
            var backgroundImageUrl = GetBackgroundImageForCountry(countryName);

            // For example, a Countries.json entry with Name UK and BackgroundImage uk.png makes
            // countryName UK end with uk.png; otherwise the Splash.json image or the default
            // splash.png stays.
            if (!string.IsNullOrEmpty(backgroundImageUrl))
            {
                splash.BackgroundImage = backgroundImageUrl;
            }
            return splash;
        }

        private string GetBackgroundImageForCountry(string countryName)
        {
            var countries = ReadDataFromFile(AppConstants.CountriesFile, new List<Country>());
            foreach (var country in countries)
            {
                // This is an exact, case-sensitive match, and an entry with an empty image is
                // skipped while the search continues.
                if (country.Name == countryName)
                {
                    if (!string.IsNullOrEmpty(country.BackgroundImage))
                    {
                        return country.BackgroundImage;
                    }
                }
            }
            return null;
        }

        private T ReadDataFromFile<T>(string filename, T defaultIfNoFile)
        {
            // With Country unset, Path.Combine drops the empty segment and files are read straight
            // from SyncData.
            var path = Path.Combine(Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country), filename);

            if (!File.Exists(path))
                return defaultIfNoFile;

            string json = File.ReadAllText(path);

            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
