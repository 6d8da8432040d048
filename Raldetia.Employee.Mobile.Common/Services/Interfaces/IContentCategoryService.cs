/*
 * Contract returning, asynchronously, the content categories for a country and persona.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface IContentCategoryService
    {
        Task<List<ContentCategory>> GetContentCategoriesAsync(string country, string persona);
    }
}
