/*
 * Asks a fixed endpoint resolver, over SOAP 1.1, for the service URL the app should use. FetchUrl
 * fills the request template, sends it through GetDataFromWebService and reads ServiceInfo.Url
 * from the EnvelopeFetchUrl reply. On any failure it shows a toast and returns an empty string.
 * GetDataFromWebService posts once, without retries, and reports the outcome in a
 * BaseResponseModel: the raw reply in Message on success, or an error code and message otherwise.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Models.Base;
using GALRANIA.Core.Services.HelperClasses;
using GALRANIA.Core.Services.Keys;

namespace GALRANIA.Core.Services
{
    public class FetchUrlService
    {
        public static async Task<string> FetchUrl()
        {
            // The resource text must contain {0}, {1} and {2} for the three values.
            var requestXmltData = string.Format(Resource.data_fetch_url_request, ServiceConstants.ApiKey, ServiceConstants.AppName, ServiceConstants.AppVersion);
            var response = await GetDataFromWebService(requestXmltData);

            // Each return path of GetDataFromWebService hands back its result model, so Code is
            // read without a null check.
            if (response.Code == WebApiErrorCode.Success)
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(EnvelopeFetchUrl));
                    using var reader = new StringReader(response.Message);
                    var envelope = (EnvelopeFetchUrl)serializer.Deserialize(reader);
                    // A missing element anywhere on this path throws, and the catch below handles
                    // it.
                    return envelope.Body.ResolveServiceSingleCustomerResponse.Services.ServiceInfo.Url;
                }
                catch (Exception e)
                {
                    Utils.TrackErrorWithAdditionalParam(e);
                    ToastUtils.ShowTemporayMessage(ToastType.Error, "Error parse: FetchUrl " + response.Message);
                    return string.Empty;
                }
            }
            ToastUtils.ShowTemporayMessage(ToastType.Error, response.Message);
            return string.Empty;
        }

        public static async Task<BaseResponseModel> GetDataFromWebService(string requestXmltData)
        {
            using var client = new HttpClient { Timeout = CommonConstants.RequestTimeout };
            // Posts to the fixed ServiceConstants.SoapUrl, not to the URL that this lookup
            // resolves.
            var request = new HttpRequestMessage(HttpMethod.Post, ServiceConstants.SoapUrl)
            {
                Content = new StringContent(requestXmltData, Encoding.UTF8, "text/xml")
            };

            // SOAP 1.1 names the operation in the SOAPAction header, paired with the text/xml
            // content type above.
            request.Headers.Add("SOAPAction", "http://www.provider.example/urlfetcher/IAutomaticEndpointResolverService/ResolveServices");
            // UnknownError is the starting code; only the success path, the error parser and the
            // timeout check below change it.
            var result = new BaseResponseModel
            {
                Code = WebApiErrorCode.UnknownError
            };
            var startRequest = DateTime.Now;
            try
            {
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    result.Message = await response.Content.ReadAsStringAsync();
                    result.Code = WebApiErrorCode.Success;
                    return result;
                }

                // ParseErrorMessage takes the result by ref and fills it from the error body; the
                // code stays UnknownError unless the parser sets another.
                ServiceHelper.ParseErrorMessage(await response.Content.ReadAsStringAsync(), ref result);
                return result;
            }
            catch (WebException wex)
            {
                Utils.TrackErrorWithAdditionalParam(wex);
                var responseFromServer = string.Empty;
                // An error body, when present, is parsed as a non-success reply would be; if
                // reading it fails, the generic message below is used.
                if (wex.Response != null)
                {
                    try
                    {
                        using (var stream = wex.Response.GetResponseStream())
                        using (var responseStream = new StreamReader(stream))
                        {
                            responseFromServer = await responseStream.ReadToEndAsync();
                        }
                        ServiceHelper.ParseErrorMessage(responseFromServer, ref result);
                        return result;
                    }
                    catch (Exception ex)
                    {
                        Utils.TrackErrorWithAdditionalParam(ex);
                    }
                }
                result.Message = "Unkonwn error";
                return result;
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                // A failure at or after the client timeout is reported as a timeout. With a 30 s
                // RequestTimeout, for example, an exception after 30.2 s gives
                // DataProcessRequestTimeout, while one after 2 s keeps UnknownError and carries
                // the exception's message.
                if ((DateTime.Now - startRequest).TotalMilliseconds >= CommonConstants.RequestTimeout.TotalMilliseconds)
                {
                    result.Code = WebApiErrorCode.DataProcessRequestTimeout;
                    result.Message = Resource.errot_request_timeout;
                }
                else
                {
                    result.Message = ex.Message;
                }
                return result;
            }
        }
    }
}
