using AutoMapper;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using System;

namespace GALRANIA.Core.DAL.Profiles
{
    /// <summary>
    /// Maps of the stored entities to the DTOs the repositories return. StartUp adds every public Profile.
    /// </summary>
    public class DalProfile : Profile
    {
        public DalProfile()
        {
            CreateMap<DateTimeOffset, DateTime>().ConvertUsing(date => date.UtcDateTime);
            CreateMap<Airport, AirportDto>();
            CreateMap<DbPdf, DbPdfDto>();
            CreateMap<DbPdf, DbPdf>();
            CreateMap<FilterDbSettings, FilterDbSettingDto>();
            CreateMap<Flight, FlightDto1>();
            CreateMap<RoutePoint, RoutePointDto>();
            CreateMap<Crew, CrewDto>();
            CreateMap<Atc, AtcDto>();
            CreateMap<FlightListItem, FlightListItemDto>()
                .ForMember(dest => dest.CrewDto, opt => opt.MapFrom(src => src.CrewItem))
                .ForMember(dest => dest.ATCEET, opt => opt.MapFrom(src => (ushort)src.ATCTime));
        }
    }
}
