namespace GALRANIA.Core.Dtos
{
    /// <summary>
    /// A stored airport; the names follow the service fields.
    /// </summary>
    public class AirportDto
    {
        public string ICAO { get; set; }

        public string IATA { get; set; }

        public string Name { get; set; }

        public double LAT { get; set; }

        public double LON { get; set; }

        public string ELEV { get; set; }

        public string FIR { get; set; }

        public string VAR { get; set; }

        public string RunWL { get; set; }

        public string Metar { get; set; }
    }
}
