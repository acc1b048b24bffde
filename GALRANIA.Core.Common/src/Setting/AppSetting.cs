/*
 * Wraps Xamarin.Essentials Preferences behind IAppSetting, choosing the typed Get or Set overload
 * from the runtime type of the value passed. Types other than string, bool and DateTime are
 * rejected with an ArgumentException rather than stored.
 */
using System;
using Xamarin.Essentials;

namespace GALRANIA.Core.Common.Setting
{
    /// <summary>
    /// Typed settings kept in the platform preferences, so they survive a restart. Supports string,
    /// bool and DateTime (kept with its Kind), the types the app stores.
    /// </summary>
    public class AppSetting : IAppSetting
    {
        /// <summary>
        /// A shared instance for code outside dependency injection; the public constructor still
        /// allows others.
        /// </summary>
        public static AppSetting Instance { get; } = new AppSetting();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            object value;
            // The switch tests the runtime value, so a null string default matches no case and
            // goes to the default branch.
            switch (defaultValue)
            {
                case string s: value = Preferences.Get(key, s); break;
                case bool b: value = Preferences.Get(key, b); break;
                case DateTime dt: value = Preferences.Get(key, dt); break;
                default:
                    // A null default is only possible for string.
                    if (typeof(T) != typeof(string))
                        throw new ArgumentException($"Setting type {typeof(T).Name} is not supported.");
                    value = Preferences.Get(key, (string)null);
                    break;
            }

            // For a string key with a null default this returns null when the key is absent.
            return (T)value;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            switch (value)
            {
                case string s: Preferences.Set(key, s); break;
                case bool b: Preferences.Set(key, b); break;
                case DateTime dt: Preferences.Set(key, dt); break;
                // Storing null deletes the key, so a later read returns the caller's default.
                case null: Preferences.Remove(key); break;
                default: throw new ArgumentException($"Setting type {typeof(T).Name} is not supported.");
            }

            // Always true: every unsupported type throws instead of returning false.
            return true;
        }

        public bool Remove(string key)
        {
            // Reports whether the key was present before removal; removing an absent key returns
            // false.
            var existed = Preferences.ContainsKey(key);
            Preferences.Remove(key);
            return existed;
        }

        public void Clear()
        {
            Preferences.Clear();
        }

        public bool Contains(string key)
        {
            return Preferences.ContainsKey(key);
        }
    }
}
