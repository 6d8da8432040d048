/*
 * Contract to unzip the archive at a path, returning a boolean result.
 */
namespace Raldetia.Employee.Mobile.Common.Services.Interfaces
{
    public interface IFileZipService
    {
        bool Unzip(string ziplocation);
    }
}
