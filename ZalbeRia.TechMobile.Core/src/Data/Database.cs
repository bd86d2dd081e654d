/*
 * Database holds one SQLite connection, either resolved from the container or passed in. Init and
 * ReCreateBb both go through CreateTables, whose drop flag decides whether each entity table is
 * dropped before it is created. App's Initialize calls Init before the repository singleton is
 * built on the same store.
 */
using MvvmCross.Platform;
using SQLite.Net;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Data
{
    /// <summary>
    /// Creates the app's tables on the registered connection.
    /// </summary>
    public class Database
    {
        private readonly SQLiteConnection _connection;

        /// <summary>
        /// A SQLiteConnection must already be registered in the container, or this resolve fails.
        /// </summary>
        public Database() : this(Mvx.Resolve<SQLiteConnection>())
        {
        }

        public Database(SQLiteConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Creates the tables that are missing; existing rows are kept.
        /// </summary>
        public void Init()
        {
            CreateTables(false);
        }

        /// <summary>
        /// Drops every table and creates it empty.
        /// </summary>
        public void ReCreateBb()
        {
            CreateTables(true);
        }

        private void CreateTables(bool drop)
        {
            CreateTable<User>(drop);
            CreateTable<Skill>(drop);
            CreateTable<WorkOrder>(drop);
            CreateTable<Location>(drop);
            CreateTable<CheckOutData>(drop);
            CreateTable<Deliverable>(drop);
            CreateTable<Milestone>(drop);
            CreateTable<Note>(drop);
            CreateTable<WorkOrderFile>(drop);
            CreateTable<OfflineQueue>(drop);
            CreateTable<TechIdRequest>(drop);
            CreateTable<Message>(drop);
            CreateTable<Alert>(drop);
            CreateTable<Log>(drop);
        }

        private void CreateTable<T>(bool drop) where T : new()
        {
            // Dropping first means CreateTable then builds an empty table from the entity's
            // current shape, discarding every stored row.
            if (drop) _connection.DropTable<T>();
            _connection.CreateTable<T>();
        }
    }
}
