/*
 * One ATC unit's status for a flight plan, read from the items of DetailedFilingStatus. It needs
 * no XmlRoot because the parent's XmlArrayItem supplies the item name and namespace.
 */
using System;
using System.Xml.Serialization;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapResponses
{
    [Serializable]
    public class FlightPlanFilingStatus
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(ATCUnitName))]
        public string ATCUnitName { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(FilingStatus))]
        public FilingStatusEnum FilingStatus { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Gufi))]
        public Guid Gufi { get; set; }
    }
}
