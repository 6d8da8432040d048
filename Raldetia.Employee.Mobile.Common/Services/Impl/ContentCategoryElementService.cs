/*
 * Answers content queries by reading the synced content-elements JSON from the settings country's
 * folder. It deserializes the file on every call and filters the list in memory. Every public
 * query keeps only elements whose Countries and Personae contain the given country and persona,
 * and whose UTC window holds now (StartDate <= now < EndDate). The queries differ in their extra
 * test and in whether results are sorted by Order. Dependencies are resolved once from
 * ServiceContainer when the service is constructed.
 */
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class ContentCategoryElementService : IContentCategoryElementService
    {
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();

        /// <summary>
        /// The folder comes from the settings country, not from the country argument the queries
        /// filter on. If the file is absent, File.ReadAllText throws and the exception reaches the
        /// caller.
        /// </summary>
        private string GetContentElementsText() => File.ReadAllText(Path.Combine(Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country), AppConstants.ContentElementsFile));

        public List<ContentCategoryElement> GetContentCategoryElementsAsync(ContentCategory contentCategory, string country, string persona)
        {
            // The category match ignores case, but only the nickname has spaces turned into
            // underscores. Nickname 'Pay Day' becomes 'pay_day', which matches an element Category
            // of 'Pay_Day' but not 'Pay Day'.
            return JsonConvert.DeserializeObject<List<ContentCategoryElement>>(GetContentElementsText())
                                .Where(x => x.Category.ToLower() == contentCategory.Nickname.Replace(" ", "_").ToLower() &&
                                            x.Countries.Contains(country) &&
                                            x.Personae.Contains(persona) &&
                                            x.EndDate > DateTime.UtcNow &&
                                            x.StartDate <= DateTime.UtcNow
                                            ).OrderBy(x => x.Order).ToList();
        }

        public List<ContentCategoryElement> GetPopularElementsAsync(string country, string persona)
        {
            // Same country, persona and date filter as the category query, but it selects elements
            // flagged IsPopular whatever their category.
            return JsonConvert.DeserializeObject<List<ContentCategoryElement>>(GetContentElementsText())
                                .Where(x => x.IsPopular &&
                                            x.Countries.Contains(country) &&
                                            x.Personae.Contains(persona) &&
                                            x.EndDate > DateTime.UtcNow &&
                                            x.StartDate <= DateTime.UtcNow
                                            ).OrderBy(x => x.Order).ToList();
        }

        public List<ContentCategoryElement> GetContentCategoryElementsByNamesAsync(List<string> namesList, string country, string persona)
        {
            // The name match is exact and case-sensitive. Results keep the order of the file
            // instead of being sorted by Order.
            return JsonConvert.DeserializeObject<List<ContentCategoryElement>>(GetContentElementsText())
                                .Where(x => namesList.Contains(x.Name) &&
                                            x.Countries.Contains(country) &&
                                            x.Personae.Contains(persona) &&
                                            x.EndDate > DateTime.UtcNow &&
                                            x.StartDate <= DateTime.UtcNow
                                            ).ToList();
        }

        public List<ContentCategoryElement> Search(string searchTerm, string country, string persona)
        {
            // Matches a case-insensitive substring against the category, the name, or the
            // tag-stripped content. An empty searchTerm is contained in every string, so it
            // returns every element in the window.
            return JsonConvert.DeserializeObject<List<ContentCategoryElement>>(GetContentElementsText())
                                .Where(x => x.Countries.Contains(country) && 
                                            x.Personae.Contains(persona) &&
                                            x.StartDate <= DateTime.UtcNow &&
                                            x.EndDate > DateTime.UtcNow && 
                                            (x.Category.ToLower().Contains(searchTerm.ToLower()) ||
                                             x.Name.ToLower().Contains(searchTerm.ToLower()) ||
                                             SearchOnContent(x.Content).ToLower().Contains(searchTerm.ToLower())
                                            )).OrderBy(x => x.Order).ToList();
        }

        /// <summary>
        /// Removes anything between angle brackets so markup isn't searched:
        /// '&lt;b&gt;Leave&lt;/b&gt; policy' becomes 'Leave policy'. The lazy '.*?' stops at the
        /// first '&gt;', so text between tags survives; it does not span line breaks.
        /// </summary>
        private string SearchOnContent(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                // Null or empty content yields an empty string, so the ToLower call in Search
                // always has a string to work on.
                return "";
            }
            return Regex.Replace(content, "<.*?>", string.Empty);
        }
    }
}
