/*
 * Stores filter settings per setting type and user name, and reads one back as its string value,
 * mapped through AutoMapper to FilterDbSettingDto.
 */
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using System.Threading.Tasks;
using AutoMapper;
using System;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.DAL.DALUtils;
using GALRANIA.Core.Common.HelperClasses;

namespace GALRANIA.Core.DAL
{
    public class FilterDbSettingsDal : Repository<FilterDbSettings>, IFilterDbSettingsRepository
    {
        private readonly IMapper _mapper;
        public FilterDbSettingsDal(IMapper mapper) => _mapper= mapper;

        public async Task InsertOrUpdateFilterSetting(FilterDbSettings filterDbSettings)
        {
            await InsertOrUpdateAsync(filterDbSettings, true);
        }

        public async Task<string> GetFilterSettingAsync(SettingType id, string currentUserName)
        {
            // A null user name is treated as empty, so the query matches settings stored with an
            // empty name instead of comparing against null.
            currentUserName ??= string.Empty;
            // The user name must match exactly, case included, and the SettingType is compared by
            // its int value.
            var filterDbSettingses = await this.GetWithPredicateMap<FilterDbSettings, FilterDbSettingDto>(_mapper, filterDbSettings => (filterDbSettings.Id == (int)id) && filterDbSettings.UserName.Equals(currentUserName));
            if (filterDbSettingses != null)
            {
                var filterDbSettings = System.Linq.Enumerable.FirstOrDefault(filterDbSettingses);
                if (filterDbSettings != null)
                {
                    return filterDbSettings.Value;
                }
            }
            return string.Empty;
        }
    }
}
