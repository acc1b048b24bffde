/*
 * Realm-stored airport record, read back through IAirportRepository as an AirportDto.
 */
using System;
using GALRANIA.Core.Entities.Interfaces;
using Realms;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Stored airport, one per ICAO code.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class Airport : RealmObject, IEntity
    {
        /// <summary>
        /// Icao is the primary key, so no two stored airports share a code; Preserve keeps the
        /// member from being stripped by the linker.
        /// </summary>
        [PrimaryKey, Preserve]
        public string Icao { get; set; }

        public string Iata { get; set; }

        public string Name { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        public string Elev { get; set; }

        public string Fir { get; set; }

        public string Var { get; set; }

        public string RunWl { get; set; }

        public string Metar { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
    }
}
