/*
 * Default action builder: it names an operation inside the filing-service namespace and writes
 * each parameter as one child element, in the dictionary's enumeration order.
 */
using System.Collections.Generic;
using System.Xml;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapRequests
{
    public class SoapAction : ISoapAction
    {
        protected const string soapActionBase = NS.BASE_NS + "FilingService/IFilingService/";
        protected const string actionNamespace = NS.BASE_NS + "FilingService";
        protected const string bodyNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        protected const string arrayNamespace = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";

        /// <summary>
        /// Computed on each read, e.g. the batch action yields the IFilingService/ base path
        /// followed by RetrieveFlightPlanFilingInformationForFlights.
        /// </summary>
        public string SoapActionUrl { get => soapActionBase + ActionName; }
        public string ActionName { get; }
        public Dictionary<string, string> Parameters { get; }

        /// <summary>
        /// Parameters may be null, and GetActionXml then emits an empty action element.
        /// </summary>
        public SoapAction(string actionName, Dictionary<string, string> parameters = null)
        {
            ActionName = actionName;
            Parameters = parameters;
        }

        public virtual string GetActionXml()
        {
            var doc = new XmlDocument();
            XmlNode action = doc.CreateNode(XmlNodeType.Element, ActionName, actionNamespace);

            if( Parameters != null )
            {
                foreach (var item in Parameters)
                {
                    // InnerText escapes the value, so a parameter containing < or & is sent as
                    // text, not markup. Each child takes the action's namespace.
                    action.AppendChild(doc.CreateElement(item.Key, action.NamespaceURI)).InnerText = item.Value;
                }
            }

            return action.OuterXml;
        }
    }
}
