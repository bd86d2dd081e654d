// Stand-in for SQLiteNetExtensions: relationship attributes, and reading and writing relationships by reflection over the connection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite.Net;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>An ignored column for sqlite-net; the extensions load and store it.</summary>
    public abstract class RelationshipAttribute : SQLite.Net.Attributes.IgnoreAttribute
    {
        protected RelationshipAttribute(string foreignKey, string inverseForeignKey, string inverseProperty)
        {
            ForeignKey = foreignKey;
            InverseForeignKey = inverseForeignKey;
            InverseProperty = inverseProperty;
        }

        /// <summary>
        /// The library's RelationshipAttribute also has a ReadOnly property for relationships it
        /// should not write; this one has no such property, so every relationship is always both
        /// read and written.
        /// </summary>
        public string ForeignKey { get; }
        public string InverseForeignKey { get; }
        public string InverseProperty { get; }
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>The key is this class's property marked [ForeignKey(typeof(target))].</summary>
    public class ManyToOneAttribute : RelationshipAttribute
    {
        public ManyToOneAttribute(string foreignKey = null, string inverseProperty = null) : base(foreignKey, null, inverseProperty)
        {
        }
    }

    /// <summary>The key is this class's property marked [ForeignKey(typeof(target))].</summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
        public OneToOneAttribute(string foreignKey = null, string inverseProperty = null) : base(foreignKey, null, inverseProperty)
        {
        }
    }

    /// <summary>A List of children whose property marked [ForeignKey(typeof(this class))] holds this key.</summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
        public OneToManyAttribute(string inverseForeignKey = null, string inverseProperty = null) : base(null, inverseForeignKey, inverseProperty)
        {
        }
    }

    /// <summary>
    /// ForeignKeyAttribute derives from plain Attribute here, so sqlite-net creates no index on the
    /// key column; the library's ForeignKeyAttribute derives from IndexedAttribute, which does
    /// index it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    /// <summary>One relationship property: for OneToMany the key and inverse are on the child type.</summary>
    internal sealed class Relationship
    {
        private static readonly ConcurrentDictionary<Type, Relationship[]> Cache = new ConcurrentDictionary<Type, Relationship[]>();

        public PropertyInfo Property;
        public RelationshipAttribute Attribute;
        public Type Target;
        public bool ToMany;
        public PropertyInfo ForeignKey;
        public PropertyInfo Inverse;

        public bool Has(CascadeOperation operation) => (Attribute.CascadeOperations & operation) != 0;

        public static Relationship[] Of(Type type) => Cache.GetOrAdd(type, t => t.GetProperties()
            .Select(p => (p, a: p.GetCustomAttribute<RelationshipAttribute>(true)))
            .Where(x => x.a != null)
            .Select(x => Create(t, x.p, x.a))
            .ToArray());

        private static Relationship Create(Type owner, PropertyInfo property, RelationshipAttribute attribute)
        {
            var many = attribute is OneToManyAttribute;
            var target = many ? property.PropertyType.GetGenericArguments().Single() : property.PropertyType;
            var keyOwner = many ? target : owner;
            var keyName = many ? attribute.InverseForeignKey : attribute.ForeignKey;
            var foreignKey = keyName != null ? keyOwner.GetProperty(keyName)
                : keyOwner.GetProperties().SingleOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == (many ? owner : target));
            if (foreignKey == null)
                throw new InvalidOperationException($"No foreign key for {owner.Name}.{property.Name}");
            var inverse = !many ? null : attribute.InverseProperty != null ? target.GetProperty(attribute.InverseProperty)
                : target.GetProperties().Where(p => p.PropertyType == owner && p.GetCustomAttribute<ManyToOneAttribute>() != null)
                    .ToArray() is var back && back.Length == 1 ? back[0] : null;
            return new Relationship { Property = property, Attribute = attribute, Target = target, ToMany = many, ForeignKey = foreignKey, Inverse = inverse };
        }
    }

    /// <summary>
    /// Loads every relationship of the root objects; with recursive it goes on below the CascadeRead
    /// relationships, loading the CascadeRead relationships of those objects, each row becoming one object.
    /// </summary>
    public static class ReadOperations
    {
        /// <summary>Throws InvalidOperationException when no row has the key.</summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var elements = filter == null ? query.ToList() : query.Where(filter).ToList();
            foreach (var element in elements)
                conn.GetChildren(element, recursive);
            return elements;
        }

        private static void GetChildren(this SQLiteConnection conn, object element, bool recursive)
        {
            var cache = new Dictionary<(Type, object), object> { [(element.GetType(), Key(conn, element))] = element };
            Load(conn, element, recursive, true, cache);
        }

        internal static object Key(SQLiteConnection conn, object element) => conn.GetMapping(element.GetType()).PK.GetValue(element);

        private static void Load(SQLiteConnection conn, object element, bool recursive, bool all, Dictionary<(Type, object), object> cache)
        {
            foreach (var relationship in Relationship.Of(element.GetType()).Where(r => all || r.Has(CascadeOperation.CascadeRead)))
            {
                var mapping = conn.GetMapping(relationship.Target);
                var deeper = recursive && relationship.Has(CascadeOperation.CascadeRead);
                var loaded = new List<object>();
                if (relationship.ToMany)
                {
                    var column = mapping.FindColumnWithPropertyName(relationship.ForeignKey.Name).Name;
                    // Always builds a List<T> of the target type, so a OneToMany property must be
                    // a List here; the library also fills array properties.
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(relationship.Target));
                    foreach (var row in conn.Query(mapping, $"select * from \"{mapping.TableName}\" where \"{column}\" = ?", Key(conn, element)))
                    {
                        var child = Cached(conn, row, deeper, loaded, cache);
                        relationship.Inverse?.SetValue(child, element);
                        list.Add(child);
                    }
                    relationship.Property.SetValue(element, list);
                }
                else
                {
                    var key = relationship.ForeignKey.GetValue(element);
                    var target = key == null ? null : cache.TryGetValue((relationship.Target, key), out var hit) ? hit
                        : conn.Find(key, mapping) is object row ? Cached(conn, row, deeper, loaded, cache) : null;
                    relationship.Property.SetValue(element, target);
                }
                foreach (var child in loaded)
                    Load(conn, child, recursive, false, cache);
            }
        }

        /// <summary>The object already loaded for this row if any; else the row, noted to be loaded further when deeper.</summary>
        private static object Cached(SQLiteConnection conn, object row, bool deeper, List<object> loaded, Dictionary<(Type, object), object> cache)
        {
            var id = (row.GetType(), Key(conn, row));
            if (cache.TryGetValue(id, out var known))
                return known;
            cache[id] = row;
            if (deeper)
                loaded.Add(row);
            return row;
        }
    }

    /// <summary>Writes relationships: keys from navigation properties, cascaded inserts and deletes.</summary>
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts the element and the objects of its CascadeInsert relationships (with recursive,
        /// theirs too; an object with a key is inserted or replaced), then stores its relationships.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            conn.Insert(element);
            InsertChildren(conn, element, recursive, new HashSet<object>(ReferenceEqualityComparer.Instance) { element });
        }

        private static void InsertChildren(SQLiteConnection conn, object element, bool recursive, HashSet<object> done)
        {
            foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.Has(CascadeOperation.CascadeInsert)))
            {
                foreach (var child in Objects(relationship, element).Where(done.Add))
                {
                    if (relationship.ToMany)
                    {
                        relationship.ForeignKey.SetValue(child, ReadOperations.Key(conn, element));
                        relationship.Inverse?.SetValue(child, element);
                    }
                    if (Equals(ReadOperations.Key(conn, child), KeyDefault(conn, child)))
                        conn.Insert(child);
                    else
                        conn.InsertOrReplace(child);
                    if (recursive)
                        InsertChildren(conn, child, true, done);
                }
            }
            conn.UpdateWithChildren(element);
        }

        /// <summary>
        /// Sets each ManyToOne/OneToOne key from its navigation property (none gives the default),
        /// updates the row, then points the rows of each loaded OneToMany list at it and unlinks the
        /// other rows that pointed at it. Child columns other than the key are not written.
        /// </summary>
        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
        {
            var relationships = Relationship.Of(element.GetType());
            foreach (var relationship in relationships.Where(r => !r.ToMany))
            {
                var target = relationship.Property.GetValue(element);
                relationship.ForeignKey.SetValue(element, target == null ? Default(relationship.ForeignKey.PropertyType) : ReadOperations.Key(conn, target));
            }
            conn.Update(element);
            foreach (var relationship in relationships.Where(r => r.ToMany && r.Property.GetValue(element) != null))
            {
                var mapping = conn.GetMapping(relationship.Target);
                var column = mapping.FindColumnWithPropertyName(relationship.ForeignKey.Name).Name;
                var key = ReadOperations.Key(conn, element);
                var children = Objects(relationship, element).ToList();
                var ids = children.Select(c => ReadOperations.Key(conn, c)).ToList();
                var marks = string.Join(",", ids.Select(_ => "?"));
                var update = $"update \"{mapping.TableName}\" set \"{column}\" = ? where ";
                conn.Execute(update + $"\"{column}\" = ?" + (ids.Count == 0 ? "" : $" and \"{mapping.PK.Name}\" not in ({marks})"),
                    new[] { Default(relationship.ForeignKey.PropertyType), key }.Concat(ids).ToArray());
                if (ids.Count > 0)
                    conn.Execute(update + $"\"{mapping.PK.Name}\" in ({marks})", new[] { key }.Concat(ids).ToArray());
                foreach (var child in children)
                    relationship.ForeignKey.SetValue(child, key);
            }
        }

        /// <summary>With recursive, first deletes the loaded objects of its CascadeDelete relationships, recursively.</summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
                DeleteRecursive(conn, element, new HashSet<object>(ReferenceEqualityComparer.Instance));
            else
                conn.Delete(element);
        }

        private static void DeleteRecursive(SQLiteConnection conn, object element, HashSet<object> done)
        {
            if (!done.Add(element))
                return;
            foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.Has(CascadeOperation.CascadeDelete)))
                foreach (var child in Objects(relationship, element).ToList())
                    DeleteRecursive(conn, child, done);
            conn.Delete(element);
        }

        private static IEnumerable<object> Objects(Relationship relationship, object element)
        {
            var value = relationship.Property.GetValue(element);
            return value == null ? Enumerable.Empty<object>() : relationship.ToMany ? ((IEnumerable)value).Cast<object>() : new[] { value };
        }

        private static object Default(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        private static object KeyDefault(SQLiteConnection conn, object element) => Default(conn.GetMapping(element.GetType()).PK.ColumnType);
    }
}
