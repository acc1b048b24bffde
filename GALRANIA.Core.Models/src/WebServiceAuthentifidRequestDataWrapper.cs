using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    /// <summary>
    /// An Request allowing you to call webservice with an authentified user sessionid (A.P.I. style)
    /// </summary>
    [XmlInclude(typeof(FlightSearchRequest))]
    public class WebServiceAuthentifidRequestDataWrapper
    {
        public string SessionID { get; set; }
        public string ChangedAfter { get; set; }
    }
}
