/*
 * Request shapes for the briefing service, one Root and Body pair per operation. A caller puts the
 * request model into the Body wrapper's member, sets that wrapper as Root.Body and hands the Root
 * to XmlSerializer, which takes the envelope name and namespace from the Root class's XmlRoot. The
 * operation element's name comes from the XmlElement attribute on the Body member, never from the
 * member's C# name. Renaming a member such as method leaves the XML unchanged, while changing the
 * attribute's string changes the operation called.
 */
using System.Xml.Serialization;

namespace GALRANIA.Core.Models.RequestModels
{
    // SOAP 1.2 request envelopes of the briefing service: <Envelope><Body><Op>…</Op></Body>. The
    // Root wrapper is the envelope, the Body wrapper's member is the operation element in the
    // service namespace, and the request model's properties become its children.

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceLoginRootWrapper
    {
        /// <summary>
        /// No element name is given, so it comes from the property name: renaming Body would rename
        /// the envelope's body element.
        /// </summary>
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceLoginBodyWrapper Body { get; set; }
    }

    /// <summary>
    /// Body wrappers carry no XmlRoot; they are only serialized as the Body member of their Root
    /// class.
    /// </summary>
    public class WebServiceLoginBodyWrapper
    {
        /// <summary>
        /// The login request model becomes GetUserFilteredSessionID; its reply is read by
        /// LoginResponseEnvelope.
        /// </summary>
        [XmlElement("GetUserFilteredSessionID", Namespace = Ns.Brarafen)]
        public LoginRequestModel LoginData { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetFlightListSearchRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetFlightListSearchBodyWrapper Body { get; set; }
    }

    public class WebServiceGetFlightListSearchBodyWrapper
    {
        /// <summary>
        /// The search call carries WebServiceAuthentifidRequestDataWrapper rather than a model of
        /// its own.
        /// </summary>
        [XmlElement("GetFlightListSearch", Namespace = Ns.Brarafen)]
        public WebServiceAuthentifidRequestDataWrapper method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetFlightRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetFlightBodyWrapper Body { get; set; }
    }

    public class WebServiceGetFlightBodyWrapper
    {
        /// <summary>
        /// GetFlight's reply element GetFlightResponse is read by FlightResponseEnvelope.
        /// </summary>
        [XmlElement("GetFlight", Namespace = Ns.Brarafen)]
        public FlightRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_LogstringRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_LogstringBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_LogstringBodyWrapper
    {
        /// <summary>
        /// GetPDF_Logstring's reply is read by LogsPdfEnvelope, whose result has the GetPDF_Result
        /// shape shared by the other PDF replies.
        /// </summary>
        [XmlElement("GetPDF_Logstring", Namespace = Ns.Brarafen)]
        public GetPDF_LogstringRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_MessagesRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_MessagesBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_MessagesBodyWrapper
    {
        /// <summary>
        /// MessagesPdfEnvelope reads this call's reply.
        /// </summary>
        [XmlElement("GetPDF_Messages", Namespace = Ns.Brarafen)]
        public GetPDF_MessagesRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_WXRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_WXBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_WXBodyWrapper
    {
        /// <summary>
        /// WxPdfEnvelope reads this call's reply.
        /// </summary>
        [XmlElement("GetPDF_WX", Namespace = Ns.Brarafen)]
        public GetPDF_WXRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_NOTAMsRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_NOTAMsBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_NOTAMsBodyWrapper
    {
        /// <summary>
        /// The NOTAMs call reuses GetPDF_WXRequest, so it sends the same child elements as
        /// GetPDF_WX under a different operation name; NotamsEnvelope reads its reply.
        /// </summary>
        [XmlElement("GetPDF_NOTAMs", Namespace = Ns.Brarafen)]
        public GetPDF_WXRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_ShortATCRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_ShortATCBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_ShortATCBodyWrapper
    {
        /// <summary>
        /// ShortATC has its own request model, unlike GetPDF_ATC below.
        /// </summary>
        [XmlElement("GetPDF_ShortATC", Namespace = Ns.Brarafen)]
        public GetPDF_ShortATCRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_ATCRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_ATCBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_ATCBodyWrapper
    {
        /// <summary>
        /// GetPDF_ATC reuses GetPDF_LogstringRequest and so sends the children of GetPDF_Logstring;
        /// AtcEnvelope reads the reply.
        /// </summary>
        [XmlElement("GetPDF_ATC", Namespace = Ns.Brarafen)]
        public GetPDF_LogstringRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetFlightDocumentRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetFlightDocumentBodyWrapper Body { get; set; }
    }

    public class WebServiceGetFlightDocumentBodyWrapper
    {
        /// <summary>
        /// GetFlightDocument's reply is read by DocumentEnvelope.
        /// </summary>
        [XmlElement("GetFlightDocument", Namespace = Ns.Brarafen)]
        public GetFlightDocumentRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetPDF_FullPackageRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetPDF_FullPackageBodyWrapper Body { get; set; }
    }

    public class WebServiceGetPDF_FullPackageBodyWrapper
    {
        /// <summary>
        /// FullPdfEnvelope reads the full-package reply.
        /// </summary>
        [XmlElement("GetPDF_FullPackage", Namespace = Ns.Brarafen)]
        public GetPDF_FullPackageRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetAirportRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetAirportBodyWrapper Body { get; set; }
    }

    public class WebServiceGetAirportBodyWrapper
    {
        /// <summary>
        /// GetAirport is answered in AirportDetialResponseEnvelope.
        /// </summary>
        [XmlElement("GetAirport", Namespace = Ns.Brarafen)]
        public GetAirportRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetAirportListRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetAirportListBodyWrapper Body { get; set; }
    }

    public class WebServiceGetAirportListBodyWrapper
    {
        [XmlElement("GetAirportList", Namespace = Ns.Brarafen)]
        public GetAirportListRequest method { get; set; }
    }

    [XmlRoot("Envelope", Namespace = Ns.Soap)]
    public class WebServiceGetAirportNotamsRootWrapper
    {
        [XmlElement(Namespace = Ns.Soap)]
        public WebServiceGetAirportNotamsBodyWrapper Body { get; set; }
    }

    public class WebServiceGetAirportNotamsBodyWrapper
    {
        /// <summary>
        /// The reply element GetAirportNotamsResponse is read by AirportNotamsEnvelopeResponse.
        /// </summary>
        [XmlElement("GetAirportNotams", Namespace = Ns.Brarafen)]
        public GetAirportNotamsRequest method { get; set; }
    }
}
