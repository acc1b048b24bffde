/*
 * Read-side copy of a stored Flight, built by DalProfile's Flight map and returned by
 * IFlightRepository.GetFilghtDb. AutoMapper fills each property from the Flight member of the same
 * name, and a property with no match stays at its default. When a caller maps the DTO back and
 * saves it, that default replaces the stored value. Scalar fields come first, then the nested
 * briefing data.
 */
namespace GALRANIA.Core.Dtos
{
    using System;
    using System.Collections.Generic;

    using GALRANIA.Core.Entities;

    /// <summary>
    /// A stored flight as the repository returns it. It carries every stored member of Flight,
    /// because callers map it back to a Flight and save that over the stored row. Route points,
    /// crew and ATC data come as DTOs; the other nested values keep their entity types.
    /// </summary>
    public class StoredFlightDto
    {
        /// <summary>
        /// The stored flight's id, the same value GetFilghtDb takes and RoutePointDal writes into
        /// each point's FlightId.
        /// </summary>
        public int Id { get; set; }
        public string FilingStatus { get; set; }
        public string Gufi { get; set; }
        /// <summary>
        /// Times such as EOBT, Std, Sta and LastEditDate keep their offsets here; in DalProfile
        /// only the FlightListItem map converts its times to UTC.
        /// </summary>
        public DateTimeOffset EOBT { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsDelayed { get; set; }
        /// <summary>
        /// FlightLogId, Gufi and Fmdid are text identifiers separate from the numeric Id, which is
        /// the value the repository looks flights up by.
        /// </summary>
        public string FlightLogId { get; set; }
        public string PpsName { get; set; }
        public string AcfTail { get; set; }
        public string Dep { get; set; }
        public string Dest { get; set; }
        public string Alt1 { get; set; }
        public string Alt2 { get; set; }
        public DateTimeOffset Std { get; set; }
        /// <summary>
        /// Numeric fields default to zero, so a zero can mean a stored zero or a member that was
        /// never filled.
        /// </summary>
        public int Pax { get; set; }
        public double Fuel { get; set; }
        public int Load { get; set; }
        public string ValidHrs { get; set; }
        public int MinFl { get; set; }
        public int MaxFl { get; set; }
        public string EropsAltApts { get; set; }
        public List<string> AdequateApt { get; set; }
        public List<string> Fir { get; set; }
        public List<string> AltApts { get; set; }
        public string Toa { get; set; }
        public string Fmdid { get; set; }
        public string DestStdAlt { get; set; }
        /// <summary>
        /// The fuel and time pairs are kept as strings exactly as stored, so any arithmetic on them
        /// needs parsing first.
        /// </summary>
        public string FuelComp { get; set; }
        public string TimeComp { get; set; }
        public string FuelCont { get; set; }
        public string TimeCont { get; set; }
        public string PctCont { get; set; }
        public string Fuelmin { get; set; }
        public string TimeMin { get; set; }
        public string FuelTaxi { get; set; }
        public string TimeTaxi { get; set; }
        public string FuelExtra { get; set; }
        public string TimeExtra { get; set; }
        public string FuelLdg { get; set; }
        public string TimeLdg { get; set; }
        public string Zfm { get; set; }
        public string Gcd { get; set; }
        public string Esad { get; set; }
        public string Gl { get; set; }
        public string FuelBias { get; set; }
        public DateTimeOffset Sta { get; set; }
        public int SchbLockTime { get; set; }
        public string Disp { get; set; }
        public DateTimeOffset LastEditDate { get; set; }
        public string FuelMinto { get; set; }
        public string TimeMinto { get; set; }
        public string Aramp { get; set; }
        public string TimeAct { get; set; }
        public string FuelAct { get; set; }
        public string DestEra { get; set; }
        public string TrafficLoad { get; set; }
        public string WeightUnit { get; set; }
        public string WindComponent { get; set; }
        public string CustomerDataPps { get; set; }
        public string CustomerDataScheduled { get; set; }
        public int Fl { get; set; }
        public string DepImportant { get; set; }
        public string DestImportant { get; set; }
        public string Alt1Important { get; set; }
        public string Alt2Important { get; set; }
        public int RouteDistNm { get; set; }
        public string RouteName { get; set; }
        public string RouteType { get; set; }
        public int EmptyWeight { get; set; }
        public int TotalDistance { get; set; }
        public int AltDist { get; set; }
        public int DestTime { get; set; }
        public int AltTime { get; set; }
        public int AltFuel { get; set; }
        public int HoldTime { get; set; }
        public int ReserveTime { get; set; }
        public int Cargo { get; set; }
        public double ActTow { get; set; }
        public double TripFuel { get; set; }
        public double HoldFuel { get; set; }
        public double Elw { get; set; }
        public string FuelPolicy { get; set; }
        public int Alt2Time { get; set; }
        public int Alt2Fuel { get; set; }
        public double MaxTom { get; set; }
        public double MaxLm { get; set; }
        public double MaxZfm { get; set; }
        /// <summary>
        /// Weather observation and plan times are offsets like the schedule times and are copied
        /// without conversion.
        /// </summary>
        public DateTimeOffset WeatherObsTime { get; set; }
        public DateTimeOffset WeatherPlanTime { get; set; }
        public string Mfci { get; set; }
        public string CruiseProfile { get; set; }
        public int TempTopOfClimb { get; set; }
        public string Climb { get; set; }
        public string Descend { get; set; }
        public string FuelPl { get; set; }
        public string DescendWind { get; set; }
        public string ClimbProfile { get; set; }
        public string DescendProfile { get; set; }
        public string HoldProfile { get; set; }
        public string StepClimbProfile { get; set; }
        public string FuelContDef { get; set; }
        public string FuelAltDef { get; set; }
        public string AmexsyStatus { get; set; }
        public int AvgTrack { get; set; }
        /// <summary>
        /// METARs are held as text per airport, while TAFs and NOTAMs sit further down as Taf
        /// objects and Notam arrays.
        /// </summary>
        public string DepMetar { get; set; }
        public string DestMetar { get; set; }
        public string Alt1Metar { get; set; }
        public string Alt2Metar { get; set; }
        public string ToAlt { get; set; }
        public string DepIata { get; set; }
        public string DestIata { get; set; }
        public int FinalReserveMinutes { get; set; }
        public int FinalReserveFuel { get; set; }
        public int AddFuelMinutes { get; set; }
        public int AddFuel { get; set; }
        public string FlightSummary { get; set; }
        /// <summary>
        /// CreatedDate comes from the Flight like every other member; nothing sets it when the DTO
        /// is built.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; }
        public int CancelDelayAccess { get; set; }
        /// <summary>
        /// From Messages on, members carry nested briefing data; those typed with entity classes
        /// are taken over without a DTO layer, so they carry the entity types' members.
        /// </summary>
        public Message[] Messages { get; set; }
        public Taf DepTaf { get; set; }
        public Notam[] DepNotam { get; set; }
        public Taf DestTaf { get; set; }
        public Notam[] DestNotam { get; set; }
        public Taf Alt1Taf { get; set; }
        public Taf Alt2Taf { get; set; }
        public Notam[] Alt1Notam { get; set; }
        public Notam[] Alt2Notam { get; set; }
        public OverflightCost OverflightCost { get; set; }
        /// <summary>
        /// Filled through DalProfile's Atc-to-AtcDto map.
        /// </summary>
        public AtcDto AtcData { get; set; }
        public Notam[] AdequateNotam { get; set; }
        public Notam[] FirNotam { get; set; }
        public Notam[] AlternateNotam { get; set; }
        public string[] EnrouteAlternates { get; set; }
        /// <summary>
        /// Route points and crews are converted element by element through DalProfile's RoutePoint
        /// and Crew maps.
        /// </summary>
        public List<RoutePointDto> RoutePoints { get; set; }
        public List<CrewDto> Crews { get; set; }
        /// <summary>
        /// The alternate routes, unlike RoutePoints, stay RoutePoint entities.
        /// </summary>
        public RoutePoint[] Alt1Points { get; set; }
        public RoutePoint[] Alt2Points { get; set; }
        public string[] CustomerData { get; set; }
    }
}
