// Stand-in for the Realm package: an object store kept in memory and saved as JSON to a file in the
// device's data folder (the Xamarin.Essentials stand-in's FileSystem.AppDataDirectory), upserting by [PrimaryKey].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Realms
{
    public class Migration
    {
    }

    public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

    public class RealmConfiguration
    {
        public RealmConfiguration()
        {
            DatabasePath = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "default.realm");
        }

        internal string DatabasePath { get; }
        public ulong SchemaVersion { get; set; }
        public MigrationCallbackDelegate MigrationCallback { get; set; }
        public bool ShouldDeleteIfMigrationNeeded { get; set; }
    }

    public class Transaction : IDisposable
    {
        private readonly Realm _realm;
        private Dictionary<string, List<Realm.Row>> _snapshot;

        internal Transaction(Realm realm, Dictionary<string, List<Realm.Row>> snapshot)
        {
            _realm = realm;
            _snapshot = snapshot;
        }

        public void Commit()
        {
            _snapshot = null;
            _realm.EndWrite(null);
        }

        public void Dispose()
        {
            // Not committed: the tables go back to what they were at BeginWrite.
            if (_snapshot != null)
                _realm.EndWrite(_snapshot);
            _snapshot = null;
        }
    }

    public class Realm : IDisposable
    {
        internal class Row
        {
            public string Key;
            public JObject Value;
        }

        private class Store
        {
            public ulong SchemaVersion;
            public Dictionary<string, List<Row>> Tables = new Dictionary<string, List<Row>>();
        }

        private static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new StoredMembersResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None
        });

        private readonly string _path;
        private readonly Store _store;
        private int _writeDepth;

        private Realm(RealmConfiguration config)
        {
            _path = config.DatabasePath;
            lock (Stores)
            {
                if (!Stores.TryGetValue(_path, out _store))
                {
                    _store = File.Exists(_path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Store { SchemaVersion = config.SchemaVersion };
                    Stores[_path] = _store;
                }

                // Any difference in schema version is handled here, even when the stored version
                // is higher, which Realm rejects. With ShouldDeleteIfMigrationNeeded only the
                // tables are cleared, not the file, and the callback gets an empty Migration that
                // gives no access to the old or new data.
                if (_store.SchemaVersion != config.SchemaVersion)
                {
                    if (config.ShouldDeleteIfMigrationNeeded)
                        _store.Tables.Clear();
                    else
                        config.MigrationCallback?.Invoke(new Migration(), _store.SchemaVersion);
                    _store.SchemaVersion = config.SchemaVersion;
                    Save();
                }
            }
        }

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            return new Realm(config ?? new RealmConfiguration());
        }

        public static Task<Realm> GetInstanceAsync(RealmConfiguration config = null)
        {
            return Task.FromResult(GetInstance(config));
        }

        public Transaction BeginWrite()
        {
            lock (_store)
            {
                // Nested writes are allowed and counted here, while Realm throws when a write
                // transaction is already open. Each commit saves the file, including an inner one.
                _writeDepth++;
                return new Transaction(this, _store.Tables.ToDictionary(t => t.Key, t => t.Value.ToList()));
            }
        }

        internal void EndWrite(Dictionary<string, List<Row>> rollback)
        {
            lock (_store)
            {
                _writeDepth--;
                if (rollback != null)
                    _store.Tables = rollback;
                else
                    Save();
            }
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        /// <summary>Stores a copy; with update, a row with the same primary key is replaced.</summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            // Realm throws when Add runs outside a write transaction and gives
            // RealmDuplicatePrimaryKeyValueException for a duplicate key. Here Add works anywhere,
            // saves at once outside a write, throws InvalidOperationException for a duplicate, and
            // returns the same unmanaged object, whose later changes never reach the store.
            var key = KeyOf(obj);
            lock (_store)
            {
                var rows = Table(obj.GetType());
                var index = key == null ? -1 : rows.FindIndex(r => r.Key == key);
                var row = new Row { Key = key, Value = JObject.FromObject(obj, Serializer) };
                if (index < 0)
                    rows.Add(row);
                else if (update)
                    rows[index] = row;
                else
                    throw new InvalidOperationException($"A {obj.GetType().Name} with primary key {key} is already stored.");
                SaveOutsideWrite();
            }

            return obj;
        }

        /// <summary>Copies of the stored objects; changing them does not change the store.</summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (_store)
            {
                return Table(typeof(T)).Select(r => r.Value.ToObject<T>(Serializer)).ToList().AsQueryable();
            }
        }

        public T Find<T>(object primaryKey) where T : RealmObject
        {
            // For a type without [PrimaryKey], rows have a null key, so any non-null primaryKey
            // finds nothing; Realm throws for such a type.
            var key = Convert.ToString(primaryKey, CultureInfo.InvariantCulture);
            lock (_store)
            {
                return Table(typeof(T)).Where(r => r.Key == key).Select(r => r.Value.ToObject<T>(Serializer)).FirstOrDefault();
            }
        }

        /// <summary>Removes the stored row with the object's primary key, or (no key) the row equal to it.</summary>
        public void Remove(RealmObjectBase obj)
        {
            var key = KeyOf(obj);
            lock (_store)
            {
                var rows = Table(obj.GetType());
                var json = key == null ? JObject.FromObject(obj, Serializer).ToString(Formatting.None) : null;
                var index = rows.FindIndex(r => key != null ? r.Key == key : r.Value.ToString(Formatting.None) == json);
                if (index >= 0)
                    rows.RemoveAt(index);
                SaveOutsideWrite();
            }
        }

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (_store)
            {
                Table(typeof(T)).Clear();
                SaveOutsideWrite();
            }
        }

        /// <summary>
        /// Does nothing, so the instance stays usable afterwards, unlike a disposed Realm.
        /// </summary>
        public void Dispose()
        {
        }

        private List<Row> Table(Type type)
        {
            if (!_store.Tables.TryGetValue(type.FullName, out var rows))
                _store.Tables[type.FullName] = rows = new List<Row>();
            return rows;
        }

        private static string KeyOf(object obj)
        {
            var pk = RealmObjectBase.PrimaryKeyOf(obj.GetType());
            return pk == null ? null : Convert.ToString(pk.GetValue(obj), CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private void SaveOutsideWrite()
        {
            if (_writeDepth == 0)
                Save();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(_store));
        }

        /// <summary>Stores public settable properties and fields, plus getter-only lists; skips [Ignored] and computed members.</summary>
        private class StoredMembersResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return base.GetSerializableMembers(objectType)
                    .Where(m => m.DeclaringType != typeof(RealmObjectBase) && m.GetCustomAttribute<IgnoredAttribute>() == null)
                    .Where(m => !(m is PropertyInfo p) || p.CanWrite && p.GetSetMethod() != null || typeof(System.Collections.IList).IsAssignableFrom(p.PropertyType) || p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>))
                    .ToList();
            }
        }
    }
}
