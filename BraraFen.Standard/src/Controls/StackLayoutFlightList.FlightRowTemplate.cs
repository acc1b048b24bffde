/*
 * Builds one list row in code: a view cell whose grid shows a first-column text, a route, a
 * details area and a selection bar, with two thin lines below that swap depending on selection.
 * Every shown value comes from a binding on the row's binding context, so the template keeps no
 * per-row data. The only stored state is the parent array that FindResource searches for styles,
 * colors and converters. Each key must exist in one of those parents or in the application, or
 * building the row throws.
 */
using System.Collections.Generic;
using GALRANIA.Core.CustomControls.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BraraFen.Standard.Controls {

    public partial class StackLayoutFlightList : StackLayout {

        private sealed partial class FlightRowTemplate {
            /// <summary>
            /// Parents searched in array order by FindResource; the first one whose own resources
            /// hold a key wins.
            /// </summary>
            private readonly object[] parentValues;

            /// <summary>
            /// With params, passing an existing array stores that same array, not a copy; passing
            /// no arguments leaves only application resources to search.
            /// </summary>
            internal FlightRowTemplate(params object[] parentValues) {
                this.parentValues = parentValues;
            }

            /// <summary>
            /// Each call creates a fresh set of controls and a fresh name scope, and repeats every
            /// resource lookup, so no control is shared between rows.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ExtViewCell();
                var cellLayout = new StackLayout();
                var rowGrid = new Grid();
                var firstColumnLabel = new Label();
                var routeLayout = new StackLayout();
                var routeLabel = new Label();
                var detailsGrid = new Grid();
                var recalculatedLabel = new Label();
                var cancelDelayLabel = new Label();
                var ctotLabel = new Label();
                var timesGrid = new Grid();
                var lblStd = new Label();
                var lblStd1 = new Label();
                var selectedBox = new BoxView();
                var separatorLine = new BoxView();
                var selectedLine = new BoxView();

                // The scope is attached to this cell alone, so the three registered names stay
                // unique per row even though every row uses them.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("lblStd", lblStd);
                // StyleId is given the registered name only when nothing has set it already.
                if (lblStd.StyleId == null) {
                    lblStd.StyleId = "lblStd";
                }
                ((INameScope)nameScope).RegisterName("lblStd1", lblStd1);
                if (lblStd1.StyleId == null) {
                    lblStd1.StyleId = "lblStd1";
                }
                ((INameScope)nameScope).RegisterName("SelectedBox", selectedBox);
                if (selectedBox.StyleId == null) {
                    selectedBox.StyleId = "SelectedBox";
                }

                cellLayout.Spacing = 0d;

                // Padding comes from the binding context's CellPadding.
                rowGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "CellPadding");
                rowGrid.VerticalOptions = LayoutOptions.FillAndExpand;
                rowGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                rowGrid.RowSpacing = 0d;
                rowGrid.ColumnSpacing = 0d;
                rowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Stars split what the Auto column leaves: if the row is 555 wide and the Auto
                // column holds only the 5-wide tablet bar, the other 550 split 3:3:5 into 150, 150
                // and 250.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Grid.SetRow(firstColumnLabel, 0);
                Grid.SetColumn(firstColumnLabel, 0);
                firstColumnLabel.LineBreakMode = LineBreakMode.WordWrap;
                firstColumnLabel.SetBinding(Label.TextProperty, "FirstListColumn");
                // The cast throws InvalidCastException if the key holds something other than a
                // Style; a missing key throws in FindResource.
                firstColumnLabel.Style = (Style)FindResource("GridItemStyleLabelStart_os");
                firstColumnLabel.Margin = new Thickness(5d, 0d, 0d, 0d);
                rowGrid.Children.Add(firstColumnLabel);

                Grid.SetRow(routeLayout, 0);
                Grid.SetColumn(routeLayout, 1);
                routeLayout.VerticalOptions = LayoutOptions.Center;
                routeLayout.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "FlightListColumn2Padding");
                routeLabel.SetBinding(Label.TextProperty, "Dep_Dest");
                routeLabel.LineBreakMode = LineBreakMode.WordWrap;
                routeLabel.Style = (Style)FindResource("GridItemStyleLabel_os");
                routeLabel.HorizontalTextAlignment = TextAlignment.Start;
                routeLayout.Children.Add(routeLabel);
                rowGrid.Children.Add(routeLayout);

                Grid.SetRow(detailsGrid, 0);
                Grid.SetColumn(detailsGrid, 2);
                detailsGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                detailsGrid.RowSpacing = 0d;
                detailsGrid.Padding = new Thickness(0d, 0d, 5d, 0d);
                detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // With the grid 153 wide, the right padding of 5 leaves 148, and 1.5:3.8:3.8:5.7
                // (sum 14.8) gives 15, 38, 38 and 57.
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5d, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.8d, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.8d, GridUnitType.Star) });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5.7d, GridUnitType.Star) });

                // Fixed text; only its visibility is bound, shown while IsRecalculated is true.
                recalculatedLabel.Text = "R";
                Grid.SetColumn(recalculatedLabel, 0);
                recalculatedLabel.SetBinding(VisualElement.IsVisibleProperty, "IsRecalculated");
                recalculatedLabel.LineBreakMode = LineBreakMode.WordWrap;
                recalculatedLabel.TextColor = (Color)FindResource("Fiord");
                recalculatedLabel.Style = (Style)FindResource("DetailsGridItemStyleLabelStartHB");
                detailsGrid.Children.Add(recalculatedLabel);

                // No row is set, so this label uses the grid's default row 0.
                cancelDelayLabel.SetBinding(Label.TextProperty, "CancelDelayText");
                Grid.SetColumn(cancelDelayLabel, 1);
                cancelDelayLabel.LineBreakMode = LineBreakMode.WordWrap;
                cancelDelayLabel.TextColor = (Color)FindResource("Fiord");
                cancelDelayLabel.Style = (Style)FindResource("DetailsGridItemStyleLabelStartHB");
                detailsGrid.Children.Add(cancelDelayLabel);

                Grid.SetRow(ctotLabel, 0);
                Grid.SetColumn(ctotLabel, 2);
                ctotLabel.SetBinding(Label.TextProperty, "ATCCtot");
                ctotLabel.Style = (Style)FindResource("GridItemStyleLabelStart");
                // A locally set TextColor takes precedence over the color in the style assigned
                // just above.
                ctotLabel.TextColor = Color.Red;
                ctotLabel.HorizontalOptions = LayoutOptions.Start;
                detailsGrid.Children.Add(ctotLabel);

                // Lives in the details grid's fourth column and stacks two equal-height rows, DM
                // above hm.
                timesGrid.Padding = new Thickness(3d);
                Grid.SetRow(timesGrid, 0);
                Grid.SetColumn(timesGrid, 3);
                timesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                timesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                Grid.SetRow(lblStd, 0);
                // Uppercasing applies to whatever text the binding supplies.
                lblStd.TextTransform = TextTransform.Uppercase;
                lblStd.SetBinding(Label.TextProperty, "DM");
                lblStd.Style = (Style)FindResource("GridItemStyleLabelEnd_osNew");
                timesGrid.Children.Add(lblStd);

                Grid.SetRow(lblStd1, 1);
                lblStd1.TextTransform = TextTransform.Uppercase;
                lblStd1.SetBinding(Label.TextProperty, "hm");
                lblStd1.Style = (Style)FindResource("GridItemStyleLabelEnd_osNew");
                timesGrid.Children.Add(lblStd1);

                // The times grid goes inside the details grid, and only the details grid is added
                // to the row grid.
                detailsGrid.Children.Add(timesGrid);
                rowGrid.Children.Add(detailsGrid);

                // Sits in the row grid's Auto column, so that column is as wide as this bar.
                Grid.SetColumn(selectedBox, 3);
                selectedBox.BackgroundColor = (Color)FindResource("sub_header");
                // Only Tablet is set, so other idioms get the default double, 0.
                selectedBox.WidthRequest = new OnIdiom<double> { Tablet = 5d };
                // The two values are combined by the converter under "boolsLogicAnd", so the bar's
                // visibility depends on both IsSelected and IsTablet.
                var selectedOnTablet = new MultiBinding {
                    Converter = (IMultiValueConverter)FindResource("boolsLogicAnd")
                };
                selectedOnTablet.Bindings.Add(new Binding("IsSelected"));
                selectedOnTablet.Bindings.Add(new Binding("IsTablet"));
                selectedBox.SetBinding(VisualElement.IsVisibleProperty, selectedOnTablet);
                rowGrid.Children.Add(selectedBox);

                cellLayout.Children.Add(rowGrid);

                // A 1-high gray line whose visibility is IsSelected passed through the converter
                // under "inverseBoolConverter".
                separatorLine.HeightRequest = 1d;
                separatorLine.Color = Color.Gray;
                separatorLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)FindResource("inverseBoolConverter")));
                cellLayout.Children.Add(separatorLine);

                // A 1.5-high line bound straight to IsSelected, so it shows when the row is
                // selected.
                selectedLine.HeightRequest = 1.5d;
                // Equal red, green and blue near 0.149 at full alpha give an opaque dark gray.
                selectedLine.Color = new Color(0.14901961386203766, 0.14901961386203766, 0.14901961386203766, 1d);
                selectedLine.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
                cellLayout.Children.Add(selectedLine);

                // The cell's view is the vertical layout: the row grid first, then the two lines.
                cell.View = cellLayout;
                return cell;
            }

            /// <summary>
            /// Looks in each parent's own Resources in array order; entries that are null or not a
            /// VisualElement are skipped, then Application.Current's resources are tried.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value)) {
                        return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                // Reached when no parent and no application resource holds the key, or when there
                // is no current application.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
