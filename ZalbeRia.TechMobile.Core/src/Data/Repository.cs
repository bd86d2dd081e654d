/*
 * Wraps one SQLite connection in async methods for the app's entities. Every method hands its work
 * to Run, which queues it on the thread pool and holds a lock on the connection object. Because of
 * that lock, calls never overlap on the connection, even when several are issued at once. The
 * WithChildren and cascade variants come from SQLiteNetExtensions, while the plain methods touch
 * only the entity's own table. ReCreateBb passes the same connection to Database under the same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite.Net;
using SQLiteNetExtensions.Extensions;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Data
{
    /// <summary>
    /// IRepository over the one SQLite connection. Each call runs off the caller's thread, one at a
    /// time; relationships are read and written recursively along their cascades.
    /// </summary>
    public class Repository : IRepository
    {
        private readonly SQLiteConnection _connection;

        public Repository(SQLiteConnection connection)
        {
            _connection = connection;
        }

        private Task<TResult> Run<TResult>(Func<TResult> action)
        {
            return Task.Run(() =>
            {
                // Any exception from the action faults the returned task instead of reaching the
                // caller's thread directly.
                lock (_connection) return action();
            });
        }

        private Task Run(Action action)
        {
            // Adapts a void action to the result-returning form, and the 0 is discarded.
            return Run(() => { action(); return 0; });
        }

        public Task<TableQuery<T>> AsQueryable<T>() where T : class, IBaseEntity, new()
        {
            // The query is not run here; rows are read when the caller enumerates it.
            return Run(() => _connection.Table<T>());
        }

        public Task<List<T>> GetAllAsync<T>() where T : class, IBaseEntity, new()
        {
            return Run(() => _connection.Table<T>().ToList());
        }

        public Task<List<T>> GetAllWithChildrenAsync<T>(Expression<Func<T, bool>> predicate = null) where T : class, IBaseEntity, new()
        {
            // A null predicate returns every row, and true loads children recursively.
            return Run(() => _connection.GetAllWithChildren(predicate, true));
        }

        /// <summary>
        /// Null when no row matches.
        /// </summary>
        public Task<T> GetAsync<T>(Expression<Func<T, bool>> predicate) where T : class, IBaseEntity, new()
        {
            // Compiling the expression makes FirstOrDefault a delegate filter, so rows are read
            // and tested in memory until the first one matches.
            return Run(() => _connection.Table<T>().FirstOrDefault(predicate.Compile()));
        }

        /// <summary>
        /// Throws InvalidOperationException when there is no row with this id.
        /// </summary>
        public Task<T> GetWithChildrenAsync<T>(int id) where T : class, IBaseEntity, new()
        {
            return Run(() => _connection.GetWithChildren<T>(id, true));
        }

        public Task<int> InsertAsync<T>(T entity) where T : class, IBaseEntity, new()
        {
            // Returns the number of rows inserted.
            return Run(() => _connection.Insert(entity));
        }

        public Task InsertWithChildrenAsync<T>(T entity) where T : class, IBaseEntity, new()
        {
            // Passing true also inserts related objects along cascaded relationships.
            return Run(() => _connection.InsertWithChildren(entity, true));
        }

        public Task<int> UpdateAsync<T>(T entity) where T : class, IBaseEntity, new()
        {
            return Run(() => _connection.Update(entity));
        }

        public Task UpdateWithChildrenAsync<T>(T entity) where T : class, IBaseEntity, new()
        {
            // No recursive flag is passed here, unlike the reads and the insert above.
            return Run(() => _connection.UpdateWithChildren(entity));
        }

        /// <summary>
        /// Loaded children whose relationship cascades deletes go with the entity.
        /// </summary>
        public Task DeleteAsync<T>(T entity) where T : class, IBaseEntity, new()
        {
            return Run(() => _connection.Delete(entity, true));
        }

        public Task<int> DeleteAllAsync<T>() where T : class, IBaseEntity, new()
        {
            // Returns the number of rows removed from T's table.
            return Run(() => _connection.DeleteAll<T>());
        }

        public Task ReCreateBb()
        {
            return Run(() => new Database(_connection).ReCreateBb());
        }
    }
}
