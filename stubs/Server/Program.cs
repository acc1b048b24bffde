// Stand-in for the company's back-end services: a small web app on 127.0.0.1 that answers the endpoint
// resolver (/resolver), the briefing API (/api, and /testapi for the app's test mode) and the flight-plan
// filing service (/filing) from the data in Data/*.json.
// Start: dotnet run --project stubs/Server -- [--port 5080] [--data DIR]; tests call BackEnd.Start(0).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public sealed class BackEnd : IDisposable
    {
        public const string ResolverPath = "/resolver", ApiPath = "/api", TestApiPath = "/testapi", FilingPath = "/filing";

        public WebApplication App { get; private set; }
        public Store Store { get; private set; }
        /// <summary>e.g. http://127.0.0.1:5080 (no trailing slash).</summary>
        public string BaseUrl { get; private set; }
        public string ResolverUrl => BaseUrl + ResolverPath;
        public string TestApiUrl => BaseUrl + TestApiPath;
        public string FilingUrl => BaseUrl + FilingPath;

        /// <summary>Starts the server on 127.0.0.1:port (0 = a free port); dataDir null = the built-in data.</summary>
        public static BackEnd Start(int port = 0, string dataDir = null, bool log = false)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { EnvironmentName = "Production" });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            var store = new Store(dataDir);
            var briefing = new Briefing(store);
            var filing = new FilingService(store);

            app.MapPost(ResolverPath, ctx => Answer(ctx, log, doc => filing.Resolve(doc, $"{ctx.Request.Scheme}://{ctx.Request.Host}")));
            app.MapPost(ApiPath, ctx => Answer(ctx, log, briefing.Handle));
            app.MapPost(TestApiPath, ctx => Answer(ctx, log, briefing.Handle));
            app.MapPost(FilingPath, ctx => Answer(ctx, log, doc => filing.Handle(doc, ctx.Request.Headers["SOAPAction"].ToString())));
            app.StartAsync().GetAwaiter().GetResult();

            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new BackEnd { App = app, Store = store, BaseUrl = address.Replace("localhost", "127.0.0.1").TrimEnd('/') };
        }

        static async Task Answer(HttpContext ctx, bool log, Func<XDocument, Reply> handler)
        {
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            Reply reply;
            try
            {
                // A declaration may name utf-16 while the bytes are utf-8: drop it before parsing.
                reply = handler(XDocument.Parse(Regex.Replace(body, @"^\s*<\?xml[^>]*\?>", "")));
            }
            catch (Exception e) when (e is System.Xml.XmlException or FormatException or ArgumentException)
            {
                reply = Soap.Fault(Soap.Soap11, "Client", "Bad request: " + e.Message);
            }
            if (log) Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss} {ctx.Request.Path} {reply.Name} -> {reply.Status}");
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = (reply.Envelope.Root.Name.Namespace == Soap.Soap12 ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
            await ctx.Response.WriteAsync(reply.Envelope.ToString(SaveOptions.DisableFormatting));
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public static void Main(string[] args)
        {
            string Opt(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var server = Start(int.Parse(Opt("--port") ?? "5080"), Opt("--data"), true);
            Console.WriteLine($"Back-end stand-in on {server.BaseUrl}: resolver {ResolverPath}, API {ApiPath} (test mode {TestApiPath}), filing {FilingPath}");
            server.App.WaitForShutdownAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>A SOAP answer: the envelope, the HTTP status and the operation name (for the log).</summary>
    public record Reply(XDocument Envelope, int Status, string Name);

    public static class Soap
    {
        public static readonly XNamespace Soap11 = "http://schemas.xmlsoap.org/soap/envelope/", Soap12 = "http://www.w3.org/2003/05/soap-envelope";

        public static XElement Operation(XDocument doc) =>
            doc.Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault();

        public static XElement Header(XDocument doc) =>
            doc.Root?.Elements().FirstOrDefault(e => e.Name.LocalName == "Header");

        /// <summary>Text of the first child with this local name (any namespace, any case), or null.</summary>
        public static string Value(XElement parent, string name) =>
            parent?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

        public static Reply Envelope(XNamespace ns, object content, string name, int status = 200) =>
            new(new XDocument(new XElement(ns + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", ns), new XElement(ns + "Body", content))), status, name);

        public static Reply Fault(XNamespace ns, string code, string text, object detail = null) =>
            Envelope(ns, ns == Soap12
                ? new XElement(ns + "Fault", new XElement(ns + "Code", new XElement(ns + "Value", "soap:" + (code == "Client" ? "Sender" : "Receiver"))),
                    new XElement(ns + "Reason", new XElement(ns + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), text)), detail == null ? null : new XElement(ns + "Detail", detail))
                : new XElement(ns + "Fault", new XElement("faultcode", "soap:" + code), new XElement("faultstring", text), detail == null ? null : new XElement("detail", detail)),
                "Fault", 500);
    }
}
