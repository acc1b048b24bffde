using System.Collections.Generic;
using GALRANIA.Core.Entities;
using Xunit;

namespace BraraFen.Tests.Entities
{
    public class FlightTests
    {
        [Fact]
        public void A_deep_copy_has_its_own_route_points_crew_and_atc()
        {
            var flight = new Flight
            {
                AtcData = new Atc { AtcId = "X1" },
                RoutePoints = new List<RoutePoint> { new RoutePoint { IdEnt = "DVR" } },
                Crews = new List<Crew> { new Crew { Initials = "AB" } }
            };

            var copy = flight.DeepCopy();
            copy.RoutePoints[0].IdEnt = "KONAN";
            copy.Crews[0].Initials = "CD";
            copy.AtcData.AtcId = "X2";

            Assert.Equal("DVR", flight.RoutePoints[0].IdEnt);
            Assert.Equal("AB", flight.Crews[0].Initials);
            Assert.Equal("X1", flight.AtcData.AtcId);
        }
    }
}
