using System;
using System.IO;
using System.Reflection;
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.CustomControls.NavigationService;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
	public partial class AboutPage : BaseContentPage
	{
		public AboutPage()
		{
			try
			{
				Analytics.TrackEvent("About Page Visited");
				InitializeComponent();

				Title = AppResource.about;
				CustomNavigationPage.SetTitlePosition(this, CustomNavigationPage.TitleAlignment.Center);
				CustomNavigationPage.SetTitleColor(this, Color.White);
				CustomNavigationPage.SetBarBackground(this, Color.FromHex("#445C74"));

				// The version text comes from the platform's IAppVersion implementation, resolved
				// through DependencyService.
				String ver = DependencyService.Get<IAppVersion>().GetAppVersionBuild();
				string txt = "Version: " + ver;
				HtmlWebViewSource source = LoadHtmlFileFromResource(txt);

				// Runs after the version insert on the same Html, so an empty page gets no year.
				HtmlInsYearBuild(source);
				webView.Source = source;
			}
			catch (Exception ex)
			{
				// Any failure here leaves webView without a source.
				Utils.TrackErrorWithAdditionalParam(ex);
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		static void HtmlInsYearBuild(HtmlWebViewSource source)
		{
			var pos = source.Html.IndexOf("Copyright(c)", StringComparison.CurrentCultureIgnoreCase) +
			          "Copyright(c)".Length + 1;
			if (pos > "Copyright(c)".Length + 1)
			{
				source.Html = source.Html.Insert(pos, DateTime.Now.Year.ToString());
			}
		}

		static HtmlWebViewSource LoadHtmlFileFromResource(string verbuild)
		{
			var source = new HtmlWebViewSource();
			const string resource = "BraraFen.Standard.about_us.html";

			var assembly = typeof(AboutPage).GetTypeInfo().Assembly;
			// If the resource name is not found, the stream is null, StreamReader throws, and the
			// constructor's catch handles it.
			using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
			{
				var html = reader.ReadToEnd();
				// If "id=\"versionCode\">" is missing, pos equals its length and the page becomes
				// empty. A match at index 0 is treated the same way.
				var pos = html.IndexOf("id=\"versionCode\">", StringComparison.CurrentCultureIgnoreCase) +
				          "id=\"versionCode\">".Length;
				// The marker is 17 characters long, so a match at index 40 gives pos 57, directly
				// after the closing '>'.
				source.Html = !string.IsNullOrWhiteSpace(html) && pos > "id=\"versionCode\">".Length
					? html.Insert(pos, verbuild)
					: string.Empty;
				return source;
			}
		}
	}
}
