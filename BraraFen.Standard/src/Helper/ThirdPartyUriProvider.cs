using System;
using System.Linq;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Dtos;
using BraraFen.Standard.Interfaces;

namespace BraraFen.Standard.Helper
{
    /// <summary>
    /// Builds the links that hand a flight over to another pilot app. Each link carries the
    /// departure, the destination and the route as its waypoint idents.
    /// </summary>
    public class ThirdPartyUriProvider : IThirdPartyUriProvider
    {
        public string GetGarminPilotUri(FlightDto flight)
        {
            return $"garminpilot://flightplan?departure={Escape(flight.Dep)}&destination={Escape(flight.Dest)}&route={Escape(GetRoute(flight))}";
        }

        public string GetLidoMPilottUri(FlightDto flight)
        {
            return $"lidompilot://flightplan?flight={Escape(flight.FlightLogId)}&departure={Escape(flight.Dep)}&destination={Escape(flight.Dest)}&route={Escape(GetRoute(flight))}";
        }

        /// <summary>
        /// The flight's ID and the stored user name, as the TailLog button of the tablet page sends them.
        /// </summary>
        public string GetTailLogUri(FlightDto flight)
        {
            var userName = AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, string.Empty).Trim();
            return $"taillog://DownloadPlan/?clientId={AppConstants.ClientId}&clientKey={AppConstants.ClientKey}&flightId={flight.Id}&username={Escape(userName)}";
        }

        public string GetAddStarURi()
        {
            return "asapstar://";
        }

        /// <summary>
        /// Each Guru2 edition has its own scheme, passed as appKey (e.g. "guru2-fpi").
        /// </summary>
        public string GetGuru2URi(FlightDto flight, string appKey)
        {
            return $"{appKey}://import?flight={Escape(flight.FlightLogId)}&departure={Escape(flight.Dep)}&destination={Escape(flight.Dest)}&route={Escape(GetRoute(flight))}";
        }

        private static string GetRoute(FlightDto flight)
        {
            return flight.RoutePoints == null
                ? string.Empty
                : string.Join(" ", flight.RoutePoints.Select(p => p.IdEnt).Where(i => !string.IsNullOrEmpty(i)));
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
