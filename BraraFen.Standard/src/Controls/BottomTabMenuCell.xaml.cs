/*
 * Defines a bottom tab menu cell: a StackLayout whose XAML holds an image inside a container, a
 * label and a selection line. Bindable properties hold the image, text, image size, font size and
 * selection state. Each of them except Type has a static change callback that copies a new
 * non-null value onto the matching named child. Type is only stored and is not passed to any
 * child. The callbacks reach the XAML-created children, so they rely on InitializeComponent having
 * run.
 */
using System;
using GALRANIA.Core.Common.Keys.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottomTabMenuCell : StackLayout
	{
        public BottomTabMenuCell()
        {
            // Creates the named children (image, label, imageContainer, selectedLine) that every
            // change callback below writes to.
            InitializeComponent();
        }

        /// <summary>
        /// The propertyChanged callback, not the CLR setter, is what updates the inner image.
        /// Bindings and styles write through SetValue directly and skip the setter.
        /// </summary>
        public static BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(BottomTabMenuCell), default(ImageSource), BindingMode.TwoWay, null,
                                                                             ImageChanged);

        public ImageSource Image
        {
            get
            {
                // An unset property gives null here, so the getter returns null rather than
                // casting.
                if (GetValue(ImageProperty) == null)
                {
                    return null;
                }

                return (ImageSource)GetValue(ImageProperty);
            }

            set
            {
                // Assigning the same source again returns early, so no change notification is
                // raised.
                if (Equals(Image, value))
                {
                    return;
                }

                SetValue(ImageProperty, value);
                OnPropertyChanged(nameof(Image));
            }
        }

        /// <summary>
        /// A null new value is ignored. Clearing Image leaves the inner image showing whatever
        /// Source it had before.
        /// </summary>
        private static void ImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).image.Source = (ImageSource)newValue;
            }
        }

        public static BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BottomTabMenuCell), default(string), BindingMode.TwoWay, null,
                                                                             TextChanged);

        public string Text
        {
            get
            {
                if (GetValue(TextProperty) == null)
                {
                    return null;
                }

                return (string)GetValue(TextProperty);
            }

            set
            {
                // Ordinal comparison treats texts that differ only in case as different. So "Home"
                // then "HOME" both reach SetValue.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// As with the image, setting Text to null leaves the label's previous text in place.
        /// </summary>
        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).label.Text = (string)newValue;
            }
        }

        /// <summary>
        /// No change callback is registered. The value is readable by bindings and code but changes
        /// nothing on screen. OneWay means a binding only pushes values into the cell.
        /// </summary>
        public static BindableProperty TypeProperty = BindableProperty.Create("Type", typeof(BottomTabMenuType), typeof(BottomTabMenuCell), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public BottomTabMenuType Type
        {
            get => (BottomTabMenuType)GetValue(TypeProperty);
            set
            {
                if (Type == value)
                {
                    return;
                }

                SetValue(TypeProperty, value);
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// The width goes to imageContainer, not to the image itself. The image is sized by
        /// whatever layout the container imposes.
        /// </summary>
        public static BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(double), typeof(BottomTabMenuCell), null, BindingMode.TwoWay, null,
                                                                                    ImageWidthChanged);
        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set
            {
                if (ImageWidth == value)
                {
                    return;
                }

                SetValue(ImageWidthProperty, value);
                OnPropertyChanged(nameof(ImageWidth));
            }
        }

        /// <summary>
        /// Sets the requested width only. The actual size still depends on the StackLayout's layout
        /// pass.
        /// </summary>
        private static void ImageWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).imageContainer.WidthRequest = (double)newValue;
            }
        }

        public static BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(double), typeof(BottomTabMenuCell), null, BindingMode.TwoWay, null,
                                                                             ImageHeightChanged);
        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set
            {
                if (ImageHeight == value)
                {
                    return;
                }

                SetValue(ImageHeightProperty, value);
                OnPropertyChanged(nameof(ImageHeight));
            }
        }

        /// <summary>
        /// Mirrors ImageWidthChanged for the container's HeightRequest.
        /// </summary>
        private static void ImageHeightChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).imageContainer.HeightRequest = (double)newValue;
            }
        }

        /// <summary>
        /// Xamarin.Forms does not call propertyChanged for the default value. The label keeps its
        /// XAML font size until FontSize is set to something other than 11.0.
        /// </summary>
        public static BindableProperty FontSizeProperty =
        BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BottomTabMenuCell), defaultValue: 11.0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: FontSizeChanged);

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set
            {
                if (FontSize == value)
                {
                    return;
                }

                SetValue(FontSizeProperty, value);
                OnPropertyChanged(nameof(FontSize));
            }
        }

        /// <summary>
        /// Copies the new size onto the label. For example, setting FontSize to 14 sets
        /// label.FontSize to 14.
        /// </summary>
        private static void FontSizeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).label.FontSize = (double)newValue;
            }
        }

        /// <summary>
        /// The default false does not trigger the callback. The selection line's initial visibility
        /// therefore comes from the XAML until SelectedLine is first set to true.
        /// </summary>
        public static BindableProperty SelectedLineProperty =
BindableProperty.Create(nameof(SelectedLine), typeof(bool), typeof(BottomTabMenuCell), defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: SelectedLineChanged);

        public bool SelectedLine
        {
            get => (bool)GetValue(SelectedLineProperty);
            set
            {
                if (SelectedLine == value)
                {
                    return;
                }

                SetValue(SelectedLineProperty, value);
                OnPropertyChanged(nameof(SelectedLine));
            }
        }

        /// <summary>
        /// Shows the selection line when true and hides it when false. Toggling back to false does
        /// reach this callback, because false is a non-null boxed value.
        /// </summary>
        private static void SelectedLineChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                ((BottomTabMenuCell)bindable).selectedLine.IsVisible = (bool)newValue;
            }
        }

        /// <summary>
        /// Passes the allocation straight to the base layout and adds no behaviour of its own.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
    }
}
