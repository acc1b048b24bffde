namespace GALRANIA.Core.Services.Keys
{
    /// <summary>
    /// Service endpoints and the app's identity at the endpoint resolver. The URLs point at the
    /// local back end.
    /// </summary>
    public static class ServiceConstants
    {
        /// <summary>
        /// Endpoint resolver; its reply gives the briefing service URL.
        /// </summary>
        public static string SoapUrl = "http://127.0.0.1:5080/resolver";

        /// <summary>
        /// Briefing service used in test mode instead of the resolved one.
        /// </summary>
        public static string TestBaseUrl = "http://127.0.0.1:5080/testapi";

        /// <summary>
        /// Flight-plan filing service (delay, cancel, filing state).
        /// </summary>
        public static string FilingServiceUrl = "http://127.0.0.1:5080/filing";

        public static string ApiKey = "BRF-7F3A-2C91-CREW";
        public static string AppName = "BraraFen";
        public static string AppVersion = "1.0";
    }
}
