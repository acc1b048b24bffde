/*
 * Sends HTTP requests through one retry policy and turns the replies into typed models: GET
 * replies are read as JSON and POST replies as XML. PostDataAsync first checks the device
 * connection, then either returns a no-internet model or hands off to MakeWebRequest. GetDataAsync
 * sends without that check. Both paths create a new HttpClient for each call and send through
 * SendWithRetryPolicyAsync. They return default for a non-success status or any caught exception,
 * and log the exception first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Models.Base;
using GALRANIA.Core.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Polly;

namespace GALRANIA.Core.Services
{
    public class ApiManager : IApiManager
    {
        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Returns the reply body deserialized from JSON into T, boxed as object, so for a
        /// reference T every failure reaches the caller as null.
        /// </summary>
        public async Task<object> GetDataAsync<T>(string url, Dictionary<string, string> httpHeaders, CancellationToken? cancellationToken = null)
        {

            using var client = new HttpClient { Timeout = CommonConstants.RequestTimeout };
            try
            {
                HttpRequestMessage NewRequest()
                {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (httpHeaders != null)
                {
                    foreach (var (key, value) in httpHeaders)
                    {
                        request.Headers.TryAddWithoutValidation(key, value);
                    }
                }
                return request;
                }
                // A request can be sent only once, so each retry sends a new one.
                var response = cancellationToken != null
                    ? await SendWithRetryPolicyAsync(async () => await client.SendAsync(NewRequest(), cancellationToken.Value))
                    : await SendWithRetryPolicyAsync(async () => await client.SendAsync(NewRequest()));

                // A non-success status is not an exception, so the policy does not retry it; the
                // body is dropped and the caller gets the same default as on failure.
                if (!response.IsSuccessStatusCode)
                {
                    return default(T);
                }

                var json = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                // Also reached when every retry has failed, because the policy rethrows the last
                // HttpRequestException, and when the JSON cannot be turned into T.
                Utils.TrackErrorWithAdditionalParam(ex);
                return default(T);
            }
        }

        /// <summary>
        /// When offline, the caller gets a plain BaseResponseModel with Code NoInternet in place of
        /// a T, so a caller that casts the result to a derived type gets null.
        /// </summary>
        public async Task<object> PostDataAsync<T>(string url, object body, Dictionary<string, string> httpHeaders, CancellationToken? cancellationToken = null)
        {
            var resultError = new BaseResponseModel();
            if (IsConnected)
            {
                return await MakeWebRequest<T>(url, body, httpHeaders, cancellationToken);
            }

            resultError.Code = WebApiErrorCode.NoInternet;
            return resultError;
        }


        private static async Task<HttpResponseMessage> SendWithRetryPolicyAsync(
            Func<Task<HttpResponseMessage>> action)
        {
            // Only HttpRequestException is retried, up to five times after the first try, waiting
            // retryCount × 3 seconds: 3, 6, 9, 12 and 15 s. Six attempts therefore add 45 s of
            // waiting on top of each attempt's own timeout. Other exceptions, such as a cancelled
            // or timed-out send, pass straight through without a retry.
            return await Policy
                .Handle<HttpRequestException>(ex =>
                {
                    Console.WriteLine($"- Request failed due to connectivity issues.");
                    return true;
                })
                .WaitAndRetryAsync(5, retryCount => TimeSpan.FromSeconds(retryCount * 3))
                .ExecuteAsync(async () =>
                {
                    return await action();
                });
        }

        /// <summary>
        /// Posts body.ToString() as UTF-8 with the SOAP 1.2 content type and deserializes the reply
        /// XML into T. A T that XmlSerializer cannot handle, or a reply root that does not match T,
        /// throws inside the try and the call returns default.
        /// </summary>
        private static async Task<T> MakeWebRequest<T>(string url, object body, Dictionary<string, string> httpHeaders, CancellationToken? cancellationToken = null)
        {
            using var client = new HttpClient { Timeout = CommonConstants.RequestTimeout };
            HttpRequestMessage NewRequest()
            {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(body.ToString(), Encoding.UTF8, "application/soap+xml")
            };
            if (httpHeaders != null)
            {
                foreach (var (key, value) in httpHeaders)
                {
                    request.Headers.TryAddWithoutValidation(key, value);
                }
            }
            return request;
            }
            try
            {
                // A request can be sent only once, so each retry sends a new one.
                var response = cancellationToken != null
                    ? await SendWithRetryPolicyAsync(async () => await client.SendAsync(NewRequest(), cancellationToken.Value))
                    : await SendWithRetryPolicyAsync(async () => await client.SendAsync(NewRequest()));

                if (!response.IsSuccessStatusCode)
                {
                    return default;
                }

                var content = await response.Content.ReadAsStringAsync();
                var deserializer = new XmlSerializer(typeof(T));
                using var reader = new StringReader(content);
                return (T)deserializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                return default;
            }
        }
    }
}
