/*
 * Shows a flight list bound to the shared FlightListViewModel taken from ViewModelLocator, which
 * also gets a back reference to this control. Padding and inset changes go to the header grid, to
 * the list items or to the view model. An update can start from HandleRefreshClicked or from the
 * list view's pull-to-refresh event. Both run UpdateListAsync on the thread pool and then continue
 * on the captured synchronization context to clear the busy flags and set filter panel visibility.
 * IsBusy, IsTimerRefresh and the view model's IsBusyUpdateList are the shared guards that keep a
 * second update from starting while one runs.
 */
using System;
using System.Linq;
using System.Threading;
using AnyClone;
using GALRANIA.Core;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.DAL;
using BraraFen.Standard.Views;
using BraraFen.Standard.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace BraraFen.Standard.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StackLayoutFlightList : StackLayout
    {
        #region fields

        /// <summary>
        /// Last positive width of listViewFlights, written by the SizeChanged handler; it stays 0
        /// until the list first gets a width.
        /// </summary>
        private double _listViewWidth;

        /// <summary>
        /// Lock for IsBusy, created in the constructor.
        /// </summary>
        private readonly object _synchro;

        /// <summary>
        /// Shared instance from ViewModelLocator, also used as BindingContext; the refresh paths
        /// set and clear its IsBusyUpdateList, FlightListBusy and FilterPanelVisibilty.
        /// </summary>
        private readonly FlightListViewModel _flightListViewModel;

        private bool _busy;

        private bool isTimerRefresh;

        /// <summary>
        /// Callback given each new IsBusy value.
        /// </summary>
        private Action<bool> _isBusyChanged;

        #endregion

        #region properties

        public FlightListViewModel FlightListViewModel => this._flightListViewModel;

        /// <summary>
        /// Refreshing interval timer will be set too, when updating list from menu refresh button click.
        /// This ensures, to refresh list only one time
        /// </summary>
        public bool IsTimerRefresh
        {
            get
            {
                return this.isTimerRefresh;
            }
            set
            {
                if( this.isTimerRefresh == value)
                    return;



                // While true, ListViewFlights_Refreshing returns at once, so the spinner change
                // during a clicked refresh starts no second update; the continuation in
                // HandleRefreshClicked sets it back to false.
                this.isTimerRefresh = value;
                this.OnPropertyChanged("IsTimerRefresh");
            }
        }

        public Action<bool> IsBusyChanged
        {
            get
            {
                return this._isBusyChanged;
            }
            set
            {
                // Delegate equality compares target and method, so assigning an equal delegate
                // raises no notification.
                if (Equals(this.IsBusyChanged, value))
                    return;

                this._isBusyChanged = value;
                this.OnPropertyChanged("IsBusyChanged");

            }

        }
        public bool IsBusy
        {
            get
            {
                lock (_synchro)
                {
                    return this._busy;
                }
            }
            set
            {
                // The unchanged check reads _busy outside the lock; only the write is locked.
                if (this._busy == value)
                    return;

                lock (_synchro)
                {
                    // The callback runs inside the lock and before _busy is stored, so reading
                    // IsBusy from it on the same thread returns the old value, since the lock is
                    // reentrant.
                    this.IsBusyChanged?.Invoke(value);

                    this._busy = value;

                    this.OnPropertyChanged("IsBusy");

                }
            }
        }

        private CustomNavBarPhone customNavBar;
        public CustomNavBarPhone CustomNavBar
        {
            get
            {
                return this.customNavBar;
            }
            set
            {
                if (Equals(this.customNavBar, value))
                    return;

                this.customNavBar = value;
                this.OnPropertyChanged("CustomNavBar");

                // Passes the nav bar on to the view model as well, so both hold the same instance.
                this._flightListViewModel.CustomNavBar = this.customNavBar;
            }
        }

        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set
            {
                // Returns before SetValue when unchanged; SetValue fires HeaderPaddingChanged,
                // which applies the value.
                if (this.HeaderPadding == value)
                    return;

                SetValue(HeaderPaddingProperty, value);
                OnPropertyChanged(nameof(HeaderPadding));
            }
        }

        public Thickness GridCellPadding
        {
            get { return (Thickness)GetValue(GridCellPaddingProperty); }
            set
            {
                if (this.GridCellPadding == value)
                    return;

                SetValue(GridCellPaddingProperty, value);
                OnPropertyChanged(nameof(GridCellPadding));
            }
        }

        public Thickness SafeAreaInsets
        {
            get { return (Thickness)GetValue(SafeAreaInsetsProperty); }
            set
            {
                if (this.SafeAreaInsets == value)
                    return;

                SetValue(SafeAreaInsetsProperty, value);
                OnPropertyChanged(nameof(SafeAreaInsets));
            }
        }

        #endregion

        #region bindable properties

        /// <summary>
        /// Changes to this property reach the header through HeaderPaddingChanged.
        /// </summary>
        public static BindableProperty HeaderPaddingProperty = BindableProperty.Create(
            propertyName: nameof(HeaderPadding),
            returnType: typeof(Thickness),
            declaringType: typeof(StackLayoutFlightList),
            defaultValue: default(Thickness),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: HeaderPaddingChanged
            );

        public static BindableProperty GridCellPaddingProperty = BindableProperty.Create(
            propertyName: nameof(GridCellPadding),
            returnType: typeof(Thickness),
            declaringType: typeof(StackLayoutFlightList),
            defaultValue: default(Thickness),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: GridCellPaddingChanged
            );

        public static BindableProperty SafeAreaInsetsProperty = BindableProperty.Create(
            propertyName: nameof(SafeAreaInsets),
            returnType: typeof(Thickness),
            declaringType: typeof(StackLayoutFlightList),
            defaultValue: default(Thickness),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: SafeAreaInsetsChanged
            );
        #endregion

        #region bindable property handlers

        private static void HeaderPaddingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                var e = (StackLayoutFlightList)bindable;

                // Copies the new padding onto the headerGrid declared in XAML.
                e.headerGrid.Padding = (Thickness)newValue;
            }
        }

        private static void GridCellPaddingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                var e = (StackLayoutFlightList)bindable;

                var flvm = e.BindingContext as FlightListViewModel;


                // Acts only when BindingContext is a FlightListViewModel with non-null
                // FlightListItems; otherwise no item gets the new padding.
                if (flvm != null && flvm.FlightListItems != null)
                {
                    // Select sets each item's CellPadding as a side effect; ToList forces the
                    // enumeration so every item is updated.
                    var flightListItems = flvm.FlightListItems.Select(fli =>
                    {
                        fli.CellPadding = (Thickness)newValue;
                        return fli;
                    }).ToList();

                    // Assigns a deep copy made by AnyClone, so FlightListItems gets a new list
                    // rather than the one just changed.
                    flvm.FlightListItems = flightListItems.Clone();
                }
            }
        }

        private static void SafeAreaInsetsChanged(BindableObject bindable, object oldValue, object newValue)
        {

            if (newValue != null)
            {

                var e = (StackLayoutFlightList)bindable;

                var flvm = e.BindingContext as FlightListViewModel;

                if (flvm != null)
                {
                    // Forwards the insets to the view model; with any other BindingContext the
                    // value is dropped.
                    flvm.SafeAreaInsets = (Thickness)newValue;
                }
            }
        }

        #endregion

        #region ctor

        public StackLayoutFlightList()
        {
            // InitializeComponent runs first so listViewFlights exists before its SizeChanged
            // event is subscribed.
            InitializeComponent();

            this._synchro = new object();

            this._flightListViewModel = ViewModelLocator.FlightListViewModel;
            // The control constructed last replaces any earlier back reference held by the view
            // model.
            this._flightListViewModel.CurrentStackLayoutFlightList = this;
            this.BindingContext = this._flightListViewModel;

            this.listViewFlights.SizeChanged += ListViewFlights_SizeChanged;
        }

        #endregion

        #region methods

        public void SetBusy(string text)
        {
            this._flightListViewModel.SetBusy(text);
        }

        /// <summary>
        /// Must be called on a thread with a synchronization context, such as the UI thread,
        /// because TaskScheduler.FromCurrentSynchronizationContext throws otherwise. With
        /// isAutoRefresh true or while IsBusy is set, the call does nothing.
        /// </summary>
        public void HandleRefreshClicked(bool forceRefresh, FlightListPage page = null, bool isAutoRefresh = false, CancellationToken? cancellationToken = null)
        {
            if (!this.IsBusy && !isAutoRefresh)

            {
                this.IsTimerRefresh = true;
                FlightListViewModel flvm = this._flightListViewModel;
                if (flvm != null && !flvm.IsBusyUpdateList)
                {

                    // Assigned right to left: IsBusyUpdateList, FlightListBusy, then IsBusy become
                    // true before the task starts, so a second click or a pull-to-refresh sees the
                    // update as running.
                    this.IsBusy = flvm.FlightListBusy = flvm.IsBusyUpdateList = true;


                    Task.Run(async () =>
                    {
                        // A null cancellationToken passes no token to the update.
                        await flvm.UpdateListAsync(forceRefresh, cancellationToken);
                    }).ContinueWith(task =>
                    {
                        // The continuation runs whether the update finished, failed or was
                        // cancelled; only a fault sets Exception, so a cancellation is not logged.
                        if (task.Exception != null)
                        {
                            Utils.TrackErrorWithAdditionalParam(task.Exception);
                        }

                        if (this.CustomNavBar != null) this.CustomNavBar.IsFilterActive = true;

                        // set IsFilterActive here and not in UpdateList method, because SortActive and Sort info are displayed incorrectly in filter panel sometimes
                        flvm.FilterPanelVisibilty = flvm._filterSettings.IsFilterNotEmpty();

                        // Clears all five flags together on the UI thread; resetting
                        // IsTimerRefresh lets pull-to-refresh start updates again.
                        this.IsBusy = this.IsTimerRefresh = this.listViewFlights.IsRefreshing = flvm.FlightListBusy = flvm.IsBusyUpdateList = false;


                    },
                        CancellationToken.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // Another update is running or there is no view model: stop the spinner and
                    // re-enable the filter without starting work.
                    if (this.listViewFlights.IsRefreshing)
                        this.listViewFlights.IsRefreshing = false;

                    if (this.CustomNavBar != null) this.CustomNavBar.IsFilterActive = true;
                }
            }

        }

        #endregion

        #region EventHandler

        private void ListViewFlights_SizeChanged(object sender, EventArgs e)
        {
            // Zero widths seen during layout are ignored, so the last real width is kept.
            if (this.listViewFlights.Width > 0d)
                this._listViewWidth = this.listViewFlights.Width;
        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Hands the tapped item to the view model on the main thread, with null as the second
            // argument.
            Device.BeginInvokeOnMainThread(() =>
            {
                this._flightListViewModel.HandleItemSelected(e.Item, null);
            }
         );
        }

        /// <summary>
        /// Occurs when [list refreshing]. Updates the list
        /// </summary>

        private void ListViewFlights_Refreshing(object sender, EventArgs e)
        {

           // Starts no second update during a clicked refresh or while IsBusy is set.
           if (this.IsTimerRefresh || this.IsBusy) 
                 return;

            if (this._flightListViewModel != null)
            {
                // Marks the update as running and keeps the spinner shown; the filter button stays
                // disabled until the continuation runs.
                this.IsBusy = listViewFlights.IsRefreshing = this._flightListViewModel.IsBusyUpdateList = true;

                if (this.CustomNavBar != null) this.CustomNavBar.IsFilterActive = false;

                // Always forces a full update and passes no cancellation token; unlike the clicked
                // path, IsTimerRefresh and FlightListBusy are left unchanged.
                Task.Run(async () => { await this._flightListViewModel.UpdateListAsync(true); }).ContinueWith(
                    task =>
                    {
                        if (task.Exception != null)
                        {
                            Utils.TrackErrorWithAdditionalParam(task.Exception);
                        }

                        if (this.CustomNavBar != null) this.CustomNavBar.IsFilterActive = true;

                        // set IsFilterActive here and not in UpdateList method, because SortActive and Sort info are displayed incorrectly in filter panel sometimes
                        this._flightListViewModel.FilterPanelVisibilty = this._flightListViewModel._filterSettings.IsFilterNotEmpty();

                        // A failed update is logged above; the spinner and busy flags are cleared
                        // either way.
                        this.IsBusy = this._flightListViewModel.IsBusyUpdateList = listViewFlights.IsRefreshing = false;

                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // Without a view model no update runs; only the filter button is re-enabled.
                if (this.CustomNavBar != null) this.CustomNavBar.IsFilterActive = true;
            }

        }

        #endregion
    }
}
