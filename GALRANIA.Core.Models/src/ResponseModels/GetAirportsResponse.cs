/*
 * XML shape of an airport list reply: a body element holds the list response, whose result holds
 * an Airports element of repeated Airport entries and a Response status.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.ResponseModels
{
    [XmlRoot(ElementName = "Airports", Namespace = "http://brarafen.com/")]
    public class Airports
    {
        /// <summary>
        /// Each Airport element becomes one list entry.
        /// </summary>
        [XmlElement(ElementName = "Airport", Namespace = "http://brarafen.com/")]
        public List<Airport> Airport { get; set; }
    }

    /// <summary>
    /// AirportBody declares no root element of its own; it only names the GetAirportListResponse
    /// child it contains.
    /// </summary>
    public class AirportBody
    {
        [XmlElement(ElementName = "GetAirportListResponse", Namespace = "http://brarafen.com/")]
        public GetAirportListResponse GetAirportListResponse { get; set; }
    }

    [XmlRoot(ElementName = "GetAirportListResponse", Namespace = "http://brarafen.com/")]
    public class GetAirportListResponse
    {
        [XmlElement(ElementName = "GetAirportListResult", Namespace = "http://brarafen.com/")]
        public GetAirportListResult GetAirportListResult { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }

    [XmlRoot(ElementName = "GetAirportListResult", Namespace = "http://brarafen.com/")]
    public class GetAirportListResult
    {
        [XmlElement(ElementName = "Airports", Namespace = "http://brarafen.com/")]
        public Airports Airports { get; set; }
        /// <summary>
        /// Unlike the notice result, this status element is named Response.
        /// </summary>
        [XmlElement(ElementName = "Response", Namespace = "http://brarafen.com/")]
        public Responce Response { get; set; }
    }
}
