/*
 * Holds display data for one flight row and turns raw values into strings and sizes that bind
 * straight to the view. Settable properties store a value and raise change notices only when it
 * actually changes, for themselves and for the derived text that reads them, so bound labels
 * refresh together. Crew initials, the ETA text and the STA text are worked out on every read from
 * the public fields and properties. Changing Crews or ATCData directly therefore raises no notice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Models;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    public class FlightViewModel : BaseViewModel
    {
        public ATC ATCData;
        public string DEST;

        DateTime _sTA;
        public DateTime STA
        {
            get => _sTA;
            set
            {
                if (DateTime.Equals(_sTA, value))
                {
                    return;
                }
                _sTA = value;
                // STA4Show is derived from STA, so it is notified too; without this a bound label
                // would keep showing the old text.
                RaisePropertyChanged("STA4Show");
                RaisePropertyChanged("STA");
            }
        }

        DateTime _lastEditDate;
        public DateTime LastEditDate
        {
            get => _lastEditDate;
            set
            {
                if (DateTime.Equals(_lastEditDate, value))
                {
                    return;
                }
                _lastEditDate = value;
                // UploadeDate4Show formats LastEditDate, so it must be refreshed whenever that
                // date changes.
                RaisePropertyChanged("UploadeDate4Show");
                RaisePropertyChanged("LastEditDate");
            }
        }

        public List<Crew> Crews;

        public string UploadeDate4Show
        {
            get => CommonStatic.GetFormatedDateTime(LastEditDate);
        }


        public string CrewCMD4Show =>
            GetCrew4Show(CrewType.CommanderPilot);

        public string CrewCop4Show =>
              GetCrew4Show(CrewType.CoCommanderPilot);
        string _acftail;
        public string ACFTAIL
        {
            get => _acftail;
            set
            {
                if (string.Equals(_acftail, value, StringComparison.Ordinal))
                {
                    return ;
                }
                _acftail = value;
                RaisePropertyChanged("ACFTAIL");
            }
        }

        string _gufi;
        public string Gufi
        {
            get => _gufi;
            set
            {
                if (string.Equals(_gufi, value, StringComparison.Ordinal))
                {
                    return;
                }
                _gufi = value;
                RaisePropertyChanged("Gufi");
            }
        }


        /// <summary>
        /// Finds the first crew whose CrewType text equals the enum name, ignoring case, so
        /// CommanderPilot matches "commanderpilot". A null Crews list gives an empty string, while
        /// a list with no match gives "****".
        /// </summary>
        private string GetCrew4Show(CrewType crewType)
        {
            if (Crews == null)
            {
                return string.Empty;
            }
            var crew = Crews.FirstOrDefault(c =>
                 string.Equals(c.CrewType,crewType.ToString(), StringComparison.CurrentCultureIgnoreCase)
            );

            return crew == null ? "****" : crew.Initials;
        }

        public double AeroplaneImageHeight
        {
            get
            {
                // Tablets size from the shared medium height times 0.8; other idioms use 39 times
                // the screen coefficient.
                var defaultSize = Device.Idiom == TargetIdiom.Tablet ? CommonStatic.Instance.MediumHeight * 0.8 : 39 * CommonStatic.Instance.ScreenCoef;

                if (Device.RuntimePlatform == "Android")
                {
                    // On Android the size is cut to 40 percent, e.g. 39 * 1.0 becomes 15.6.
                    defaultSize = defaultSize * 0.4;
                }

                return defaultSize;
            }

        }

        public double AeroplaneImageWidth
        {
            // Width keeps a fixed 7.4 ratio to the height, e.g. height 10 gives width 74.
            get => AeroplaneImageHeight * 7.4;

        }

        public string ETA4Show
        {
            get
            {
                // Needs at least four characters; "0135" becomes "01:35", and anything past the
                // fourth character is dropped.
                if (ATCData?.ATCEET == null || string.IsNullOrEmpty(ATCData.ATCEET) || ATCData.ATCEET.Length < 4)
                {
                    return string.Empty;
                }
                return $"{ATCData.ATCEET.Substring(0, 2)}:{ATCData.ATCEET.Substring(2, 2)}";
            }
        }

        /// <summary>
        /// DateTime.MinValue marks an unset STA and shows "No STA".
        /// </summary>
        public string STA4Show => STA.CompareTo(DateTime.MinValue) != 0 ? CommonStatic.GetPreparedStd(STA) : "No STA";



    }
}
