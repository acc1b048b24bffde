namespace GALRANIA.Core.Models
{
    /// <summary>
    /// ChangedAfter is a UTC time in the sortable "s" format.
    /// </summary>
    public class FlightSearchRequest : WebServiceAuthentifidRequestDataWrapper
    {
    }

    public class FlightRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
        public bool Messages { get; set; }
        public bool Metar { get; set; }
        public bool Notams { get; set; }
        public bool Taf { get; set; }
    }

    public class GetAirportRequest : AuthentifiedRequest
    {
        public string ICAO { get; set; }
    }

    /// <summary>
    /// ICAOList is one comma-joined string, e.g. "EGLL,LFPG".
    /// </summary>
    public class GetAirportListRequest : AuthentifiedRequest
    {
        public string ICAOList { get; set; }
    }
}
