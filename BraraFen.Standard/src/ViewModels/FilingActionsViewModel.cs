/*
 * Loads a stored flight by ID and offers two actions on it. Delay checks that the flight's Gufi
 * parses as a Guid, then opens a date-time picker page. Cancel asks the user to confirm, sends a
 * cancellation through the filing service, and on success saves the flight to Realm with a
 * cancel-filed status. Both handlers read the flight that SetItem loads. The awaitingAction flag,
 * guarded by _lockObj, lets one action run at a time, and OnAppearing clears it along with IsBusy.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Autofac;

using AutoMapper;

using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.DAL;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.BrarafenFiling.SoapResponses;

using Xamarin.Forms;


namespace BraraFen.Standard.ViewModels
{
	public class FilingActionsViewModel : BaseViewModel
	{
		private bool isBusy; // for tapping prevention status area
		private int flightID;
		private string atcString;
		private StoredFlightDto flightEntity;
		/// <summary>
		/// Set when an action starts. While it is set, further taps return early.
		/// </summary>
		private bool awaitingAction;
		private readonly IBrarafenFiling cBFilingService;
		private readonly object _lockObj = new();
		private readonly MapperConfiguration _configuration;
		public ICommand DelayCommand => new Command(HandleDelayAction);
		public ICommand CancelCommand => new Command(HandleCancelAction);

		public bool IsBusy
		{
			get => isBusy;

			set
			{
				if (isBusy == value)
				{
					return;
				}

				isBusy = value;
				RaisePropertyChanged();
			}
		}


		public int FlightID
		{
			get => flightID;

			set
			{
				if (flightID == value)
				{
					return;
				}

				flightID = value;
				RaisePropertyChanged();

			}
		}

		public string AtcString
		{
			get => atcString;

			set
			{
				if (string.Equals(atcString, value, StringComparison.Ordinal))
				{
					return;
				}

				atcString = value;
				RaisePropertyChanged();
			}
		}

		public FilingActionsViewModel()
		{
			this.cBFilingService = BrarafenRawSoap.GetInstance();
			// Maps the DTOs to Realm entities. ExactMatch naming means destination members match
			// only source members with identical names. CancelFlightAsync uses this mapping when
			// it saves.
			_configuration = new MapperConfiguration(cfg =>
			{
				cfg.DestinationMemberNamingConvention = new ExactMatchNamingConvention();
				cfg.CreateMap<AtcDto, GALRANIA.Core.Entities.Atc>();
				cfg.CreateMap<RoutePointDto, GALRANIA.Core.Entities.RoutePoint>();
				cfg.CreateMap<CrewDto, GALRANIA.Core.Entities.Crew>();
				cfg.CreateMap<StoredFlightDto, GALRANIA.Core.Entities.Flight>();
			});
		}

		public override void OnAppearing()
		{
			base.OnAppearing();

			awaitingAction = false;
			IsBusy = false;
		}


		public void SetItem(int flightId, Action callback)
		{
			FlightID = flightId;

			// The repository is resolved inside its own lifetime scope on a thread-pool thread.
			// The continuation runs on the caller's synchronization context, so flightEntity,
			// AtcString and the callback are handled there. If the flight is not found, AtcString
			// becomes empty. If the load failed, task.Result rethrows the error.
			Task.Run(async () =>
			{
				await using var scope = StartUp._containerAutoFac.BeginLifetimeScope();
				return await scope.Resolve<IFlightRepository>().GetFilghtDb(FlightID);
			}).ContinueWith(task => { flightEntity = task.Result; AtcString = task.Result?.FlightLogId ?? string.Empty; callback?.Invoke(); }, TaskScheduler.FromCurrentSynchronizationContext());
		}


		private async void HandleDelayAction(object obj)
		{
			try
			{
				lock (_lockObj)
				{
					if (awaitingAction)
					{
						return;
					}

					awaitingAction = true;
					IsBusy = true;
				}

				// The parsed value is discarded; only validity is checked. A missing flight or
				// unparsable Gufi throws into the catch, which shows the alert and releases the
				// flag. On success the flag stays set until OnAppearing resets it.
				_ = Guid.Parse(flightEntity.Gufi);

				await App.NavigationService.NavigateAsync("DateTimePickerPage", FlightID, true);
			}
			catch (Exception ex)
			{
				await Application.Current.MainPage.DisplayAlert("Error", "Valid delay window has passed.", "OK");
				ex.TrackErrorWithAdditionalParam();
				lock (_lockObj)
				{
					IsBusy = false;
					awaitingAction = false;
				}
			}
		}

		private void HandleCancelAction(object obj)
		{
			lock (_lockObj)
			{
				if (awaitingAction) { return; }
				awaitingAction = true;
				IsBusy = true;
			}

			var gufi = Guid.Empty;

			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					// "0" is not a valid Guid, so a missing flight throws here and reaches the
					// "Could not find flight information" alert.
					gufi = Guid.Parse(flightEntity?.Gufi ?? "0");
					AtcString = flightEntity?.FlightLogId ?? string.Empty;
					var confirmMsg = $"Are you sure you want to cancel flight ({AtcString})?";
					if (await Application.Current.MainPage.DisplayAlert("Confirm", confirmMsg, "Yes", "No"))
					{
						await CancelFlightAsync();
					}
					else
					{
						_ = ToastUtils.ShowTemporayMessage(ToastType.Info, "Cancellation request has been aborted");
					}
				}
				catch (Exception ex)
				{
					ex.TrackErrorWithAdditionalParam();
					await Application.Current.MainPage.DisplayAlert("Error!", "Could not find flight information", "OK");
				}

				// Runs whether the user confirmed, declined or hit an error, so the page is always
				// unlocked and then popped.
				lock (_lockObj)
				{
					awaitingAction = false;
					IsBusy = false;
				}

				await this.Navigation.PopAsync();
			});
		}

		private async Task CancelFlightAsync()
		{
			// Parsed outside the try, so a bad Gufi propagates to the catch in HandleCancelAction
			// instead of the filing-error alerts below.
			var gufi = Guid.Parse(flightEntity.Gufi);
			var isFiled = false;
			try
			{
				isFiled = await cBFilingService.CancelFlightPlan(gufi);
				if (isFiled)
				{
					using var realm = RealmProvider.Create();
					realm.Write(() =>
					{
						GALRANIA.Core.Entities.Flight flight = _configuration.CreateMapper().Map<GALRANIA.Core.Entities.Flight>(flightEntity);
						flight.FilingStatus = FilingStatusEnum.CANCEL_FILED.ToString("F");
						// Passing true upserts, replacing any stored flight with the same primary
						// key.
						realm.Add(flight, true);
					});
					await Application.Current.MainPage.DisplayAlert("Success", "Cancellation request has been filed.", "OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "Cancellation request could not be filed.", "OK");
				}
			}
			catch (Exception ex)
			{
				ex.TrackErrorWithAdditionalParam();
				// isFiled tells a failed remote cancellation apart from a successful filing whose
				// local save then failed.
				if (isFiled)
				{
					await Application.Current.MainPage.DisplayAlert("Error",
					"Cancellation request has been filed! But failed to save to local device. Filing Status might not be accurate.",
					"OK");
				}
				else
				{
					await Application.Current.MainPage.DisplayAlert("Error", "Error filing cancellation request", "OK");
				}
			}
		}
	}
}
