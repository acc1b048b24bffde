/*
 * Runway record stored in Realm with its name, its length held as a string, and a creation
 * timestamp; it has no primary key.
 */
using System;
using Realms;
using GALRANIA.Core.Entities.Interfaces;

namespace GALRANIA.Core.Entities
{
    [Preserve(AllMembers = true)]
    public class GetAirportResultRunway : RealmObject, IEntity
    {
        [Preserve]
        [MapTo("NameField")]
        public String NameField { get; set; }
        [Preserve]
        [MapTo("LengthField")]
        public String LengthField { get; set; }
        [Preserve]
        [MapTo("CreatedDate")]
        public DateTimeOffset CreatedDate { get; set; }
    }
}
