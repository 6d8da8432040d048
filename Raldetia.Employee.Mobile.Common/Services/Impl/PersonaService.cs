/*
 * Loads personas from the synced Personae.json of the stored country. A helper narrows a persona
 * list to those referenced by content elements that are currently active for a country.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Common.Services.Interfaces;
using Newtonsoft.Json;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;

namespace Raldetia.Employee.Mobile.Common.Services.Impl
{
    public class PersonaService : IPersonaService
    {
        private readonly IBaseUrl _baseUrlService = ServiceContainer.Resolve<IBaseUrl>();
        private readonly ISettingsService _settingsService = ServiceContainer.Resolve<ISettingsService>();

        /// <summary>
        /// The folder comes from the stored Country setting. Reading is synchronous, and a missing
        /// file makes File.ReadAllText throw.
        /// </summary>
        public List<Persona> GetPersonasAsync(string country)
        {
            var personasFile = Path.Combine(Path.Combine(_baseUrlService.DocumentsPath(), AppConstants.SyncDataFolder, _settingsService.Country), AppConstants.PersonaeFile);
            var jsonFile = File.ReadAllText(personasFile);

            var personaList = JsonConvert.DeserializeObject<List<Persona>>(jsonFile);

            return personaList;
        }

        private List<Persona> GetPersonaeWithActiveContent(IEnumerable<Persona> personaList, string path, string country)
        {
            var elementsFile = Path.Combine(path, AppConstants.ContentElementsFile);
            var elementJson = File.ReadAllText(elementsFile);

            var elementList = JsonConvert.DeserializeObject<List<ContentCategoryElement>>(elementJson);
            // Keeps the elements for the country whose window holds the current UTC time:
            // StartDate <= now < EndDate.
            var elements = elementList
                .Where(x => x.Countries.Contains(country) && x.StartDate <= System.DateTime.UtcNow && x.EndDate > System.DateTime.UtcNow);

            var filteredElements = elements
                .Where(c => c.Countries.Contains(country))
                .SelectMany(c => c.Personae).Distinct().ToList();

            // Matches by persona Name, so active elements listing Staff and Manager return only
            // the personas named Staff or Manager, in personaList order.
            return personaList.Where(p => filteredElements.Contains(p.Name)).ToList();
        }
    }
}
