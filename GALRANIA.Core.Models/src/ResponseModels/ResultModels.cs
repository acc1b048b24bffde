using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.ResponseModels
{
    /// <summary>
    /// A PDF reply: the file's bytes, its name and the call's status.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_Result
    {
        public byte[] BArray { get; set; }
        public string FileName { get; set; }
        public Responce Responce { get; set; }
    }

    /// <summary>
    /// One flight in full. Besides the members the app reads itself, the fields are named as the
    /// Flight entity's, so AutoMapper copies them by name. Times are UTC ("Z").
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetFlightResult
    {
        public Responce Responce { get; set; }
        public int ID { get; set; }
        public string Gufi { get; set; }
        public string FlightLogId { get; set; }
        public string PpsName { get; set; }
        public string AcfTail { get; set; }
        public string Toa { get; set; }
        public string Dep { get; set; }
        public string Dest { get; set; }
        public string Alt1 { get; set; }
        public string Alt2 { get; set; }
        public string DepIata { get; set; }
        public string DestIata { get; set; }
        public DateTime STD { get; set; }
        public DateTime STA { get; set; }
        public DateTime LastEditDate { get; set; }
        public int Pax { get; set; }
        public double Fuel { get; set; }
        public double TripFuel { get; set; }
        public int Fl { get; set; }
        public string RouteName { get; set; }
        public int RouteDistNm { get; set; }
        public string WeightUnit { get; set; }
        public string DepMetar { get; set; }
        public string DestMetar { get; set; }
        public string FlightSummary { get; set; }
        public Crews Crews { get; set; }
        public RoutePoints RoutePoints { get; set; }
        public ATCData ATCData { get; set; }
        public AltAirports Airports { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class Crews
    {
        [XmlElement("Crew")]
        public List<Crew> Crew { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class RoutePoints
    {
        [XmlElement("RoutePoint")]
        public List<RoutePoint> RoutePoint { get; set; }
    }

    /// <summary>
    /// A waypoint: ACCDIST and DistRemaining in NM, ACCTIME in minutes as text.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class RoutePoint
    {
        public double LAT { get; set; }
        public double LON { get; set; }
        public string IDENT { get; set; }
        public string LegAWY { get; set; }
        public string LegName { get; set; }
        public int ACCDIST { get; set; }
        public int DistRemaining { get; set; }
        public string ACCTIME { get; set; }
    }

    /// <summary>
    /// The flight's airports by ICAO, used for names when an airport lookup fails.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class AltAirports
    {
        [XmlElement("AltAirport")]
        public List<AltAirport> AltAirport { get; set; } = new List<AltAirport>();
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class AltAirport
    {
        public string Icao { get; set; }
        public string Name { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class Airport
    {
        public string ICAO { get; set; }
        public string IATA { get; set; }
        public string Name { get; set; }
        public double LAT { get; set; }
        public double LON { get; set; }
        public string ELEV { get; set; }
        public string FIR { get; set; }
        public string VAR { get; set; }
        public string RunWL { get; set; }
        public string Metar { get; set; }
    }

    /// <summary>
    /// One airport with its weather: the current METAR and TAF.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetAirportResult : Airport
    {
        public TAFModel TAF { get; set; }
    }

    /// <summary>
    /// The item type of Runways; the app reads no runway data.
    /// </summary>
    public class Runway
    {
    }
}
