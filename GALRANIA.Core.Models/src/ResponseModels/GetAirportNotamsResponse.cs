/*
 * XML shape of an airport notice reply, nested from the outer response through the result to a
 * list of notices and a status element. Every element name and namespace is given explicitly, so
 * renaming a property does not change the XML it maps to. Each Notam holds the notice text,
 * validity dates, levels, codes and provider as delivered.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.ResponseModels
{
    /// <summary>
    /// Root attributes on these nested types only take effect when a type is serialized on its own
    /// as the document root.
    /// </summary>
    [XmlRoot(ElementName = "Notam", Namespace = "http://brarafen.com/")]
    public class Notam
    {

        [XmlElement(ElementName = "Number", Namespace = "http://brarafen.com/")]
        public string Number { get; set; }

        [XmlElement(ElementName = "Text", Namespace = "http://brarafen.com/")]
        public string Text { get; set; }

        /// <summary>
        /// Dates parse from xsd:dateTime text; a missing element leaves DateTime.MinValue.
        /// </summary>
        [XmlElement(ElementName = "FromDate", Namespace = "http://brarafen.com/")]
        public DateTime FromDate { get; set; }

        [XmlElement(ElementName = "ToDate", Namespace = "http://brarafen.com/")]
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Integer fields stay zero when their element is absent, so a real zero cannot be told
        /// apart from a missing value.
        /// </summary>
        [XmlElement(ElementName = "FromLevel", Namespace = "http://brarafen.com/")]
        public int FromLevel { get; set; }

        [XmlElement(ElementName = "ToLevel", Namespace = "http://brarafen.com/")]
        public int ToLevel { get; set; }

        [XmlElement(ElementName = "Fir", Namespace = "http://brarafen.com/")]
        public string Fir { get; set; }

        [XmlElement(ElementName = "QCode", Namespace = "http://brarafen.com/")]
        public string QCode { get; set; }

        [XmlElement(ElementName = "ECode", Namespace = "http://brarafen.com/")]
        public string ECode { get; set; }

        [XmlElement(ElementName = "ICAO", Namespace = "http://brarafen.com/")]
        public string ICAO { get; set; }

        [XmlElement(ElementName = "UniformAbbreviation", Namespace = "http://brarafen.com/")]
        public string UniformAbbreviation { get; set; }

        [XmlElement(ElementName = "Year", Namespace = "http://brarafen.com/")]
        public int Year { get; set; }

        [XmlElement(ElementName = "Provider", Namespace = "http://brarafen.com/")]
        public string Provider { get; set; }
    }

    [XmlRoot(ElementName = "Notams", Namespace = "http://brarafen.com/")]
    public class Notams
    {
        /// <summary>
        /// Repeated Notam elements sit directly under Notams with no extra wrapper, one list entry
        /// each.
        /// </summary>
        [XmlElement(ElementName = "Notam", Namespace = "http://brarafen.com/")]
        public List<Notam> Notam { get; set; }
    }

    [XmlRoot(ElementName = "GetAirportNotamsResult", Namespace = "http://brarafen.com/")]
    public class GetAirportNotamsResult
    {
        [XmlElement(ElementName = "Notams", Namespace = "http://brarafen.com/")]
        public Notams Notams { get; set; }
        /// <summary>
        /// Here the status is read from a Responce element, while the airport list result reads a
        /// Response element.
        /// </summary>
        [XmlElement(ElementName = "Responce", Namespace = "http://brarafen.com/")]
        public Responce Responce { get; set; }
    }

    /// <summary>
    /// This root element name is the one the service gives the notice reply.
    /// </summary>
    [XmlRoot(ElementName = "GetAirportNotamsResponse", Namespace = "http://brarafen.com/")]
    public class GetAirportNotamsResponse
    {
        [XmlElement(ElementName = "GetAirportNotamsResult", Namespace = "http://brarafen.com/")]
        public GetAirportNotamsResult GetAirportNotamsResult { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }

}
