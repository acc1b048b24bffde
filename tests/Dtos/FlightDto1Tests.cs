using System;
using System.Collections.Generic;
using AutoMapper;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using Xunit;

namespace BraraFen.Tests.Dtos
{
    public class FlightDto1Tests
    {
        [Fact]
        public void A_flight_mapped_to_FlightDto1_and_back_keeps_its_id_and_stored_values()
        {
            // The view models map a FlightDto1 back with a plain CreateMap and save the result over the stored row.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Flight, FlightDto1>();
                cfg.CreateMap<RoutePoint, RoutePointDto>().ReverseMap();
                cfg.CreateMap<Crew, CrewDto>().ReverseMap();
                cfg.CreateMap<Atc, AtcDto>().ReverseMap();
                cfg.CreateMap<FlightDto1, Flight>();
            }).CreateMapper();
            var flight = new Flight
            {
                Id = 4711, FlightLogId = "ABC1234-R", Gufi = Guid.NewGuid().ToString(), FilingStatus = "Filed",
                EOBT = new DateTimeOffset(2024, 3, 5, 14, 30, 0, TimeSpan.Zero), IsDelayed = true, CancelDelayAccess = 1,
                Fuel = 1234.5, DepTaf = new Taf { Type = "TAF", Text = "EGLL 051100Z" },
                AtcData = new Atc { AtcId = "X1", FlightId = 4711 },
                RoutePoints = new List<RoutePoint> { new RoutePoint { FlightId = 4711, IdEnt = "DVR", Lat = 51.1, Lon = 1.3 } },
                Crews = new List<Crew> { new Crew { Id = "7", CrewType = "CommanderPilot", FlightId = 4711 } }
            };
            flight.AdequateApt.Add("EGKK");

            var back = mapper.Map<Flight>(mapper.Map<FlightDto1>(flight));

            Assert.Equal(4711, back.Id);
            Assert.Equal(flight.FlightLogId, back.FlightLogId);
            Assert.Equal(flight.Gufi, back.Gufi);
            Assert.Equal(flight.EOBT, back.EOBT);
            Assert.True(back.IsDelayed);
            Assert.Equal(1, back.CancelDelayAccess);
            Assert.Equal(1234.5, back.Fuel);
            Assert.Equal("EGLL 051100Z", back.DepTaf.Text);
            Assert.Equal("X1", back.AtcData.AtcId);
            Assert.Equal("DVR", Assert.Single(back.RoutePoints).IdEnt);
            Assert.Equal("CommanderPilot", Assert.Single(back.Crews).CrewType);
            Assert.Equal("EGKK", Assert.Single(back.AdequateApt));
        }
    }
}
