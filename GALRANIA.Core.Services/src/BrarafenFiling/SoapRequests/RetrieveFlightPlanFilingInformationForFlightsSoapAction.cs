/*
 * Builds the body for a batch filing-information lookup, because the base class's flat key/value
 * parameters cannot express a list of GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapRequests
{
    public class RetrieveFlightPlanFilingInformationForFlightsSoapAction : SoapAction
    {
        private List<Guid> gufis;

        public RetrieveFlightPlanFilingInformationForFlightsSoapAction(IEnumerable<Guid> gufis) : 
            base("RetrieveFlightPlanFilingInformationForFlights" )
        {
            // ToList copies the sequence once, so later changes to the caller's collection do not
            // change this request.
            this.gufis = gufis.ToList();
        }

        public override string GetActionXml()
        {
            var doc = new XmlDocument();
            XmlNode action = doc.CreateNode(XmlNodeType.Element, ActionName, actionNamespace);

            XmlNode parent = action.AppendChild(doc.CreateNode(XmlNodeType.Element, "flightIdentifications", action.NamespaceURI));

            foreach (var gufi in gufis)
            {
                // Each GUID becomes an element with local name guid and prefix a in the
                // serialization arrays namespace, all nested under flightIdentifications.
                XmlNode node = doc.CreateNode(XmlNodeType.Element, "a", "guid", arrayNamespace);
                node.InnerXml = gufi.ToString();
                parent.AppendChild(node);
            }

            return action.OuterXml;
        }
    }
}
