namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Tab of the bottom menu. The phone menu, the tablet bar and the page XAML name the tabs
    /// differently; every name of a tab has the same value.
    /// </summary>
    public enum BottomTabMenuType
    {
        FlightList,
        Flightlist = FlightList,
        FlightsPage = FlightList,
        Airports,
        Airport = Airports,
        AirportsPage = Airports,
        Routes,
        Route = Routes,
        RoutesPage = Routes,
        FlightWatch,
        FlightWatchPage = FlightWatch,
        Menu,
        Hamburger = Menu
    }
}
