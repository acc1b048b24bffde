/*
 * Root element wrapping a GetPDF_FullPackageResult element, using the same result type as the ATC
 * document reply.
 */
using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    [XmlType(AnonymousType = true, Namespace = "http://brarafen.com/"), XmlRootAttribute(Namespace = "http://brarafen.com/", IsNullable = false)]
    public class GetPDF_FullPackageResponse
    {

        /// <remarks/>
        public GALRANIA.Core.Models.ResponseModels.GetPDF_Result GetPDF_FullPackageResult { get; set; }
    }
}
