namespace GALRANIA.Core.Dtos
{
    /// <summary>
    /// A crew member of a flight.
    /// </summary>
    public class CrewDto
    {
        public string ID { get; set; }

        public string CrewType { get; set; }

        public string CrewName { get; set; }

        public string Initials { get; set; }

        public string GSM { get; set; }

        public int FlightId { get; set; }
    }
}
