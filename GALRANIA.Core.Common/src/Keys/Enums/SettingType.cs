namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Id of a stored filter setting. The menu and the filter master page spell the same setting
    /// differently; each pair shares one value so both screens read and write the same row.
    /// </summary>
    public enum SettingType
    {
        IsUsed,
        ShowFilter = IsUsed,
        Tail,
        FlightFilterTail = Tail,
        Crew,
        FlightFilterCrew = Crew,
        Departure,
        FlightFilterDep = Departure,
        Destination,
        FlightFilterDest = Destination,
        FlightNumber,
        FlightFilterFlightNo = FlightNumber,
        StdStart,
        FlightFilterStd = StdStart,
        SortField,
        FlightFilterSortField = SortField,
        SortType,
        FlightFilterSortType = SortType
    }
}
