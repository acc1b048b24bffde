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
    public class RadAutoCompleteView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteView), null,
                propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadAutoCompleteView), string.Empty, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).Filter());

        public static readonly BindableProperty TextSearchPathProperty =
            BindableProperty.Create(nameof(TextSearchPath), typeof(string), typeof(RadAutoCompleteView));

        public static readonly BindableProperty CompletionModeProperty =
            BindableProperty.Create(nameof(CompletionMode), typeof(CompletionMode), typeof(RadAutoCompleteView), CompletionMode.StartsWith);

        public static readonly BindableProperty SearchThresholdProperty =
            BindableProperty.Create(nameof(SearchThreshold), typeof(int), typeof(RadAutoCompleteView), 1);

        public static readonly BindableProperty WatermarkProperty =
            BindableProperty.Create(nameof(Watermark), typeof(string), typeof(RadAutoCompleteView));

        public static readonly BindableProperty WatermarkTextColorProperty =
            BindableProperty.Create(nameof(WatermarkTextColor), typeof(Color), typeof(RadAutoCompleteView), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RadAutoCompleteView), 14d);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadAutoCompleteView), Color.Default);

        public static readonly BindableProperty SuggestionViewBackgroundColorProperty =
            BindableProperty.Create(nameof(SuggestionViewBackgroundColor), typeof(Color), typeof(RadAutoCompleteView), Color.Default);

        public static readonly BindableProperty SuggestionItemTemplateProperty =
            BindableProperty.Create(nameof(SuggestionItemTemplate), typeof(DataTemplate), typeof(RadAutoCompleteView));

        public static readonly BindableProperty SuggestionViewHeightProperty =
            BindableProperty.Create(nameof(SuggestionViewHeight), typeof(double), typeof(RadAutoCompleteView), -1d);

        private readonly Entry _entry;
        private readonly ListView _suggestions;
        private string _selectedText;

        public RadAutoCompleteView()
        {
            _entry = new Entry();
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Watermark), source: this));
            _entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(WatermarkTextColor), source: this));
            _entry.SetBinding(Entry.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            _entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));

            _suggestions = new ListView { IsVisible = false };
            _suggestions.SetBinding(ItemsView<Cell>.ItemTemplateProperty, new Binding(nameof(SuggestionItemTemplate), source: this));
            _suggestions.SetBinding(BackgroundColorProperty, new Binding(nameof(SuggestionViewBackgroundColor), source: this));
            _suggestions.SetBinding(HeightRequestProperty, new Binding(nameof(SuggestionViewHeight), source: this));
            _suggestions.ItemSelected += OnSuggestionSelected;

            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public event EventHandler<FilteredItemsChangedEventArgs> FilteredItemsChanged;

        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public string TextSearchPath { get => (string)GetValue(TextSearchPathProperty); set => SetValue(TextSearchPathProperty, value); }

        public CompletionMode CompletionMode { get => (CompletionMode)GetValue(CompletionModeProperty); set => SetValue(CompletionModeProperty, value); }

        public int SearchThreshold { get => (int)GetValue(SearchThresholdProperty); set => SetValue(SearchThresholdProperty, value); }

        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }

        public Color WatermarkTextColor { get => (Color)GetValue(WatermarkTextColorProperty); set => SetValue(WatermarkTextColorProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        public Color SuggestionViewBackgroundColor { get => (Color)GetValue(SuggestionViewBackgroundColorProperty); set => SetValue(SuggestionViewBackgroundColorProperty, value); }

        public DataTemplate SuggestionItemTemplate { get => (DataTemplate)GetValue(SuggestionItemTemplateProperty); set => SetValue(SuggestionItemTemplateProperty, value); }

        public double SuggestionViewHeight { get => (double)GetValue(SuggestionViewHeightProperty); set => SetValue(SuggestionViewHeightProperty, value); }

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
