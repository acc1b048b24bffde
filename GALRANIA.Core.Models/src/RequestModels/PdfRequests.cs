using System;
using System.Collections.Generic;

namespace GALRANIA.Core.Models.RequestModels
{
    public class GetPDF_LogstringRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
    }

    public class GetPDF_MessagesRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
    }

    public class GetPDF_WXRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
    }

    public class GetPDF_ShortATCRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
    }

    /// <summary>
    /// documentIdentifier is "WeatherChart&amp;&lt;flight id&gt;&amp;&lt;chart kind&gt;".
    /// </summary>
    public class GetFlightDocumentRequest : AuthentifiedRequest
    {
        public string documentIdentifier { get; set; }
    }

    /// <summary>
    /// Each flag adds its section to the package.
    /// </summary>
    public class GetPDF_FullPackageRequest : AuthentifiedRequest
    {
        public int FlightID { get; set; }
        public bool ATC { get; set; }
        public bool Charts { get; set; }
        public bool FlightLog { get; set; }
        public bool Messages { get; set; }
        public bool Notams { get; set; }
        public bool Uploaded { get; set; }
        public bool WX { get; set; }
    }

    /// <summary>
    /// ICAOList goes out as one string element per code; ValidTime keeps the device's offset.
    /// </summary>
    public class GetAirportNotamsRequest : AuthentifiedRequest
    {
        public List<string> ICAOList { get; set; }
        public DateTime ValidTime { get; set; }
        public bool Filtered { get; set; }
    }
}
