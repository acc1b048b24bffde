using System;
using System.Linq;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;
using GALRANIA.Core.Services.Keys;
using Server;
using Xunit;

namespace BraraFen.Tests.Services
{
    [Collection(BackEndCollection.Name)]
    public class FilingAndModeTests
    {
        readonly BackEndFixture backEnd;

        public FilingAndModeTests(BackEndFixture backEnd) => this.backEnd = backEnd;

        Guid[] PilotGufis => backEnd.Server.Store.FlightsOf(backEnd.Pilot)
            .Where(f => backEnd.Server.Store.Filing(f.Gufi) != null).Select(f => Guid.Parse(f.Gufi)).ToArray();

        [Fact]
        public async Task Filing_calls_carry_the_login_credentials()
        {
            var filing = BrarafenRawSoap.GetInstance();
            filing.Login(backEnd.Pilot.User, backEnd.Pilot.Password);

            Assert.True(await filing.IsAuthenticated());
            var infos = await filing.RetrieveFlightPlanFilingInformationForFlights(PilotGufis);
            Assert.Equal(PilotGufis, infos.Select(i => i.Gufi));

            filing.Login(backEnd.Pilot.User, "wrong");
            var error = await Assert.ThrowsAsync<Exception>(() => filing.IsAuthenticated());
            Assert.Contains("Credentials are not valid for " + backEnd.Pilot.User, error.Message);
        }

        [Fact]
        public async Task Delay_and_cancel_change_the_filing_state()
        {
            var filing = BrarafenRawSoap.GetInstance();
            filing.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            Guid delayed = PilotGufis[0], cancelled = PilotGufis[1];

            var window = await filing.GetDelayParameters(delayed);
            var newEobt = window.MinimumDelayTime.ToUniversalTime().AddMinutes(10);
            Assert.False(await filing.DelayFlightPlan(delayed, window.MinimumDelayTime.AddMinutes(window.MaxNoOfMinutesToDelay + 60)));
            Assert.True(await filing.DelayFlightPlan(delayed, newEobt));
            Assert.True(await filing.CancelFlightPlan(cancelled));

            var delayInfo = await filing.RetrieveFlightPlanFilingInformation(delayed);
            var cancelInfo = await filing.RetrieveFlightPlanFilingInformation(cancelled);
            Assert.True(delayInfo.IsDelayed);
            Assert.Equal(newEobt, delayInfo.EstimatedOffBlockTime.ToUniversalTime());
            Assert.True(cancelInfo.IsCancelled);
            Assert.Equal(FilingStatusEnum.Cancelled, cancelInfo.FilingStatus);
        }

        [Fact]
        public async Task Five_quick_taps_switch_calls_to_the_test_url()
        {
            var switcher = new ModeSwitcherService { CallBack = () => UrlSelectorService.IsTestMode = !UrlSelectorService.IsTestMode };
            using var testBackEnd = BackEnd.Start(0);
            try
            {
                ServiceConstants.TestBaseUrl = testBackEnd.TestApiUrl;
                for (var i = 0; i < 4; i++)
                    switcher.ClickListener();
                Assert.False(UrlSelectorService.IsTestMode);
                switcher.ClickListener();
                Assert.True(UrlSelectorService.IsTestMode);

                var api = await backEnd.StartApiAsync();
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
