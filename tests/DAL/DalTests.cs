/*
 * Exercises the data layer against a container built like the app's, with the DAL module and one
 * shared IMapper. Each test resolves repositories through Get, writes entities and asserts what
 * comes back. The tests cover flights with their crew, route points and ATC data, stored PDF rows,
 * and session expiry from AppSetting. They also cover a full wipe that spares filter settings, and
 * reading after the store's files are copied to another folder. Flight id 7 is used throughout, so
 * rows written by one step are found by the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using BraraFen.Tests.Common;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL;
using GALRANIA.Core.DAL.AutoFacModule;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Profiles;
using GALRANIA.Core.Entities;
using Xunit;

namespace BraraFen.Tests.DAL
{
    public class DalTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test gets its own
        /// DataFolder; Use later points it at a copied folder.
        /// </summary>
        private readonly DataFolder _folder = new DataFolder();
        private readonly IContainer _container;

        public DalTests()
        {
            // As StartUp: the DAL module, the public profiles and one IMapper.
            var builder = new ContainerBuilder();
            builder.RegisterModule<DalAutFacModule>();
            builder.Register(c => new MapperConfiguration(cfg => cfg.AddProfile<DalProfile>()).CreateMapper()).As<IMapper>().SingleInstance();
            _container = builder.Build();
        }

        public void Dispose()
        {
            // The container goes first, so the instances it resolved are released before the
            // folder is disposed.
            _container.Dispose();
            _folder.Dispose();
        }

        private T Get<T>() => _container.Resolve<T>();

        /// <summary>
        /// Every flight gets id 7 and one route point per crew name, with AccDist counting 0, 1, 2.
        /// Two names therefore give two crew rows and two route points.
        /// </summary>
        private static Flight NewFlight(string dep, string atcId, params string[] crew)
        {
            var flight = new Flight { Id = 7, Dep = dep, AtcData = new Atc { FlightId = 7, AtcId = atcId } };
            flight.Crews = crew.Select(name => new Crew { CrewName = name }).ToList();
            flight.RoutePoints = crew.Select((name, i) => new RoutePoint { IdEnt = name, AccDist = i }).ToList();
            return flight;
        }

        [Fact]
        public async Task A_flight_saved_twice_reads_back_once_with_the_latest_data()
        {
            var flights = Get<IFlightRepository>();
            await flights.InsertOrUpdateFlight(NewFlight("EDDF", "ATC1", "Anna", "Ben"));
            // The second save with the same id must replace, not add: one crew member and one
            // route point remain instead of two.
            await flights.InsertOrUpdateFlight(NewFlight("EGLL", "ATC2", "Carl"));

            var read = await flights.GetFilghtDb(7);

            Assert.Equal(7, read.Id);
            Assert.Equal("EGLL", read.Dep);
            Assert.Equal("ATC2", read.AtcData.AtcId);
            Assert.Equal("Carl", Assert.Single(read.Crews).CrewName);
            // NewFlight leaves RoutePoint.FlightId unset, so the 7 read here was assigned on save.
            Assert.Equal(7, Assert.Single(read.RoutePoints).FlightId);
            Assert.Null(await flights.GetFilghtDb(8));
        }

        [Fact]
        public async Task A_failing_child_load_ends_GetFilghtDb_with_the_error()
        {
            await Get<IFlightRepository>().InsertOrUpdateFlight(NewFlight("EDDF", "ATC1", "Anna"));
            // A mapper without the crew map: loading the crew fails.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Flight, GALRANIA.Core.Dtos.StoredFlightDto>().ForMember(d => d.Crews, o => o.Ignore());
                cfg.CreateMap<RoutePoint, GALRANIA.Core.Dtos.RoutePointDto>();
                cfg.CreateMap<Atc, GALRANIA.Core.Dtos.AtcDto>();
            }).CreateMapper();
            // Built by hand so the real repositories work with the reduced mapper; the flight row
            // itself still maps, and only its crew does not.
            var flights = new FlightDal(Get<IRoutePointRepository>(), Get<IAtcRepository>(), Get<ICrewRepository>(), mapper);

            var read = flights.GetFilghtDb(7);

            // The 10 s delay only bounds the wait: the task must finish, by faulting, instead of
            // hanging, and the next line checks that it faulted.
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
            await Assert.ThrowsAnyAsync<Exception>(() => read);
        }

        [Fact]
        public async Task A_pdf_row_reports_whether_it_exists_and_when_it_was_downloaded()
        {
            var pdfs = Get<IPdfRepository>();
            var downloaded = new DateTimeOffset(2024, 3, 5, 16, 30, 0, TimeSpan.FromHours(2));
            // The row key is the flight id, a space and the document type number, the same form
            // the flight details tests write.
            await pdfs.InsertOrUpdatePdf(new DbPdf { Id = "7 " + (int)PdfDocType.Wx, FlightId = 7, DocType = (int)PdfDocType.Wx, FileName = "wx.pdf", DownloadTime = downloaded });

            // Downloaded at 16:30 at +02:00, the row reports 14:30 as a UTC DateTime; a type with
            // no row gives false and null.
            Assert.Equal((true, new DateTime(2024, 3, 5, 14, 30, 0)), await pdfs.CheckDocExists(PdfDocType.Wx, 7));
            Assert.Equal((false, (DateTime?)null), await pdfs.CheckDocExists(PdfDocType.Atc, 7));
            // The file name holds the flight id, the type number and the offset's own clock time
            // 163000, not the UTC 14:30.
            Assert.Equal("7_" + (int)PdfDocType.Wx + "_20240305163000.pdf", await pdfs.GetStoredPdfPath(7, PdfDocType.Wx));

            Assert.True(await pdfs.DeletePdf(7, PdfDocType.Wx));
            Assert.False(await pdfs.DeletePdf(7, PdfDocType.Wx));
            Assert.False((await pdfs.CheckDocExists(PdfDocType.Wx, 7)).downloadedExists);
        }

        [Fact]
        public void The_session_counts_as_expired_after_30_minutes()
        {
            var dal = Get<IDalServices>();
            // Before this test stores a time, the session counts as expired. 29 minutes ago is
            // inside the 30 minute window, and 31 minutes is outside it.
            Assert.True(dal.IsSessionExpired());
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, DateTime.UtcNow.AddMinutes(-29));
            Assert.False(dal.IsSessionExpired());
            AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, DateTime.UtcNow.AddMinutes(-31));
            Assert.True(dal.IsSessionExpired());
        }

        private static FlightListItem NewListItem(int id, string tail)
        {
            // ATCTime 125 reads back as ATCEET, and STD is given at offset zero so it reads back
            // as a 14:30 DateTime.
            var item = new FlightListItem { ID = id, ACFTAIL = tail, ATCTime = 125, STD = new DateTimeOffset(2024, 3, 5, 14, 30, 0, TimeSpan.Zero) };
            item.CrewItem.Add(new Crew { CrewName = "Anna", FlightId = id });
            return item;
        }

        [Fact]
        public async Task DeleteAllDateBase_empties_the_flight_data_and_keeps_the_filters()
        {
            await Get<IFlightRepository>().InsertOrUpdateFlight(NewFlight("EDDF", "ATC1", "Anna"));
            // The true flag is passed on every list update here; the reopen test shows that items
            // left out of a later list are still kept.
            await Get<IFlightListItemRepository>().UpdateFlights(new[] { NewListItem(7, "D-ABCD") }, true);
            await Get<IAirportRepository>().InsertOrUpdateAirport(new Airport { Icao = "EDDF" });
            await Get<IFilterDbSettingsRepository>().InsertOrUpdateFilterSetting(new FilterDbSettings { Id = (int)SettingType.Tail, Value = "D", UserName = "anna", PrimKey = "annaTail" });

            Assert.True(await Get<IDalServices>().DeleteAllDateBase());

            Assert.Null(await Get<IFlightRepository>().GetFilghtDb(7));
            Assert.Empty(await Get<IFlightListItemRepository>().GetFlights());
            Assert.Null(await Get<IAirportRepository>().GetAirportDb("EDDF"));
            // The store is queried directly here, to cover the child rows that GetFilghtDb would
            // not reveal on their own.
            using (var realm = RealmProvider.Create())
            {
                Assert.Empty(realm.All<Crew>());
                Assert.Empty(realm.All<RoutePoint>());
                Assert.Empty(realm.All<Atc>());
            }

            Assert.Equal("D", await Get<IFilterDbSettingsRepository>().GetFilterSettingAsync(SettingType.Tail, "anna"));
        }

        [Fact]
        public async Task Stored_data_is_there_after_the_store_is_reopened()
        {
            var list = Get<IFlightListItemRepository>();
            await list.UpdateFlights(new[] { NewListItem(1, "D-ABCD"), NewListItem(2, "D-EFGH") }, true);
            // Only item 2 is sent again, with a new tail: it replaces the earlier item 2 while
            // item 1 stays, as the read-back below expects.
            await list.UpdateFlights(new[] { NewListItem(2, "G-WXYZ") }, true);
            await Get<IAirportRepository>().InsertOrUpdateAirport(new List<Airport> { new Airport { Icao = "EDDF", Name = "Frankfurt" } });

            // The same files in a folder this process has not opened: everything is read from disk.
            var copy = _folder.Folder + "-copy";
            Directory.CreateDirectory(copy);
            foreach (var file in Directory.GetFiles(_folder.Folder))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            // The list repository resolved before the switch is queried again afterwards, so these
            // reads go through the folder now in use.
            _folder.Use(copy);

            var flights = (await list.GetFlights()).OrderBy(f => f.ID).ToList();
            Assert.Equal(new[] { "D-ABCD", "G-WXYZ" }, flights.Select(f => f.ACFTAIL));
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), flights[0].STD);
            Assert.Equal(125, flights[0].ATCEET);
            Assert.Equal("Anna", Assert.Single(flights[1].CrewDto).CrewName);
            // The lookup key is given in lower case and still finds EDDF.
            Assert.Equal("Frankfurt", (await Get<IAirportRepository>().GetAirportDb("eddf")).Name);
        }
    }
}
