/*
 * Holds UI layout sizes, paddings and label font-size caps, derived from the screen size that the
 * ITextMeasuring dependency service reports. One lazily created Instance carries per-instance
 * values such as ScreenWidth and ScreenCoef. Static helpers cap named label font sizes and format
 * dates. The constructor fills the shared LimitedLabelSizes table that LabelFontSize reads, so
 * caps apply only after an instance exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GALRANIA.Core.Common.Interfaces;
using Xamarin.Forms;

namespace GALRANIA.Core.Common.HelperClasses
{
    public class CommonStatic
    {
        #region settings
        private static double _mediumHeight = 20;
        public static double SmallHeight = 10;
        private static double _picTailWidth = 50;
        private static double _dateTimeFormattedWidth = 50;
        private static readonly Dictionary<NamedSize, double>LimitedLabelSizes = new Dictionary<NamedSize, double>();

        /// <summary>
        /// Runs when the type is first touched, so an ITextMeasuring implementation must already be
        /// registered with DependencyService by then.
        /// </summary>
        private static Size sizeScreen = DependencyService.Get<ITextMeasuring>().ScreenSizeInFormPixels();
        #endregion

        public double ScreenWidth { get; }

        public CommonStatic()
        {
            ScreenWidth = sizeScreen.Width;
            // Scales layout against a 750-unit reference width; for example, a 375-wide screen
            // gives 0.5.
            ScreenCoef = sizeScreen.Width / 750.0;

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                FlightListItemGridVertPadding = new Thickness(0.0d, 0.0d);
                FlightListItemGridRightPadding = new Thickness(0.0d, 0.0d);
                // Caps are added only on landscape desktop screens, at 80% of the platform size.
                // Dictionary.Add throws on an existing key, so this branch must run only once per
                // process.
                if (sizeScreen.Width > sizeScreen.Height)
                {
                    LimitedLabelSizes.Add(NamedSize.Small, LabelFontSize(NamedSize.Small)*0.8);
                    LimitedLabelSizes.Add(NamedSize.Medium, LabelFontSize(NamedSize.Medium)*0.8);
                    LimitedLabelSizes.Add(NamedSize.Large, LabelFontSize(NamedSize.Large)*0.8);
                }
            }
            else
            {
                FlightListItemGridVertPadding = new Thickness(0.0d, 5.0d);
                FlightListItemGridRightPadding = new Thickness(0.0d, 0.0d);
            }

            // Replaces the value set in either branch above, so every idiom ends with zero
            // vertical padding.
            FlightListItemGridVertPadding = new Thickness(0, 0, 0.0d, 0.0d);
        }

        public Thickness FlightListItemGridRightPadding { get; }
        public Thickness FlightListItemGridVertPadding { get; }

        public double ScreenCoef { get; }

        public Thickness FlightListColumn2Padding { get; set; }

        public double MediumHeight
        {
            get => _mediumHeight;
            set => _mediumHeight = value;
        }

        public double PicTailWidth
        {
            get => _picTailWidth;
            set => _picTailWidth = value;
        }

        public double TabletPageHeaderHeight { get; set; }

        public double DateTimeFormattedWidth
        {
            get => _dateTimeFormattedWidth;
            set => _dateTimeFormattedWidth = value;
        }

        public double GetMediumHeight => MediumHeight;

        public double GetSmallHeight => SmallHeight;

        public double GetSmallHeightHeader => SmallHeight;


        /// <summary>
        /// Math.Round rounds midpoints to even by default, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int FixSize4Show(double value)
        {
            return (int) Math.Round(value);
        }

        private static CommonStatic _instance;
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public static CommonStatic Instance => _instance ?? (_instance = new CommonStatic());

        public static double LabelFontSize(NamedSize value)
        {
            // Starts from the platform's size for a Label and lowers it to the cap when one
            // exists; for example, platform 20 with cap 16 returns 16.
            var result = Device.GetNamedSize(value, typeof(Label));

            if (LimitedLabelSizes.ContainsKey(value))
            {
                var limited = LimitedLabelSizes[value];
                if (result > limited)
                {
                    result = limited;
                }
            }

            return result;
        }

        public double MediumFontSize => LabelFontSize(NamedSize.Medium);

        private double GetSmallHeightDouble => GetSmallHeight * 2;

        public double GetDetailsHeight { get; set; }

        public static string GetPreparedStd(DateTime std)
        {
            // Uses the current culture and has no separators; 5 March at 14:07 gives "051407".
            return std.ToString("ddHHmm");
        }

        public static string GetFormatedDateTime(DateTime date)
        {
            // Invariant culture keeps the output independent of the device locale.
            return date.ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
