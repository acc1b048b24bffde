/*
 * Collects each Runway element under a Runways element into one list entry, with no inner wrapper.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.ResponseModels
{
    [XmlRoot(ElementName = "Runways", Namespace = "http://brarafen.com/")]
    public class Runways
    {
        [XmlElement(ElementName = "Runway", Namespace = "http://brarafen.com/")]
        public List<Runway> Runway { get; set; }
    }
}
