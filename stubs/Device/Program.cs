// Device stand-in (the Android head can't be built here): the start. Options: --server URL, --tablet, --data DIR,
// --dark, --offline. Then it reads commands from standard input: show | tap X | tapin X row-text | type X text | enter X |
// pick X item | pick X yyyy-MM-dd (a date picker) | maptap X lat lon | zoom X level | pull X | back |
// wait X [seconds] | answer A (for the next dialog) | push message | offline | online | dark | light | sleep |
// resume | quit.
// X is an x:Name, a text on screen or an image's file name; quote it ("Log in") when a command takes more after it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new DeviceOptions();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--server": options.Server = args[++i]; break;
                    case "--tablet": options.Tablet = true; break;
                    case "--data": options.DataDir = args[++i]; break;
                    case "--dark": options.Dark = true; break;
                    case "--offline": options.Offline = true; break;
                    default: Console.Error.WriteLine("usage: Device [--server URL] [--tablet] [--data DIR] [--dark] [--offline]"); return 2;
                }
            }
            var host = DeviceHost.Start(options);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var (cmd, rest) = Split(line.Trim());
                if (cmd.Length == 0 || cmd.StartsWith("#")) continue;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    var (x, more) = Split(rest);
                    switch (cmd)
                    {
                        case "show": host.Show(); break;
                        case "tap": host.Tap(Unquote(rest)); break;
                        case "tapin": host.Tap(x, Unquote(more)); break;
                        case "type": host.Type(x, more); break;
                        case "enter": host.Enter(Unquote(rest)); break;
                        case "pick": host.Pick(x, more); break;
                        case "maptap":
                            var (lat, lon) = Split(more);
                            host.MapTap(x, double.Parse(lat, CultureInfo.InvariantCulture), double.Parse(lon, CultureInfo.InvariantCulture));
                            break;
                        case "zoom": host.Zoom(x, double.Parse(more, CultureInfo.InvariantCulture)); break;
                        case "pull": host.Pull(Unquote(rest)); break;
                        case "back": host.Back(); break;
                        case "wait":
                            var seconds = 10;
                            if (!(more.Length > 0 && int.TryParse(more, out seconds))) { x = Unquote(rest); seconds = 10; }
                            Console.WriteLine(host.WaitFor(x, seconds * 1000) ? "FOUND: " + x : "NOT FOUND: " + x);
                            break;
                        case "answer": host.Answers.Enqueue(Unquote(rest)); break;
                        case "push": host.Push(rest); break;
                        case "offline": host.Online(false); break;
                        case "online": host.Online(true); break;
                        case "dark": host.Theme(true); break;
                        case "light": host.Theme(false); break;
                        case "sleep": host.Sleep(); break;
                        case "resume": host.Resume(); break;
                        case "quit": return 0;
                        default: Console.WriteLine("unknown command: " + cmd); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ERROR: " + (e.InnerException ?? e).Message);
                }
            }
            return 0;
        }

        // The first word (or "quoted words") and the rest.
        static (string, string) Split(string s)
        {
            if (s.StartsWith("\""))
            {
                var end = s.IndexOf('"', 1);
                if (end > 0) return (s.Substring(1, end - 1), s.Substring(end + 1).Trim());
            }
            var space = s.IndexOf(' ');
            return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
        }

        static string Unquote(string s) => s.Length > 1 && s.StartsWith("\"") && s.EndsWith("\"") ? s.Substring(1, s.Length - 2) : s;
    }
}
