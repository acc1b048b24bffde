/*
 * Checks that the filing service's refusal of the credentials surfaces as an error, and that the
 * mode switcher does not switch on four taps.
 */
using System;
using System.Threading.Tasks;
using BraraFen.Tests.Common;
using BraraFen.Tests.Jobs;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.BrarafenFiling;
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
            // The wrong password is given to Login; the refusal only appears as an exception from
            // IsAuthenticated.
            filing.Login(backEnd.Pilot.User, "wrong");

            var error = await Assert.ThrowsAsync<Exception>(() => filing.IsAuthenticated());
            Assert.Contains("Credentials are not valid for " + backEnd.Pilot.User, error.Message);
        }

        [Fact]
        public void Four_quick_taps_do_not_switch_the_mode()
        {
            var switched = false;
            var switcher = new ModeSwitcherService { CallBack = () => switched = true };
            // Four taps is one short of the five that switch the mode in the test-mode job.
            for (var i = 0; i < 4; i++)
                switcher.ClickListener();
            Assert.False(switched);
        }
    }
}
