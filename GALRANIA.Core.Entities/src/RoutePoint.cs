using System;
using GALRANIA.Core.Entities.Interfaces;
using Realms;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Stored point of a flight's route. Rows have no primary key; they belong to FlightId.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RoutePoint : RealmObject, IEntity
    {
        public int Id { get; set; }

        public int FlightId { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        public string IdEnt { get; set; }

        public string LegAwy { get; set; }

        public string LegName { get; set; }

        public int AccDist { get; set; }

        public int AccTime { get; set; }

        public int DistRemaining { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public RoutePoint DeepCopy()
        {
            return (RoutePoint)MemberwiseClone();
        }
    }
}
