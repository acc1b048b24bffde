/*
 * View model for a filter page. The constructor fills the picker lists from localized resources
 * and wires the Done command to the donePressed handler. It then starts loading the saved filter
 * settings from the database without waiting for that load to finish. GetStdIndex maps a picker
 * entry's text back to its zero-based position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.VisualStudio.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.DAL.Interfaces;
using BraraFen.Standard.Interfaces;

namespace BraraFen.Standard.ViewModels {
    public class FilterPageViewModel : BaseViewModel {
        /// <summary>
        /// Sets both the size of StdPickerItems and the last resource key number read (filter_std1
        /// to filter_std6).
        /// </summary>
        public static readonly int StdFilterCount = 6;

        public readonly IFilterSettings FilterSettings;
        public readonly IDalServices Dalservices;
        public readonly IFilterDbSettingsRepository filterDbSettingsRepository;
        /// <summary>
        /// Public delegate field, not an event; HandleDoneClicked invokes it with a null sender.
        /// </summary>
        public EventHandler donePressed;

        private ICommand _doneClicked;
        private string[] _stdPickerItems;
        private List<string> _sortPickerItems;
        /// <summary>
        /// Starts as an empty list so the constructor can add the ascending and descending entries
        /// directly. Those additions do not raise PropertyChanged.
        /// </summary>
        private List<string> _sortTypePickerItems = new List<string>();

        public ICommand DoneClicked {
            get { return _doneClicked; }
            set {
                if (Equals(_doneClicked, value)) {
                    return;
                }
                _doneClicked = value;
                RaisePropertyChanged();
            }
        }

        public string[] StdPickerItems {
            get { return _stdPickerItems; }
            set {
                // Equals compares by reference here, so assigning a new array with the same
                // strings still raises PropertyChanged.
                if (Equals(StdPickerItems, value)) {
                    return;
                }
                _stdPickerItems = value;
                RaisePropertyChanged();
            }
        }

        public List<string> SortPickerItems {
            get { return _sortPickerItems; }
            set {
                if (Equals(SortPickerItems, value)) {
                    return;
                }
                _sortPickerItems = value;
                RaisePropertyChanged();
            }
        }

        public List<string> SortTypePickerItems {
            get { return _sortTypePickerItems; }
            set {
                if (Equals(SortTypePickerItems, value)) {
                    return;
                }
                _sortTypePickerItems = value;
                RaisePropertyChanged();
            }
        }

        public FilterPageViewModel(IFilterSettings filterSettings, IDalServices dalservices, IFilterDbSettingsRepository filterDbSettingsRepository) {
            DoneClicked = new Command(HandleDoneClicked);

            StdPickerItems = FillStdPickerData();
            SortPickerItems = FillSortPickerData();
            SortTypePickerItems.Add(AppResource.asc);
            SortTypePickerItems.Add(AppResource.desc);

            // FilterSettings must be assigned before RunAsync below, because the delegate starts
            // running synchronously and calls FilterSettings at once.
            FilterSettings = filterSettings;
            Dalservices = dalservices;
            this.filterDbSettingsRepository = filterDbSettingsRepository;

            // The returned task is not awaited, so the constructor can return before the settings
            // have finished loading.
            new JoinableTaskFactory(new JoinableTaskContext()).RunAsync(async () => {
                // load current settings from db
                await FilterSettings.LoadFilterFromDb();
            });
        }

        private void HandleDoneClicked(object obj) {
            donePressed?.Invoke(null, EventArgs.Empty);
        }

        private static List<string> FillSortPickerData() {
            List<string> sortPickerItems = new List<string>();

            for (int i = 1; i <= 3; i++) {
                // Reads keys sort_field1 to sort_field3; ResourceManager returns null for a
                // missing key, leaving a null entry in the list.
                sortPickerItems.Add(AppResource.ResourceManager.GetString("sort_field" + i));
            }
            return sortPickerItems;
        }

        private static string[] FillStdPickerData() {
            string[] stdPickerItems = new string[StdFilterCount];

            for (int i = 1; i <= StdFilterCount; i++) {
                stdPickerItems[i - 1] = AppResource.ResourceManager.GetString("filter_std" + i);
            }
            return stdPickerItems;
        }

        public int GetStdIndex(string value) {
            // Null is treated as an empty string, so the exception message never contains "null".
            string valueString = !string.IsNullOrEmpty(value) ? value : string.Empty;
            // If StdPickerItems is null, it is treated as empty, so the lookup finds nothing and
            // the method throws.
            int index = (StdPickerItems ?? Array.Empty<string>()).IndexOf(valueString);
            // For example, the text stored under filter_std3 sits at index 2, so 2 is returned.
            if (index >= 0) {
                return index;
            }
            throw new Exception("getStdIndex - invalid value [" + valueString + "]");
        }
    }
}
