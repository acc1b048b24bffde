using System;

namespace GALRANIA.Core.Common.Keys
{
    public static class CommonConstants
    {
        #region setting keys
        public const string UserNameKey = "UserName";
        public const string PasswordKey = "Password";
        public const string QuickLoginKey = "QuickLogin";
        public const string IsLoginedInKey = "IsLoginedIn";
        public const string CurrentSessionKey = "CurrentSession";
        public const string SessionReceivedKey = "SessionReceived";
        public const string FlightListRetrievedKey = "FlightListRetrieved";
        #endregion

        /// <summary>
        /// Realm schema version; a change drops the stored database.
        /// </summary>
        public const ulong RealmDataBaseVersion = 1;

        /// <summary>
        /// Used inside file names, so it holds no ':' or '/'.
        /// </summary>
        public const string DefaultDateTimeFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Briefing service endpoint until the endpoint resolver answers with the customer's own.
        /// </summary>
        public static string BaseUrl = "http://127.0.0.1:5080/api";

        public static string PartnerUserName = "partner";
        public static string PartnerPassword = "partner";

        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
    }
}
