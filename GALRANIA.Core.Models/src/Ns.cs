namespace GALRANIA.Core.Models
{
    /// <summary>
    /// XML namespaces of the briefing service's SOAP 1.2 messages.
    /// </summary>
    internal static class Ns
    {
        public const string Soap = "http://www.w3.org/2003/05/soap-envelope";
        public const string Brarafen = "http://brarafen.com/";
    }
}
