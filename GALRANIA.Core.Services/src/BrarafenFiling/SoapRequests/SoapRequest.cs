/*
 * Wraps one action's body XML in a SOAP 1.1 envelope and puts the credentials in its header,
 * giving the string sent for a call. Construct it with an action and credentials, then call
 * GetRawString. Each call rebuilds the document from scratch, so later changes to the credentials
 * object show up in the next string.
 */
using System.Xml;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapRequests
{
    public class SoapRequest : ISoapRequest
    {
        ISoapAction soapAction;
        SelnoTixCredentials selnoTixCredentials;

        public SoapRequest(ISoapAction soapAction, SelnoTixCredentials selnoTixCredentials)
        {
            this.soapAction = soapAction;
            this.selnoTixCredentials = selnoTixCredentials;
        }

        public string GetRawString()
        {
            string bodyNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
            var doc = new XmlDocument();
            XmlNode envelope = doc.CreateNode(XmlNodeType.Element, "Envelope", bodyNamespace);

            var headerNode = envelope.AppendChild(doc.CreateNode(XmlNodeType.Element, "Header", bodyNamespace));
            var credentialsNode = headerNode.AppendChild(doc.CreateNode(XmlNodeType.Element, "SelnoTixCredentials", NS.SECURITY));
            // Format "F" writes the enum member's name, so the type is sent as the word User or
            // Partner rather than 1 or 2.
            credentialsNode.AppendChild(doc.CreateElement("Type", NS.SECURITY)).InnerText = selnoTixCredentials.Type.ToString("F");
            credentialsNode.AppendChild(doc.CreateElement("Username", NS.SECURITY)).InnerText = selnoTixCredentials.Username;
            credentialsNode.AppendChild(doc.CreateElement("Password", NS.SECURITY)).InnerText = selnoTixCredentials.Password;
            // Account is always written empty, whatever the credentials object holds.
            credentialsNode.AppendChild(doc.CreateElement("Account", NS.SECURITY)).InnerText = "";

            XmlNode body = doc.CreateNode(XmlNodeType.Element, "Body", bodyNamespace);
            // Assigning InnerXml parses the action fragment along with its own namespace
            // declarations. Malformed action XML throws at this point.
            body.InnerXml = soapAction.GetActionXml();
            envelope.AppendChild(body);

            return envelope.OuterXml;
        }
    }
}
