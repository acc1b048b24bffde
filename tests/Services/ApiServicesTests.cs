/*
 * Tests of the API layer against the fixture's back end: a login without a connection must reuse
 * the stored session, and a refused connection must be retried until a server comes up. Each test
 * gets its own DataFolder, which is disposed after the test.
 */
using System;
using System.Threading.Tasks;
using BraraFen.Tests.Common;
using BraraFen.Tests.Jobs;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.HelperClasses;
using Plugin.Connectivity;
using Server;
using Xunit;

namespace BraraFen.Tests.Services
{
    [Collection(JobCollection.Name)]
    public class ApiServicesTests : IDisposable
    {
        readonly JobFixture backEnd;
        readonly DataFolder _folder = new DataFolder();

        public ApiServicesTests(JobFixture backEnd) => this.backEnd = backEnd;

        public void Dispose() => _folder.Dispose();

        /// <summary>
        /// The current session ID, or an empty string when none is stored.
        /// </summary>
        static string Session => AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty);

        [Fact]
        public async Task Login_offline_reuses_the_stored_session()
        {
            var api = await backEnd.StartApiAsync();
            await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            var session = Session;
            // Moving the received time back 31 minutes puts it past the 30-minute limit that the
            // last assertion checks.
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, DateTime.UtcNow.AddMinutes(-31));
            try
            {
                // The connectivity flag is global, so the finally block always sets it back to
                // connected.
                CrossConnectivity.Current.IsConnected = false;
                var result = await api.Login(backEnd.Pilot.User, "not checked offline");

                Assert.Equal(WebApiErrorCode.Success, result.Code);
                // A Success result with a null body means no server answered, yet the stored
                // session was kept.
                Assert.Null(result.Body);
                Assert.Equal(session, Session);
                // The stored session stays as old as it was, so it is still refreshed once online.
                Assert.True(DateTime.UtcNow - AppSetting.Instance.GetValueOrDefault(CommonConstants.SessionReceivedKey, DateTime.UtcNow) > TimeSpan.FromMinutes(30));
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }

        [Fact]
        public async Task A_refused_connection_is_tried_again()
        {
            // Binding to port 0 yields a free port; stopping the listener leaves it with nothing
            // listening, so the first attempt is refused.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var request = new WebServiceLoginRootWrapper
            {
                Body = new WebServiceLoginBodyWrapper
                {
                    LoginData = new LoginRequestModel
                    {
                        PartnerUser = CommonConstants.PartnerUserName,
                        PartnerPassword = CommonConstants.PartnerPassword,
                        CustomerUser = backEnd.Pilot.User,
                        CustomerPassword = backEnd.Pilot.Password
                    }
                }
            }.SerializeForWebService();

            // Nothing listens yet; the server comes up before the first retry (after 3 s).
            var call = new ApiManager().PostDataAsync<LoginResponseEnvelope>($"http://127.0.0.1:{port}{BackEnd.ApiPath}", request, null);
            // After 500 ms the server starts on that port, well before the 3 s retry.
            await Task.Delay(500);
            using var late = BackEnd.Start(port);

            // A failed call or a missing field yields null through the `?.` chain, so the
            // assertion fails instead of throwing.
            var result = await call as LoginResponseEnvelope;
            Assert.NotNull(late.Store.SessionUser(result?.Body?.GetUserFilteredSessionIDResponse?.GetUserFilteredSessionIDResult));
        }
    }
}
