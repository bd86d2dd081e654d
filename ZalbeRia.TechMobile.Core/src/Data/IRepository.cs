using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;
using SQLite.Net;

namespace ZalbeRia.TechMobile.Core.Data
{
    /// <summary>
    /// Defines an interface encpapsulating access to a SQLite database.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Returns a query over the table for T, so filtering and ordering can be composed before
        /// it runs against the database.
        /// </summary>
        Task<TableQuery<T>> AsQueryable<T>() where T : class, IBaseEntity, new();

        /// <summary>
        /// Loads every row of T without following relationships; child collections are left
        /// unloaded.
        /// </summary>
        Task<List<T>> GetAllAsync<T>() where T : class, IBaseEntity, new();

        /// <summary>
        ///     Uses lazay loading to retrieve all the records matching the given criteria.
        /// </summary>
        Task<List<T>> GetAllWithChildrenAsync<T>(Expression<System.Func<T, bool>> predicate = null)
            where T : class, IBaseEntity, new();

        /// <summary>
        /// Returns a single entity of T matching the predicate; callers need a predicate that
        /// selects one row.
        /// </summary>
        Task<T> GetAsync<T>(Expression<System.Func<T, bool>> predicate) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Uses lazay loading to retrieve a Work Order for the Given ServerId and maps all child objects of the work order.
        /// </summary>
        Task<T> GetWithChildrenAsync<T>(int id) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Inserts the value of the given object into the database.
        /// </summary>
        Task<int> InsertAsync<T>(T entity) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Uses lazay loading create a new Work Order with the Given ServerId and maps all child objects of the work order.
        /// </summary>
        Task InsertWithChildrenAsync<T>(T entity) where T : class, IBaseEntity, new();

        /// <summary>
        /// Writes the entity's columns back by its Id; its child objects are not written, so use
        /// UpdateWithChildrenAsync when those have changed.
        /// </summary>
        Task<int> UpdateAsync<T>(T entity) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Uses lazay loading to update a Work Order for the Given ServerId and maps all child objects of the work order.
        /// </summary>
        Task UpdateWithChildrenAsync<T>(T entity) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Removes the given object from the database.
        /// </summary>
        Task DeleteAsync<T>(T entity) where T : class, IBaseEntity, new();

        /// <summary>
        ///     Removes all records for a given type.
        /// </summary>
        Task<int> DeleteAllAsync<T>() where T : class, IBaseEntity, new();

        /// <summary>
        ///     Recreates background sync database
        /// </summary>
        Task ReCreateBb();
    }
}
