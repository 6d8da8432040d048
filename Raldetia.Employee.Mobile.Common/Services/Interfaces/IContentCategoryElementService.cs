/*
 * Contract for fetching content elements for a given country and persona: by category, the popular
 * ones, by a list of names, or by a search term. All four return plain lists synchronously.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface IContentCategoryElementService
    {
        List<ContentCategoryElement> GetContentCategoryElementsAsync(ContentCategory contentCategory, string country, string persona);
        List<ContentCategoryElement> GetPopularElementsAsync(string country, string persona);
        List<ContentCategoryElement> GetContentCategoryElementsByNamesAsync(List<string> namesList, string country, string persona);
        List<ContentCategoryElement> Search(string searchTerm, string country, string persona);
    }
}
