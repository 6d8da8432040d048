/*
 * Lists the content categories that currently have something to show for a country and persona. It
 * reads the categories file and the content-elements file from the settings country's sync folder.
 * It then collects the normalized category keys of elements that are active now and match the
 * country and persona. Finally it returns the categories whose nickname normalizes to one of those
 * keys, sorted by Order.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class ContentCategoryService : IContentCategoryService
    {
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();


        public async Task<List<ContentCategory>> GetContentCategoriesAsync(string country, string persona)
        {
            string localPath = Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country);
            string categoriesFilePath = Path.Combine(localPath, AppConstants.CategoriesFile);
            string contentElementFilePath = Path.Combine(localPath, AppConstants.ContentElementsFile);

            // Both files must exist; a missing one makes File.ReadAllText throw to the caller.
            string categoryText = File.ReadAllText(categoriesFilePath);
            string elementText = File.ReadAllText(contentElementFilePath);

            // Get Categories from category data
            var categoryData = JsonConvert.DeserializeObject<List<ContentCategory>>(categoryText);

            // The active window is StartDate <= now < EndDate in UTC. This query is deferred and
            // runs when the ToList below enumerates it.
            var elements = JsonConvert.DeserializeObject<List<ContentCategoryElement>>(elementText).Where(c => c.EndDate > DateTime.UtcNow && c.StartDate <= DateTime.UtcNow);
            
            // Correct Personae and Content are Available in category elements JSON
            var filteredElements = elements.Where(c => c.Countries.Contains(country) && c.Personae.Contains(persona)).Select(c => c.Category.Replace(" ", "_").ToLower()).Distinct().ToList();

            // Both sides are normalized the same way, spaces to underscores and then lowercase.
            // Element Category 'Time Off' and nickname 'time_off' both become 'time_off'. A
            // category with no qualifying element is dropped.
            return categoryData.Where(c => filteredElements.Contains(c.Nickname.Replace(" ", "_").ToLower())).OrderBy(c => c.Order).ToList();
        }
    }
}
