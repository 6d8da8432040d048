/*
 * Contract returning the splash settings for a country name, implemented by SplashService.
 */
using Raldetia.Employee.Mobile.Common.Models;

namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface ISplashService
    {
        Splash GetSplashDataAsync(string countryName);
    }
}
