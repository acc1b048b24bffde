/*
 * Describes one flight plan's filing state as returned by the service, under two root shapes. One
 * is the single-lookup result element. The other is the element that wraps each entry of a batch
 * result. Element names come from nameof, so renaming a property changes the XML it expects. Every
 * field is read from the data-contract namespace. Status appears both as one summary value and as
 * a per-unit array.
 */
using System;
using System.Xml.Serialization;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapResponses
{
    [Serializable]
    [XmlRoot(ElementName = "RetrieveFlightPlanFilingInformationResult",
        Namespace = NS.BASE_NS + "FilingService")]
    public class FlightPlanFilingInformation
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(ATCId))]
        public string ATCId { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Comment))]
        public string Comment { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Departure))]
        public string Departure { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Destination))]
        public string Destination { get; set; }
        /// <summary>
        /// XmlSerializer reads this as an xsd:dateTime string, and a missing element leaves
        /// DateTime.MinValue.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(EstimatedOffBlockTime))]
        public DateTime EstimatedOffBlockTime { get; set; }
        /// <summary>
        /// This is a wrapper element named DetailedFilingStatus that holds FlightPlanFilingStatus
        /// items. If the wrapper is absent, the property stays null.
        /// </summary>
        [XmlArray(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(DetailedFilingStatus))]
        [XmlArrayItem(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = "FlightPlanFilingStatus" )]
        public FlightPlanFilingStatus[] DetailedFilingStatus { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(FilingStatus))]
        public FilingStatusEnum FilingStatus { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(FlightPlanId))]
        public int FlightPlanId { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(Gufi))]
        public Guid Gufi { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(IsCancelled))]
        public bool IsCancelled { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(IsDelayed))]
        public bool IsDelayed { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(PPSName))]
        public string PPSName { get; set; }
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract", ElementName = nameof(ScheduledTimeOfDeparture))]
        public DateTime ScheduledTimeOfDeparture { get; set; }
    }

    /// <summary>
    /// Same properties with a different root. Without this type, XmlSerializer would reject the
    /// children of a batch result, which are named FlightPlanFilingInformation in the data-contract
    /// namespace. With it, ParseArray can deserialize them.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "FlightPlanFilingInformation",
        Namespace = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract")]
    public class FlightPlanFilingInformationArrayContainer : FlightPlanFilingInformation
    {
    }
}
