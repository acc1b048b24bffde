using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GALRANIA.Core.Services.Interfaces;
using GALRANIA.Core.Services.Keys;

namespace GALRANIA.Core.Services
{
    /// <summary>
    /// Wraps the IApiManager: in test mode every call goes to ServiceConstants.TestBaseUrl instead
    /// of the URL it was made with.
    /// </summary>
    public class UrlSelectorService : IApiManager
    {
        /// <summary>
        /// Shared by every instance; the navigation bar's mode switch flips it.
        /// </summary>
        public static bool IsTestMode { get; set; }

        private readonly IApiManager _apiManager;

        public UrlSelectorService(IApiManager apiManager)
        {
            _apiManager = apiManager;
        }

        public Task<object> GetDataAsync<T>(string url, Dictionary<string, string> httpHeaders = null, CancellationToken? cancellationToken = null)
        {
            return _apiManager.GetDataAsync<T>(SelectUrl(url), httpHeaders, cancellationToken);
        }

        public Task<object> PostDataAsync<T>(string url, object body, Dictionary<string, string> httpHeaders = null, CancellationToken? cancellationToken = null)
        {
            return _apiManager.PostDataAsync<T>(SelectUrl(url), body, httpHeaders, cancellationToken);
        }

        private static string SelectUrl(string url)
        {
            return IsTestMode ? ServiceConstants.TestBaseUrl : url;
        }
    }
}
