/*
 * A single tab cell whose bindable properties each push their new value into a named child from
 * the XAML: the label, the image or the selection underline. Because property-changed callbacks
 * run only when a value changes, the defaults never reach the children that way, which is why the
 * constructor copies FontSize by hand. Type is carried for whoever handles Tapped and drives
 * nothing inside the cell.
 */
using System;
using GALRANIA.Core.Common.Keys.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Controls
{
    /// <summary>
    /// One tab of the tablet's top bar: icon, caption and an underline when selected. A tap raises
    /// Tapped with the cell as sender.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavBarCell : StackLayout
    {
        /// <summary>
        /// Raised from OnTapped with the cell, not the gesture, as sender, so one handler shared by
        /// all tabs can read the cell's Type to tell them apart.
        /// </summary>
        public event EventHandler Tapped;

        /// <summary>
        /// Has no change callback: nothing in the cell reacts to it, it only labels which tab this
        /// is.
        /// </summary>
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(BottomTabMenuType), typeof(CustomNavBarCell), BottomTabMenuType.FlightList);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomNavBarCell), null,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).label.Text = (string)n);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(CustomNavBarCell), null,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).image.Source = (ImageSource)n);

        /// <summary>
        /// The default of -1 is the unset value of WidthRequest in Xamarin.Forms, so the image
        /// keeps its natural width until a size is set.
        /// </summary>
        public static readonly BindableProperty ImageWidthProperty =
            BindableProperty.Create(nameof(ImageWidth), typeof(double), typeof(CustomNavBarCell), -1d,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).image.WidthRequest = (double)n);

        public static readonly BindableProperty ImageHeightProperty =
            BindableProperty.Create(nameof(ImageHeight), typeof(double), typeof(CustomNavBarCell), -1d,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).image.HeightRequest = (double)n);

        /// <summary>
        /// Default 11 is not pushed to the label by this callback, since no change happens; the
        /// constructor does that.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomNavBarCell), 11d,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).label.FontSize = (double)n);

        /// <summary>
        /// Only the underline depends on this; a cell starts unselected and its underline follows
        /// the XAML value until IsSelected is first set.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CustomNavBarCell), false,
                propertyChanged: (b, o, n) => ((CustomNavBarCell)b).selectedLine.IsVisible = (bool)n);

        public CustomNavBarCell()
        {
            InitializeComponent();
            // Needed because the FontSize default of 11 never fires the callback; without it the
            // label would keep its XAML size until FontSize was set.
            label.FontSize = FontSize;
        }

        public BottomTabMenuType Type
        {
            get => (BottomTabMenuType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Forwards the gesture's arguments unchanged but substitutes the cell as sender.
        /// </summary>
        private void OnTapped(object sender, EventArgs e)
        {
            Tapped?.Invoke(this, e);
        }
    }
}
