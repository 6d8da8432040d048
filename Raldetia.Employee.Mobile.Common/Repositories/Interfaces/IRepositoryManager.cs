/*
 * Contract for one-time storage setup, an initialized flag and dropping all data.
 */
using System.Threading.Tasks;

namespace Raldetia.Employee.Mobile.Common.Repositories.Interfaces
{
    public interface IRepositoryManager
    {
        bool IsInitialized { get; }

        Task InitializeAsync();

        Task DropAllAsync();
    }
}
