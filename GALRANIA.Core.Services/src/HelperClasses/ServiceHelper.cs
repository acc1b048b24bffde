using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using GALRANIA.Core.Models.Base;

namespace GALRANIA.Core.Services.HelperClasses
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Puts the readable part of an error reply into result.Message: the SOAP fault text
        /// (faultstring in 1.1, Reason/Text in 1.2), else the body as it came.
        /// </summary>
        public static void ParseErrorMessage(string responseBody, ref BaseResponseModel result)
        {
            try
            {
                var fault = XDocument.Parse(responseBody).Descendants().FirstOrDefault(e => e.Name.LocalName == "Fault");
                var text = fault?.Descendants().FirstOrDefault(e => e.Name.LocalName == "faultstring" || e.Name.LocalName == "Text")?.Value;
                result.Message = string.IsNullOrEmpty(text) ? responseBody : text;
            }
            catch (XmlException)
            {
                result.Message = responseBody;
            }
        }

        /// <summary>
        /// The request envelope as XML text, without an XML declaration, so it can go out as UTF-8.
        /// </summary>
        public static string SerializeForWebService(this object wrapper)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("soap12", "http://www.w3.org/2003/05/soap-envelope");
            namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            namespaces.Add("xsd", "http://www.w3.org/2001/XMLSchema");
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(wrapper.GetType()).Serialize(writer, wrapper, namespaces);
            }
            return builder.ToString();
        }
    }
}
