/*
 * Builds the flight list in code: an AbsoluteLayout holds a full-size column (header grid,
 * filter-active banner, pull-to-refresh list) and, on top, a centred loading box bound to
 * FlightListBusy. Bindings resolve by name against the view model in BindingContext; the header
 * row height binds to CommonStatic.Instance.
 */
using GALRANIA.Core.CustomControls.Controls;
using GALRANIA.Core.Common.HelperClasses;
using Xamarin.Forms;
using GALRANIA.Core.Extentions;

namespace BraraFen.Standard.Controls
{
    public partial class StackLayoutFlightList : StackLayout
    {
        private Grid headerGrid;
        private Grid listGrid;
        private StackLayout headerColumn2;
        private StackLayout busyPanel;
        private ExtStackLayout panelFilterActive;
        private Label LabelFilterActive;
        private Label labelBusy;
        private CustomListView listViewFlights;
        private ActivityIndicator busyIndicator;

        /// <summary>
        /// Builds the header, filter banner and list, with a loading box overlaid centred.
        /// </summary>
        private void InitializeComponent()
        {
            headerGrid = new Grid();
            headerColumn2 = new StackLayout();
            panelFilterActive = new ExtStackLayout();
            LabelFilterActive = new Label();
            listGrid = new Grid();
            listViewFlights = new CustomListView();
            busyPanel = new StackLayout();
            labelBusy = new Label();
            busyIndicator = new ActivityIndicator();

            Orientation = StackOrientation.Vertical;
            Spacing = 0;
            Padding = new Thickness(0, 0, 0, 0);
            BackgroundColor = (Color)Application.Current.Resources["cb_color"];
            var rootLayout = new AbsoluteLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            var listFilter = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, VerticalOptions = LayoutOptions.Fill };
            AbsoluteLayout.SetLayoutFlags(listFilter, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(listFilter, new Rectangle(0, 0, 1, 1));
            var headerPanel = new StackLayout { Padding = new Thickness(0, 0, 0, 0) };
            headerGrid.VerticalOptions = LayoutOptions.Fill;
            headerGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerGrid.Style = (Style)Application.Current.Resources["GridHeaderStyle"];
            headerGrid.ColumnSpacing = 0;
            headerGrid.RowSpacing = 0;
            var headerRow = new RowDefinition { BindingContext = CommonStatic.Instance };
            headerRow.SetBinding(RowDefinition.HeightProperty, new Binding("GetSmallHeightHeader"));
            headerGrid.RowDefinitions.Add(headerRow);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("5*") });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            var labelFlightHeader = new Label { Text = "flight_no".Translate(), VerticalOptions = LayoutOptions.Center, Style = (Style)Application.Current.Resources["GridHeaderStyleLabelStart"], LineBreakMode = LineBreakMode.TailTruncation, Margin = new Thickness(10, 0, 0, 0) };
            labelFlightHeader.SetBinding(Label.FontSizeProperty, new Binding("MediumFontSize"));
            headerGrid.Children.Add(labelFlightHeader, 0, 0);
            headerColumn2.VerticalOptions = LayoutOptions.Center;
            var labelDepartureDestinationHeader = new Label { Text = "dep_dest".Translate(), VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"), Style = (Style)Application.Current.Resources["GridHeaderStyleLabelEnd"], LineBreakMode = LineBreakMode.TailTruncation };
            labelDepartureDestinationHeader.SetBinding(Label.FontSizeProperty, new Binding("MediumFontSize"));
            headerColumn2.Children.Add(labelDepartureDestinationHeader);
            headerGrid.Children.Add(headerColumn2, 1, 0);
            var gridStd = new Grid { VerticalOptions = LayoutOptions.Center, RowSpacing = 0 };
            gridStd.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            gridStd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("4.2*") });
            gridStd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("3*") });
            gridStd.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("4*") });
            var labelStatusHeader = new Label { Text = "STATUS", HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start"), Style = (Style)Application.Current.Resources["GridHeaderStyleLabelStart"], LineBreakMode = LineBreakMode.NoWrap, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand };
            labelStatusHeader.SetBinding(Label.FontSizeProperty, new Binding("MediumFontSize"));
            gridStd.Children.Add(labelStatusHeader, 0, 0);
            var labelCtotHeader = new Label { Text = "CTOT", Style = (Style)Application.Current.Resources["GridHeaderStyleLabel"], LineBreakMode = LineBreakMode.NoWrap };
            labelCtotHeader.SetBinding(Label.FontSizeProperty, new Binding("MediumFontSize"));
            gridStd.Children.Add(labelCtotHeader, 1, 0);
            var labelStdHeader = new Label { Text = "STD", Style = (Style)Application.Current.Resources["GridHeaderStyleLabelEnd"], LineBreakMode = LineBreakMode.NoWrap, Margin = new Thickness(0, 0, 10, 0) };
            labelStdHeader.SetBinding(Label.FontSizeProperty, new Binding("MediumFontSize"));
            gridStd.Children.Add(labelStdHeader, 2, 0);
            headerGrid.Children.Add(gridStd, 2, 0);
            var separatorBoxView = new BoxView();
            separatorBoxView.WidthRequest = new OnIdiom<double> { Tablet = 5 };
            headerGrid.Children.Add(separatorBoxView, 3, 0);
            headerPanel.Children.Add(headerGrid);
            listFilter.Children.Add(headerPanel);

            panelFilterActive.SetBinding(StackLayout.IsVisibleProperty, new Binding("FilterPanelVisibilty"));
            panelFilterActive.SetBinding(ExtStackLayout.CommandProperty, new Binding("BackToDefault"));
            panelFilterActive.HorizontalOptions = LayoutOptions.FillAndExpand;
            panelFilterActive.BackgroundColor = (Color)Application.Current.Resources["filter_is_active_bk_color"];
            panelFilterActive.Padding = new Thickness(0, 5, 0, 5);
            LabelFilterActive.Text = "filter_is_active".Translate();
            LabelFilterActive.HorizontalOptions = LayoutOptions.FillAndExpand;
            LabelFilterActive.VerticalOptions = LayoutOptions.FillAndExpand;
            LabelFilterActive.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center");
            LabelFilterActive.VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center");
            LabelFilterActive.TextColor = Color.White;
            LabelFilterActive.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("12");
            panelFilterActive.Children.Add(LabelFilterActive);
            listFilter.Children.Add(panelFilterActive);

            listGrid.VerticalOptions = LayoutOptions.FillAndExpand;

            listViewFlights.SetBinding(ListView.ItemsSourceProperty, new Binding("FlightListItems"));
            listViewFlights.AutomationId = "flightListView";
            listViewFlights.BackgroundColor = (Color)Application.Current.Resources["white_color"];
            listViewFlights.ItemTapped += ListView_OnItemTapped;
            listViewFlights.SeparatorColor = Color.Gray;
            listViewFlights.SeparatorVisibility = SeparatorVisibility.None;
            listViewFlights.MinimumHeightRequest = 40;
            listViewFlights.IsPullToRefreshEnabled = true;
            listViewFlights.Refreshing += this.ListViewFlights_Refreshing;
            listViewFlights.VerticalOptions = LayoutOptions.FillAndExpand;
            listViewFlights.ItemTemplate = new DataTemplate(() => new FlightRowTemplate(this).LoadDataTemplate());
            listGrid.Children.Add(listViewFlights);
            listFilter.Children.Add(listGrid);
            rootLayout.Children.Add(listFilter);

            busyPanel.SetBinding(IsVisibleProperty, new Binding("FlightListBusy"));
            AbsoluteLayout.SetLayoutFlags(busyPanel, AbsoluteLayoutFlags.PositionProportional);
            busyPanel.Orientation = StackOrientation.Horizontal;
            AbsoluteLayout.SetLayoutBounds(busyPanel, new Rectangle(.5, .5, -1, -1));
            busyPanel.BackgroundColor = Color.Gray;
            busyPanel.Padding = new Thickness(1, 1, 1, 1);
            var containerPanel = new StackLayout { BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Spacing = 6, Padding = 10 };

            labelBusy.Text = "Loading";
            labelBusy.HorizontalOptions = LayoutOptions.Center;
            labelBusy.TextColor = Color.Gray;
            labelBusy.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Small");
            containerPanel.Children.Add(labelBusy);

            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("FlightListBusy"));
            busyIndicator.Color = (Color)Application.Current.Resources["sub_header"];
            busyIndicator.HorizontalOptions = LayoutOptions.FillAndExpand;
            containerPanel.Children.Add(busyIndicator);

            busyPanel.Children.Add(containerPanel);
            rootLayout.Children.Add(busyPanel);
            Children.Add(rootLayout);
        }
    }
}
