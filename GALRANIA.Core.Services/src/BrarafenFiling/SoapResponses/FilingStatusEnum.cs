/*
 * Maps filing-status text in responses to enum values. Each XmlEnum string must match the response
 * spelling exactly, because XmlSerializer throws on any value that is not listed.
 */
using System;
using System.Xml.Serialization;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapResponses
{
    [Serializable]
    public enum FilingStatusEnum
    {
        /// <summary>
        /// Unknown is 0, so a default-constructed filing information or status object reports
        /// Unknown.
        /// </summary>
        [XmlEnum("Unknown")]
        Unknown = 0,
        [XmlEnum("NotSent")]
        NotSent = 1,
        [XmlEnum("Sent")]
        Sent = 2,
        [XmlEnum("Pending")]
        Pending = 3,
        [XmlEnum("Acknowledged")]
        Acknowledged = 4,
        [XmlEnum("Manual")]
        Manual = 5,
        [XmlEnum("Rejected")]
        Rejected = 6,
        [XmlEnum("Cancelled")]
        Cancelled = 7,
        [XmlEnum("SlotAllocation")]
        SlotAllocation = 8,
        [XmlEnum("SlotRevision")]
        SlotRevision = 9,
        [XmlEnum("FlightSuspension")]
        FlightSuspension = 10,
        [XmlEnum("FlightDesuspension")]
        FlightDesuspension = 11,
        [XmlEnum("SlotRequirementCancellation")]
        SlotRequirementCancellation = 12,
        /// <summary>
        /// Set by the app after a delay or cancellation it filed; the service does not send these.
        /// </summary>
        [XmlEnum("Delayed")]
        Delayed = 13,
        /// <summary>
        /// The wire text is exactly CANCEL_FILED, in capitals with an underscore, unlike the other
        /// members.
        /// </summary>
        [XmlEnum("CANCEL_FILED")]
        CANCEL_FILED = 14,
    }
}
