/*
 * Talks to the filing service about flight plans keyed by their gufi: checking authentication,
 * reading filing information and delay parameters, delaying and cancelling. Each public method
 * builds a SoapAction with string parameters, sends it through PostAsync and hands the reply text
 * to SoapResponseParser or to ParseBool. The one shared instance holds the credentials, which
 * Login replaces; calls made before Login go out with the initial credentials, which set only
 * Type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Services.BrarafenFiling.SoapRequests;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;
using GALRANIA.Core.Services.Keys;

namespace GALRANIA.Core.Services.BrarafenFiling
{
    /// <summary>
    /// The filing service over raw SOAP 1.1: each call posts a SoapRequest with the stored user
    /// credentials to ServiceConstants.FilingServiceUrl and reads the reply with SoapResponseParser.
    /// A fault reply throws with the fault's message.
    /// </summary>
    public class BrarafenRawSoap : IBrarafenFiling
    {
        /// <summary>
        /// Every caller of GetInstance gets this object, so a Login by one caller changes the user
        /// for all of them.
        /// </summary>
        static readonly BrarafenRawSoap instance = new BrarafenRawSoap();

        /// <summary>
        /// Login replaces this object rather than changing it, so a SoapRequest already built keeps
        /// the credentials it was given.
        /// </summary>
        SelnoTixCredentials credentials = new SelnoTixCredentials { Type = CredentialType.User };

        public static IBrarafenFiling GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Only keeps the credentials; the service checks them on every call.
        /// </summary>
        public void Login(string username, string password)
        {
            credentials = new SelnoTixCredentials { Type = CredentialType.User, Username = username, Password = password };
        }

        public async Task<bool> IsAuthenticated()
        {
            return ParseBool(await PostAsync(new SoapAction("IsAuthenticated")), "IsAuthenticated");
        }

        public async Task<FlightPlanFilingInformation> RetrieveFlightPlanFilingInformation(Guid gufi)
        {
            var reply = await PostAsync(new SoapAction("RetrieveFlightPlanFilingInformation", Gufi(gufi)));
            return SoapResponseParser.Parse<FlightPlanFilingInformation>(reply, "RetrieveFlightPlanFilingInformation");
        }

        public async Task<IEnumerable<FlightPlanFilingInformation>> RetrieveFlightPlanFilingInformationForFlights(IEnumerable<Guid> flightIdentifications)
        {
            var reply = await PostAsync(new RetrieveFlightPlanFilingInformationForFlightsSoapAction(flightIdentifications));
            return SoapResponseParser.ParseArray<FlightPlanFilingInformationArrayContainer>(reply, "RetrieveFlightPlanFilingInformationForFlights");
        }

        public async Task<DelayParameters> GetDelayParameters(Guid gufi)
        {
            var reply = await PostAsync(new SoapAction("GetDelayParameters", Gufi(gufi)));
            return SoapResponseParser.Parse<DelayParameters>(reply, "GetDelayParameters");
        }

        public async Task<bool> DelayFlightPlan(Guid gufi, DateTime newEOBT)
        {
            var parameters = Gufi(gufi);
            // RoundtripKind keeps the value's Kind: a UTC time ends in "Z", a local one carries
            // its offset and an Unspecified one carries none.
            parameters.Add("newEOBT", XmlConvert.ToString(newEOBT, XmlDateTimeSerializationMode.RoundtripKind));
            return ParseBool(await PostAsync(new SoapAction("DelayFlightPlan", parameters)), "DelayFlightPlan");
        }

        public async Task<bool> CancelFlightPlan(Guid gufi)
        {
            return ParseBool(await PostAsync(new SoapAction("CancelFlightPlan", Gufi(gufi))), "CancelFlightPlan");
        }

        static Dictionary<string, string> Gufi(Guid gufi)
        {
            // Guid.ToString() gives the hyphenated "D" form without braces.
            return new Dictionary<string, string> { { "gufi", gufi.ToString() } };
        }

        /// <summary>
        /// Returns the reply body whatever the HTTP status, since a fault carries its message in it.
        /// </summary>
        async Task<string> PostAsync(ISoapAction action)
        {
            // A new client for each call, disposed on return; if RequestTimeout runs out,
            // SendAsync throws instead of returning a body.
            using var client = new HttpClient { Timeout = CommonConstants.RequestTimeout };
            var request = new HttpRequestMessage(HttpMethod.Post, ServiceConstants.FilingServiceUrl)
            {
                Content = new StringContent(new SoapRequest(action, credentials).GetRawString(), Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", action.SoapActionUrl);
            var response = await client.SendAsync(request);
            // No status check, so a fault body sent with an error status still reaches the parser.
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// A bool result is the text of the &lt;function&gt;Result element; without one, the
        /// reply's message element (a fault) is thrown.
        /// </summary>
        static bool ParseBool(string xmlInput, string functionName)
        {
            // Only LocalName is compared below, so the Result element is found at any depth and in
            // any namespace.
            var elements = XDocument.Load(new StringReader(xmlInput)).Descendants().ToList();
            var node = elements.FirstOrDefault(n => n.Name.LocalName == functionName + "Result");
            if (node != null)
            {
                // XmlConvert.ToBoolean takes "true", "false", "1" or "0"; other text throws a
                // FormatException.
                return XmlConvert.ToBoolean(node.Value.Trim());
            }

            // The match ignores case, so "Message" also counts; the first match in document order
            // is used.
            var errorNode = elements.FirstOrDefault(n => n.Name.LocalName.ToLower() == "message");
            // With neither element present, the message names the missing element, e.g. "No
            // CancelFlightPlanResult in the reply".
            throw new Exception(errorNode?.Value ?? "No " + functionName + "Result in the reply");
        }
    }
}
