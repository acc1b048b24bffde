/*
 * Root element for a single-airport reply, holding one GetAirportResult element in the service
 * namespace.
 */
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.ResponseModels
{
    [XmlRoot(ElementName = "GetAirportResponse", Namespace = "http://brarafen.com/")]
    public class GetAirportResponse
    {
        [XmlElement(ElementName = "GetAirportResult", Namespace = "http://brarafen.com/")]
        public GetAirportResult GetAirportResult { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }

}
