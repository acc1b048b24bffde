/*
 * Converts flight, crew, route-point, ATC and airport data between three shapes: service response
 * models, local entities and DTOs. Some conversions copy fields by hand. Others build a fresh
 * AutoMapper configuration on every call, with exact-match destination names and explicit member
 * rules that hand nested crew, route-point and ATC data to the hand-written converters here. The
 * flight DTO conversion also reads the stored flight through a repository resolved from the app's
 * Autofac container, to compose a status text before mapping. Null and empty input is handled per
 * method: some return an empty collection, some null, and some a default object.
 */
using AutoMapper;
using AutoMapper.Configuration.Conventions;
using Autofac;
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Crew = GALRANIA.Core.Entities.Crew;
using Airport = GALRANIA.Core.Entities.Airport;
using FlightListItem = GALRANIA.Core.Entities.FlightListItem;
using RoutePoint = GALRANIA.Core.Entities.RoutePoint;

namespace BraraFen.Standard.Convertors
{
    public static class ConvertorHelper
    {

        /// <summary>
        /// Turns response-model list items into flight entities and attaches each item's crew,
        /// tagged with that item's ID. A null or empty list gives an empty list rather than null.
        /// </summary>
        public static IEnumerable<FlightListItem> FlightListItemModelConvertor(List<GALRANIA.Core.Models.FlightListItem> flightListItems)
        {
            return flightListItems is null || flightListItems.Count <= 0
                ? new List<FlightListItem>()
                : flightListItems.Select(item =>
                {
                    // ToList runs this lambda once per item at call time. Each entity therefore
                    // gets its own CreatedDate read from the UTC clock, and timestamps are
                    // converted to DateTimeOffset.
                    FlightListItem flight = new FlightListItem
                    {
                        ID = item.ID,
                        DEP = item.DEP,
                        Alt1 = item.Alt1,
                        Alt2 = item.Alt2,
                        TOA = item.TOA,
                        Gufi = item.Gufi,
                        DEST = item.DEST,
                        FPLID = item.FPLID,
                        ATCID = item.ATCID,
                        ATCCtot = item.ATCCtot,
                        ACFTAIL = item.ACFTAIL,
                        FlightlogID = item.FlightlogID,
                        STA = item.STA.ToDateTimeOffset(),
                        STD = item.STD.ToDateTimeOffset(),
                        DepAirportFull = item.DepAirportFull,
                        DestAirportFull = item.DestAirportFull,
                        LastEdit = item.LastEdit.ToDateTimeOffset(),
                        CreatedDate = DateTime.UtcNow
                    };
                    // The two-argument CrewConvertor returns an empty list for null crew, so such
                    // a flight simply gets no crew entries added.
                    CrewConvertor(item.Crew, item.ID)?.ForEach(crewItem => flight.CrewItem.Add(crewItem));
                    return flight;
                }).ToList();
        }

        /// <summary>
        /// Maps list items to DTOs through AutoMapper. A null or empty list returns a new empty
        /// list and builds no mapper.
        /// </summary>
        public static IEnumerable<FlightListItemDto> FlightListItemConvertor(List<GALRANIA.Core.Models.FlightListItem> flightListItems)
        {
            if (flightListItems != null && flightListItems.Count > 0)
            {
                return new Func<IEnumerable<FlightListItemDto>>(() =>
                {
                    return new MapperConfiguration(cfg =>
                    {
                        // Names are matched whole: splitting CrewDto into Crew + Dto makes AutoMapper
                        // close every Enumerable method over Crew, which fails on newer runtimes.
                        cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                        // The CrewDto member is filled by CrewDtoConvertor, which stamps every
                        // crew DTO with the owning item's ID.
                        cfg.CreateMap<GALRANIA.Core.Models.FlightListItem, FlightListItemDto>()
                        .ForMember(dest => dest.CrewDto, dest => dest.MapFrom<List<CrewDto>>(src => CrewDtoConvertor(src.Crew, src.ID)));
                    }).CreateMapper().Map<IList<GALRANIA.Core.Models.FlightListItem>, IEnumerable<FlightListItemDto>>(flightListItems);
                })();
            }

            return new List<FlightListItemDto>();
        }

        /// <summary>
        /// A null flight yields an empty FlightDto, not null. Otherwise the status text is awaited
        /// first, because the mapping itself is synchronous, and the text is captured in the
        /// closure below.
        /// </summary>
        public static async Task<FlightDto> FlightDtoConvertorAsync(Flight flight)
        {
            return flight is null
                ? new FlightDto()
                : await new Func<Task<FlightDto>>(async () =>
            {
                var recalcCancelDelayText = await GetRecalcCancelDelayTextAsync(flight);
                return new MapperConfiguration(cfg =>
                {
                    cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                    // The `as List<string>` casts give null when the source collection is not a
                    // List<string>. The ignored members keep their default values. Sta, Std and
                    // LastEditDate are normalised to UTC DateTime through UtcDateTime.
                    cfg.CreateMap<Flight, FlightDto>()
                    .ForMember(dest => dest.RecalcCancelDelayText, opt => opt.MapFrom(src => recalcCancelDelayText))
                    .ForMember(dest => dest.AdequateApt, dest => dest.MapFrom<List<string>>(src => src.AdequateApt as List<string>))
                    .ForMember(dest => dest.AltApts, dest => dest.MapFrom<List<string>>(src => src.AltApts as List<string>))
                    .ForMember(dest => dest.Sta, opt => opt.MapFrom(src => src.Sta.UtcDateTime))
                    .ForMember(dest => dest.Std, opt => opt.MapFrom(src => src.Std.UtcDateTime))
                    .ForMember(dest => dest.AdequateNotam, opt => opt.Ignore())
                    .ForMember(dest => dest.WeatherObsTime, opt => opt.Ignore())
                    .ForMember(dest => dest.WeatherPlanTime, opt => opt.Ignore())
                    .ForMember(dest => dest.RoutePoints, dest => dest.MapFrom<List<RoutePointDto>>(src => RoutePointDtoConvertor(src.RoutePoints as List<RoutePoint>)))
                    .ForMember(dest => dest.Crews, dest => dest.MapFrom<List<CrewDto>>(src => CrewDtoConvertor(src.Crews as List<Crew>)))
                    .ForMember(dest => dest.LastEditDate, opt => opt.MapFrom(src => src.LastEditDate.UtcDateTime))
                    .ForMember(dest => dest.AtcData, opt => opt.MapFrom(src => AtcDtoConvertor(src.AtcData, src.Id)));

                }).CreateMapper().Map<Flight, FlightDto>(flight);
            })();
        }

        /// <summary>
        /// Builds the status text from the stored copy of the flight. A FlightLogId ending in "-R"
        /// adds the "Recalculated. " prefix, and cancellation takes precedence over delay.
        /// </summary>
        private static async Task<string> GetRecalcCancelDelayTextAsync(Flight sourceFlight)
        {
            // A child lifetime scope is opened from the static container, so the container must
            // already be built before this runs. `await using` disposes the scope and its resolved
            // services when the method returns.
            await using var scope = StartUp._containerAutoFac.BeginLifetimeScope();
            var flightDB = await scope.Resolve<IFlightRepository>().GetFilghtDb(sourceFlight.Id);
            var prefix = string.Empty;

            if (!string.IsNullOrEmpty(flightDB?.FlightLogId) && flightDB.FlightLogId.EndsWith("-R"))
            {
                prefix = "Recalculated. ";
            }

            // No stored flight returns only the prefix, which is an empty string unless the flag
            // applied. For example, a log ID ending in "-R" with IsCancelled false and IsDelayed
            // true gives "Recalculated. ATC Status: Delayed ‒ " followed by EOBT as two-digit day,
            // 24-hour hour and minute.
            return flightDB is null ? prefix : flightDB.IsCancelled ? $"{prefix}ATC Status: Cancelled" : flightDB.IsDelayed ? $"{prefix}ATC Status: Delayed ‒ {flightDB.EOBT:ddHHmm}" : prefix;
        }

        /// <summary>
        /// Returns null for null ATC data. The flight ID comes from the caller, not from the source
        /// object.
        /// </summary>
        private static AtcDto AtcDtoConvertor(Atc atcData, int id)
        {
            return atcData is null
                ? null
                : new Func<AtcDto>(() =>
                {
                    return new MapperConfiguration(cfg =>
                    {
                        cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                        cfg.CreateMap<Atc, AtcDto>()
                        .ForMember(dest => dest.FlightId, opt => opt.MapFrom(src => id));
                    }).CreateMapper().Map<Atc, AtcDto>(atcData);
                })();
        }

        /// <summary>
        /// Maps a flight service result to the entity and returns null for a null result. STD, STA
        /// and LastEditDate become DateTimeOffset, and AltApts is left unmapped.
        /// </summary>
        public static Flight FlightConvertor(GetFlightResult flight)
        {
            return flight is null
                ? null
                : new Func<Flight>(() =>
            {
                return new MapperConfiguration(cfg =>
                {
                    cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                    // Crews use the one-argument CrewConvertor, which leaves FlightId unset and
                    // gives null for an empty crew list. The ATC data gets the result's ID through
                    // AtcConvertor.
                    cfg.CreateMap<GetFlightResult, Flight>()
                    .ForMember(dest => dest.Std, opt => opt.MapFrom(src => src.STD.ToDateTimeOffset()))
                    .ForMember(dest => dest.Crews, dest => dest.MapFrom<List<Crew>>(src => CrewConvertor(src.Crews.Crew)))
                    .ForMember(dest => dest.AtcData, dest => dest.MapFrom<Atc>(src => AtcConvertor(src.ATCData, src.ID)))
                    .ForMember(dest => dest.LastEditDate, opt => opt.MapFrom(src => src.LastEditDate.ToDateTimeOffset()))
                    .ForMember(dest => dest.RoutePoints, dest => dest.MapFrom<List<RoutePoint>>(src => RoutePointConvertor(src.RoutePoints.RoutePoint)))
                    .ForMember(dest => dest.AltApts, dest => dest.Ignore())
                    .ForMember(dest => dest.Sta, opt => opt.MapFrom(src => src.STA.ToDateTimeOffset()));

                }).CreateMapper().Map<GetFlightResult, Flight>(flight);
            })();
        }

        /// <summary>
        /// Wraps the list in Prelude's Some or None and maps each crew model through IfSome to a
        /// DTO carrying the given flight ID.
        /// </summary>
        public static List<CrewDto> CrewDtoConvertor(List<GALRANIA.Core.Models.Crew> crews, int flightId)
        {
            return (crews != null
                ? Prelude<IList<GALRANIA.Core.Models.Crew>>.Some(crews)
                : Prelude<IList<GALRANIA.Core.Models.Crew>>.None()).IfSome(crw => crw.Map(item => new CrewDto
            {
                CrewName = item.CrewName,
                CrewType = item.CrewType,
                FlightId = flightId,
                GSM = item.Gsm,
                ID = item.Id,
                Initials = item.Initials
            }).ToList());
        }

        /// <summary>
        /// Returns an empty list for null input and sets FlightId on each crew entity, unlike the
        /// one-argument overload below.
        /// </summary>
        public static List<Crew> CrewConvertor(List<GALRANIA.Core.Models.Crew> crews, int flightId)
        {
            return crews is null
                ? new List<Crew>()
                : crews.Select(item => new Crew
                {
                    Id = item.Id,
                    FlightId = flightId,
                    Gsm = item.Gsm,
                    Initials = item.Initials,
                    CrewType = item.CrewType,
                    CrewName = item.CrewName
                }).ToList();
        }
        /// <summary>
        /// Returns null, not an empty list, for null or empty input, and leaves FlightId at its
        /// default.
        /// </summary>
        public static List<Crew> CrewConvertor(List<GALRANIA.Core.Models.Crew> crews)
        {
            return crews is null || crews.Count <= 0
                ? null
                : crews.Select(item => new Crew
                {
                    Id = item.Id,
                    Gsm = item.Gsm,
                    Initials = item.Initials,
                    CrewType = item.CrewType,
                    CrewName = item.CrewName
                }).ToList();
        }

        /// <summary>
        /// Returns an empty list for null or empty input. FlightId is copied from each entity
        /// rather than passed in.
        /// </summary>
        public static List<CrewDto> CrewDtoConvertor(List<Crew> crews)
        {
            return crews is null || crews.Count <= 0
                ? new List<CrewDto>()
                : crews.Select(item => new CrewDto
                {
                    ID = item.Id,
                    GSM = item.Gsm,
                    Initials = item.Initials,
                    FlightId = item.FlightId,
                    CrewType = item.CrewType,
                    CrewName = item.CrewName
                }).ToList();
        }

        /// <summary>
        /// A null or empty list gives an empty list. ACCTIME is parsed as an integer, so "125"
        /// becomes 125, while null or non-numeric text such as "n/a" becomes 0.
        /// </summary>
        public static List<RoutePoint> RoutePointConvertor(List<GALRANIA.Core.Models.ResponseModels.RoutePoint> routePoint)
        {
            return routePoint is null || routePoint.Count <= 0
                ? new List<RoutePoint>()
                : routePoint.Select(item => new RoutePoint
                {
                    Lat = item.LAT,
                    Lon = item.LON,
                    IdEnt = item.IDENT,
                    LegAwy = item.LegAWY,
                    AccDist = item.ACCDIST,
                    LegName = item.LegName,
                    DistRemaining = item.DistRemaining,
                    AccTime = int.TryParse(item.ACCTIME, out int time) ? time : 0
                }).ToList();
        }

        /// <summary>
        /// Copies route points to DTOs and drops any point whose IdEnt and DistRemaining both match
        /// one already kept. A null list gives an empty list.
        /// </summary>
        public static List<RoutePointDto> RoutePointDtoConvertor(List<RoutePoint> routePoint)
        {
            List<RoutePointDto> itemList = new List<RoutePointDto>();
            if (routePoint != null)
            {
                // The Where filter runs lazily during the foreach below, so it sees itemList as it
                // grows. For points A at 100, B at 50 and A at 100, it keeps A and B.
                // Materialising this query before the loop would make the check see an empty list
                // and keep every duplicate.
                var items = routePoint.Select(item => new RoutePointDto
                {
                    Lat = item.Lat,
                    Lon = item.Lon,
                    IdEnt = item.IdEnt,
                    AccDist = item.AccDist,
                    LegAwy = item.LegAwy,
                    AccTime = item.AccTime,
                    LegName = item.LegName,
                    DistRemaining = item.DistRemaining
                }).Where(routePointDto => !itemList.Any(o => o.IdEnt == routePointDto.IdEnt && o.DistRemaining == routePointDto.DistRemaining));
                foreach (var res in items)
                {
                    itemList.Add(res);
                }
            }
            return itemList;
        }

        /// <summary>
        /// Returns a default Atc for null input, where AtcDtoConvertor returns null. The flight ID
        /// is supplied by the caller.
        /// </summary>
        public static Atc AtcConvertor(ATCData atcData, int flightId)
        {
            return atcData is null
                ? new Atc()
                : new Func<Atc>(() =>
            {
                return new MapperConfiguration(cfg =>
                {
                    cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                    cfg.CreateMap<ATCData, Atc>()
                    .ForMember(dest => dest.FlightId, opt => opt.MapFrom(src => flightId));
                }).CreateMapper().Map<ATCData, Atc>(atcData);
            })();
        }

        /// <summary>
        /// Copies airport fields into a DTO. The argument must not be null, since every member is
        /// read without a check.
        /// </summary>
        public static AirportDto AirportDtoConvertor(GetAirportResult airport)
        {
            return new AirportDto
            {
                ELEV = airport.ELEV,
                FIR = airport.FIR,
                IATA = airport.IATA,
                ICAO = airport.ICAO,
                LAT = airport.LAT,
                LON = airport.LON,
                Metar = airport.Metar,
                Name = airport.Name,
                RunWL = airport.RunWL,
                VAR = airport.VAR
            };

        }

        /// <summary>
        /// Same copy as above into the airport entity, with the entity's casing of member names. A
        /// null argument would throw when its members are read.
        /// </summary>
        public static Airport AirportConvertor(GetAirportResult airport)
        {
            return new Airport
            {
                Elev = airport.ELEV,
                Fir = airport.FIR,
                Iata = airport.IATA,
                Icao = airport.ICAO,
                Lat = airport.LAT,
                Lon = airport.LON,
                Metar = airport.Metar,
                Name = airport.Name,
                RunWl = airport.RunWL,
                Var = airport.VAR
            };
        }

        /// <summary>
        /// An extension method, so it can be called as list.AirportModelConvertor(). A null or
        /// empty list gives an empty list.
        /// </summary>
        public static List<Airport> AirportModelConvertor(this List<GALRANIA.Core.Models.ResponseModels.Airport> airportListItems)
        {
            return airportListItems is null || airportListItems.Count <= 0
                ? new List<Airport>()
                : airportListItems.Select(airport => new Airport
                {
                    Elev = airport.ELEV,
                    Fir = airport.FIR,
                    Iata = airport.IATA,
                    Icao = airport.ICAO,
                    Lat = airport.LAT,
                    Lon = airport.LON,
                    Metar = airport.Metar,
                    Name = airport.Name,
                    RunWl = airport.RunWL,
                    Var = airport.VAR
                }).ToList();
        }
    }
}
