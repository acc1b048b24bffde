namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Terminal forecast of an airport, kept with the flight.
    /// </summary>
    public class Taf
    {
        public string Type { get; set; }
        public string Text { get; set; }
    }
}
