// Stand-in for Telerik's autocomplete types (Telerik.XamarinForms.Input): completion modes, the
// event args of RadAutoCompleteView and the label of a suggestion row.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input.AutoComplete
{
    public enum CompletionMode
    {
        StartsWith,
        Contains
    }

    public class FilteredItemsChangedEventArgs : EventArgs
    {
        public FilteredItemsChangedEventArgs(IEnumerable filteredItems)
        {
            FilteredItems = filteredItems;
        }

        public IEnumerable FilteredItems { get; }
    }

    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public SuggestionItemSelectedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; }
    }
}

namespace Telerik.XamarinForms.Input.AutoCompleteView
{
    /// <summary>
    /// Shows UnformattedText; the part matching HighlightText would be drawn in HighlightTextColor.
    /// </summary>
    public class SuggestionItemLabel : Label
    {
        /// <summary>
        /// Setting UnformattedText only copies it into Text, and HighlightText changes nothing, so
        /// no match is coloured here, unlike Telerik's label, which highlights the matching part.
        /// </summary>
        public static readonly BindableProperty UnformattedTextProperty =
            BindableProperty.Create(nameof(UnformattedText), typeof(string), typeof(SuggestionItemLabel), null,
                propertyChanged: (b, o, n) => ((SuggestionItemLabel)b).Text = (string)n);

        public static readonly BindableProperty HighlightTextProperty =
            BindableProperty.Create(nameof(HighlightText), typeof(string), typeof(SuggestionItemLabel));

        public string UnformattedText
        {
            get => (string)GetValue(UnformattedTextProperty);
            set => SetValue(UnformattedTextProperty, value);
        }

        public string HighlightText
        {
            get => (string)GetValue(HighlightTextProperty);
            set => SetValue(HighlightTextProperty, value);
        }

        public Color HighlightTextColor { get; set; }
    }
}
