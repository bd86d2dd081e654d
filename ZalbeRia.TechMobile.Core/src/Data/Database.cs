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
            Tables(false);
        }

        /// <summary>
        /// Drops every table and creates it empty.
        /// </summary>
        public void ReCreateBb()
        {
            Tables(true);
        }

        private void Tables(bool drop)
        {
            Table<User>(drop);
            Table<Skill>(drop);
            Table<WorkOrder>(drop);
            Table<Location>(drop);
            Table<CheckOutData>(drop);
            Table<Deliverable>(drop);
            Table<Milestone>(drop);
            Table<Note>(drop);
            Table<WorkOrderFile>(drop);
            Table<OfflineQueue>(drop);
            Table<TechIdRequest>(drop);
            Table<Message>(drop);
            Table<Alert>(drop);
            Table<Log>(drop);
        }

        private void Table<T>(bool drop) where T : new()
        {
            if (drop) _connection.DropTable<T>();
            _connection.CreateTable<T>();
        }
    }
}
