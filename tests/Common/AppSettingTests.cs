using System;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Setting;
using Xunit;

namespace BraraFen.Tests.Common
{
    public class AppSettingTests : IDisposable
    {
        private readonly DataFolder _folder = new DataFolder();

        public void Dispose() => _folder.Dispose();

        [Fact]
        public void Values_are_kept_in_the_data_folder_with_their_type_and_DateTime_kind()
        {
            var received = new DateTime(2024, 3, 5, 14, 30, 0, DateTimeKind.Utc);
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, received);
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.QuickLoginKey, true);
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.UserNameKey, "abc.pilot");
            var first = _folder.Folder;

            // Another data folder is another device: nothing stored there.
            _folder.Use(first + "-other");
            Assert.Equal(DateTime.MinValue, AppSetting.Instance.GetValueOrDefault(CommonConstants.SessionReceivedKey, DateTime.MinValue));
            Assert.Null(AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null));

            // Back on the first device (as after a restart) every value reads as written.
            _folder.Use(first);
            var read = AppSetting.Instance.GetValueOrDefault(CommonConstants.SessionReceivedKey, DateTime.MinValue);
            Assert.Equal(received, read);
            Assert.Equal(DateTimeKind.Utc, read.Kind);
            Assert.True(AppSetting.Instance.GetValueOrDefault(CommonConstants.QuickLoginKey, false));
            Assert.Equal("abc.pilot", AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, string.Empty));
        }

        [Fact]
        public void Remove_drops_the_value_and_reports_whether_it_was_there()
        {
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.FlightListRetrievedKey, DateTime.Now);

            Assert.True(AppSetting.Instance.Remove(CommonConstants.FlightListRetrievedKey));
            Assert.False(AppSetting.Instance.Remove(CommonConstants.FlightListRetrievedKey));
            Assert.Equal(DateTime.MinValue, AppSetting.Instance.GetValueOrDefault(CommonConstants.FlightListRetrievedKey, DateTime.MinValue));
        }
    }
}
