// Stand-in for Telerik's RadAutoCompleteView (Telerik.XamarinForms.Input): an entry whose text
// filters ItemsSource by the TextSearchPath property (Contains or StartsWith, ignoring case, once
// the text has SearchThreshold characters) and lists the matches with SuggestionItemTemplate.
// Each filtering raises FilteredItemsChanged; choosing a row sets Text to that item's search
// text, hides the list and raises SuggestionItemSelected.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// Text is bound two-way to the inner Entry, so typing, setting Text or replacing ItemsSource
    /// reruns Filter, which refills the inner ListView, shows or hides it and raises
    /// FilteredItemsChanged. Choosing a row clears the ListView selection, and the null selection
    /// event that follows is ignored. It then stores the item's search text and writes it to Text.
    /// The Filter run this causes keeps the list hidden, since the text equals the stored value.
    /// </summary>
    public class RadAutoCompleteView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteView), null,
                propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadAutoCompleteView), string.Empty, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());

        private readonly Entry _entry;
        private readonly ListView _suggestions;
        private string _selectedText;

        public RadAutoCompleteView()
        {
            _entry = new Entry();
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _suggestions = new ListView { IsVisible = false };
            _suggestions.ItemSelected += OnSuggestionSelected;

            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public event EventHandler<FilteredItemsChangedEventArgs> FilteredItemsChanged;

        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public string TextSearchPath { get; set; }

        public CompletionMode CompletionMode { get; set; } = CompletionMode.StartsWith;

        public int SearchThreshold { get; set; } = 1;

        public string Watermark { get => _entry.Placeholder; set => _entry.Placeholder = value; }

        public Color WatermarkTextColor { get => _entry.PlaceholderColor; set => _entry.PlaceholderColor = value; }

        public double FontSize { get => _entry.FontSize; set => _entry.FontSize = value; }

        public Color TextColor { get => _entry.TextColor; set => _entry.TextColor = value; }

        public Color SuggestionViewBackgroundColor { get => _suggestions.BackgroundColor; set => _suggestions.BackgroundColor = value; }

        public DataTemplate SuggestionItemTemplate { get => _suggestions.ItemTemplate; set => _suggestions.ItemTemplate = value; }

        public double SuggestionViewHeight { get => _suggestions.HeightRequest; set => _suggestions.HeightRequest = value; }

        private string SearchTextOf(object item)
        {
            var path = TextSearchPath;
            if (item == null || string.IsNullOrEmpty(path))
                return item?.ToString();
            return item.GetType().GetProperty(path)?.GetValue(item)?.ToString();
        }

        private void Filter()
        {
            var text = Text ?? string.Empty;
            var comparison = StringComparison.CurrentCultureIgnoreCase;
            List<object> filtered = ItemsSource == null || text.Length < Math.Max(SearchThreshold, 1)
                ? new List<object>()
                : ItemsSource.Cast<object>().Where(item =>
                {
                    var value = SearchTextOf(item) ?? string.Empty;
                    return CompletionMode == CompletionMode.Contains
                        ? value.IndexOf(text, comparison) >= 0
                        : value.StartsWith(text, comparison);
                }).ToList();

            _suggestions.ItemsSource = filtered;
            // The text put in by choosing a row does not open the list again.
            _suggestions.IsVisible = filtered.Count > 0 && text != _selectedText;
            FilteredItemsChanged?.Invoke(this, new FilteredItemsChangedEventArgs(filtered));
        }

        private void OnSuggestionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            var item = e.SelectedItem;
            _suggestions.SelectedItem = null;
            _selectedText = SearchTextOf(item);
            Text = _selectedText;
            _suggestions.IsVisible = false;
            SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
        }
    }
}
