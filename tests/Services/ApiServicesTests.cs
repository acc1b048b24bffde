using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.Models;
using GALRANIA.Core.Models.RequestModels;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.HelperClasses;
using Plugin.Connectivity;
using Server;
using Xunit;

namespace BraraFen.Tests.Services
{
    [Collection(BackEndCollection.Name)]
    public class ApiServicesTests
    {
        readonly BackEndFixture backEnd;

        public ApiServicesTests(BackEndFixture backEnd) => this.backEnd = backEnd;

        static string Session => AppSetting.Instance.GetValueOrDefault(CommonConstants.CurrentSessionKey, string.Empty);

        [Fact]
        public async Task Login_is_accepted_and_keeps_the_session()
        {
            var api = await backEnd.StartApiAsync();

            var result = await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);

            Assert.Equal(WebApiErrorCode.Success, result.Code);
            Assert.Equal(Session, result.Body.GetUserFilteredSessionIDResponse.GetUserFilteredSessionIDResult);
            Assert.Equal(backEnd.Pilot.User, backEnd.Server.Store.SessionUser(Session)?.User);
        }

        [Fact]
        public async Task Login_with_a_wrong_password_is_rejected()
        {
            var api = await backEnd.StartApiAsync();

            var result = await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password + "x");

            Assert.Equal(WebApiErrorCode.DatabaseError, result.Code);
            Assert.Equal("Invalid Username or Password", result.Message);
            Assert.Contains("Credentials are not valid for", result.Body.GetUserFilteredSessionIDResponse.GetUserFilteredSessionIDResult);
        }

        [Fact]
        public async Task Login_offline_reuses_the_stored_session()
        {
            var api = await backEnd.StartApiAsync();
            await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            var session = Session;
            try
            {
                CrossConnectivity.Current.IsConnected = false;
                var result = await api.Login(backEnd.Pilot.User, "not checked offline");

                Assert.Equal(WebApiErrorCode.Success, result.Code);
                Assert.Null(result.Body);
                Assert.Equal(session, Session);
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }

        [Fact]
        public async Task Flight_list_and_flight_read_back_from_the_server()
        {
            var api = await backEnd.StartApiAsync();
            await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            var store = backEnd.Server.Store;
            var mine = store.FlightsOf(store.SessionUser(Session)).ToList();

            var list = await api.GetFlightList(new FlightSearchRequest { ChangedAfter = DateTime.MinValue.ToString("s") }, Session);
            var items = list.Body.GetFlightListSearchResponse.GetFlightListSearchResult.Items;

            Assert.Equal(mine.Select(f => f.Id), items.Select(i => i.ID));
            Assert.Equal(mine[0].Crew, items[0].Crew.Select(c => c.Id));
            Assert.Equal(DateTimeKind.Utc, items[0].STD.Kind);

            var flight = (await api.GetFlight(new FlightRequest { SessionID = Session, FlightID = items[0].ID }))
                .Body.GetFlightResponse.GetFlightResult;

            Assert.True(flight.Responce.Succeed);
            Assert.Equal(mine[0].Dep, flight.Dep);
            Assert.Equal(mine[0].Points.Select(p => p.Id), flight.RoutePoints.RoutePoint.Select(p => p.IDENT));
            Assert.Equal(mine[0].Callsign, flight.ATCData.ATCID);
            Assert.Contains(flight.Airports.AltAirport, a => a.Icao == mine[0].Dest);
        }

        [Fact]
        public async Task Flight_of_an_unknown_session_is_not_given()
        {
            var api = await backEnd.StartApiAsync();

            var flight = (await api.GetFlight(new FlightRequest { SessionID = "expired", FlightID = backEnd.Server.Store.Flights[0].Id }))
                .Body.GetFlightResponse.GetFlightResult;

            Assert.False(flight.Responce.Succeed);
        }

        [Fact]
        public async Task Pdf_reads_back_as_a_pdf_file()
        {
            var api = await backEnd.StartApiAsync();
            await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            var flightId = backEnd.Server.Store.FlightsOf(backEnd.Server.Store.SessionUser(Session)).First().Id;

            var log = (await api.GetPDF_Logstring(new GetPDF_LogstringRequest { SessionID = Session, FlightID = flightId }))
                .Body.GetPDF_LogstringResponse.GetPDF_LogstringResult;
            var atc = (await api.GetPDF_ATC<AtcEnvelope>(new GetPDF_LogstringRequest { SessionID = Session, FlightID = flightId }))
                .Body.GetPDF_ATCResponse.GetPDF_ATCResult;

            Assert.True(log.Responce.Succeed);
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(log.BArray, 0, 4));
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(atc.BArray, 0, 4));
            Assert.NotEqual(log.FileName, atc.FileName);
        }

        [Fact]
        public async Task Airport_reads_back_with_weather_and_unknown_ones_are_absent()
        {
            var api = await backEnd.StartApiAsync();
            await api.Login(backEnd.Pilot.User, backEnd.Pilot.Password);
            var known = backEnd.Server.Store.Airports.Where(a => a.Wx?.Taf != null).Take(2).ToList();

            var airport = (await api.GetAirport<AirportDetialResponseEnvelope>(new GetAirportRequest { SessionID = Session, ICAO = known[0].Icao }))
                .Body.GetAirportResponse.GetAirportResult;
            var unknown = await api.GetAirport<AirportDetialResponseEnvelope>(new GetAirportRequest { SessionID = Session, ICAO = "ZZZZ" });
            var list = await api.GetAirportList<AirportResponseEnvelope>(new GetAirportListRequest
            {
                SessionID = Session,
                ICAOList = string.Join(",", known.Select(a => a.Icao).Append("ZZZZ"))
            });

            Assert.Equal(known[0].Name, airport.Name);
            Assert.Equal(known[0].Lat, airport.LAT, 3);
            Assert.False(string.IsNullOrEmpty(airport.TAF.Text));
            Assert.Null(unknown.Body.GetAirportResponse.GetAirportResult);
            Assert.Equal(known.Select(a => a.Icao), list.Body.GetAirportListResponse.GetAirportListResult.Airports.Airport.Select(a => a.ICAO));
        }

        [Fact]
        public async Task A_refused_connection_is_tried_again()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var request = new WebServiceLoginRootWrapper
            {
                Body = new WebServiceLoginBodyWrapper
                {
                    LoginData = new LoginRequestModel
                    {
                        PartnerUser = CommonConstants.PartnerUserName,
                        PartnerPassword = CommonConstants.PartnerPassword,
                        CustomerUser = backEnd.Pilot.User,
                        CustomerPassword = backEnd.Pilot.Password
                    }
                }
            }.SerializeForWebService();

            // Nothing listens yet; the server comes up before the first retry (after 3 s).
            var call = new ApiManager().PostDataAsync<LoginResponseEnvelope>($"http://127.0.0.1:{port}{BackEnd.ApiPath}", request, null);
            await Task.Delay(500);
            using var late = BackEnd.Start(port);

            var result = await call as LoginResponseEnvelope;
            Assert.NotNull(late.Store.SessionUser(result?.Body?.GetUserFilteredSessionIDResponse?.GetUserFilteredSessionIDResult));
        }
    }
}
