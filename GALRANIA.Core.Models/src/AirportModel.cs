/*
 * Holds an airport's codes, position and name, parsed from a semicolon-separated line or set
 * directly, and builds a display label.
 */
using System.Globalization;
using System;

namespace GALRANIA.Core.Models
{
    public class AirportModel
    {
        public string Icao { get; set; }
        public string Iata { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Codes ABCD and XYZ with name N give "ABCD/XYZ-N"; a single code gives "ABCD-N"; no codes
        /// give just "N".
        /// </summary>
        public string FullName =>
            !string.IsNullOrWhiteSpace(Icao) && !string.IsNullOrWhiteSpace(Iata)
                ? Icao + "/" + Iata + "-" + Name
                : string.IsNullOrWhiteSpace(Icao) && string.IsNullOrWhiteSpace(Iata)
                    ? $"{Name}"
                    : (!string.IsNullOrWhiteSpace(Icao) ? Icao : Iata) + "-" + Name;
        public AirportModel()
        {

        }

        /// <summary>
        /// Parse or index failures are swallowed, so fields set before the failing one stay and the
        /// rest keep defaults; a null line throws before the try.
        /// </summary>
        public AirportModel(string csvLine)
        {
            var airport = csvLine.Trim().Split(';');

            try
            {
                Icao = airport[0];
                Iata = airport[1];
                Lat = double.Parse(airport[2], CultureInfo.InvariantCulture);
                Lon = double.Parse(airport[3], CultureInfo.InvariantCulture);
                Name = airport[4];
            }
            catch (Exception)
            {
            }
        }
    }
}
