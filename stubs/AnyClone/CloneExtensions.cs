// Stand-in for AnyClone: Clone() makes a deep copy of an object graph by copying every field.
// Shared references and cycles stay shared in the copy; event handlers and other delegates are
// not copied, so the copy starts with no subscribers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AnyClone
{
    public static class CloneExtensions
    {
        public static T Clone<T>(this T source)
        {
            return (T)Copy(source, new Dictionary<object, object>(ReferenceComparer.Instance));
        }

        private static object Copy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
                return null;
            var type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is Type || source is decimal
                || source is DateTime || source is DateTimeOffset || source is TimeSpan || source is Guid)
                return source;
            if (source is Delegate)
                return null;
            if (!type.IsValueType && copies.TryGetValue(source, out var done))
                return done;

            if (source is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                if (!type.GetElementType().IsPrimitive)
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                return arrayCopy;
            }

            // MemberwiseClone of a boxed struct or an object; reference fields are then replaced
            // by their copies.
            var copy = MemberwiseCloneMethod.Invoke(source, null);
            if (!type.IsValueType)
                copies[source] = copy;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsPrimitive || field.FieldType.IsEnum)
                        continue;
                    field.SetValue(copy, Copy(field.GetValue(source), copies));
                }
            }
            return copy;
        }

        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
