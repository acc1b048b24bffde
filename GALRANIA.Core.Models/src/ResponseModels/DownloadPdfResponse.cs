/*
 * Internal class with no members beyond a parameterless constructor.
 */
using System.Xml.Serialization;
using GALRANIA.Core.Models;


namespace GALRANIA.Core.Models.ResponseModels
{
    class DownloadPdfResponse
    {
        public DownloadPdfResponse()
        {
        }
    }
}
