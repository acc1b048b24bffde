/*
 * Deserialization target for a delay-parameters result. Its XmlRoot matches the operation's result
 * element in the filing-service namespace, while each field is read from the data-contract
 * namespace.
 */
using System;
using System.Xml.Serialization;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapResponses
{
    [Serializable]
    [XmlRoot(ElementName = "GetDelayParametersResult",
        Namespace = NS.BASE_NS + "FilingService")]
    public class DelayParameters
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Gufi))]
        public Guid Gufi { get; set; }
        /// <summary>
        /// A missing element leaves the property at its default, e.g. 0 minutes.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(MaxNoOfMinutesToDelay))]
        public int MaxNoOfMinutesToDelay { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(MinimumDelayTime))]
        public DateTime MinimumDelayTime { get; set; }
    }

}
