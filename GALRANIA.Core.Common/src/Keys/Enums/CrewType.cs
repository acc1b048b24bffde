namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Crew roles, matched by name (ignoring case) against the crew type text from the server.
    /// </summary>
    public enum CrewType
    {
        CommanderPilot,
        CoCommanderPilot
    }
}
