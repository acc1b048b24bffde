using System.Linq;
using Xunit;

namespace BraraFen.Tests.Jobs
{
    [Collection(JobCollection.Name)]
    public class StartAndAccountTests
    {
        readonly JobFixture _jobs;

        public StartAndAccountTests(JobFixture jobs) => _jobs = jobs;

        [Fact]
        public void Start_ResolvesTheEndpointAndShowsTheLoginPage()
        {
            var phone = _jobs.Start();
            Assert.True(phone.WaitFor("txtUsername"), phone.Show());
            Assert.Contains("btnLogin", phone.Show());
            // A failed endpoint resolution shows an error toast.
            Assert.DoesNotContain(phone.Printed, line => line.StartsWith("TOAST"));
        }
    }
}
