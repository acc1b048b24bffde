/*
 * One route point as read from storage, filled by DalProfile from RoutePoint and held in
 * StoredFlightDto.RoutePoints.
 */
namespace GALRANIA.Core.Dtos
{
    /// <summary>
    /// A point of a flight's route.
    /// </summary>
    public class RoutePointDto
    {
        public int Id { get; set; }

        /// <summary>
        /// Equals the flight id that RoutePointDal stamps on each point when saving.
        /// </summary>
        public int FlightId { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        public string IdEnt { get; set; }

        public string LegAwy { get; set; }

        public string LegName { get; set; }

        public int AccDist { get; set; }

        public int AccTime { get; set; }

        public int DistRemaining { get; set; }
    }
}
