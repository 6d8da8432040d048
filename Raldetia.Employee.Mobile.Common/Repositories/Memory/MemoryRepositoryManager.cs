/*
 * In-memory manager with no storage to prepare: initialization only sets a flag, and dropping does
 * nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using Raldetia.Employee.Mobile.Common.Repositories.Interfaces;

namespace Raldetia.Employee.Mobile.Common.Repositories.Memory
{
    public class MemoryRepositoryManager : IRepositoryManager
    {
        /// <summary>
        /// Static, so one lock serializes InitializeAsync across all instances while each instance
        /// keeps its own flag.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

        public bool IsInitialized { get; private set; }

        public Task DropAllAsync()
        {
            return Task.FromResult(true);
        }

        public async Task InitializeAsync()
        {
            try
            {
                await Semaphore.WaitAsync();
                if (IsInitialized)
                {
                    // Returning here still runs the finally block, which releases the semaphore.
                    return;
                }

                IsInitialized = true;
            }
            finally
            {
                Semaphore.Release();
            }
        }
    }
}
