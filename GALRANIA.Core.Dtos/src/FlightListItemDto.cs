/*
 * Provides binding values for one flight list entry: raw flight fields plus computed labels, sizes
 * and paddings. Setting IsCancelled or IsDelayed recomputes CancelDelayText, and cancellation
 * takes priority over delay. Paddings and sizes are read from CommonStatic.Instance on every get.
 * FirstListColumn derives its label from FlightlogId through GetFlightIdToShow, which also reads a
 * stored setting from SecureStorage.
 */
namespace GALRANIA.Core.Dtos
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using GALRANIA.Core.Common.HelperClasses;
    using GALRANIA.Core.Dtos.Base;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class FlightListItemDto : BaseDtoModel
    {
        private bool isCancelled;

        private bool isDelayed;

        private bool _isSelected;

        public string Gufi { get; set; }

        public DateTime EOBT { get; set; }

        public bool IsCancelled
        {
            get => this.isCancelled;
            set
            {
                this.isCancelled = value;
                this.UpdateCancelDelay();
            }
        }

        public bool IsDelayed
        {
            get => this.isDelayed;
            set
            {
                this.isDelayed = value;
                this.UpdateCancelDelay();
            }
        }

        public string CancelDelayText { get; set; }

        /// <summary>
        /// If both flags are true the text is CNL, and if neither is set it is empty. Both setters
        /// call this method, yet no change notification is raised for CancelDelayText.
        /// </summary>
        private void UpdateCancelDelay()
        {
            if (this.IsCancelled)
            {
                CancelDelayText = "CNL";
                return;
            }

            if (this.IsDelayed)
            {
                CancelDelayText = "DLA";
                return;
            }

            CancelDelayText = string.Empty;
        }

        public int ID { get; set; }

        public List<CrewDto> CrewDto { get; set; }

        public string Alt1 { get; set; }

        public string Alt2 { get; set; }

        public int FPLID { get; set; }

        public string FlightlogId { get; set; }

        public string DEP { get; set; }

        public string DEST { get; set; }

        public DateTime STD { get; set; }

        /// <summary>
        /// The month abbreviation is fixed to the en-US culture, so 5 March gives "05Mar". The hm
        /// property below formats with the current culture.
        /// </summary>
        public string DM => this.STD.ToString("ddMMM", CultureInfo.GetCultureInfo("en-US"));

        public string hm => this.STD.ToString("HHmm");

        public DateTime STA { get; set; }

        public string ACFTAIL { get; set; }

        public string ATCCtot { get; set; }

        public ushort ATCEET { get; set; }

        public string TOA { get; set; }

        public string ATCID { get; set; }

        public DateTime LastEdit { get; set; }

        public string DestAirportFull { get; set; }

        public string DepAirportFull { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
        
        /// <summary>
        /// True for a FlightlogId such as "ABC123-R". A null or empty id counts as false.
        /// </summary>
        public bool IsRecalculated => !string.IsNullOrEmpty(FlightlogId) && this.FlightlogId.EndsWith("-R");

        public string FirstListColumn => GetFlightIdToShow(this.FlightlogId);
        
        public Thickness FlightListItemGridTopPadding => CommonStatic.Instance.FlightListItemGridVertPadding;

        public Thickness FlightListItemGridRightPadding => CommonStatic.Instance.FlightListItemGridRightPadding;

        /// <summary>
        /// Trace for "ABC123(A320)-R": the text before the first dash is "ABC123(A320)". Splitting
        /// on '(' gives the label "ABC123" and the type "A320". Joined with a newline they make
        /// "ABC123\nA320". Only the first '(' segment after the label is kept as the type.
        /// </summary>
        public static string GetFlightIdToShow(string flightlogId)
        {
            if(String.IsNullOrEmpty(flightlogId))
                return string.Empty;
            
            var acftType = string.Empty;
            var parts = flightlogId.IndexOf("-", StringComparison.Ordinal) != -1 ? flightlogId.Split('-') : new[] { flightlogId };
            
            var label = parts[0];

            if (label.IndexOf("(", StringComparison.Ordinal) != -1)
            {
                var innerParts = label.Split('(');
                label = innerParts[0];
                acftType = innerParts[1].TrimEnd(')');
            }

            var flightIdToShow = label;
            if (!String.IsNullOrEmpty(flightIdToShow) && !string.IsNullOrEmpty(acftType))
                flightIdToShow += "\n";
            flightIdToShow += acftType;

            var isIcaoFullSetting = false;
            // The setting is read synchronously by blocking on SecureStorage. A missing or
            // unparsable value leaves isIcaoFullSetting false.
            bool.TryParse(Task.Run(async () => await SecureStorage.GetAsync("IsIcaoFullName")).Result, out isIcaoFullSetting);
            
            // Unless the setting is true, the first three characters are dropped, so
            // "ABC123\nA320" becomes "123\nA320". Strings shorter than four characters stay whole.
            if (flightIdToShow.Length >= 4 && !isIcaoFullSetting)
                flightIdToShow = flightIdToShow.Remove(0, 3);
            
            return flightIdToShow;
        }
        
        public string Dep_Dest => this.DEP + "-" + this.DEST;

        public Thickness FlightListColumn2Padding => CommonStatic.Instance.FlightListColumn2Padding;
        
        public string PreparedStd => CommonStatic.GetPreparedStd(this.STD);

        public string MarkImagePath { get; set; }

        public double MarkImageHeight => CommonStatic.Instance.GetMediumHeight;
        
        /// <summary>
        /// The width is 0.65 of the medium height and the row height is 2.5 times it, so a height
        /// of 20 gives 13 and 50.
        /// </summary>
        public double MarkImageWidth => CommonStatic.Instance.GetMediumHeight * 0.65;
        
        public double RowMarkHeight => CommonStatic.Instance.GetMediumHeight * 2.5;

        /// <summary>
        /// Matching is case-insensitive and by substring, so any path containing vert_mark.png
        /// shows the marker. IsImageVisible is its inverse, and a null or empty path shows the
        /// image.
        /// </summary>
        public bool IsMarkerVisible
        {
            get
            {
                if (String.IsNullOrEmpty(this.MarkImagePath))
                    return false;

                return this.MarkImagePath.ToLower().Contains(@"vert_mark.png");
            }
        }

        public bool IsImageVisible => !this.IsMarkerVisible;

        /// <summary>
        /// Only this setter in the class raises a change notification, so bindings to the other
        /// settable properties are not told of later changes.
        /// </summary>
        public bool IsSelected
        {
            get => this._isSelected; 
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsTablet => Device.Idiom == TargetIdiom.Tablet;

        public Thickness CellPadding { get; set; }
    }
}
