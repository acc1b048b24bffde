using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    /// <summary>
    /// One flight of the flight list reply. Times are UTC ("Z").
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class FlightListItem
    {
        public int ID { get; set; }
        public int FPLID { get; set; }
        public string FlightlogID { get; set; }
        public string Gufi { get; set; }
        public string DEP { get; set; }
        public string DEST { get; set; }
        public string Alt1 { get; set; }
        public string Alt2 { get; set; }
        public string TOA { get; set; }
        public string ACFTAIL { get; set; }
        public string ATCID { get; set; }
        public string ATCCtot { get; set; }
        public DateTime STD { get; set; }
        public DateTime STA { get; set; }
        public DateTime LastEdit { get; set; }
        public string DepAirportFull { get; set; }
        public string DestAirportFull { get; set; }
        public List<Crew> Crew { get; set; }
    }

    /// <summary>
    /// CrewType holds a CrewType enum name, e.g. "CommanderPilot".
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class Crew
    {
        public string Id { get; set; }
        public string CrewType { get; set; }
        public string CrewName { get; set; }
        public string Initials { get; set; }
        public string Gsm { get; set; }
    }

    /// <summary>
    /// The ATC flight plan fields of a flight; the names match the Atc entity's when case is
    /// ignored, so AutoMapper fills it by name.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class ATCData
    {
        public string ATCID { get; set; }
        public string ATCTOA { get; set; }
        public string ATCRULE { get; set; }
        public string ATCTYPE { get; set; }
        public string ATCNUM { get; set; }
        public string ATCWAKE { get; set; }
        public string ATCEQUI { get; set; }
        public string ATCSSR { get; set; }
        public string ATCDEP { get; set; }
        public string ATCTIME { get; set; }
        public string ATCSPEED { get; set; }
        public string ATCFL { get; set; }
        public string ATCROUTE { get; set; }
        public string ATCDEST { get; set; }
        public string ATCEET { get; set; }
        public string ATCALT1 { get; set; }
        public string ATCALT2 { get; set; }
        public string ATCINFO { get; set; }
        public string ATCENDU { get; set; }
        public string ATCPERS { get; set; }
        public string ATCRADI { get; set; }
        public string ATCSURV { get; set; }
        public string ATCJACK { get; set; }
        public string ATCDING { get; set; }
        public string ATCCAP { get; set; }
        public string ATCCOVER { get; set; }
        public string ATCCOLO { get; set; }
        public string ATCACCO { get; set; }
        public string ATCREM { get; set; }
        public string ATCPIC { get; set; }
        public string ATCCTOT { get; set; }
    }

    /// <summary>
    /// The ATC data as the flight view shows it (ATCEET is "HHMM").
    /// </summary>
    public class ATC : ATCData
    {
    }

    public class NotamModel
    {
        public string Number { get; set; }
        public string Text { get; set; }
        public int FromLevel { get; set; }
        public int ToLevel { get; set; }

        /// <summary>
        /// The heading of a NOTAM: its number and its lower/upper limits in flight levels.
        /// </summary>
        public string Title => $"{Number} {FromLevel:000}/{ToLevel:000}";
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetFlightDocumentResponseGetFlightDocumentResultMeta
    {
        public string Title { get; set; }
    }
}
