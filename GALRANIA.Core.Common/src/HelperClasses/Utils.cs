/*
 * Static helpers for the Xamarin.Forms screens: per-platform font and image-path lookups, crash
 * reporting tagged with a company code, a builder for the top bar of the main page, a great-circle
 * distance in miles, and a connectivity check. SetCenterText reads ImageFolder for its icon paths
 * and CommonStatic for sizes, so it depends on the current Device platform and idiom. The static
 * members hold no state between calls except the md and ShowFilter fields, which callers set and
 * read.
 */
using System;
using System.Collections.Generic;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Setting;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace GALRANIA.Core.Common.HelperClasses
{
    public static class Utils
    {
        public static MasterDetailPage md;

        public static bool ShowFilter { get; set; }

        /// <summary>
        /// Returns the same bold family as SummaryFontFamilyBold, so both names give one font.
        /// </summary>
        public static string SummaryFontFamily =>SummaryFontFamilyBold;

        public static string SummaryFontFamilyBold
        {
            get
            {
                // Stays null on any platform other than the three named below, which leaves the
                // control on its default font.
                string fontFamily = null;


                switch (Device.RuntimePlatform)
                {
                    case "iOS":
                        fontFamily = "MonospaceBold";
                        break;
                    case "Android":
                        // On Android and UWP the value names the font file followed by '#' and the
                        // family inside it, while iOS uses the registered family name only.
                        fontFamily = "MonospaceBold.ttf#Monospace";
                        break;

                    case "UWP":

                        fontFamily =
                            "/Assets/Fonts/MonospaceBold.ttf#Monospace";

                        break;

                }

                return fontFamily;

            }
        }




        /// <summary>
        /// Reports a handled exception to App Center Crashes, tagging it with the first three
        /// characters of the stored user name as "Company ID".
        /// </summary>
        public static void TrackErrorWithAdditionalParam(this Exception exception)
        {
            Dictionary<string,string> parameters = null;
            // The value is trimmed before the length test, so padding spaces neither count toward
            // the three characters nor reach the tag.
            var companyCode = AppSetting.Instance.GetValueOrDefault(Keys.CommonConstants.UserNameKey, string.Empty).Trim();
            // Names shorter than three characters, or empty, send the error with null properties
            // rather than a partial code; "ABC123" sends "ABC".
            if (!string.IsNullOrEmpty(companyCode) && companyCode.Length >= 3)
            {
                parameters = new Dictionary<string,string> { { "Company ID", companyCode.Substring(0, 3) } };
            }

            Crashes.TrackError(exception, parameters);
        }


        public static string ImageFolder
        {
            get
            {
                // Icon file names are prefixed with this value: "assets\" on UWP and empty
                // elsewhere.
                var str = string.Empty;

                if (Device.RuntimePlatform == "UWP")
                {
                    str = "assets\\";
                }

                return str;
            }

        }





        /// <summary>
        /// For Main Page
        /// </summary>
        public static Label SetCenterText(AbsoluteLayout layout, string text, double percentsOfWidth, TapGestureRecognizer tapSearch, TapGestureRecognizer tapRefresh, TapGestureRecognizer tapMenu,bool halfMenuPanelWidth)
        {

            // Builds the main page's top bar inside the given AbsoluteLayout: a centred title, an
            // optional right-hand group with filter and refresh icons, and an optional menu icon.
            // It returns the title label so the caller can change its text later.
            var txt = new Label
            {
                Text = text,
                FontSize =   CommonStatic.LabelFontSize(NamedSize.Medium),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.NoWrap
            };


            var stackLayTitle = new StackLayout();
            stackLayTitle.Children.Add(txt);
            layout.Children.Add(stackLayTitle);
            // With AbsoluteLayoutFlags.All the bounds are proportions: a percentsOfWidth of 0.6
            // gives a title 60% of the layout wide, centred horizontally and full height.
            AbsoluteLayout.SetLayoutBounds(stackLayTitle, new Rectangle(0.5, 0, percentsOfWidth, 1));
            AbsoluteLayout.SetLayoutFlags(stackLayTitle, AbsoluteLayoutFlags.All);

            var imageFolder = ImageFolder;
            // Tablets draw the filter icon at 80% of the medium height.
            var filterIconScale = Device.Idiom == TargetIdiom.Tablet
                ? 0.8
                : 1;

           

            // The refresh icon is only added inside this block, so passing tapRefresh without
            // tapSearch shows no refresh button.
            if (tapSearch != null)
            {
                var search = new Image
                {
                    Source = ImageSource.FromFile(imageFolder + "menu_2_icon.png"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = CommonStatic.Instance.GetMediumHeight * filterIconScale,
                    Aspect = Aspect.AspectFit,
                    AutomationId= "FilterImageId"
                };

                var stackLaySearch = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Padding = new Thickness(10,0,10,0),
                    Orientation = StackOrientation.Horizontal
                };


                stackLaySearch.Children.Add(search);
                // The search tap is attached to the padded stack rather than the image, so the
                // padding also counts as part of the tap area.
                stackLaySearch.GestureRecognizers.Add(tapSearch);
                var stackLay = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0,0,0,0),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0

                };

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    stackLay.Padding = new Thickness(0);
                    // On tablets the search group's padding is replaced by a left inset of 0.4
                    // times the medium height, with no right padding.
                    stackLaySearch.Padding = new Thickness(CommonStatic.Instance.GetMediumHeight * 0.4,0,0,0);
                }

                if (tapRefresh != null)
                {
                    var stackLayRef = new StackLayout
                    {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Padding = new Thickness(0,0,10,0),
                        Orientation = StackOrientation.Horizontal
                    };
                    var refresh = new Image
                    {
                        Source = ImageSource.FromFile(imageFolder + "btn_refresh.png"),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        HeightRequest = CommonStatic.Instance.GetMediumHeight,
                        Aspect = Aspect.AspectFit
                    };

                    stackLayRef.Children.Add(refresh);
                    // Unlike search, the refresh tap sits on the image itself, so only the icon
                    // responds.
                    refresh.GestureRecognizers.Add(tapRefresh);
                    // Added before the search stack, so refresh appears to the left of the filter
                    // icon.
                    stackLay.Children.Add(stackLayRef);
                }


                stackLay.Children.Add(stackLaySearch);
                // Places the icon group in the right half of the bar: x = 1 aligns its right edge
                // with the layout's, and the width is 0.5 of the layout.
                AbsoluteLayout.SetLayoutBounds(stackLay, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutFlags(stackLay, AbsoluteLayoutFlags.All);
                layout.Children.Add(stackLay);
            }

            if (tapMenu != null)
            {
                // The menu stack covers the whole bar; its content is pushed left by
                // StartAndExpand and the padding.
                var stackLay = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(10,0,0,0),
                    Orientation = StackOrientation.Horizontal
                };
                var menu = new Image
                {
                    Source = ImageSource.FromFile(imageFolder + "menu.png"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Aspect = Aspect.AspectFit,
                    AutomationId= "SideMenuID"
                };

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // Tablets swap to a separate menu image and fix its height to the medium
                    // height.
                    menu.Source = ImageSource.FromFile(imageFolder + "menu_tablet.png");
                    menu.HeightRequest = CommonStatic.Instance.GetMediumHeight;
                    stackLay.Padding = new Thickness(CommonStatic.Instance.GetMediumHeight * 0.4,0);

                    if (halfMenuPanelWidth)
                    {
                        // With halfMenuPanelWidth the stack gains a right padding of 1.5 and a
                        // left margin of 1.4 times the medium height, replacing the 0.4 inset set
                        // above.
                        stackLay.Padding= new Thickness(0,0,CommonStatic.Instance.GetMediumHeight * 1.5, 0);
                        stackLay.Margin = new Thickness(CommonStatic.Instance.GetMediumHeight * 1.4,0,0,0);
                        AbsoluteLayout.SetLayoutBounds(stackLay, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(stackLay, AbsoluteLayoutFlags.All);
                    }
                    else
                    {
                        AbsoluteLayout.SetLayoutBounds(stackLay, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(stackLay, AbsoluteLayoutFlags.All);
                    }


                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(stackLay, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(stackLay, AbsoluteLayoutFlags.All);
                    if (Device.RuntimePlatform == "Android" && Device.Idiom != TargetIdiom.Tablet)
                    {
                        // Android phones show the menu icon at 1.3 times the medium height; other
                        // phones leave the height unset and the image fills the stack.
                        menu.HeightRequest = CommonStatic.Instance.GetMediumHeight*1.3;
                    }
                }

                stackLay.Children.Add(menu);

                // As with search, the tap is attached to the stack, so the whole padded stack
                // responds to the menu tap.
                stackLay.GestureRecognizers.Add(tapMenu);
                layout.Children.Add(stackLay);
            }

            return txt;
        }






        /// <summary>
        /// Great-circle distance between two points in decimal degrees, by the haversine formula,
        /// in miles. From (0, 0) to (0, 1): the haversine is sin²(0.008727) ≈ 7.615e-5, the central
        /// angle is 2·asin(0.008727) ≈ 0.017453 rad, and 3956 × 0.017453 ≈ 69.05 miles.
        /// </summary>
        public static double Calc(double lat1, double long1, double lat2, double long2)
        {
            // Convert degrees to radians
            var lat1InRadian = lat1 * Math.PI / 180.0;
            var long1InRadian = long1 * Math.PI / 180.0;
            var lat2InRadian = lat2 * Math.PI / 180.0;
            var long2InRadian = long2 * Math.PI / 180.0;

            // deltaLong 
            var deltaLong = long2InRadian - long1InRadian;

            // Haversine Formula
            var haversine = Math.Pow(Math.Sin((lat2InRadian - lat1InRadian) / 2.0), 2.0) +
                Math.Cos(lat1InRadian) * Math.Cos(lat2InRadian) *
                   Math.Pow(Math.Sin(deltaLong / 2.0), 2.0);

            // Result Haversine Formula
            var resultOfHaversineFormula = 2.0 * Math.Asin(Math.Sqrt(haversine));

            // The Earth's radius in miles sets the output unit; using kilometres here would return
            // kilometres.
            const double earthRadiusMiles = 3956.0;

            // Calculate results miles
            return earthRadiusMiles * resultOfHaversineFormula;
        }

        /// <summary>
        /// Brand colour of the menu background.
        /// </summary>
        public static Color SelnoTixBlue => Color.FromHex("#1B4F8A");

        /// <summary>
        /// The app's regular text font; where it is not installed the default font is used.
        /// </summary>
        public static string RegularFontName => "TitilliumWeb";

        /// <summary>
        /// The platform's micro label size.
        /// </summary>
        public static double MicroSize => Device.GetNamedSize(NamedSize.Micro, typeof(Label));

        /// <summary>
        /// Asks the platform's INetworkStatus; without one, the connectivity plugin answers.
        /// </summary>
        public static bool IsInternet()
        {
            // DependencyService.Get returns null when no platform registered an INetworkStatus,
            // which is what lets the null-conditional call fall through to the plugin.
            return DependencyService.Get<INetworkStatus>()?.IsInternet() ?? CrossConnectivity.Current.IsConnected;
        }
    }
}
