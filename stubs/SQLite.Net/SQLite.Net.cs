// Stand-in for SQLite.Net(-PCL): the connection, query and attributes handed on to sqlite-net-pcl.
using System;

namespace SQLite.Net.Interop
{
    /// <summary>The platform the database file is opened on.</summary>
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net
{
    using SQLite.Net.Interop;

    /// <summary>
    /// A sqlite-net connection. sqlite-net does not see the stand-in PrimaryKey and AutoIncrement
    /// attributes, so each type is mapped with ImplicitPK|AutoIncPK (the property named Id is the
    /// auto-increment key) before the operations that need the key; sqlite-net keeps that mapping for
    /// the type. The platform's password is not applied: this SQLite build has no encryption.
    /// </summary>
    public class SQLiteConnection : global::SQLite.SQLiteConnection
    {
        public const CreateFlags KeyFlags = CreateFlags.ImplicitPK | CreateFlags.AutoIncPK;

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath) : base(databasePath)
        {
        }

        public TableMapping GetMapping(Type type) => GetMapping(type, KeyFlags);

        public CreateTableResult CreateTable<T>() where T : new() => CreateTable<T>(KeyFlags);

        public new TableQuery<T> Table<T>() where T : new()
        {
            GetMapping(typeof(T));
            return new TableQuery<T>(this);
        }

        public new T Get<T>(object pk) where T : new()
        {
            GetMapping(typeof(T));
            return base.Get<T>(pk);
        }

        public new int Insert(object obj) => base.Insert(obj, GetMapping(obj.GetType()).MappedType);

        public new int InsertOrReplace(object obj) => base.InsertOrReplace(obj, GetMapping(obj.GetType()).MappedType);

        public new int Update(object obj) => base.Update(obj, GetMapping(obj.GetType()).MappedType);

        public new int Delete(object obj)
        {
            GetMapping(obj.GetType());
            return base.Delete(obj);
        }
    }

    public class TableQuery<T> : global::SQLite.TableQuery<T>
    {
        public TableQuery(SQLiteConnection connection) : base(connection)
        {
        }
    }
}

namespace SQLite.Net.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : global::SQLite.TableAttribute
    {
        public TableAttribute(string name) : base(name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : global::SQLite.IgnoreAttribute
    {
    }

    /// <summary>Marks the key; the connection maps it by name (Id), see SQLiteConnection.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }
}
