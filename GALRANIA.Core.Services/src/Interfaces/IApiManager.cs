/*
 * Generic HTTP access: GET or POST a URL with optional headers and cancellation. The result is
 * returned as object, even though T names the expected type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GALRANIA.Core.Services.Interfaces
{
    public interface IApiManager
    {
        Task<object> GetDataAsync<T>(string url,
            Dictionary<string, string> httpHeaders = null,
            CancellationToken? cancellationToken = null);
        Task<object> PostDataAsync<T>(string url,
            object body,
            Dictionary<string, string> httpHeaders = null,
            CancellationToken? cancellationToken = null);
    }
}
