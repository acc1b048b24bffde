/*
 * Root element wrapping a GetPDF_ATCResult element, whose result type is declared in the
 * ResponseModels namespace.
 */
using System.Xml.Serialization;


namespace GALRANIA.Core.Models
{
    [XmlType(AnonymousType = true, Namespace = "http://brarafen.com/"), XmlRoot(Namespace = "http://brarafen.com/", IsNullable = false)]
    public class GetPDF_ATCResponse
    {

        /// <remarks/>
        public GALRANIA.Core.Models.ResponseModels.GetPDF_Result GetPDF_ATCResult { get; set; }
    }
}
