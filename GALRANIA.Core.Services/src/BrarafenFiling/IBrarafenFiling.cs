/*
 * Declares the async calls for a flight-plan filing service, keyed by GUFI: cancel, delay, read
 * the delay limits, and fetch filing information for one flight or a batch. It also holds the
 * namespace roots and credential kinds that the request builders share.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;

namespace GALRANIA.Core.Services.BrarafenFiling
{
    public interface IBrarafenFiling
    {
        Task<bool> CancelFlightPlan(Guid gufi);
        Task<bool> DelayFlightPlan(Guid gufi, DateTime newEOBT);
        Task<DelayParameters> GetDelayParameters(Guid gufi);
        Task<bool> IsAuthenticated();
        Task<FlightPlanFilingInformation> RetrieveFlightPlanFilingInformation(Guid gufi);
        Task<IEnumerable<FlightPlanFilingInformation>> RetrieveFlightPlanFilingInformationForFlights(IEnumerable<Guid> flightIdentifications);
        void Login(string username, string password);
    }
    public static class NS
    {
        /// <summary>
        /// SoapAction builds action names and namespaces on BASE_NS, and SoapRequest places every
        /// credential header element in SECURITY.
        /// </summary>
        public const string BASE_NS = "http://www.selnotix.dk/";
        public const string SECURITY = "http://www.selnotix.dk/security";
    }

    public enum CredentialType
    {
        User = 1,
        Partner = 2,
    }
}
