/*
 * Generic asynchronous contract for stored records: querying, lookup by Id, single and bulk
 * insert, update and removal, and dropping the whole table.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Raldetia.Employee.Mobile.Common.Repositories.Interfaces
{
    public interface IBaseRepository<T>
    {
        /// <summary>
        /// Takes an expression tree so that implementations can translate the filter.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(Expression<System.Func<T, bool>> predicate = null);

        Task<T> GetItemAsync(string id);

        Task<T> InsertAsync(T item);

        Task<T> UpdateAsync(T item);

        Task<bool> RemoveAsync(T item);

        Task<IEnumerable<T>> BulkInsertAsync(IEnumerable<T> item);

        Task<IEnumerable<T>> BulkUpdateAsync(IEnumerable<T> item);

        Task<bool> BulkRemoveAsync(IEnumerable<T> item);

        Task DropTableAsync();
    }
}
