/*
 * XML shape of a flight list search reply: the result holds the listed flights, a success flag and
 * a flag telling whether more flights remain to fetch.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    public class GetFlightListSearchResponse
    {
        [XmlElement(ElementName = "GetFlightListSearchResult", Namespace = "http://brarafen.com/")]
        public GetFlightListSearchResult GetFlightListSearchResult { get; set; }
    }

    /// <summary>
    /// Items are read from FlightListItem elements inside an Items wrapper element, and the status
    /// from a Response element.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://brarafen.com/")]
    public class GetFlightListSearchResult
    {

        /// <remarks/>
        [XmlArrayItem("FlightListItem", IsNullable = false)]
        public List<FlightListItem> Items { get; set; }

        /// <remarks/>
        public Responce Response { get; set; }

        /// <remarks/>
        public bool MoreFlightsToGet { get; set; }
    }

    /// <summary>
    /// A call's status. Its element name comes from each property that uses it.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://brarafen.com/")]
    public class Responce
    {
        public bool Succeed { get; set; }
    }
}
