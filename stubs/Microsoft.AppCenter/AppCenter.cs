// Stand-in for Microsoft.AppCenter (Analytics, Crashes): writes what would be sent to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // Works without AppCenter.Start; the real SDK ignores events until it has been
            // started.
            Console.Error.WriteLine($"[AppCenter] event: {name}{Format(properties)}");
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            return properties == null || properties.Count == 0 ? string.Empty : " (" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + ")";
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine($"[AppCenter] error: {exception?.GetType().Name}: {exception?.Message}{Analytics.Analytics.Format(properties)}");
        }
    }
}
