using System;
using System.IO;
using System.Linq;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using Xunit;

namespace BraraFen.Tests.Common
{
    public class EnumAliasTests
    {
        [Fact]
        public void Both_filter_screens_store_each_setting_under_the_same_id_and_name()
        {
            var pairs = new[]
            {
                (SettingType.ShowFilter, SettingType.IsUsed), (SettingType.FlightFilterTail, SettingType.Tail),
                (SettingType.FlightFilterCrew, SettingType.Crew), (SettingType.FlightFilterDep, SettingType.Departure),
                (SettingType.FlightFilterDest, SettingType.Destination), (SettingType.FlightFilterFlightNo, SettingType.FlightNumber),
                (SettingType.FlightFilterStd, SettingType.StdStart), (SettingType.FlightFilterSortField, SettingType.SortField),
                (SettingType.FlightFilterSortType, SettingType.SortType)
            };

            Assert.Equal(9, pairs.Select(p => (int)p.Item1).Distinct().Count());
            Assert.All(pairs, p => Assert.Equal(p.Item1.ToString(), p.Item2.ToString()));
        }

        [Fact]
        public void Every_tab_name_of_the_code_and_the_xaml_selects_the_same_tab()
        {
            Assert.Equal(BottomTabMenuType.Flightlist, Enum.Parse<BottomTabMenuType>("FlightList"));
            Assert.Equal(BottomTabMenuType.FlightsPage, Enum.Parse<BottomTabMenuType>("FlightList"));
            Assert.Equal(BottomTabMenuType.AirportsPage, Enum.Parse<BottomTabMenuType>("Airports"));
            Assert.Equal(BottomTabMenuType.Route, Enum.Parse<BottomTabMenuType>("Routes"));
            Assert.Equal(BottomTabMenuType.FlightWatchPage, Enum.Parse<BottomTabMenuType>("FlightWatch"));
            Assert.Equal(BottomTabMenuType.Menu, BottomTabMenuType.Hamburger);
        }

        [Fact]
        public void Every_document_row_finds_its_title_resource_whatever_name_the_code_uses()
        {
            // Spellings of the download code (FlightDetialListItem) against the rows built from DocsOrder.
            Assert.Equal(PdfDocType.ShortAtc, PdfDocType.itinerary);
            Assert.Equal(PdfDocType.CrossSection, PdfDocType.CS);
            Assert.Equal(PdfDocType.UploadedDocs, PdfDocType.upload);
            Assert.Equal(PdfDocType.CombinedDocs, PdfDocType.combineDocTypes);

            var designer = File.ReadAllText(Path.Combine(RepoRoot(), "007_BraraFenStandard", "src", "AppResource.Designer.cs"));
            foreach (var docType in AppConstants.DocsOrder.Append(PdfDocType.Messages))
                Assert.Contains($"GetString(\"doc_title_{docType}\"", designer);
        }

        [Fact]
        public void The_login_success_code_is_the_service_success_code_minus_one()
        {
            Assert.Equal(-1, (int)ResponseStatusEnum.Successful);
            Assert.Equal(WebApiErrorCode.Success, ResponseStatusEnum.Successful);
        }

        private static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "BraraFen.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
