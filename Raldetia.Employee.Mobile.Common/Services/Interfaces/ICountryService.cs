/*
 * Contract for country lists, with a separate offline variant of the lookup.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface ICountryService
    {
        List<Country> GetCountriesAsync();
        List<Country> GetOfflineCountriesAsync();
    }
}
