using System;
using System.Linq;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.Keys;
using Server;
using Xunit;

namespace BraraFen.Tests.Services
{
    /// <summary>
    /// The back-end stand-in on a free loopback port, with the app's URL constants pointed at it,
    /// as the device start does. Tests here change shared statics (connectivity, test mode), so
    /// the collection runs alone.
    /// </summary>
    public sealed class BackEndFixture : IDisposable
    {
        public BackEnd Server { get; } = BackEnd.Start(0);

        public BackEndFixture()
        {
            ServiceConstants.SoapUrl = Server.ResolverUrl;
            ServiceConstants.TestBaseUrl = Server.TestApiUrl;
            ServiceConstants.FilingServiceUrl = Server.FilingUrl;
            // CommonConstants.BaseUrl is left alone: the resolver's reply gives the API URL.
            var partner = Server.Store.Accounts.Partners.First();
            CommonConstants.PartnerUserName = partner.User;
            CommonConstants.PartnerPassword = partner.Password;
        }

        /// <summary>A crew member with cancel/delay rights who sees only his own flights.</summary>
        public User Pilot => Server.Store.Accounts.Users.First(u => u.CancelDelay && !u.AllFlights);

        /// <summary>The services as the container wires them, after the start's endpoint resolution.</summary>
        public async Task<ApiServices> StartApiAsync()
        {
            var api = new ApiServices(new UrlSelectorService(new ApiManager()), null);
            await api.Intialize();
            return api;
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class BackEndCollection : ICollectionFixture<BackEndFixture>
    {
        public const string Name = "Services back end";
    }
}
