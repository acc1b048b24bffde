/*
 * Flight is a Realm-stored flight record: its auto-implemented properties hold scalar planning,
 * fuel, weather and schedule values, and its getter-only string lists hold airport and FIR codes.
 * The public fields (messages, TAFs, NOTAMs, route points, crews, ATC data and overflight cost)
 * are plain members rather than properties. DeepCopy builds a detached duplicate. It starts from a
 * shallow clone and then replaces only the ATC data, route point list and crew list with copies of
 * their own, so the other reference-typed fields stay shared between the original and the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRANIA.Core.Entities.Interfaces;
using Realms;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Flight derives from RealmObject, so its auto-implemented properties are persisted unless
    /// marked Ignored, and instances read from a realm are backed by the database.
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class Flight : RealmObject, IEntity
    {
        #region general

        /// <summary>
        /// As the Realm primary key, Id must be unique among stored flights, so code that adds
        /// flights has to assign distinct values.
        /// </summary>
        [PrimaryKey, Preserve]
        public int Id { get; set; }

        [Preserve]
        public string FilingStatus { get; set; }

        [Preserve]
        public string Gufi { get; set; }

        [Preserve]
        public DateTimeOffset EOBT { get; set; }

        /// <summary>
        /// IsCancelled and IsDelayed are separate flags, and nothing in this class keeps them
        /// exclusive, so both can be true at once.
        /// </summary>
        [Preserve]
        public bool IsCancelled { get; set; }

        [Preserve]
        public bool IsDelayed { get; set; }

        [Preserve]
        public string FlightLogId { get; set; }


        #endregion

        #region PpsData

        [Preserve]
        public string PpsName { get; set; }
        /// <summary>
        /// Messages is a public field, not a property, so Realm does not persist it; it exists only
        /// on the in-memory object, and DeepCopy leaves the array shared with the original.
        /// </summary>
        public Message[] Messages;

        #endregion

        #region BasicData

        [Preserve]
        public string AcfTail { get; set; }

        [Preserve]
        public string Dep { get; set; }

        [Preserve]
        public string Dest { get; set; }

        [Preserve]
        public string Alt1 { get; set; }

        [Preserve]
        public string Alt2 { get; set; }

        [Preserve]
        public DateTimeOffset Std { get; set; }

        [Preserve]
        public int Pax { get; set; }

        [Preserve]
        public double Fuel { get; set; }

        [Preserve]
        public int Load { get; set; }

        [Preserve]
        public string ValidHrs { get; set; }

        [Preserve]
        public int MinFl { get; set; }

        [Preserve]
        public int MaxFl { get; set; }

        [Preserve]
        public string EropsAltApts { get; set; }

        /// <summary>
        /// These list properties have only getters, so callers change their contents through Add
        /// and Remove rather than by assigning a new list.
        /// </summary>
        [Preserve]
        public IList<string> AdequateApt { get; }

        [Preserve]
        public IList<string> Fir { get; }

        [Preserve]
        public IList<string> AltApts { get; }

        [Preserve]
        public string Toa { get; set; }

        [Preserve]
        public string Fmdid { get; set; }

        [Preserve]
        public string DestStdAlt { get; set; }

        [Preserve]
        public string FuelComp { get; set; }

        [Preserve]
        public string TimeComp { get; set; }

        [Preserve]
        public string FuelCont { get; set; }

        [Preserve]
        public string TimeCont { get; set; }

        [Preserve]
        public string PctCont { get; set; }

        [Preserve]
        public string Fuelmin { get; set; }

        [Preserve]
        public string TimeMin { get; set; }

        [Preserve]
        public string FuelTaxi { get; set; }

        [Preserve]
        public string TimeTaxi { get; set; }

        [Preserve]
        public string FuelExtra { get; set; }

        [Preserve]
        public string TimeExtra { get; set; }

        [Preserve]
        public string FuelLdg { get; set; }

        [Preserve]
        public string TimeLdg { get; set; }

        [Preserve]
        public string Zfm { get; set; }

        [Preserve]
        public string Gcd { get; set; }

        [Preserve]
        public string Esad { get; set; }

        [Preserve]
        public string Gl { get; set; }

        [Preserve]
        public string FuelBias { get; set; }

        [Preserve]
        public DateTimeOffset Sta { get; set; }

        [Preserve]
        public int SchbLockTime { get; set; }

        [Preserve]
        public string Disp { get; set; }

        [Preserve]
        public DateTimeOffset LastEditDate { get; set; }

        [Preserve]
        public string FuelMinto { get; set; }

        [Preserve]
        public string TimeMinto { get; set; }

        [Preserve]
        public string Aramp { get; set; }

        [Preserve]
        public string TimeAct { get; set; }

        [Preserve]
        public string FuelAct { get; set; }

        [Preserve]
        public string DestEra { get; set; }

        [Preserve]
        public string TrafficLoad { get; set; }

        [Preserve]
        public string WeightUnit { get; set; }

        [Preserve]
        public string WindComponent { get; set; }

        [Preserve]
        public string CustomerDataPps { get; set; }

        [Preserve]
        public string CustomerDataScheduled { get; set; }

        [Preserve]
        public int Fl { get; set; }

        /// <summary>
        /// The TAF and NOTAM members in this region are fields, so they are kept only in memory
        /// alongside the persisted airport strings. After DeepCopy, the copy and the original point
        /// to the same instances.
        /// </summary>
        public Taf DepTaf;

        [Preserve]
        public string DepImportant { get; set; }

        public Notam[] DepNotam;

        public Taf DestTaf;

        [Preserve]
        public string DestImportant { get; set; }

        public Notam[] DestNotam;

        public Taf Alt1Taf;

        public Taf Alt2Taf;

        [Preserve]
        public string Alt1Important { get; set; }

        [Preserve]
        public string Alt2Important { get; set; }

        public Notam[] Alt1Notam;

        public Notam[] Alt2Notam;

        #endregion

        #region CompleteData

        [Preserve]
        public int RouteDistNm { get; set; }

        [Preserve]
        public string RouteName { get; set; }

        [Preserve]
        public string RouteType { get; set; }

        [Preserve]
        public int EmptyWeight { get; set; }

        [Preserve]
        public int TotalDistance { get; set; }

        [Preserve]
        public int AltDist { get; set; }

        [Preserve]
        public int DestTime { get; set; }

        [Preserve]
        public int AltTime { get; set; }

        [Preserve]
        public int AltFuel { get; set; }

        [Preserve]
        public int HoldTime { get; set; }

        [Preserve]
        public int ReserveTime { get; set; }

        [Preserve]
        public int Cargo { get; set; }

        [Preserve]
        public double ActTow { get; set; }

        [Preserve]
        public double TripFuel { get; set; }

        [Preserve]
        public double HoldFuel { get; set; }

        [Preserve]
        public double Elw { get; set; }

        [Preserve]
        public string FuelPolicy { get; set; }

        [Preserve]
        public int Alt2Time { get; set; }

        [Preserve]
        public int Alt2Fuel { get; set; }

        /// <summary>
        /// OverflightCost is a field that DeepCopy does not duplicate, so the copy refers to the
        /// same instance as the original.
        /// </summary>
        public OverflightCost OverflightCost;

        [Preserve]
        public double MaxTom { get; set; }

        [Preserve]
        public double MaxLm { get; set; }

        [Preserve]
        public double MaxZfm { get; set; }

        [Preserve]
        public DateTimeOffset WeatherObsTime { get; set; }

        [Preserve]
        public DateTimeOffset WeatherPlanTime { get; set; }

        [Preserve]
        public string Mfci { get; set; }

        [Preserve]
        public string CruiseProfile { get; set; }

        [Preserve]
        public int TempTopOfClimb { get; set; }

        [Preserve]
        public string Climb { get; set; }

        [Preserve]
        public string Descend { get; set; }

        [Preserve]
        public string FuelPl { get; set; }

        [Preserve]
        public string DescendWind { get; set; }

        [Preserve]
        public string ClimbProfile { get; set; }

        [Preserve]
        public string DescendProfile { get; set; }

        [Preserve]
        public string HoldProfile { get; set; }

        [Preserve]
        public string StepClimbProfile { get; set; }

        [Preserve]
        public string FuelContDef { get; set; }

        [Preserve]
        public string FuelAltDef { get; set; }

        [Preserve]
        public string AmexsyStatus { get; set; }

        [Preserve]
        public int AvgTrack { get; set; }

        [Preserve]
        public string DepMetar { get; set; }

        [Preserve]
        public string DestMetar { get; set; }

        [Preserve]
        public string Alt1Metar { get; set; }

        [Preserve]
        public string Alt2Metar { get; set; }

        [Preserve]
        public string ToAlt { get; set; }

        [Preserve]
        public string DepIata { get; set; }

        [Preserve]
        public string DestIata { get; set; }

        [Preserve]
        public int FinalReserveMinutes { get; set; }

        [Preserve]
        public int FinalReserveFuel { get; set; }

        [Preserve]
        public int AddFuelMinutes { get; set; }

        [Preserve]
        public int AddFuel { get; set; }

        [Preserve]
        public string FlightSummary { get; set; }

        #endregion

        #region AtcData

        /// <summary>
        /// Ignored keeps these two strings out of the database, so they must be set again after a
        /// flight is read back. MemberwiseClone still carries them into a copy.
        /// </summary>
        [Ignored]
        public string Airports4ShowDep { get; set; }

        [Ignored]
        public string Airports4ShowDst { get; set; }

        /// <summary>
        /// AtcData is the only single-object field that DeepCopy replaces with its own DeepCopy
        /// result.
        /// </summary>
        public Atc AtcData;

        #endregion

        #region CustomData

        [Preserve]
        public DateTimeOffset CreatedDate { get; set; }

        [Preserve]
        public int CancelDelayAccess { get; set; }

        #endregion

        /// <summary>
        /// These NOTAM and alternate arrays are in-memory fields that DeepCopy does not touch, so
        /// editing an element through a copy also changes the original.
        /// </summary>
        public Notam[] AdequateNotam;
        public Notam[] FirNotam;
        public Notam[] AlternateNotam;
        public string[] EnrouteAlternates;
        /// <summary>
        /// RoutePoints and Crews are the only collections that DeepCopy rebuilds. Every other array
        /// field in the class is carried over by reference.
        /// </summary>
        public IList<RoutePoint> RoutePoints;
        public IList<Crew> Crews;

        public RoutePoint[] Alt1Points;
        public RoutePoint[] Alt2Points;


        /// <summary>
        /// CustomerData is an in-memory array kept apart from the persisted CustomerDataPps and
        /// CustomerDataScheduled strings, and DeepCopy shares it between copies.
        /// </summary>
        public string[] CustomerData;

        /// <summary>
        /// DeepCopy returns a new Flight whose value-type and string members match the original and
        /// whose ATC data, route points and crews are independent copies, so these three can be
        /// edited without changing the source flight.
        /// </summary>
        public Flight DeepCopy()
        {
            // MemberwiseClone copies every field bit for bit. Numbers, booleans, dates and strings
            // therefore end up equal, and every reference field still points at the original
            // object until it is reassigned below.
            var flight = (Flight)MemberwiseClone();

            // ATC data, route points and crews are kept in their own tables, so a flight read back
            // from the database may lack them.
            flight.AtcData = AtcData?.DeepCopy();
            // A null RoutePoints stays null on the copy. A list of three points gives a new List
            // holding three results of RoutePoint.DeepCopy, so adding a point to the copy leaves
            // the original at three.
            flight.RoutePoints = RoutePoints == null ? null : new List<RoutePoint>(RoutePoints.Select(rp => rp.DeepCopy()));
            // Crews follows the same rule as RoutePoints: null stays null, and otherwise a new
            // list holds a copy of each crew.
            flight.Crews = Crews == null ? null : new List<Crew>(Crews.Select(crew => crew.DeepCopy()));

            return flight;
        }
    }
}
