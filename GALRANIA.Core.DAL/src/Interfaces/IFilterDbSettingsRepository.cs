/*
 * Contract for saving FilterDbSettings and reading a setting back as a string by SettingType and
 * user name.
 */
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IFilterDbSettingsRepository
    {
        Task InsertOrUpdateFilterSetting(FilterDbSettings filterDbSettings);

        Task<string> GetFilterSettingAsync(SettingType id, string currentUserName);
    }
}
