/*
 * Reply shapes for the briefing service, each read by passing its Envelope class to XmlSerializer.
 * The root class matches the envelope element through XmlRoot and Body sits in Ns.Soap. The
 * response element and its result are found by C# property name, since no element names are given
 * except in AirportNotamsBody. XmlSerializer skips elements it does not recognise, so a name or
 * namespace that does not match leaves the property null instead of failing. Callers must
 * therefore walk Body, the response and the result with null checks.
 */
using System.Xml.Serialization;
using GALRANIA.Core.Models.Base;

namespace GALRANIA.Core.Models.ResponseModels
{
    // SOAP 1.2 reply envelopes of the briefing service, one per call. Each Body holds the call's
    // <Op>Response element in the service namespace, which holds its <Op>Result.

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class LoginResponseEnvelope : BaseResponseModel
    {
        /// <summary>
        /// The property must stay named Body, since that name is the element read.
        /// </summary>
        [XmlElement(Namespace = Ns.Soap)]
        public LoginResponseBody Body { get; set; }
    }

    public class LoginResponseBody
    {
        /// <summary>
        /// Named after the reply element GetUserFilteredSessionIDResponse, which holds the session
        /// result.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetUserFilteredSessionIDResponse GetUserFilteredSessionIDResponse { get; set; }
    }

    /// <summary>
    /// The result is the session id, or a "Credentials are not valid for …" text.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetUserFilteredSessionIDResponse
    {
        /// <summary>
        /// Read in Ns.Brarafen, because the class's AnonymousType XmlType sets its members'
        /// namespace; it stays null if the reply has no such element.
        /// </summary>
        public string GetUserFilteredSessionIDResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class FlightListSearchResponseRoot : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public FlightListSearchResponseBody Body { get; set; }
    }

    public class FlightListSearchResponseBody
    {
        /// <summary>
        /// The search reply is read into GetFlightListSearchResponse, matched by this property's
        /// name.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetFlightListSearchResponse GetFlightListSearchResponse { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class FlightResponseEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public FlightResponseBody Body { get; set; }
    }

    public class FlightResponseBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetFlightResponse GetFlightResponse { get; set; }
    }

    /// <summary>
    /// The XmlType namespace applies to the GetFlightResult child, which must arrive in the service
    /// namespace to be read.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetFlightResponse
    {
        public GetFlightResult GetFlightResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class LogsPdfEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public LogsPdfBody Body { get; set; }
    }

    public class LogsPdfBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_LogstringResponse GetPDF_LogstringResponse { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_LogstringResponse
    {
        /// <summary>
        /// The Logstring, Messages, WX, NOTAMs and ShortATC results all share GetPDF_Result; only
        /// the element name, taken from each property, differs.
        /// </summary>
        public GetPDF_Result GetPDF_LogstringResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class MessagesPdfEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public MessagesPdfBody Body { get; set; }
    }

    public class MessagesPdfBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_MessagesResponse GetPDF_MessagesResponse { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_MessagesResponse
    {
        /// <summary>
        /// Read from the GetPDF_MessagesResult element.
        /// </summary>
        public GetPDF_Result GetPDF_MessagesResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WxPdfEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WxPdfBody Body { get; set; }
    }

    public class WxPdfBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_WXResponse GetPDF_WXResponse { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_WXResponse
    {
        /// <summary>
        /// Read from GetPDF_WXResult.
        /// </summary>
        public GetPDF_Result GetPDF_WXResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class NotamsEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public NotamsBody Body { get; set; }
    }

    public class NotamsBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_NOTAMsResponse GetPDF_NOTAMsResponse { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_NOTAMsResponse
    {
        /// <summary>
        /// Read from GetPDF_NOTAMsResult, the reply to the request that reuses GetPDF_WXRequest.
        /// </summary>
        public GetPDF_Result GetPDF_NOTAMsResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class AtcEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public AtcBody Body { get; set; }
    }

    public class AtcBody
    {
        /// <summary>
        /// Holds the reply of GetPDF_ATC, the call that reuses GetPDF_LogstringRequest.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_ATCResponse GetPDF_ATCResponse { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class ShortATCPdfEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public ShortATCPdfBody Body { get; set; }
    }

    public class ShortATCPdfBody
    {
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_ShortATCResponse GetPDF_ShortATCResponse { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = Ns.Brarafen)]
    public class GetPDF_ShortATCResponse
    {
        /// <summary>
        /// Read from GetPDF_ShortATCResult.
        /// </summary>
        public GetPDF_Result GetPDF_ShortATCResult { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class DocumentEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public DocumentBody Body { get; set; }
    }

    public class DocumentBody
    {
        /// <summary>
        /// Matched to the GetFlightDocumentResponse element by property name.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetFlightDocumentResponse GetFlightDocumentResponse { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class FullPdfEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public FullPdfBody Body { get; set; }
    }

    public class FullPdfBody
    {
        /// <summary>
        /// The full-package reply element, named like the property.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetPDF_FullPackageResponse GetPDF_FullPackageResponse { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class AirportDetialResponseEnvelope : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public AirportDetialBody Body { get; set; }
    }

    public class AirportDetialBody
    {
        /// <summary>
        /// Holds the reply to the GetAirport call.
        /// </summary>
        [XmlElement(Namespace = Ns.Brarafen)]
        public GetAirportResponse GetAirportResponse { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class AirportResponseEnvelope : BaseResponseModel
    {
        /// <summary>
        /// The element read depends on the member inside AirportBody.
        /// </summary>
        [XmlElement(Namespace = Ns.Soap)]
        public AirportBody Body { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class AirportNotamsEnvelopeResponse : BaseResponseModel
    {
        [XmlElement(Namespace = Ns.Soap)]
        public AirportNotamsBody Body { get; set; }
    }

    public class AirportNotamsBody
    {
        /// <summary>
        /// ElementName repeats the property name, so it matches the same element the default would.
        /// </summary>
        [XmlElement(ElementName = "GetAirportNotamsResponse", Namespace = Ns.Brarafen)]
        public GetAirportNotamsResponse GetAirportNotamsResponse { get; set; }
    }
}
