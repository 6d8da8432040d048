/*
 * Provides country lists from the local sync store. One method reads the countries file inside the
 * settings country's folder. Another treats each subfolder of the sync folder as a downloaded
 * country and builds a Country that carries only its Name. A helper narrows a list to the
 * countries named by at least one content element active now.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class CountryService : ICountryService
    {
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();

        public List<Country> GetCountriesAsync()
        {
            // Reads from the selected country's folder, so it only works once that country's data
            // has been extracted there.
            return JsonConvert.DeserializeObject<List<Country>>(File.ReadAllText(Path.Combine(Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country), AppConstants.CountriesFile)));
        }

        public List<Country> GetOfflineCountriesAsync()
        {
            // Path.GetFileName on a directory path returns its last segment, so a folder ending in
            // SyncData/Spain gives a Country named 'Spain'.
            return Directory.EnumerateDirectories(Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder)).Select(directoryPath => new Country { Name = Path.GetFileName(directoryPath) }).ToList();
        }

        private List<Country> GetCountriesWithActiveContent(IEnumerable<Country> locationList, string path)
        {
            var elements = JsonConvert.DeserializeObject<List<ContentCategoryElement>>(File.ReadAllText(Path.Combine(path, AppConstants.ContentElementsFile))).Where(x => x.StartDate <= System.DateTime.UtcNow && x.EndDate > System.DateTime.UtcNow);

            // Flattens the Countries of every active element into one distinct list. A location is
            // kept only if its Name matches an entry exactly, including case.
            var filteredElements = elements.SelectMany(c => c.Countries).Distinct().ToList();

            return locationList.Where(l => filteredElements.Contains(l.Name)).ToList();
        }
    }
}
