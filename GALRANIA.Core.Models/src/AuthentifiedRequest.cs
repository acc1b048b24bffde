/*
 * Abstract base for requests that carry a session identifier; only subclasses can be created.
 */
using System.Xml.Serialization;

namespace GALRANIA.Core.Models
{
    [XmlRoot(Namespace = "http://brarafen.com/")]
    public abstract class AuthentifiedRequest
    {
        protected AuthentifiedRequest()
        {
        }

        public string SessionID { get; set; }
    }
}
