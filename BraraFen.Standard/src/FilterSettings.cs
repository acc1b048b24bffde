/*
 * Holds one user's flight-list filter in memory, loads it from and clears it in the filter
 * settings repository, and applies it to the flights from the flight repository. LoadFilterFromDb
 * must run before FilterData or HandleFilterData to see stored values; until then every field is
 * empty and the STD window is "all", so everything passes. Text filters are kept as upper-case
 * tokens, and FilterData combines fields with AND and tokens within a field with OR.
 * HandleFilterData then orders the result with SortList by the stored sort field and direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using BraraFen.Standard.Interfaces;

namespace BraraFen.Standard
{
    /// <summary>
    /// The flight list filter of the current user, as the filter pages store it: text filters
    /// (several values split by comma, semicolon or space; a flight matches any of them), an STD
    /// window and a sort order.
    /// STD window codes (filter_std1..6 in order): 0 today (UTC day), 1 next 24 hours, 2 all
    /// (the default, no window), 3 next 48 hours, 4 last 24 hours, 5 last 7 days.
    /// Sort fields (sort_field1..3 in order): 0 flight number, 1 tail, 2 STD (the default);
    /// sort types: 0 ascending (the default), 1 descending.
    /// </summary>
    public class FilterSettings : IFilterSettings
    {
        /// <summary>
        /// These defaults are codes from the tables above: 2 is the "all" STD window, 2 sorts by
        /// STD and 0 is ascending.
        /// </summary>
        public const int DefaultStd = 2;
        public const int DefaultSortField = 2;
        public const int DefaultSortType = 0;

        /// <summary>
        /// Splitting on these and dropping empty parts turns "g-abcd, g-efgh;" into "G-ABCD" and
        /// "G-EFGH".
        /// </summary>
        private static readonly char[] Separators = { ',', ';', ' ' };

        private readonly IFilterDbSettingsRepository _filterDbSettingsRepository;
        private readonly IFlightListItemRepository _flightListItemRepository;

        /// <summary>
        /// An empty list means that field does not filter; non-empty lists hold trimmed upper-case
        /// tokens.
        /// </summary>
        private List<string> _tails = new List<string>();
        private List<string> _crews = new List<string>();
        private List<string> _departures = new List<string>();
        private List<string> _destinations = new List<string>();
        private List<string> _flightNumbers = new List<string>();
        private int _std = DefaultStd;
        private int _sortField = DefaultSortField;
        private int _sortType = DefaultSortType;

        public FilterSettings(IFilterDbSettingsRepository filterDbSettingsRepository, IFlightListItemRepository flightListItemRepository)
        {
            _filterDbSettingsRepository = filterDbSettingsRepository;
            _flightListItemRepository = flightListItemRepository;
        }

        /// <summary>
        /// Settings rows are stored per user under this name; it is empty when no user name is
        /// saved.
        /// </summary>
        private static string CurrentUserName => AppSetting.Instance.GetValueOrDefault(CommonConstants.UserNameKey, string.Empty);

        /// <summary>
        /// Sort choices are left out on purpose of this test: only something that hides flights
        /// counts as an active filter.
        /// </summary>
        public bool IsFilterNotEmpty()
        {
            return _tails.Any() || _crews.Any() || _departures.Any() || _destinations.Any() || _flightNumbers.Any() || _std != DefaultStd;
        }

        /// <summary>
        /// A missing setting reads as null and becomes an empty list; tokens are upper-cased here
        /// so Matches only has to upper-case the flight's value.
        /// </summary>
        public async Task<List<string>> LoadAndParseTextFiler(SettingType type, string currentUserName)
        {
            var text = await _filterDbSettingsRepository.GetFilterSettingAsync(type, currentUserName);
            return (text ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim().ToUpperInvariant())
                .ToList();
        }

        /// <summary>
        /// Each await replaces one field in turn; the counts 6, 3 and 2 are how many codes the STD
        /// window, sort field and sort type have.
        /// </summary>
        public async Task LoadFilterFromDb()
        {
            var userName = CurrentUserName;
            _tails = await LoadAndParseTextFiler(SettingType.Tail, userName);
            _crews = await LoadAndParseTextFiler(SettingType.Crew, userName);
            _departures = await LoadAndParseTextFiler(SettingType.Departure, userName);
            _destinations = await LoadAndParseTextFiler(SettingType.Destination, userName);
            _flightNumbers = await LoadAndParseTextFiler(SettingType.FlightNumber, userName);
            _std = await LoadIndexAsync(SettingType.StdStart, userName, DefaultStd, 6);
            _sortField = await LoadIndexAsync(SettingType.SortField, userName, DefaultSortField, 3);
            _sortType = await LoadIndexAsync(SettingType.SortType, userName, DefaultSortType, 2);
        }

        /// <summary>
        /// A missing, non-numeric or out-of-range value gives the default.
        /// </summary>
        private async Task<int> LoadIndexAsync(SettingType type, string userName, int defaultValue, int count)
        {
            var text = await _filterDbSettingsRepository.GetFilterSettingAsync(type, userName);
            // For example "7" for the STD window (count 6) and "x" both give the default 2, while
            // "4" is kept.
            return int.TryParse(text, out var value) && value >= 0 && value < count ? value : defaultValue;
        }

        /// <summary>
        /// Stored values are reset first and the in-memory state afterwards, so if a save fails the
        /// filter in memory stays as it was.
        /// </summary>
        public async Task ClearFilter()
        {
            var userName = CurrentUserName;
            foreach (var type in new[] { SettingType.Tail, SettingType.Crew, SettingType.Departure, SettingType.Destination, SettingType.FlightNumber })
            {
                await SaveAsync(type, userName, string.Empty);
            }

            await SaveAsync(SettingType.StdStart, userName, DefaultStd.ToString());
            await SaveAsync(SettingType.SortField, userName, DefaultSortField.ToString());
            await SaveAsync(SettingType.SortType, userName, DefaultSortType.ToString());

            _tails = new List<string>();
            _crews = new List<string>();
            _departures = new List<string>();
            _destinations = new List<string>();
            _flightNumbers = new List<string>();
            _std = DefaultStd;
            _sortField = DefaultSortField;
            _sortType = DefaultSortType;
        }

        private Task SaveAsync(SettingType type, string userName, string value)
        {
            // PrimKey joins the user name and the setting type name, giving one row per user and
            // setting; Id holds the enum value.
            return _filterDbSettingsRepository.InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)type, Value = value, UserName = userName, PrimKey = userName + type.ToString() });
        }

        /// <summary>
        /// Ignores the current filter and sort settings entirely and returns every flight by
        /// ascending STD.
        /// </summary>
        public async Task<IEnumerable<FlightListItemDto>> SortByDefault()
        {
            var flights = await _flightListItemRepository.GetFlights() ?? new List<FlightListItemDto>();
            return flights.OrderBy(f => f.STD).ToList();
        }

        /// <summary>
        /// All windows are in UTC. At 14:30 UTC, code 0 gives today 00:00 to tomorrow 00:00 and
        /// code 1 gives 14:30 today to 14:30 tomorrow; code 2 and any unknown code give the whole
        /// DateTime range.
        /// </summary>
        public void GetDateTimeByStdCode(int code, out DateTime startDatetime, out DateTime endDatetime)
        {
            var now = DateTime.UtcNow;
            switch (code)
            {
                case 0:
                    startDatetime = now.Date;
                    endDatetime = now.Date.AddDays(1);
                    break;
                case 1:
                    startDatetime = now;
                    endDatetime = now.AddHours(24);
                    break;
                case 3:
                    startDatetime = now;
                    endDatetime = now.AddHours(48);
                    break;
                case 4:
                    startDatetime = now.AddHours(-24);
                    endDatetime = now;
                    break;
                case 5:
                    startDatetime = now.AddDays(-7);
                    endDatetime = now;
                    break;
                default:
                    startDatetime = DateTime.MinValue;
                    endDatetime = DateTime.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// The caller's variable is replaced by a materialised list. STD breaks ties, always
        /// ascending, so with a descending tail sort two flights of the same tail still run
        /// earliest first; null flight numbers and tails sort as empty strings.
        /// </summary>
        public void SortList(ref IEnumerable<FlightListItemDto> list)
        {
            Func<FlightListItemDto, object> key;
            switch (_sortField)
            {
                case 0:
                    key = f => f.FlightlogId ?? string.Empty;
                    break;
                case 1:
                    key = f => f.ACFTAIL ?? string.Empty;
                    break;
                default:
                    key = f => f.STD;
                    break;
            }

            var sorted = _sortType == 1 ? list.OrderByDescending(key) : list.OrderBy(key);
            list = sorted.ThenBy(f => f.STD).ToList();
        }

        /// <summary>
        /// Filtering comes first so only the surviving flights are sorted.
        /// </summary>
        public async Task<IEnumerable<FlightListItemDto>> HandleFilterData()
        {
            var list = await FilterData();
            SortList(ref list);
            return list;
        }

        /// <summary>
        /// A missing crew list counts as empty, so when a crew filter is set such a flight fails;
        /// otherwise one crew member whose initials, ID or name contains a token is enough. Both
        /// STD bounds are inclusive.
        /// </summary>
        public async Task<IEnumerable<FlightListItemDto>> FilterData()
        {
            var flights = await _flightListItemRepository.GetFlights() ?? new List<FlightListItemDto>();
            GetDateTimeByStdCode(_std, out var start, out var end);

            return flights.Where(f =>
                    Matches(_tails, f.ACFTAIL) &&
                    Matches(_departures, f.DEP) &&
                    Matches(_destinations, f.DEST) &&
                    Matches(_flightNumbers, f.FlightlogId) &&
                    (!_crews.Any() || (f.CrewDto ?? new List<CrewDto>()).Any(c => Matches(_crews, c.Initials) || Matches(_crews, c.ID) || Matches(_crews, c.CrewName))) &&
                    f.STD >= start && f.STD <= end)
                .ToList();
        }

        /// <summary>
        /// True with no tokens, or when the value holds one of them (ignoring case).
        /// </summary>
        private static bool Matches(List<string> tokens, string value)
        {
            // Matching is by substring, not equality: the token "AB" matches the tail "GABC". A
            // null value becomes empty and matches no token.
            if (!tokens.Any())
            {
                return true;
            }

            var upper = (value ?? string.Empty).ToUpperInvariant();
            return tokens.Any(t => upper.Contains(t));
        }
    }
}
