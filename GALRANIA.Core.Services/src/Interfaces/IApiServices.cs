/*
 * Client contract for the flight-briefing backend. It covers session login and refresh, flight
 * search and detail, and retrieval of PDF packages, weather, NOTAMs and airport data. Most calls
 * accept an optional nullable CancellationToken. The generic calls let the caller choose a
 * response type, limited to BaseResponseModel.
 */
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.Base;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using System.Threading;
using System.Threading.Tasks;

namespace GALRANIA.Core.Services.Interfaces
{
    public interface IApiServices
    {
        Task Intialize();
        /// <summary>
        /// There are two login paths that both return LoginResponseEnvelope. This one accepts
        /// cancellation, while Login does not.
        /// </summary>
        Task<LoginResponseEnvelope> GetSessionIdAsync(string username, string password,
           CancellationToken? cancellationToken = null);
        Task<bool> CheckSessionAndRefreshIfRequired();
        Task<LoginResponseEnvelope> Login(string userName, string password);
        /// <summary>
        /// GetFlightList is the only call that takes the session id as an explicit argument.
        /// </summary>
        Task<FlightListSearchResponseRoot> GetFlightList(FlightSearchRequest request, string sessionId, CancellationToken? cancellationToken = null);
        Task<FlightResponseEnvelope> GetFlight(FlightRequest request, CancellationToken? cancellationToken = null);
        Task<LogsPdfEnvelope> GetPDF_Logstring(GetPDF_LogstringRequest request, CancellationToken? cancellationToken = null);
        Task<T> GetPDF_Messages<T>(GetPDF_MessagesRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetPDF_WX<T>(GetPDF_WXRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        /// <summary>
        /// GetPDF_NOTAMs takes the same request type as GetPDF_WX, and GetPDF_ATC takes the
        /// logstring request type.
        /// </summary>
        Task<T> GetPDF_NOTAMs<T>(GetPDF_WXRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetPDF_ATC<T>(GetPDF_LogstringRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetFlightDoc<T>(GetFlightDocumentRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetPDF_FullPackage<T>(GetPDF_FullPackageRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetAirport<T>(GetAirportRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetAirportList<T>(GetAirportListRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<T> GetAirportNOTAMS<T>(GetAirportNotamsRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel;
        Task<ShortATCPdfEnvelope> GetPDF_ShortATC(GetPDF_ShortATCRequest request, CancellationToken? cancellationToken = null);
    }
}
