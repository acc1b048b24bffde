// Stand-in for the company's back-end services: the endpoint resolver and the flight-plan filing
// service (SOAP 1.1, credentials in the SelnoTixCredentials header), answered from the data and the
// filing state, which delays and cancellations change.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    public class FilingService
    {
        static readonly XNamespace Urlfetcher = "http://www.provider.example/urlfetcher", Fs = "http://www.selnotix.dk/FilingService",
            Dc = "http://schemas.datacontract.org/2004/07/SelnoTix.BraraFen.FilingService.Contract";
        const string ActionBase = "http://www.selnotix.dk/FilingService/IFilingService/";
        readonly Store store;

        public FilingService(Store store) => this.store = store;

        /// <summary>ResolveServices: the briefing-API URL on this server for a known app key and name.</summary>
        public Reply Resolve(XDocument doc, string baseUrl)
        {
            var op = Soap.Operation(doc);
            string key = Soap.Value(op, "apiKey"), name = Soap.Value(op, "appName");
            var app = store.Accounts.Apps.FirstOrDefault(a => a.ApiKey == key && string.Equals(a.AppName, name, StringComparison.OrdinalIgnoreCase));
            if (op == null || app == null)
                return Soap.Fault(Soap.Soap11, "Client", $"No service is registered for application '{name}' with this key");
            return Soap.Envelope(Soap.Soap11, new XElement(Urlfetcher + "ResolveServiceSingleCustomerResponse",
                new XElement(Urlfetcher + "Services", new XElement(Urlfetcher + "ServiceInfo",
                    new XElement(Urlfetcher + "Name", app.AppName), new XElement(Urlfetcher + "Version", app.Version),
                    new XElement(Urlfetcher + "Url", baseUrl + app.ApiPath), new XElement(Urlfetcher + "Properties")))), "ResolveServices");
        }

        public Reply Handle(XDocument doc, string soapAction)
        {
            var op = Soap.Operation(doc);
            var name = op?.Name.LocalName;
            var action = soapAction.Trim('"');
            if (name == null || action.Length > 0 && action != ActionBase + name)
                return Error("Unknown or mismatched SOAP action '" + action + "'");

            var creds = Soap.Header(doc)?.Elements().FirstOrDefault(e => e.Name.LocalName == "SelnoTixCredentials");
            string type = Soap.Value(creds, "Type"), user = Soap.Value(creds, "Username"), password = Soap.Value(creds, "Password");
            var u = type == "User" ? store.FindUser(user, password) : null;
            var partner = type == "Partner" && store.IsPartner(user, password);
            if (u == null && !partner)
                return Error($"Credentials are not valid for {user}");
            bool rights = u?.CancelDelay == true;

            if (name == "IsAuthenticated")
                return Result(name, rights);
            if (name == "RetrieveFlightPlanFilingInformationForFlights")
            {
                var gufis = op.Elements().FirstOrDefault(e => e.Name.LocalName == "flightIdentifications")?.Elements().Select(e => e.Value.Trim()) ?? Enumerable.Empty<string>();
                return Result(name, gufis.Select(g => store.Filing(g)).Where(g => g != null && Visible(u, g)).Select(g => Info(Dc + "FlightPlanFilingInformation", g)));
            }

            var filing = store.Filing(Soap.Value(op, "gufi"));
            if (filing == null || !Visible(u, filing))
                return Error($"No flight plan with GUFI {Soap.Value(op, "gufi")}");
            switch (name)
            {
                case "RetrieveFlightPlanFilingInformation":
                    return Result(name, Info(null, filing).Elements());
                case "GetDelayParameters":
                    var (min, max) = store.DelayWindow(filing);
                    return Result(name, new XElement(Dc + "Gufi", filing.Gufi.ToLowerInvariant()), new XElement(Dc + "MaxNoOfMinutesToDelay", max), new XElement(Dc + "MinimumDelayTime", Store.Z(min)));
                case "DelayFlightPlan":
                    var eobt = DateTime.Parse(Soap.Value(op, "newEOBT"), Store.Inv, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
                    var window = store.DelayWindow(filing);
                    var ok = rights && !filing.Cancelled && eobt >= window.min && eobt <= window.min.AddMinutes(window.max);
                    if (ok)
                        lock (filing) { filing.DelayedMinutes = (int)(eobt - store.FlightByGufi(filing.Gufi).StdUtc).TotalMinutes; filing.Eobt = eobt; }
                    return Result(name, ok);
                case "CancelFlightPlan":
                    var done = rights && !filing.Cancelled;
                    if (done)
                        lock (filing) { filing.Cancelled = true; filing.Status = "Cancelled"; }
                    return Result(name, done);
                default:
                    return Error("Unknown operation " + name);
            }
        }

        // A user sees the filing records of his own flights; a partner sees all.
        bool Visible(User u, Filing g) => u == null || store.Sees(u, store.FlightByGufi(g.Gufi));

        XElement Info(XName element, Filing g)
        {
            var f = store.FlightByGufi(g.Gufi);
            var gufi = g.Gufi.ToLowerInvariant();
            XElement D(string n, object v) => new XElement(Dc + n, v);
            return new XElement(element ?? Dc + "Info", new XAttribute(XNamespace.Xmlns + "a", Dc),
                D("ATCId", f.Callsign), D("Comment", g.Comment ?? ""), D("Departure", f.Dep), D("Destination", f.Dest),
                D("DetailedFilingStatus", g.Units.Select(unit => D("FlightPlanFilingStatus", new[] { D("ATCUnitName", unit), D("FilingStatus", g.Status), D("Gufi", gufi) }))),
                D("EstimatedOffBlockTime", Store.Z(g.Eobt)), D("FilingStatus", g.Status), D("FlightPlanId", g.PlanId), D("Gufi", gufi),
                D("IsCancelled", g.Cancelled), D("IsDelayed", g.DelayedMinutes != 0), D("PPSName", f.Pps), D("ScheduledTimeOfDeparture", Store.Z(f.StdUtc)));
        }

        static Reply Result(string op, params object[] content) =>
            Soap.Envelope(Soap.Soap11, new XElement(Fs + (op + "Response"), new XElement(Fs + (op + "Result"), new XAttribute(XNamespace.Xmlns + "a", Dc), content)), op);

        static Reply Error(string message) =>
            Soap.Fault(Soap.Soap11, "Client", message, new XElement(Fs + "Error", new XElement(Fs + "Message", message)));
    }
}
