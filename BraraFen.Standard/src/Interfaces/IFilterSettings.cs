/*
 * Contract for loading, clearing and applying flight list filters and sorting over
 * FlightListItemDto items.
 */
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BraraFen.Standard.Interfaces
{
    public interface IFilterSettings
    {
        bool IsFilterNotEmpty();
        Task<List<string>> LoadAndParseTextFiler(GALRANIA.Core.Common.Keys.Enums.SettingType type, string currentUserName);
        Task ClearFilter();
        Task<IEnumerable<FlightListItemDto>> SortByDefault();
        Task LoadFilterFromDb();
        /// <summary>
        /// Turns a numeric code into a start and end date range through out parameters.
        /// </summary>
        void GetDateTimeByStdCode(int code, out DateTime startDatetime, out DateTime endDatetime);
        /// <summary>
        /// Sorts by reassigning the caller's variable through ref.
        /// </summary>
        void SortList(ref IEnumerable<FlightListItemDto> list);
        Task<IEnumerable<FlightListItemDto>> HandleFilterData();
        Task<IEnumerable<FlightListItemDto>> FilterData();
    }
}
