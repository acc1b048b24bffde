/*
 * AutoMapper profile whose maps rely on matching member names, except the FlightListItem map,
 * whose renamed or converted members are mapped by hand.
 */
using AutoMapper;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;

namespace GALRANIA.Core.DAL.Profiles
{
    /// <summary>
    /// Maps of the stored entities to the DTOs the repositories return. StartUp adds every public Profile.
    /// </summary>
    public class DalProfile : Profile
    {
        public DalProfile()
        {
            CreateMap<Airport, AirportDto>();
            CreateMap<DbPdf, DbPdfDto>();
            // A self-map, so the mapper can copy one DbPdf's members onto another DbPdf instance.
            CreateMap<DbPdf, DbPdf>();
            CreateMap<FilterDbSettings, FilterDbSettingDto>();
            CreateMap<Flight, StoredFlightDto>();
            CreateMap<RoutePoint, RoutePointDto>();
            CreateMap<Crew, CrewDto>();
            CreateMap<Atc, AtcDto>();
            // CrewDto comes from CrewItem and ATCEET from ATCTime cast to ushort; the four times
            // are read through UtcDateTime, so 10:00 at +02:00 becomes a DateTime of 08:00 with
            // Kind Utc.
            CreateMap<FlightListItem, FlightListItemDto>()
                .ForMember(dest => dest.CrewDto, opt => opt.MapFrom(src => src.CrewItem))
                .ForMember(dest => dest.ATCEET, opt => opt.MapFrom(src => (ushort)src.ATCTime))
                .ForMember(dest => dest.EOBT, opt => opt.MapFrom(src => src.EOBT.UtcDateTime))
                .ForMember(dest => dest.STD, opt => opt.MapFrom(src => src.STD.UtcDateTime))
                .ForMember(dest => dest.STA, opt => opt.MapFrom(src => src.STA.UtcDateTime))
                .ForMember(dest => dest.LastEdit, opt => opt.MapFrom(src => src.LastEdit.UtcDateTime));
        }
    }
}
