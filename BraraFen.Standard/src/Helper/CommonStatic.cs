/*
 * Holds screen-dependent layout values for Xamarin.Forms views in one lazily created shared
 * instance. The constructor reads the screen size through a dependency service, derives a scale
 * coefficient from a 750-unit reference width and, on landscape tablets, caps label font sizes.
 * LabelFontSize and the size properties then build on those values, and two date formatters sit
 * alongside.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GALRANIA.Core.Common.Interfaces;
using Xamarin.Forms;

namespace BraraFen.Standard.Helper
{
    public class CommonStatic
    {
        #region Fields

        private static CommonStatic _instance;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Created on first access, so the ITextMeasuring dependency service must be registered
        /// before anything reads Instance.
        /// </summary>
        public static CommonStatic Instance => _instance ?? (_instance = new CommonStatic());

        public double ScreenWidth { get; set; }

        public Thickness FlightListItemGridRightPadding { get; }

        public Thickness FlightListItemGridVertPadding { get; }

        /// <summary>
        /// Needed for expanding some UI elements, which sizified relative to 750p
        /// </summary>
        public double ScreenCoef { get; }

        public Thickness FlightListColumn2Padding { get; set; }

        /// <summary>
        /// Backing values here are static, so every instance shares and overwrites the same number.
        /// </summary>
        private static double _mediumHeight = 20;

        public double MediumHeight
        {
            get { return _mediumHeight; }
            set { _mediumHeight = value; }
        }

        public static double SmallHeight = 10;

        private static double _picTailWidth = 50;

        public double PicTailWidth
        {
            get { return _picTailWidth; }
            set { _picTailWidth = value; }
        }

        public double TabletPageHeaderHeight { get; set; }

        private static double _dateTimeFormattedWidth = 50;

        public double DateTimeFormattedWidth
        {
            get { return _dateTimeFormattedWidth; }
            set { _dateTimeFormattedWidth = value; }
        }

        public double GetMediumHeight => MediumHeight;

        public double GetSmallHeight => SmallHeight;

        public double GetSmallHeightHeader => SmallHeight;

        #endregion Properties

        #region Resise method

        public CommonStatic()
        {
            var size = DependencyService.Get<ITextMeasuring>().ScreenSizeInFormPixels();
            ScreenWidth = size.Width;
            // Scale against a 750-unit reference width, e.g. a 375-wide screen gives 0.5.
            ScreenCoef = size.Width / 750;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                FlightListItemGridVertPadding = new Thickness(0);
                FlightListItemGridRightPadding = new Thickness(0);
                // Width above height means landscape; only then are font limits recorded.
                if (size.Width > size.Height)
                {
                    var coef = 0.8;
                    // The dictionary is still empty at this point, so LabelFontSize returns the
                    // uncapped system size and each limit is 80% of it; Add throws on a key
                    // already present, so a second construction on a landscape tablet would fail.
                    LimitedLabelSizes.Add(NamedSize.Small, LabelFontSize(NamedSize.Small) * coef);
                    LimitedLabelSizes.Add(NamedSize.Medium, LabelFontSize(NamedSize.Medium) * coef);
                    LimitedLabelSizes.Add(NamedSize.Large, LabelFontSize(NamedSize.Large) * coef);
                }
            }
            else
            {
                FlightListItemGridRightPadding = new Thickness(0);
                FlightListItemGridVertPadding = new Thickness(0, 5);
            }

            FlightListItemGridVertPadding = new Thickness(0, 0, 0, 0);
        }
        
        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int FixSize4Show(double value)
        {
            return (int) Math.Round(value);
        }

        public double AeroplaneImageHeight
        {
            get
            {
                // Tablets scale from MediumHeight (the default 20 gives 16); phones use 39
                // reference units, e.g. 19.5 when ScreenCoef is 0.5.
                var height = Device.Idiom == TargetIdiom.Tablet ? Instance.MediumHeight * 0.8 : 39 * Instance.ScreenCoef;
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android shrinks the height further, so the phone example becomes 7.8.
                    height = height * 0.4;
                }
                return height;
            }
        }

        public double AeroplaneImageWidth => AeroplaneImageHeight * 7.4;

        /// <summary>
        /// Label size of the system with a limit
        /// </summary>
        public static double LabelFontSize(NamedSize value)
        {
            var result = Device.GetNamedSize(value, typeof(Label));
            if (LimitedLabelSizes.ContainsKey(value))
            {
                var limit = LimitedLabelSizes[value];
                // Only lowers the size: system 20 with limit 16 gives 16, while system 14 stays
                // 14.
                if (result > limit)
                {
                    result = limit;
                }
            }
            return result;
        }

        public double MediumFontSize => LabelFontSize(NamedSize.Medium);

        public double GetSmallHeightDouble => GetSmallHeight * 2;

        public double GetDetailsHeight { get; set; }

        /// <summary>
        /// Filled only by the constructor on landscape tablets; elsewhere LabelFontSize returns
        /// system sizes unchanged.
        /// </summary>
        private static readonly Dictionary<NamedSize, double> LimitedLabelSizes = new Dictionary<NamedSize, double>();

        #endregion Resise method
        #region Formatters

        public static string GetPreparedStd(DateTime std)
        {
            // Day, hour and minute digits with no separators, formatted with the current culture.
            return std.ToString("ddHHmm");
        }

        public static string GetFormatedDateTime(DateTime date)
        {
            // Invariant culture keeps the output independent of device locale.
            return date.ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
