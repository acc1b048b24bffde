// Stand-in for Xamarin.Essentials device features: Preferences and SecureStorage in files under the device's data folder
// (FileSystem.AppDataDirectory: BRARAFEN_DATA_DIR, else brarafen-device in the temp folder); Launcher/Share/Email print what they would open;
// Geolocation reads BRARAFEN_POSITION ("lat,lon"; no location when unset; "denied": location permission denied).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    public static class Preferences
    {
        private static readonly object Lock = new object();
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, v => v);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, v => DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value.ToString());
        // ToBinary keeps the DateTime's Kind.
        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        public static bool ContainsKey(string key)
        {
            lock (Lock)
                return Load().ContainsKey(key);
        }

        public static void Remove(string key)
        {
            lock (Lock)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        public static void Clear()
        {
            lock (Lock)
                Save(new Dictionary<string, string>());
        }

        private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (Lock)
            {
                if (!Load().TryGetValue(key, out var value) || value == null)
                    return defaultValue;
                try
                {
                    return parse(value);
                }
                catch (FormatException)
                {
                    // Stored under another type: like the platform store, answer the default.
                    return defaultValue;
                }
            }
        }

        private static void Write(string key, string value)
        {
            lock (Lock)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    public static class SecureStorage
    {
        private static readonly object Lock = new object();
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            lock (Lock)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        /// <summary>
        /// A null value is stored here and later read back as null, and a blank key is accepted;
        /// Xamarin.Essentials throws ArgumentNullException for either.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            lock (Lock)
            {
                var values = Read();
                values[key] = value;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }

            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }
    }

    public static class FileSystem
    {
        /// <summary>The device's data folder: BRARAFEN_DATA_DIR, else brarafen-device in the temp folder.</summary>
        public static string AppDataDirectory => Directory.CreateDirectory(Environment.GetEnvironmentVariable("BRARAFEN_DATA_DIR") is { Length: > 0 } folder
            ? folder : Path.Combine(Path.GetTempPath(), "brarafen-device")).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }

    public static class Launcher
    {
        /// <summary>Web links open in the browser; other schemes only when listed in BRARAFEN_INSTALLED_SCHEMES (comma separated).</summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            // An empty, unparsable or relative URI answers false here, whereas Xamarin.Essentials
            // builds a Uri from the string and throws on such input.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var parsed))
                return Task.FromResult(false);
            var installed = (Environment.GetEnvironmentVariable("BRARAFEN_INSTALLED_SCHEMES") ?? string.Empty)
                .Split(',').Select(s => s.Trim()).Concat(new[] { "http", "https" });
            return Task.FromResult(installed.Contains(parsed.Scheme, StringComparer.OrdinalIgnoreCase));
        }

        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[Launcher] open {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.ToString());
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[Share] {request.Title}: {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[Email] to {string.Join(";", message.To ?? new List<string>())}: {message.Subject}\n{message.Body}");
            return Task.CompletedTask;
        }
    }

    public enum GeolocationAccuracy
    {
        Medium
    }

    /// <summary>The desktop position is known at once, so accuracy and timeout change nothing.</summary>
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        internal static bool Denied => Environment.GetEnvironmentVariable("BRARAFEN_POSITION") == "denied";

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // The exception is thrown at the call rather than carried by the returned task. A
            // caller that awaits at once sees the same as with Xamarin.Essentials, but one that
            // keeps the task first does not.
            if (Denied)
                throw new PermissionException();
            var parts = (Environment.GetEnvironmentVariable("BRARAFEN_POSITION") ?? string.Empty).Split(',');
            Location location = null;
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                location = new Location(lat, lon);
            return Task.FromResult(location);
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        /// <summary>The desktop device grants location unless BRARAFEN_POSITION says "denied"; whether a position exists is up to BRARAFEN_POSITION.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Geolocation.Denied ? PermissionStatus.Denied : PermissionStatus.Granted);
        }
    }
}
