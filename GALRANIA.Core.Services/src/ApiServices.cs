/*
 * Builds the SOAP requests for the app's web service, posts them through IApiManager and returns
 * the deserialized reply envelopes. A static endpoint URL starts at CommonConstants.BaseUrl and
 * changes only when FetchUrlAsync resolves a new one, so Intialize should run before the request
 * methods if they are to reach the resolved endpoint. Login gets a session ID from the server when
 * online, or reuses the stored one when offline, and saves it in AppSetting.
 * CheckSessionAndRefreshIfRequired calls Login again once the data layer reports the session
 * expired. Each request method wraps its request in a body wrapper and then a root wrapper,
 * serializes that with SerializeForWebService and posts the string with no extra headers.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.Base;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services.HelperClasses;
using GALRANIA.Core.Services.Interfaces;
using GALRANIA.Core.Services.Keys;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace GALRANIA.Core.Services
{
    [Preserve(AllMembers = true)]
    public class ApiServices : IApiServices
    {
        /// <summary>
        /// Static, so the resolved URL is shared by every ApiServices instance; only FetchUrlAsync
        /// replaces it.
        /// </summary>
        private static string _soapUrl = CommonConstants.BaseUrl;
        private readonly IDalServices _dalServices;
        private readonly IApiManager _apiManager;

        public ApiServices(IApiManager apiManager, IDalServices dalServices)
        {
            _apiManager = apiManager;
            _dalServices = dalServices;
        }

        /// <summary>
        /// The bool result of the lookup is dropped, so a failed lookup leaves _soapUrl as it was
        /// with no further signal.
        /// </summary>
        public async Task Intialize()
        {
            await FetchUrlAsync();
        }

        public async Task<bool> FetchUrlAsync(CancellationToken? cancellationToken = null)
        {
            // The three values fill the placeholders of the resource, as in FetchUrlService.FetchUrl.
            var requestXmltData = string.Format(Resource.data_fetch_url_request, ServiceConstants.ApiKey, ServiceConstants.AppName, ServiceConstants.AppVersion);

            // The resolver speaks SOAP 1.1, so the call goes through FetchUrlService, which keeps
            // the raw reply in result.Message; the envelope is parsed from it below.
            var result = await FetchUrlService.GetDataFromWebService(requestXmltData);
            // Any failure code from the resolver call shows its message as a toast and keeps the
            // current URL.
            if (result == null ||
                result.Code != WebApiErrorCode.Success)
            {
                ToastUtils.ShowTemporayMessage(ToastType.Error,result?.Message??string.Empty );
                return false;
            }

            try
            {
                var serializer = new XmlSerializer(typeof(EnvelopeFetchUrl));
                using var reader = new StringReader(result.Message);
                // If the reply lacks any element on the property path below, reading it throws a
                // NullReferenceException, which the catch turns into a toast and false.
                var envelope = (EnvelopeFetchUrl)serializer.Deserialize(reader);

                // An empty or missing Url leaves _soapUrl unchanged, so later requests keep the
                // previous endpoint.
                if (string.IsNullOrEmpty(envelope.Body.ResolveServiceSingleCustomerResponse.Services.ServiceInfo.Url))
                {
                    return false;
                }

                _soapUrl = envelope.Body.ResolveServiceSingleCustomerResponse.Services.ServiceInfo.Url;
                return true;
            }
            catch (Exception e)
            {
                // The raw reply is logged together with the parse exception, so the XML that
                // failed to parse can be seen.
                Utils.TrackErrorWithAdditionalParam(new Exception(result.Message + " | Exception: " + e));
                ToastUtils.ShowTemporayMessage(ToastType.Error, "Error parse: FetchUrl " + result.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true at once while the data layer says the session is still valid. Once it has
        /// expired and both a user name and a password are stored, it logs in again and reports
        /// whether that login succeeded.
        /// </summary>
        public async Task<bool> CheckSessionAndRefreshIfRequired()
        {
            if (!_dalServices.IsSessionExpired())
            {
                return true;
            }

            var userName = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null);
            var password = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.PasswordKey, null);

            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return true;
            }

            var result = await Login(userName, password);

            return result.Code == WebApiErrorCode.Success;
        }

        public async Task<LoginResponseEnvelope> GetSessionIdAsync(string username, string password, CancellationToken? cancellationToken = null)
        {
            // Partner credentials from CommonConstants go with the customer's own user name and
            // password in the same login request.
            var loginData = new LoginRequestModel
            {
                PartnerUser = CommonConstants.PartnerUserName,
                PartnerPassword = CommonConstants.PartnerPassword,
                CustomerPassword = password,
                CustomerUser = username,
            };

            var loginBody = new WebServiceLoginBodyWrapper
            {
                LoginData = loginData
            };

            var requestWrapper = new WebServiceLoginRootWrapper
            {
                Body = loginBody
            };

            // SerializeForWebService turns the wrapper tree into the SOAP XML text, which
            // MakeWebRequest later sends as body.ToString().
            var serializeString = requestWrapper.SerializeForWebService();

            // A failed send, a non-success status or a reply that cannot be parsed comes back from
            // MakeWebRequest as null, which Login replaces with an empty envelope.
            return await _apiManager.PostDataAsync<LoginResponseEnvelope>(_soapUrl, serializeString, null, cancellationToken) as LoginResponseEnvelope;
        }

        /// <summary>
        /// The returned envelope's Code gives the outcome: Success with the session stored,
        /// DatabaseError for rejected credentials, or InvalidServerResponse when no session ID is
        /// available. The session ID comes from the server when online and from AppSetting when
        /// offline.
        /// </summary>
        public async Task<LoginResponseEnvelope> Login(string userName, string password)
        {
            string currentSession;
            LoginResponseEnvelope loginResult;
            if (CrossConnectivity.Current.IsConnected)
            {
                (currentSession, loginResult) = await new Func<Task<(string, LoginResponseEnvelope)>>(async () =>
                {
                    var result = await GetSessionIdAsync(userName, password);
                    // An empty envelope has no Body, so the path below yields an empty session ID,
                    // and that leads to the InvalidServerResponse branch.
                    result ??= new LoginResponseEnvelope();

                    return (result.Body?.GetUserFilteredSessionIDResponse?.GetUserFilteredSessionIDResult ?? string.Empty, result);
                })();
            }
            else
            {
                (currentSession, loginResult) = new Func<(string, LoginResponseEnvelope)>(() =>
                {
                    // When offline, the last stored session is reused without any server check; if
                    // none is stored, the empty default leads to InvalidServerResponse.
                    return (AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.CurrentSessionKey, string.Empty), new LoginResponseEnvelope());
                })();
            }

            if (!string.IsNullOrEmpty(currentSession))
            {
                // A session-ID field containing this text is treated as a rejected login, not a
                // session, so it is never saved to AppSetting.
                if (!currentSession.Contains("Credentials are not valid for"))
                {
                    loginResult.Code = WebApiErrorCode.Success;
                    AppSetting.Instance.AddOrUpdateValue(CommonConstants.CurrentSessionKey, currentSession);
                    // The timestamp is stored in UTC. The session-expiry check in the data layer
                    // is expected to compare against it. A stored session reused offline (no
                    // reply body) keeps the time the server gave it.
                    if (loginResult.Body != null)
                        AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, DateTime.UtcNow);
                }
                else
                {
                    loginResult.Code = WebApiErrorCode.DatabaseError;
                    loginResult.Message = "Invalid Username or Password";
                }
            }
            else
            {
                loginResult.Code = WebApiErrorCode.InvalidServerResponse;
                loginResult.Message = "Can not retrieve SessionID";
            }
            return loginResult;
        }

        /// <summary>
        /// Only the session ID and request.ChangedAfter go into the SOAP body; no other member of
        /// the request is copied into it.
        /// </summary>
        public async Task<FlightListSearchResponseRoot> GetFlightList(FlightSearchRequest request, string sessionId, CancellationToken? cancellationToken = null)
        {
            var soapBodyWrapper = new WebServiceGetFlightListSearchBodyWrapper
            {
                method = new WebServiceAuthentifidRequestDataWrapper
                {
                    SessionID = sessionId,
                    ChangedAfter = request.ChangedAfter,
                }
            };
            var requestWrapper = new WebServiceGetFlightListSearchRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<FlightListSearchResponseRoot>(_soapUrl, serializeString, null, cancellationToken) as FlightListSearchResponseRoot;

        }

        /// <summary>
        /// The request object goes into the body wrapper unchanged. The methods below follow the
        /// same wrap, serialize and post pattern, each with its own wrapper types.
        /// </summary>
        public async Task<FlightResponseEnvelope> GetFlight(FlightRequest request, CancellationToken? cancellationToken = null)
        {
            var soapBodyWrapper = new WebServiceGetFlightBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetFlightRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<FlightResponseEnvelope>(_soapUrl, serializeString, null, cancellationToken) as FlightResponseEnvelope;
        }

        public async Task<LogsPdfEnvelope> GetPDF_Logstring(GetPDF_LogstringRequest request, CancellationToken? cancellationToken = null)
        {
            var soapBodyWrapper = new WebServiceGetPDF_LogstringBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_LogstringRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<LogsPdfEnvelope>(_soapUrl, serializeString, null, cancellationToken) as LogsPdfEnvelope;
        }

        /// <summary>
        /// Offline, PostDataAsync returns a plain BaseResponseModel, and the as cast turns it into
        /// null unless T is BaseResponseModel itself.
        /// </summary>
        public async Task<T> GetPDF_Messages<T>(GetPDF_MessagesRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetPDF_MessagesBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_MessagesRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// T picks the model that ApiManager's XmlSerializer builds from the reply; if the reply
        /// root does not match T, the result is null.
        /// </summary>
        public async Task<T> GetPDF_WX<T>(GetPDF_WXRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetPDF_WXBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_WXRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// Takes the same GetPDF_WXRequest as GetPDF_WX; only the body and root wrapper types
        /// differ.
        /// </summary>
        public async Task<T> GetPDF_NOTAMs<T>(GetPDF_WXRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetPDF_NOTAMsBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_NOTAMsRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        public async Task<ShortATCPdfEnvelope> GetPDF_ShortATC(GetPDF_ShortATCRequest request, CancellationToken? cancellationToken = null)
        {
            var soapBodyWrapper = new WebServiceGetPDF_ShortATCBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_ShortATCRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<ShortATCPdfEnvelope>(_soapUrl, serializeString, null, cancellationToken) as ShortATCPdfEnvelope;
        }

        /// <summary>
        /// Takes a GetPDF_LogstringRequest, as GetPDF_Logstring does, but puts it in the ATC
        /// wrappers and lets the caller choose the reply type T.
        /// </summary>
        public async Task<T> GetPDF_ATC<T>(GetPDF_LogstringRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetPDF_ATCBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_ATCRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// As with the other generic methods, a null result can mean no connection, a failed status
        /// or a reply that did not match T; the cast does not tell these apart.
        /// </summary>
        public async Task<T> GetFlightDoc<T>(GetFlightDocumentRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetFlightDocumentBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetFlightDocumentRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// The request is posted to _soapUrl as it stands when the call is made, so a later
        /// FetchUrlAsync does not affect a call already under way.
        /// </summary>
        public async Task<T> GetPDF_FullPackage<T>(GetPDF_FullPackageRequest request,
            CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetPDF_FullPackageBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetPDF_FullPackageRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// Same wrap, serialize and post steps as GetAirportList below, differing only in the
        /// request and wrapper types.
        /// </summary>
        public async Task<T> GetAirport<T>(GetAirportRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetAirportBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetAirportRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        public async Task<T> GetAirportList<T>(GetAirportListRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetAirportListBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetAirportListRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }

        /// <summary>
        /// Like every method here, it sends no headers, and the cancellation token, if given, is
        /// passed on to ApiManager's retried sends.
        /// </summary>
        public async Task<T> GetAirportNOTAMS<T>(GetAirportNotamsRequest request, CancellationToken? cancellationToken = null) where T : BaseResponseModel
        {
            var soapBodyWrapper = new WebServiceGetAirportNotamsBodyWrapper
            {
                method = request
            };
            var requestWrapper = new WebServiceGetAirportNotamsRootWrapper
            {
                Body = soapBodyWrapper
            };

            var serializeString = requestWrapper.SerializeForWebService();
            return await _apiManager.PostDataAsync<T>(_soapUrl, serializeString, null, cancellationToken) as T;
        }
    }
}
