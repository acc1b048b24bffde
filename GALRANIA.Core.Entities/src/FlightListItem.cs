/*
 * Realm-persisted flight list entry holding schedule times, departure and destination airports,
 * aircraft tail, ATC slot fields, cancel and delay flags, and its crew. Each MapTo fixes the
 * stored column name, so renaming a C# property leaves the schema unchanged. Preserve keeps
 * members from being stripped by a linker.
 */
using Realms;
using System;
using System.Collections.Generic;
using GALRANIA.Core.Entities.Interfaces;

namespace GALRANIA.Core.Entities
{
    [Preserve(AllMembers = true)]
    public class FlightListItem : RealmObject, IEntity
    {
        /// <summary>
        /// Realm primary key: adding a second object with an existing ID fails unless the add is
        /// done in update mode, which replaces the stored object.
        /// </summary>
        [PrimaryKey, Preserve]
        [MapTo("ID")]
        public int ID { get; set; }
        /// <summary>
        /// Getter-only because Realm owns to-many lists; crew are added to or removed from this
        /// list inside a write transaction, never assigned.
        /// </summary>
        [Preserve]
        public IList<Crew> CrewItem { get; }
        [Preserve]
        [MapTo("Alt1")]
        public String Alt1 { get; set; }
        [Preserve]
        [MapTo("Alt2")]
        public String Alt2 { get; set; }
        [Preserve]
        [MapTo("Gufi")]
        public String Gufi { get; set; }
        [Preserve]
        [MapTo("EOBT")]
        public DateTimeOffset EOBT { get; set; }
        [Preserve]
        [MapTo("IsCancelled")]
        public bool IsCancelled { get; set; }
        [Preserve]
        [MapTo("IsDelayed")]
        public bool IsDelayed { get; set; }
        [Preserve]
        [MapTo("FPLID")]
        public int FPLID { get; set; }
        [Preserve]
        [MapTo("FlightlogID")]
        public String FlightlogID { get; set; }
        [Preserve]
        [MapTo("DEP")]
        public String DEP { get; set; }
        [Preserve]
        [MapTo("DEST")]
        public String DEST { get; set; }
        [Preserve]
        [MapTo("STD")]
        public DateTimeOffset STD { get; set; }
        [Preserve]
        [MapTo("STA")]
        public DateTimeOffset STA { get; set; }
        [Preserve]
        [MapTo("ACFTAIL")]
        public String ACFTAIL { get; set; }
        [Preserve]
        [MapTo("ATCTime")]
        public int ATCTime { get; set; }
        [Preserve]
        [MapTo("ATCCtot")]
        public String ATCCtot { get; set; }
        [Preserve]
        [MapTo("TOA")]
        public String TOA { get; set; }
        [Preserve]
        [MapTo("ATCID")]
        public String ATCID { get; set; }
        [Preserve]
        [MapTo("LastEdit")]
        public DateTimeOffset LastEdit { get; set; }
        [Preserve]
        [MapTo("DestAirportFull")]
        public String DestAirportFull { get; set; }
        [Preserve]
        [MapTo("DepAirportFull")]
        public String DepAirportFull { get; set; }
        [Preserve]
        [MapTo("CreatedDate")]
        public DateTimeOffset CreatedDate { get; set; }
    }
}
