// Stand-in for the Realm package: object bases. Objects stay unmanaged (IsManaged is false); the store keeps copies.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Realms
{
    public abstract class RealmObjectBase : INotifyPropertyChanged
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> ListFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IsManaged is never assigned, so it always reads false, even for objects held in the
        /// store; in Realm, IsManaged becomes true once an object is added to a realm.
        /// </summary>
        public bool IsManaged { get; }

        protected RealmObjectBase()
        {
            // The weaver filled getter-only IList<T> properties of new objects; do the same here.
            foreach (var field in ListFields.GetOrAdd(GetType(), FindListFields))
            {
                if (field.GetValue(this) == null)
                    field.SetValue(this, Activator.CreateInstance(typeof(List<>).MakeGenericType(field.FieldType.GetGenericArguments())));
            }
        }

        private static FieldInfo[] FindListFields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(RealmObjectBase); t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (p.CanWrite || !p.PropertyType.IsGenericType || p.PropertyType.GetGenericTypeDefinition() != typeof(IList<>))
                        continue;
                    var field = t.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                        fields.Add(field);
                }
            }

            return fields.ToArray();
        }

        protected object GetValue(string propertyName)
        {
            return _values.TryGetValue(propertyName, out var value) ? value : null;
        }

        protected void SetValue(string propertyName, object value)
        {
            _values[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        protected void SetValueUnique(string propertyName, object value)
        {
            if (_values.ContainsKey(propertyName))
                throw new InvalidOperationException($"Primary key {propertyName} cannot be changed once set.");
            SetValue(propertyName, value);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal static PropertyInfo PrimaryKeyOf(Type type)
        {
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);
        }
    }

    public abstract class RealmObject : RealmObjectBase
    {
    }
}
