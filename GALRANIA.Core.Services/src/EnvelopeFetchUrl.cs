/*
 * Maps the endpoint resolver's SOAP 1.1 reply onto classes for XmlSerializer, nested as Envelope,
 * Body, ResolveServiceSingleCustomerResponse, Services and ServiceInfo. FetchUrlService.FetchUrl
 * and ApiServices.FetchUrlAsync deserialize the reply with EnvelopeFetchUrl as the root and read
 * only ServiceInfo.Url. Element names come from the property names, so a reply element that
 * differs in name or namespace leaves its property null.
 */
using System.Xml.Serialization;
namespace GALRANIA.Core.Services
{
    /// <summary>
    /// The root must be an Envelope element in the SOAP 1.1 envelope namespace; any other root
    /// makes Deserialize throw.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    [XmlRoot(Namespace = "http://schemas.xmlsoap.org/soap/envelope/", IsNullable = false, ElementName = "Envelope")]
    public class EnvelopeFetchUrl
    {
        /// <summary>
        /// Body has no namespace of its own, so it takes the envelope namespace from this class's
        /// type.
        /// </summary>
        public EnvelopeBody Body { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class EnvelopeBody
    {

        private ResolveServiceSingleCustomerResponse resolveServiceSingleCustomerResponseField;

        /// <summary>
        /// The response element sits in the provider namespace, not the envelope's, so the
        /// namespace must be set here for the element to be matched.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.provider.example/urlfetcher")]
        public ResolveServiceSingleCustomerResponse ResolveServiceSingleCustomerResponse
        {
            get
            {
                return this.resolveServiceSingleCustomerResponseField;
            }
            set
            {
                this.resolveServiceSingleCustomerResponseField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.provider.example/urlfetcher")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.provider.example/urlfetcher", IsNullable = false)]
    public class ResolveServiceSingleCustomerResponse
    {

        private ResolveServiceSingleCustomerResponseServices servicesField;

        public ResolveServiceSingleCustomerResponseServices Services
        {
            get
            {
                return this.servicesField;
            }
            set
            {
                this.servicesField = value;
            }
        }
    }

    /// <summary>
    /// The XmlType namespace here is the one the ServiceInfo child element is matched in; the same
    /// holds one level down for Name, Version, Url and Properties.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.provider.example/urlfetcher")]
    public class ResolveServiceSingleCustomerResponseServices
    {

        private ResolveServiceSingleCustomerResponseServicesServiceInfo serviceInfoField;

        public ResolveServiceSingleCustomerResponseServicesServiceInfo ServiceInfo
        {
            get
            {
                return this.serviceInfoField;
            }
            set
            {
                this.serviceInfoField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.provider.example/urlfetcher")]
    public class ResolveServiceSingleCustomerResponseServicesServiceInfo
    {

        private string nameField;

        private string versionField;

        private string urlField;

        private object propertiesField;

        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <summary>
        /// Url is the only value the resolver callers read; FetchUrlAsync rejects an empty one and
        /// keeps its current endpoint.
        /// </summary>
        public string Url
        {
            get
            {
                return this.urlField;
            }
            set
            {
                this.urlField = value;
            }
        }

        /// <summary>
        /// Typed as object, so its content is not mapped onto any model here.
        /// </summary>
        public object Properties
        {
            get
            {
                return this.propertiesField;
            }
            set
            {
                this.propertiesField = value;
            }
        }
    }
}
