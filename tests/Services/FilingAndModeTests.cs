using System;
using System.Threading.Tasks;
using BraraFen.Tests.Common;
using BraraFen.Tests.Jobs;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.Keys;
using Server;
using Xunit;

namespace BraraFen.Tests.Services
{
    [Collection(JobCollection.Name)]
    public class FilingAndModeTests : IDisposable
    {
        readonly JobFixture backEnd;
        readonly DataFolder _folder = new DataFolder();

        public FilingAndModeTests(JobFixture backEnd) => this.backEnd = backEnd;

        public void Dispose() => _folder.Dispose();

        [Fact]
        public async Task Filing_service_refusing_the_credentials_is_an_error_with_its_reason()
        {
            await backEnd.StartApiAsync();
            var filing = BrarafenRawSoap.GetInstance();
            filing.Login(backEnd.Pilot.User, "wrong");

            var error = await Assert.ThrowsAsync<Exception>(() => filing.IsAuthenticated());
            Assert.Contains("Credentials are not valid for " + backEnd.Pilot.User, error.Message);
        }

        [Fact]
        public async Task Five_quick_taps_switch_calls_to_the_test_url()
        {
            var switcher = new ModeSwitcherService { CallBack = () => UrlSelectorService.IsTestMode = !UrlSelectorService.IsTestMode };
            using var testBackEnd = BackEnd.Start(0);
            try
            {
                var api = await backEnd.StartApiAsync();
                ServiceConstants.TestBaseUrl = testBackEnd.TestApiUrl;
                for (var i = 0; i < 4; i++)
                    switcher.ClickListener();
                Assert.False(UrlSelectorService.IsTestMode);
                switcher.ClickListener();
                Assert.True(UrlSelectorService.IsTestMode);

                var result = await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);

                var session = AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty);
                Assert.Equal(WebApiErrorCode.Success, result.Code);
                Assert.NotNull(testBackEnd.Store.SessionUser(session));
                Assert.Null(backEnd.Server.Store.SessionUser(session));
            }
            finally
            {
                UrlSelectorService.IsTestMode = false;
                ServiceConstants.TestBaseUrl = backEnd.Server.TestApiUrl;
            }
        }
    }
}
