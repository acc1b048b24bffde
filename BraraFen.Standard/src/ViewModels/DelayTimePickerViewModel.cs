/*
 * Lets a user choose a new UTC date, hour and minute for delaying a stored flight, limited to a
 * window that the filing service returns, and then files the delay. SetItem must run first: it
 * loads the flight's gufi and log id from the repository and then fetches the delay window, which
 * sets the minimum and maximum date and time bounds. Changing SelectedDate clears the time and
 * narrows HoursList, and picking an hour narrows MinsList. The DelayFlight command asks for
 * confirmation, sends the delay and, on success, rewrites the Realm flight record with a Delayed
 * status before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using Autofac;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.DAL;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    public class DelayTimePickerViewModel : BaseViewModel
    {
        /// <summary>
        /// Parsed from the stored flight in FindGufiAsync and sent with both service calls; it
        /// stays Guid.Empty until SetItem has run.
        /// </summary>
        private Guid gufi;
        private int flightID;
        private string atcString;
        private readonly IBrarafenFiling cdFilingService;
        /// <summary>
        /// Used only by UpdateFiling, to turn the repository DTO back into a Realm Flight with
        /// exactly matching member names.
        /// </summary>
        private readonly MapperConfiguration _configuration;

        /// <summary>
        /// Shared lists of 0–59 and 0–23 where each index equals its value, so GetRange can take an
        /// hour or minute directly as its start index.
        /// </summary>
        private static readonly List<TimeConverter> MinOptions = GetMinOptions();
        private static readonly List<TimeConverter> HourOptions = GetHourOptions();
        private bool isBusy;
        private List<TimeConverter> hoursList;
        private List<TimeConverter> minsList;
        private TimeConverter selectedHour;
        private TimeConverter selectedMin;
        private DateTime minimumDateTime;
        private DateTime maximumDateTime;
        private DateTime maximumDate;
        private DateTime minimumDate;
        private DateTime selectedDate;

        public int FlightID
        {
            get => flightID;
            set
            {
                if (flightID == value) return;
                flightID = value;
                RaisePropertyChanged();
            }
        }

        public string AtcString
        {
            get => atcString;
            set
            {
                if (string.Equals(atcString, value, StringComparison.Ordinal)) return;
                atcString = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) return;
                isBusy = value;
                RaisePropertyChanged();
            }
        }

        public List<TimeConverter> HoursList
        {
            get => hoursList;
            set
            {
                // Clears the chosen hour and minute before swapping lists, so a selection from the
                // old range does not carry over.
                if (Equals(HoursList, value)) return;
                EmptyTimeSelection();
                hoursList = value;
                RaisePropertyChanged();
            }
        }

        public List<TimeConverter> MinsList
        {
            get => minsList;
            set
            {
                if (Equals(MinsList, value)) return;
                minsList = value;
                RaisePropertyChanged();
            }
        }

        public TimeConverter SelectedHour
        {
            get => selectedHour;
            set
            {
                if (Equals(selectedHour, value)) return;
                selectedHour = value;
                RaisePropertyChanged();
                // Skipped on null, because SelectedHourChanged reads SelectedHour.Value and
                // EmptyTimeSelection sets this to null.
                if (selectedHour != null)
                {
                    SelectedHourChanged();
                }
            }
        }

        /// <summary>
        /// Order matters: the gufi must be loaded before SetMinMaxDateTime sends it. IsBusy is
        /// reset on both the success and failure paths there.
        /// </summary>
        public async Task SetItem(int flightId)
        {
            FlightID = flightId;
            IsBusy = true;
            await FindGufiAsync();
            await SetMinMaxDateTime();
        }

        public TimeConverter SelectedMin
        {
            get => selectedMin;
            set
            {
                if (Equals(selectedMin, value)) return;
                selectedMin = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MinimumDateTime
        {
            get => minimumDateTime;
            set
            {
                if (DateTime.Equals(minimumDateTime, value)) return;
                minimumDateTime = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MaximumDateTime
        {
            get => maximumDateTime;
            set
            {
                if (DateTime.Equals(maximumDateTime, value)) return;
                maximumDateTime = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MaximumDate
        {
            get => maximumDate;
            set
            {
                if (DateTime.Equals(maximumDate, value)) return;
                maximumDate = value;
                RaisePropertyChanged();
            }
        }

        public DateTime MinimumDate
        {
            get => minimumDate;
            set
            {
                if (DateTime.Equals(minimumDate, value)) return;
                minimumDate = value;
                RaisePropertyChanged();
            }
        }

        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                if (DateTime.Equals(selectedDate, value))
                {
                    return;
                }
                selectedDate = value;
                RaisePropertyChanged();
                // The time is cleared before SelectedDateChanged rebuilds the hours. A day that
                // matches neither the minimum nor the maximum day leaves HoursList as it was.
                EmptyTimeSelection();
                SelectedDateChanged();
            }
        }

        /// <summary>
        /// A new Command is built on each read of this property.
        /// </summary>
        public ICommand DelayFlight => new Command(HandleDelayFlightAction);

        public DelayTimePickerViewModel()
        {
            // Obtains the filing service that both the delay-window lookup and the delay request
            // go through.
            cdFilingService = BrarafenRawSoap.GetInstance();
            _configuration = new MapperConfiguration(cfg =>
            {
                cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
                cfg.CreateMap<AtcDto, Atc>();
                cfg.CreateMap<RoutePointDto, RoutePoint>();
                cfg.CreateMap<CrewDto, Crew>();
                cfg.CreateMap<StoredFlightDto, Flight>();
            });
        }

        private void HandleDelayFlightAction(object obj)
        {
            // Alerts and navigation run on the UI thread. The page is popped whether the user
            // confirms or declines.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string delayFlightMessage =
                    $"Are you sure you want to delay flight ({AtcString}) to the {SelectedDate.Day}th at {SelectedHour}:{SelectedMin} UTC?";

                bool answer = await Application.Current.MainPage.DisplayAlert("Confirm", delayFlightMessage, "Yes", "No");
                if(answer)
                {
                   await DelayFlightAsync();
                }
                else
                {
                    ToastUtils.ShowTemporayMessage(ToastType.Info, "Delay request has been aborted");
                }
                await Navigation.PopAsync();
            });
        }

        private async Task DelayFlightAsync()
        {
            try
            {
                // Takes the date part of SelectedDate and adds the chosen hour and minute with
                // zero seconds, as UTC. For example, hour 9 and minute 5 give 09:05:00 on that
                // day. If either is unset, the exception that follows is caught below and shown as
                // a failed filing.
                var dateToSend = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedHour.Value, SelectedMin.Value, 0, DateTimeKind.Utc);
                var result = await cdFilingService.DelayFlightPlan(gufi, dateToSend);
                if (result)
                {
                    // The local record is marked Delayed only after the service reports success. A
                    // failure here also reaches the catch below.
                    await UpdateFiling();
                    await Application.Current.MainPage.DisplayAlert("Success", "Delay request has been filed", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "Delay request could not be filed", "OK");
                }
            }
            catch (Exception e)
            {
                Utils.TrackErrorWithAdditionalParam(e);
                await Application.Current.MainPage.DisplayAlert("Error", "Delay request could not be filed", "OK");
            }
        }

        private async Task UpdateFiling()
        {
            await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
            {
                // Reads the flight again in a fresh Autofac scope, so the record written back
                // reflects the current stored copy.
                var storedFlight = await scope.Resolve<IFlightRepository>().GetFilghtDb(FlightID);
                var mapper = _configuration.CreateMapper();
                using (var realm = RealmProvider.Create())
                {
                    // The DTO is mapped and added inside one Realm write. Add with update set to
                    // true replaces any existing object that has the same primary key.
                    realm.Write(() =>
                    {
                        var flight = mapper.Map<StoredFlightDto, Flight>(storedFlight);
                        // The "F" format writes the enum member's name.
                        flight.FilingStatus = FilingStatusEnum.Delayed.ToString("F");
                        realm.Add(flight, true);
                    });
                }
            }
        }

        private async Task SetMinMaxDateTime()
        {
            try
            {
                var res = await cdFilingService.GetDelayParameters(gufi);

                var min = res.MinimumDelayTime;
                // The window is MinimumDelayTime plus MaxNoOfMinutesToDelay minutes. For example,
                // 22:40 plus 90 gives 00:10 on the next day, so MinimumDate and MaximumDate
                // differ.
                var max = res.MinimumDelayTime.AddMinutes(res.MaxNoOfMinutesToDelay);
               
                var tempMinDate = new DateTime(min.Year, min.Month, min.Day);

                MaximumDateTime = max;
                MinimumDateTime = min;
                MaximumDate = new DateTime(MaximumDateTime.Year, MaximumDateTime.Month, MaximumDateTime.Day);
                MinimumDate = new DateTime(MinimumDateTime.Year, MinimumDateTime.Month, MinimumDateTime.Day);
                // Selecting the earliest allowed day runs SelectedDateChanged, which fills
                // HoursList for that day.
                SelectedDate = tempMinDate;
                EmptyTimeSelection();
                IsBusy = false;
            }
            catch (Exception e)
            {
                // On any failure the user sees a toast, the error is tracked with the cause
                // attached, and the page closes.
                var message = "Failed to retrieve valid delay information";
                ToastUtils.ShowTemporayMessage(ToastType.Error, message);
                Utils.TrackErrorWithAdditionalParam(new Exception(message, e));
                IsBusy = false;
                await Navigation.PopAsync();
            }
        }

        private async Task FindGufiAsync()
        {
            await using (var scope = StartUp._containerAutoFac.BeginLifetimeScope())
            {
                StoredFlightDto storedFlight = await scope.Resolve<IFlightRepository>().GetFilghtDb(FlightID);
                // If the flight or its Gufi is missing, Guid.Parse throws and SetItem stops before
                // the delay window is fetched.
                gufi = Guid.Parse(storedFlight?.Gufi);
                AtcString = storedFlight?.FlightLogId ?? string.Empty;
            }
        }

        private void SelectedHourChanged()
        {
            // The minute is cleared first so that it cannot fall outside the new minute range.
            SelectedMin = null;
            // Only the hour fields are compared, not the dates. If both ends share an hour, only
            // minutes from the earliest to the latest are offered: 10:15–10:40 gives GetRange(15,
            // 26), which is 15 to 40.
            if (MinimumDateTime.Hour == MaximumDateTime.Hour)
            {
                MinsList = MinOptions.GetRange(MinimumDateTime.Minute, MaximumDateTime.Minute - MinimumDateTime.Minute + 1);
            }
            else
            {
                // In the earliest hour, minutes run from its minute to 59. In the latest hour,
                // GetRange(0, m + 1) gives 0 through m. Any hour in between offers all 60.
                MinsList = SelectedHour.Value == MinimumDateTime.Hour ? MinOptions.Skip(MinimumDateTime.Minute).ToList() :
                    SelectedHour.Value == MaximumDateTime.Hour ? MinOptions.GetRange(0, MaximumDateTime.Minute + 1) : MinOptions;
            }
        }

        private void SelectedDateChanged()
        {
            // Only day-of-month is compared. If the window spans two days, the first day runs from
            // the minimum hour to 23 and the last day from 0 to the maximum hour. For 22:40 to
            // 00:10 next day, this gives hours 22–23 on the first day and 0 on the second.
            if (MinimumDateTime.Day == MaximumDateTime.Day)
            {
                if (SelectedDate.Day == MinimumDateTime.Day)
                {
                    SetValidTime(MinimumDateTime.TimeOfDay, MaximumDateTime.TimeOfDay);
                }
            }
            else
            {
                if (SelectedDate.Day == MinimumDateTime.Day)
                {
                    SetValidTime(MinimumDateTime.TimeOfDay, new TimeSpan(23, 59, 59));
                }
                else if (SelectedDate.Day == MaximumDateTime.Day)
                {
                    SetValidTime(new TimeSpan(0, 0, 0), MaximumDateTime.TimeOfDay);
                }
            }
        }

        private void SetValidTime(TimeSpan from, TimeSpan to)
        {
            // Uses an inclusive hour range, so from 22 to 23 becomes GetRange(22, 2). Setting
            // HoursList also clears the current selection.
            HoursList = HourOptions.GetRange(from.Hours, to.Hours - from.Hours + 1);
        }

        private void EmptyTimeSelection()
        {
            // Setting the hour to null does not trigger a minute-list rebuild, because of the null
            // guard in SelectedHour.
            SelectedHour = null;
            SelectedMin = null;
        }

        /// <summary>
        /// Builds the hour values 0 through 23 in order, so each list index equals its hour.
        /// </summary>
        private static List<TimeConverter> GetHourOptions()
        {
            List<TimeConverter> list = new List<TimeConverter>();
            for (var i = 0; i <= 23; i++)
            {
                list.Add(new TimeConverter(i));
            }

            return list;
        }

        /// <summary>
        /// Builds the minute values 0 through 59, with each index matching its minute for the
        /// GetRange and Skip calls above.
        /// </summary>
        private static List<TimeConverter> GetMinOptions()
        {
            List<TimeConverter> list = new List<TimeConverter>();
            for (var i = 0; i <= 59; i++)
            {
                list.Add(new TimeConverter(i));
            }

            return list;
        }
    }
}
