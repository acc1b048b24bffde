/*
 * Root element for a flight document reply; its result carries metadata, the document bytes and a
 * success status.
 */
using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    /// <summary>
    /// The root element name defaults to the class name, and ByteArray in the nested result is read
    /// from base64 text.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://brarafen.com/"), XmlRootAttribute(Namespace = "http://brarafen.com/", IsNullable = false)]
    public class GetFlightDocumentResponse
    {

        /// <remarks/>
        public GetFlightDocumentResponseGetFlightDocumentResult GetFlightDocumentResult { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://brarafen.com/")]
    public class GetFlightDocumentResponseGetFlightDocumentResult
    {

        /// <remarks/>
        public GetFlightDocumentResponseGetFlightDocumentResultMeta Meta { get; set; }

        /// <remarks/>
        public byte[] ByteArray { get; set; }

        /// <remarks/>
        public Responce Response { get; set; }
    }
}
