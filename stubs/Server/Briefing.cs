// Stand-in for the company's back-end services: the briefing API. One URL; the first element in the SOAP
// body names the operation; everything below Body is in http://brarafen.com/. Answers are always HTTP 200:
// a bad session or unknown item shows as Succeed=false or as a missing Result, the way the app reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Server
{
    public class Briefing
    {
        static readonly XNamespace B = "http://brarafen.com/";
        readonly Store store;

        public Briefing(Store store) => this.store = store;

        static XElement E(string name, params object[] content) => new XElement(B + name, content);
        static XElement Status(string name, bool ok) => E(name, E("Succeed", ok));

        public Reply Handle(XDocument doc)
        {
            var op = Soap.Operation(doc);
            var ns = doc.Root.Name.Namespace == Soap.Soap11 ? Soap.Soap11 : Soap.Soap12;
            if (op == null) return Soap.Fault(ns, "Client", "The SOAP body holds no operation");
            var name = op.Name.LocalName;
            string V(string n) => Soap.Value(op, n);
            var user = store.SessionUser(V("SessionID"));
            object result = name switch
            {
                "GetUserFilteredSessionID" => Login(V("PartnerUser"), V("PartnerPassword"), V("CustomerUser"), V("CustomerPassword")),
                "GetFlightListSearch" => FlightList(user, V("ChangedAfter")),
                "GetFlight" => Flight(user == null ? null : store.FlightOf(user, Int(V("FlightID")))),
                "GetPDF_ShortATC" or "GetPDF_Logstring" or "GetPDF_Messages" or "GetPDF_WX" or "GetPDF_NOTAMs" or "GetPDF_ATC" =>
                    Pdf(name + "Result", user == null ? null : store.FlightOf(user, Int(V("FlightID"))), name[7..]),
                "GetPDF_FullPackage" => FullPackage(user == null ? null : store.FlightOf(user, Int(V("FlightID"))),
                    new[] { "ATC", "Charts", "FlightLog", "Messages", "Notams", "Uploaded", "WX" }.Where(k => V(k) == "true").ToList()),
                "GetFlightDocument" => FlightDocument(user, V("documentIdentifier")),
                "GetAirport" => user == null ? null : AirportResult(store.Airport(V("ICAO"))),
                "GetAirportList" => AirportList(user, (V("ICAOList") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)),
                "GetAirportNotams" => AirportNotams(user, op.Elements().FirstOrDefault(e => e.Name.LocalName == "ICAOList")?.Elements().Select(e => e.Value.Trim()).ToList(), V("ValidTime")),
                _ => Unknown,
            };
            if (result == Unknown) return Soap.Fault(ns, "Client", "Unknown operation " + name);
            return Soap.Envelope(ns, E(name + "Response", result), name);
        }

        static readonly object Unknown = new();

        static int Int(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : -1;

        XElement Login(string partner, string partnerPassword, string customer, string password)
        {
            string text;
            if (!store.IsPartner(partner, partnerPassword)) text = $"Credentials are not valid for partner {partner}";
            else
            {
                var user = store.FindUser(customer, password);
                text = user == null ? $"Credentials are not valid for {customer}" : store.NewSession(user);
            }
            return E("GetUserFilteredSessionIDResult", text);
        }

        XElement FlightList(User user, string changedAfter)
        {
            var after = DateTime.TryParse(changedAfter, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : DateTime.MinValue;
            var flights = user == null ? Enumerable.Empty<Flight>() : store.FlightsOf(user).Where(f => f.LastEdit > after);
            return E("GetFlightListSearchResult",
                E("Items", flights.Select(f => E("FlightListItem",
                    E("ID", f.Id), E("FPLID", f.FplId), E("FlightlogID", f.LogId), E("Gufi", f.Gufi.ToLowerInvariant()),
                    E("DEP", f.Dep), E("DEST", f.Dest), E("Alt1", f.Alt1), E("Alt2", f.Alt2), E("TOA", f.AcType), E("ACFTAIL", f.Tail),
                    E("ATCID", f.Callsign), E("ATCCtot", f.Ctot ?? ""),
                    E("STD", Store.Z(f.StdUtc)), E("STA", Store.Z(f.StaUtc)), E("LastEdit", Store.Z(f.LastEdit)),
                    E("Crew", store.CrewOf(f).Select(Crew))))),
                Status("Response", user != null), E("MoreFlightsToGet", false));
        }

        static XElement Crew(CrewMember c) => E("Crew", E("Id", c.Id), E("CrewType", c.Type), E("CrewName", c.Name), E("Initials", c.Id), E("Gsm", c.Gsm));

        string AirportName(string icao) => store.Airport(icao)?.Name ?? icao;

        XElement Flight(Flight f)
        {
            if (f == null) return E("GetFlightResult", Status("Responce", false));
            var dep = store.Airport(f.Dep);
            var dest = store.Airport(f.Dest);
            var now = DateTime.UtcNow;
            return E("GetFlightResult", Status("Responce", true),
                E("ID", f.Id), E("Gufi", f.Gufi.ToLowerInvariant()), E("FlightLogId", f.LogId), E("PpsName", f.Pps), E("AcfTail", f.Tail), E("Toa", f.AcType),
                E("Dep", f.Dep), E("Dest", f.Dest), E("Alt1", f.Alt1), E("Alt2", f.Alt2), E("DepIata", dep?.Iata), E("DestIata", dest?.Iata),
                E("STD", Store.Z(f.StdUtc)), E("STA", Store.Z(f.StaUtc)), E("LastEditDate", Store.Z(f.LastEdit)),
                E("Pax", f.Pax), E("Fuel", f.Fuel), E("TripFuel", f.Trip), E("Fl", f.Fl), E("RouteName", $"{f.Dep}{f.Dest}01"),
                E("RouteDistNm", store.Legs(f).Last().acc), E("WeightUnit", "KG"),
                E("DepMetar", dep == null ? null : store.Metar(dep, now)), E("DestMetar", dest == null ? null : store.Metar(dest, now)),
                E("FlightSummary", f.Summary == null ? null : string.Join("\n", SummaryLines(f))),
                E("Crews", store.CrewOf(f).Select(Crew)),
                E("RoutePoints", store.Legs(f).Select(l => E("RoutePoint", E("LAT", l.p.Lat), E("LON", l.p.Lon), E("IDENT", l.p.Id), E("LegAWY", l.p.Awy ?? "DCT"),
                    E("LegName", l.p.Id), E("ACCDIST", l.acc), E("DistRemaining", l.remaining), E("ACCTIME", l.minutes)))),
                E("ATCData", Atc(f).Select(kv => E(kv.Key, kv.Value))),
                E("Airports", new[] { f.Dep, f.Dest, f.Alt1, f.Alt2 }.Where(i => !string.IsNullOrEmpty(i)).Distinct()
                    .Select(i => E("AltAirport", E("Icao", i), E("Name", AirportName(i))))));
        }

        IEnumerable<string> SummaryLines(Flight f)
        {
            var legs = store.Legs(f);
            yield return $"{f.Callsign} {f.Dep}-{f.Dest} {f.StdUtc:dd MMM yyyy} STD {f.StdUtc:HH:mm}Z STA {f.StaUtc:HH:mm}Z";
            yield return $"{f.AcType} {f.Tail}, FL{f.Fl}, {legs.Last().acc} NM, pax {f.Pax}";
            yield return $"Block fuel {f.Fuel} kg, trip {f.Trip} kg, alternates {f.Alt1} {f.Alt2}";
            yield return f.Summary;
        }

        Dictionary<string, string> Atc(Flight f)
        {
            var crewCount = f.Crew.Count;
            var endurance = Store.Hhmm((int)(f.Block * (double)f.Fuel / f.Trip));
            return new()
            {
                ["ATCID"] = f.Callsign, ["ATCTOA"] = f.AcType, ["ATCRULE"] = "I", ["ATCTYPE"] = "S", ["ATCNUM"] = "1", ["ATCWAKE"] = "M",
                ["ATCEQUI"] = "SDE2FGHIRWY", ["ATCSSR"] = "LB1", ["ATCDEP"] = f.Dep, ["ATCTIME"] = $"{f.StdUtc:HHmm}",
                ["ATCSPEED"] = $"N{f.Speed:0000}", ["ATCFL"] = $"F{f.Fl:000}", ["ATCROUTE"] = f.Route, ["ATCDEST"] = f.Dest,
                ["ATCEET"] = Store.Hhmm(f.Block - 15), ["ATCALT1"] = f.Alt1, ["ATCALT2"] = f.Alt2,
                ["ATCINFO"] = $"PBN/A1B1D1 DOF/{f.StdUtc:yyMMdd} REG/{f.Tail.Replace("-", "")} OPR/BRA", ["ATCENDU"] = endurance,
                ["ATCPERS"] = (f.Pax + crewCount).ToString(CultureInfo.InvariantCulture), ["ATCRADI"] = "E", ["ATCSURV"] = "", ["ATCJACK"] = "LF",
                ["ATCDING"] = "", ["ATCCAP"] = "", ["ATCCOVER"] = "", ["ATCCOLO"] = "WHITE BLUE", ["ATCACCO"] = "", ["ATCREM"] = "",
                ["ATCPIC"] = store.CrewOf(f).FirstOrDefault(c => c.Type == "CommanderPilot")?.Name ?? "", ["ATCCTOT"] = f.Ctot ?? "",
            };
        }

        // The lines of one flight document; null when the flight has none of that kind.
        List<string> Lines(Flight f, string kind)
        {
            var now = DateTime.UtcNow;
            var icaos = new[] { f.Dep, f.Dest, f.Alt1, f.Alt2 }.Where(i => !string.IsNullOrEmpty(i)).Distinct().ToList();
            var a = Atc(f);
            switch (kind)
            {
                case "ShortATC":
                    return new() { $"(FPL-{f.Callsign}-IS", $"-{f.AcType}/M-{a["ATCEQUI"]}/{a["ATCSSR"]}", $"-{f.Dep}{a["ATCTIME"]}",
                        $"-{a["ATCSPEED"]}{a["ATCFL"]} {f.Route}", $"-{f.Dest}{a["ATCEET"]} {f.Alt1} {f.Alt2}", $"-{a["ATCINFO"]})",
                        "", $"CTOT: {(string.IsNullOrEmpty(f.Ctot) ? "none" : f.Ctot)}" };
                case "ATC":
                    return a.Select(kv => $"{kv.Key,-10} {kv.Value}").Prepend($"ATC flight plan {f.Callsign} {f.StdUtc:dd MMM yyyy}").Prepend("").ToList();
                case "Logstring":
                    var legs = store.Legs(f);
                    return legs.Select(l => $"{l.p.Id,-8} {l.p.Awy ?? "DCT",-7} {l.p.Lat,9:0.000} {l.p.Lon,9:0.000} {l.acc,6} {l.remaining,6} {Store.Hhmm(l.minutes),6} {f.Fuel - f.Trip * l.acc / Math.Max(1, legs.Last().acc),7}")
                        .Prepend($"{"WPT",-8} {"AWY",-7} {"LAT",9} {"LON",9} {"ACC NM",6} {"REM NM",6} {"TIME",6} {"FOB KG",7}")
                        .Prepend($"Flight log {f.LogId}  {f.Dep}-{f.Dest}  STD {Store.Z(f.StdUtc)}").ToList();
                case "Messages":
                    return f.Messages.Count == 0 ? null : f.Messages.Prepend($"Messages for {f.Callsign} {f.StdUtc:dd MMM}").ToList();
                case "WX":
                    return icaos.SelectMany(i =>
                    {
                        var ap = store.Airport(i);
                        var taf = ap == null ? default : store.Taf(ap, now);
                        return new[] { $"{i} {ap?.Name}", ap == null ? "no data" : store.Metar(ap, now) ?? "METAR not available", taf.text ?? "TAF not available", "" };
                    }).ToList();
                case "NOTAMs":
                    var notams = store.NotamsAt(icaos, f.StdUtc.AddHours(-1), f.StaUtc.AddHours(1)).ToList();
                    return notams.Count == 0 ? null : notams.SelectMany(n => NotamLines(n).Append("")).Prepend($"NOTAMs valid {f.StdUtc.AddHours(-1):dd HH:mm}Z-{f.StaUtc.AddHours(1):dd HH:mm}Z for {string.Join(" ", icaos)}").ToList();
                case "Uploaded":
                    return f.Uploaded.Count == 0 ? null : f.Uploaded.SelectMany(d => d.Lines.Prepend(d.Title).Append("")).ToList();
                case "Charts":
                    return f.Charts ? new[] { "RS_WT_DefaultFL", "RS_SWC_M", "CS" }.SelectMany(c => Chart(f, c).Append("")).ToList() : null;
                default:
                    return null;
            }
        }

        static string Year(Notam n) => n.From.ToString("yy", CultureInfo.InvariantCulture);

        static IEnumerable<string> NotamLines(Notam n) => new[]
        {
            $"{n.Series}{n.Seq:0000}/{Year(n)} NOTAMN  {n.Icao}",
            $"Q) {n.Fir}/{n.Q}/IV/NBO/A/{n.Lower:000}/{n.Upper:000}",
            $"B) {n.From:yyMMddHHmm} C) {(n.ToHours == null ? "PERM" : n.To.ToString("yyMMddHHmm", CultureInfo.InvariantCulture))}",
            $"E) {n.E}",
        };

        static readonly Dictionary<string, string> ChartNames = new() { ["RS_WT_DefaultFL"] = "Wind/temperature chart", ["RS_SWC_M"] = "Significant weather chart", ["CS"] = "Cross-section" };

        IEnumerable<string> Chart(Flight f, string kind)
        {
            yield return $"{ChartNames[kind]} {f.Dep}-{f.Dest} FL{f.Fl} valid {Store.Hour6(f.StdUtc):dd HH}00Z";
            foreach (var l in store.Legs(f))
            {
                // Wind and temperature modelled from position and level, so the chart follows the route.
                var dir = (int)(240 + 30 * Math.Sin(l.p.Lon / 10)) / 10 * 10;
                var speed = (int)(30 + Math.Abs(l.p.Lat - 40) * 2 + f.Fl / 20);
                var temp = -(int)(f.Fl / 10 * 2 - 15 + Math.Abs(l.p.Lat - 45) / 3);
                yield return kind switch
                {
                    "RS_WT_DefaultFL" => $"{l.p.Id,-8} FL{f.Fl} {dir:000}/{speed:000}KT {temp}C",
                    "RS_SWC_M" => $"{l.p.Id,-8} {(speed > 60 ? "JET STREAM, MOD CAT FL" + (f.Fl - 40) + "-" + (f.Fl + 20) : "NIL SIGWX")}",
                    _ => $"{l.p.Id,-8} {new string('-', Math.Max(1, l.minutes / 5))} FL{(l.remaining == 0 || l.acc == 0 ? 0 : f.Fl)}",
                };
            }
        }

        XElement Pdf(string element, Flight f, string kind)
        {
            var lines = f == null ? null : Lines(f, kind);
            // A known flight without that document answers with a failed status and no file.
            if (lines == null) return f == null ? null : E(element, Status("Responce", false));
            var title = $"{kind} {f.Callsign} {f.Dep}-{f.Dest} {f.StdUtc:dd MMM yyyy}";
            return E(element, E("BArray", Convert.ToBase64String(Server.Pdf.Build(title, lines))), E("FileName", $"{f.LogId}_{kind}.pdf"), Status("Responce", true));
        }

        XElement FullPackage(Flight f, List<string> parts)
        {
            var map = new Dictionary<string, string> { ["ATC"] = "ATC", ["Charts"] = "Charts", ["FlightLog"] = "Logstring", ["Messages"] = "Messages", ["Notams"] = "NOTAMs", ["Uploaded"] = "Uploaded", ["WX"] = "WX" };
            var sections = f == null ? new List<string>() : parts.Select(p => (p, lines: Lines(f, map[p]))).Where(s => s.lines != null)
                .SelectMany((s, i) => (i == 0 ? new List<string>() : new List<string> { "\f" }).Append($"--- {s.p} ---").Concat(s.lines)).ToList();
            if (sections.Count == 0) return null;
            var kind = parts.Count == 1 ? parts[0] : "Package";
            return E("GetPDF_FullPackageResult", E("BArray", Convert.ToBase64String(Server.Pdf.Build($"{kind} {f.Callsign} {f.Dep}-{f.Dest} {f.StdUtc:dd MMM yyyy}", sections))),
                E("FileName", $"{f.LogId}_{kind}.pdf"), Status("Responce", true));
        }

        // documentIdentifier: WeatherChart&<flight id>&RS_WT_DefaultFL | RS_SWC_M | CS
        XElement FlightDocument(User user, string identifier)
        {
            var parts = (identifier ?? "").Split('&');
            var f = user != null && parts.Length == 3 && parts[0] == "WeatherChart" ? store.FlightOf(user, Int(parts[1])) : null;
            if (f == null || !f.Charts || !ChartNames.ContainsKey(parts[2])) return null;
            var title = $"{ChartNames[parts[2]]} {f.Callsign} {f.Dep}-{f.Dest}";
            return E("GetFlightDocumentResult", E("Meta", E("Title", title)), E("ByteArray", Convert.ToBase64String(Server.Pdf.Build(title, Chart(f, parts[2])))), Status("Response", true));
        }

        IEnumerable<XElement> AirportFields(Airport a) => new[]
        {
            E("ICAO", a.Icao), E("IATA", a.Iata), E("Name", a.Name), E("LAT", a.Lat), E("LON", a.Lon), E("ELEV", a.Elev),
            E("FIR", a.Fir), E("VAR", a.Var), E("RunWL", a.RunWl), E("Metar", store.Metar(a, DateTime.UtcNow) ?? ""),
        };

        XElement AirportResult(Airport a)
        {
            if (a == null) return null;
            var taf = store.Taf(a, DateTime.UtcNow);
            return E("GetAirportResult", AirportFields(a), taf.type == null ? null : E("TAF", E("Type", taf.type), taf.text == null ? null : E("Text", taf.text)));
        }

        XElement AirportList(User user, string[] icaos) =>
            E("GetAirportListResult", E("Airports", user == null ? null : icaos.Select(store.Airport).Where(a => a != null).Distinct().Select(a => E("Airport", AirportFields(a)))),
                Status("Response", user != null));

        XElement AirportNotams(User user, List<string> icaos, string validTime)
        {
            var at = DateTimeOffset.TryParse(validTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var t) ? t.UtcDateTime : DateTime.UtcNow;
            var notams = user == null || icaos == null ? Enumerable.Empty<Notam>() : store.NotamsAt(icaos, at, at);
            return E("GetAirportNotamsResult", E("Notams", notams.Select(n => E("Notam",
                    E("Number", $"{n.Series}{n.Seq:0000}/{Year(n)}"), E("Text", n.E), E("FromDate", Store.Z(n.From)), E("ToDate", Store.Z(n.To)),
                    E("FromLevel", n.Lower), E("ToLevel", n.Upper), E("Fir", n.Fir), E("QCode", n.Q), E("ECode", n.E), E("ICAO", n.Icao),
                    E("UniformAbbreviation", n.Q.Length >= 5 ? n.Q.Substring(1, 4) : n.Q), E("Year", n.From.Year), E("Provider", "EAD")))),
                Status("Responce", user != null));
        }
    }
}
