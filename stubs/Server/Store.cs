// Stand-in for the company's back-end services: the data they serve, read from Data/*.json, with every
// date laid relative to the day the server starts, plus the sessions and the flight-plan filing state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Server
{
    public class AppKey { public string ApiKey, AppName, Version, ApiPath; }
    public class Login { public string User, Password; }
    public class User : Login { public string CrewId; public bool CancelDelay, AllFlights; }
    public class Accounts { public List<AppKey> Apps; public List<Login> Partners; public List<User> Users; }
    public class CrewMember { public string Id, Type, Name, Gsm; }
    public class Point { public string Id, Awy; public double Lat, Lon; }
    public class Doc { public string Title; public List<string> Lines; }
    public class Flight
    {
        public int Id, FplId, Day, Block, Pax, Fuel, Trip, Fl, Speed;
        public string Gufi, LogId, Callsign, Tail, AcType, Pps, Dep, Dest, Alt1, Alt2, Std, Ctot, Route, Summary;
        public double EditedHoursAgo;
        public bool Charts;
        public List<string> Crew = new(), Messages = new();
        public List<Doc> Uploaded = new();
        public List<Point> Points = new();
        public DateTime StdUtc, StaUtc, LastEdit;
    }
    public class FlightData { public List<CrewMember> Crew; public List<Flight> Flights; }
    public class Weather { public string Wind, Vis, Cloud, TafType; public int Temp, Dew, Qnh; public List<string> Taf; }
    public class Airport { public string Icao, Iata, Name, Fir; public double Lat, Lon; public int Elev, Var, RunWl; public Weather Wx; }
    public class Notam { public string Icao, Series, Fir, Q, E; public int Seq, Lower, Upper; public double FromHours; public double? ToHours; public DateTime From, To; }
    public class Filing
    {
        public string Gufi, Status, Comment;
        public int PlanId, MaxDelay, DelayedMinutes;
        public bool Cancelled;
        public List<string> Units = new();
        public DateTime Eobt;
    }

    public class Store
    {
        static readonly JsonSerializerOptions Json = new() { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public readonly DateTime Start = DateTime.UtcNow;
        public Accounts Accounts;
        public List<CrewMember> Crew;
        public List<Flight> Flights;
        public List<Airport> Airports;
        public List<Notam> Notams;
        public List<Filing> Filings;
        readonly Dictionary<string, (User user, DateTime expires)> sessions = new();
        public static readonly TimeSpan SessionLife = TimeSpan.FromHours(2);

        public Store(string dataDir)
        {
            Accounts = Read<Accounts>(dataDir, "accounts.json");
            var fd = Read<FlightData>(dataDir, "flights.json");
            Crew = fd.Crew; Flights = fd.Flights;
            Airports = Read<List<Airport>>(dataDir, "airports.json");
            Notams = Read<List<Notam>>(dataDir, "notams.json");
            Filings = Read<List<Filing>>(dataDir, "filing.json");
            var today = Start.Date;
            foreach (var f in Flights)
            {
                f.StdUtc = today.AddDays(f.Day) + TimeSpan.Parse(f.Std, Inv);
                f.StaUtc = f.StdUtc.AddMinutes(f.Block);
                f.LastEdit = Start.AddHours(-f.EditedHoursAgo).AddTicks(-(Start.Ticks % TimeSpan.TicksPerSecond));
            }
            foreach (var n in Notams)
            {
                n.From = Hour(Start.AddHours(n.FromHours));
                n.To = n.ToHours.HasValue ? Hour(Start.AddHours(n.ToHours.Value)) : new DateTime(2099, 12, 31, 23, 59, 0, DateTimeKind.Utc);
            }
            foreach (var g in Filings)
                g.Eobt = FlightByGufi(g.Gufi).StdUtc.AddMinutes(g.DelayedMinutes);
        }

        public static DateTime Hour6(DateTime d) => new DateTime(d.Year, d.Month, d.Day, d.Hour / 6 * 6, 0, 0, DateTimeKind.Utc);
        static DateTime Hour(DateTime d) => new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0, DateTimeKind.Utc);

        static T Read<T>(string dir, string name)
        {
            using var s = dir != null ? File.OpenRead(Path.Combine(dir, name))
                : typeof(Store).Assembly.GetManifestResourceStream("Data/" + name);
            return JsonSerializer.Deserialize<T>(s, Json);
        }

        public static string Z(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", Inv);

        public Airport Airport(string icao) => Airports.FirstOrDefault(a => string.Equals(a.Icao, icao?.Trim(), StringComparison.OrdinalIgnoreCase));
        public Flight FlightByGufi(string gufi) => Flights.FirstOrDefault(f => string.Equals(f.Gufi, gufi, StringComparison.OrdinalIgnoreCase));
        public Filing Filing(string gufi) => Filings.FirstOrDefault(g => string.Equals(g.Gufi, gufi?.Trim(), StringComparison.OrdinalIgnoreCase));

        // Usernames are matched without case (the app stores them lower-cased), passwords exactly.
        public User FindUser(string name, string password) =>
            Accounts.Users.FirstOrDefault(u => string.Equals(u.User, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);

        public bool IsPartner(string name, string password) => Accounts.Partners.Any(p => p.User == name && p.Password == password);

        public string NewSession(User user)
        {
            var id = Guid.NewGuid().ToString("N").ToUpperInvariant();
            lock (sessions) sessions[id] = (user, DateTime.UtcNow + SessionLife);
            return id;
        }

        public User SessionUser(string id)
        {
            lock (sessions)
                return id != null && sessions.TryGetValue(id.Trim(), out var s) && s.expires > DateTime.UtcNow ? s.user : null;
        }

        public bool Sees(User user, Flight f) => user.AllFlights || f.Crew.Contains(user.CrewId);

        public IEnumerable<Flight> FlightsOf(User user) => Flights.Where(f => Sees(user, f)).OrderBy(f => f.StdUtc);

        public Flight FlightOf(User user, int id) => Flights.FirstOrDefault(f => f.Id == id && Sees(user, f));

        public IEnumerable<CrewMember> CrewOf(Flight f) => f.Crew.Select(id => Crew.First(c => c.Id == id));

        public IEnumerable<Notam> NotamsAt(IEnumerable<string> icaos, DateTime from, DateTime to) =>
            Notams.Where(n => icaos.Contains(n.Icao, StringComparer.OrdinalIgnoreCase) && n.From <= to && n.To >= from);

        public static double Nm(Point a, Point b)
        {
            double r = Math.PI / 180, dLat = (b.Lat - a.Lat) * r, dLon = (b.Lon - a.Lon) * r;
            var h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Lat * r) * Math.Cos(b.Lat * r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 3440.065 * Math.Asin(Math.Sqrt(h));
        }

        // Route legs: accumulated distance (NM) and time (minutes at the flight's speed plus 10 for climb and descent).
        public List<(Point p, int acc, int remaining, int minutes)> Legs(Flight f)
        {
            var list = new List<(Point, int, int, int)>();
            double acc = 0;
            for (int i = 0; i < f.Points.Count; i++)
            {
                if (i > 0) acc += Nm(f.Points[i - 1], f.Points[i]);
                list.Add((f.Points[i], (int)Math.Round(acc), 0, 0));
            }
            var total = (int)Math.Round(acc);
            return list.Select((l, i) => (l.Item1, l.Item2, total - l.Item2,
                i == 0 ? 0 : (int)Math.Round(l.Item2 * 60.0 / f.Speed) + (i == list.Count - 1 ? 10 : 5))).ToList();
        }

        public static string Hhmm(int minutes) => $"{minutes / 60:00}{minutes % 60:00}";

        public string Metar(Airport a, DateTime now)
        {
            if (a.Wx?.Wind == null) return null;
            var t = now.AddMinutes(-(now.Minute >= 50 ? now.Minute - 50 : now.Minute >= 20 ? now.Minute - 20 : now.Minute + 10));
            string T(int c) => c < 0 ? "M" + (-c).ToString("00") : c.ToString("00");
            return $"METAR {a.Icao} {t:ddHHmm}Z {a.Wx.Wind} {a.Wx.Vis} {a.Wx.Cloud} {T(a.Wx.Temp)}/{T(a.Wx.Dew)} Q{a.Wx.Qnh} NOSIG=";
        }

        // The TAF in force now: issued at the last 00/06/12/18 UTC, valid from the next hour for 24 or 9 hours;
        // change groups are written as "TEMPO 3 7 text", hours counted from the start of validity;
        // a TAF type without change groups has no text.
        public (string type, string text) Taf(Airport a, DateTime now)
        {
            if (a.Wx?.TafType == null || a.Wx.Taf == null) return (a.Wx?.TafType, null);
            var issued = new DateTime(now.Year, now.Month, now.Day, now.Hour / 6 * 6, 0, 0, DateTimeKind.Utc).AddMinutes(-20);
            var from = Hour(issued.AddMinutes(80));
            var to = from.AddHours(a.Wx.TafType == "FC" ? 9 : 24);
            string P(DateTime d) => d.ToString("ddHH", Inv);
            var groups = a.Wx.Taf.Select(g =>
            {
                var w = System.Text.RegularExpressions.Regex.Match(g, @"^(.+?) (\d+) (\d+) (.*)$").Groups;
                return $"{w[1]} {P(from.AddHours(int.Parse(w[2].Value, Inv)))}/{P(from.AddHours(int.Parse(w[3].Value, Inv)))} {w[4]}";
            });
            return (a.Wx.TafType, $"TAF {a.Icao} {issued:ddHHmm}Z {P(from)}/{P(to)} {a.Wx.Wind} {a.Wx.Vis} {a.Wx.Cloud} {string.Join(" ", groups)}=");
        }

        // The window a delay may be filed in: from 5 minutes after the later of EOBT and now (on the
        // 5-minute grid) for the record's maximum number of minutes.
        public (DateTime min, int max) DelayWindow(Filing g)
        {
            var now = DateTime.UtcNow;
            var basis = g.Eobt > now ? g.Eobt : now.AddTicks(TimeSpan.TicksPerMinute * 5 - now.Ticks % (TimeSpan.TicksPerMinute * 5));
            return (new DateTime(basis.Year, basis.Month, basis.Day, basis.Hour, basis.Minute, 0, DateTimeKind.Utc).AddMinutes(5), g.MaxDelay);
        }
    }
}
