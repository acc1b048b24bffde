/*
 * Shows a row or column of BottomTabMenuCell children, gives each one text and an icon by its
 * Type, and changes the app's detail page when a cell is tapped. The XAML holds both a horizontal
 * and a vertical container. IsHorizontal picks which one is visible, and every handler here works
 * only on that container's children. Changes to ImageSize, FontSize and CurrentPageType go through
 * static bindable-property callbacks. Taps reach CellTapped, which swaps the Detail of the
 * MasterDetialMainPage on the root NavigationPage or opens its menu pane.
 */
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.CustomControls.NavigationService;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BottomTabMenu : Frame
	{
		/// <summary>
		/// Fraction by which the hamburger icon and cell shrink; at the default size 30 this gives
		/// 30 - 30 * 0.133 = 26.01.
		/// </summary>
		const double _menuCoefficient = 0.133;

		public BottomTabMenu()
		{
			InitializeComponent();

				// Uses the property values present at construction; later changes to IsHorizontal
				// or ImageSize fill the container again through their callbacks.
				FillContainer(ImageSize);
		}

		void FillContainer(double imageSize)
		{
			// The foreach cast requires every child of the active container to be a
			// BottomTabMenuCell, or it throws InvalidCastException.
			var children = (IsHorizontal ? mainContainerHorizontal.Children : mainContainerVertical.Children);

			mainContainerHorizontal.IsVisible = IsHorizontal;
			mainContainerVertical.IsVisible = !IsHorizontal;

			foreach (BottomTabMenuCell child in children)
			{
				// A cell whose Type matches none of these cases keeps its current text, image and
				// size.
				switch (child.Type)
				{
					case BottomTabMenuType.FlightsPage:
						child.Text = "Flight List";
						child.Image = ImageSource.FromFile("plane.png");
						child.ImageWidth = imageSize;
						child.ImageHeight = imageSize;
						break;
					case BottomTabMenuType.AirportsPage:
						child.Text = "Airport";
						child.Image = ImageSource.FromFile("airport.png");
						child.ImageWidth = imageSize;
						child.ImageHeight = imageSize;
						break;
					case BottomTabMenuType.RoutesPage:
						child.Text = "Route";
						child.Image = ImageSource.FromFile("route.png");
						child.ImageWidth = imageSize;
						child.ImageHeight = imageSize;
						break;
					case BottomTabMenuType.FlightWatchPage:
						child.Text = "FlightWatch";
						child.Image = ImageSource.FromFile("radar.png");
						child.ImageWidth = imageSize;
						child.ImageHeight = imageSize;
						break;
					case BottomTabMenuType.Hamburger:
						child.Text = "Menu";
						child.Image = ImageSource.FromFile("hambMenu.png");
						child.ImageWidth = imageSize - imageSize * _menuCoefficient;
						child.ImageHeight = imageSize - imageSize * _menuCoefficient;
						break;
				}
			}
		}

		#region IsHorizontal
		public bool IsHorizontal
		{
			get => (bool)GetValue(IsHorizontalProperty);
			set
			{
				if (IsHorizontal == value)
					return;

				SetValue(IsHorizontalProperty, value);
				OnPropertyChanged("IsHorizontal");
			}
		}

		/// <summary>
		/// The default is true, so the horizontal container shows unless a caller sets false; each
		/// change fills the newly visible container.
		/// </summary>
		public static BindableProperty IsHorizontalProperty = BindableProperty.Create(nameof(IsHorizontal), typeof(bool), typeof(BottomTabMenu), true, BindingMode.OneWay, null, IsHorizontalChanged);
		private static void IsHorizontalChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue == null)
				return;

			var menu = (BottomTabMenu)bindable;

			menu.FillContainer(menu.ImageSize);
		}
		#endregion

		#region ImageSizeProperty
		public double ImageSize
		{
			get => (double)GetValue(ImageSizeProperty);
			set
			{
				if (ImageSize == value)
					return;

				SetValue(ImageSizeProperty, value);
				OnPropertyChanged("ImageSize");
			}
		}

		/// <summary>
		/// The default icon size is 30.0.
		/// </summary>
		public static BindableProperty ImageSizeProperty = BindableProperty.Create(nameof(ImageSize), typeof(double), typeof(BottomTabMenu), 30.0, BindingMode.OneWay, null, ImageSizeChanged);		private static void ImageSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue == null)
				return;

			var menu = (BottomTabMenu)bindable;

			menu.FillContainer(menu.ImageSize);
			// Also sizes each cell itself: ordinary cells become ImageSize square, and the
			// hamburger cell gets the same reduced size as its icon.
			foreach (View child in (menu.IsHorizontal ? menu.mainContainerHorizontal.Children : menu.mainContainerVertical.Children))
			{
				if (((BottomTabMenuCell)child).Type != BottomTabMenuType.Hamburger)
				{
					child.HeightRequest = menu.ImageSize;
					child.WidthRequest = menu.ImageSize;
				}
				else
				{
					child.HeightRequest = menu.ImageSize - menu.ImageSize * _menuCoefficient;
					child.WidthRequest = menu.ImageSize - menu.ImageSize * _menuCoefficient;
				}
			}
		}
		#endregion

		#region FontSizeProperty
		public double FontSize
		{
			get => (double)GetValue(FontSizeProperty);
			set
			{
				if (FontSize == value)
					return;

				SetValue(FontSizeProperty, value);
				OnPropertyChanged("FontSize");
			}
		}

		public static BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BottomTabMenuCell), 11.0, BindingMode.OneWay, null, FontSizeChanged);		private static void FontSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue == null)
				return;

			var menu = (BottomTabMenu)bindable;

			// Only cells in the active container get the new size, and FillContainer never sets
			// FontSize, so cells in the other container keep their old font after the orientation
			// changes.
			foreach (BottomTabMenuCell child in (menu.IsHorizontal ? menu.mainContainerHorizontal.Children : menu.mainContainerVertical.Children))
			{
				child.FontSize = (double)newValue;
			}
		}
		#endregion

		#region CurrentPageProperty
		public BottomTabMenuType? CurrentPageType
		{
			get => (BottomTabMenuType?)GetValue(CurrentPageProperty);
			set
			{
				if (CurrentPageType == value)
					return;

				SetValue(CurrentPageProperty, value);
				OnPropertyChanged("CurrentPageType");
			}
		}

		public static BindableProperty CurrentPageProperty = BindableProperty.Create(nameof(CurrentPageType), typeof(BottomTabMenuType?), typeof(BottomTabMenuCell), null, BindingMode.OneWay, null, CurrentPageChanged);		private static void CurrentPageChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null page type leaves every cell's selection mark unchanged.
			if (newValue == null)
				return;

			var menu = (BottomTabMenu)bindable;
			var children = (menu.IsHorizontal ? menu.mainContainerHorizontal.Children : menu.mainContainerVertical.Children);
			var type = menu?.CurrentPageType;

			if (menu != null && type != null)
			{
				// Marks only the first cell with the matching Type. SelectedLine is never set back
				// to false here, so a cell marked earlier stays marked.
				var view = children?.FirstOrDefault(c => ((BottomTabMenuCell)c).Type == type);
				if (view != null)
				{
					var currentPageCell = view as BottomTabMenuCell;
					if (currentPageCell != null)
						currentPageCell.SelectedLine = true;
				}
			}
		}
		#endregion	

		void CellTapped(object sender, EventArgs e)
		{
			var parentPage = ((BottomTabMenuCell)sender).GetParentPage();
			// If the cell has no parent page, the name is empty and none of the page cases below
			// navigate.
			var currentPageName = parentPage?.GetType().Name ?? String.Empty;

			if (Application.Current.MainPage is NavigationPage rootPage)
			{
				if (rootPage.CurrentPage is Views.MasterDetialMainPage mp)
				{
					// Clears the static IsAfterSettings flag on the live AirportsPage before any
					// tab change, whichever cell was tapped.
					if (Views.AirportsPage.Current != null)
						Views.AirportsPage.Current.IsAfterSettings = false;

					switch (((BottomTabMenuCell)sender).Type)
					{
						case GALRANIA.Core.Common.Keys.Enums.BottomTabMenuType.FlightsPage:
							// Phones get FlightListPage and other idioms get TabletMainPage. A tap
							// while either page is already shown does nothing, so the current page
							// is not rebuilt.
							if (!String.IsNullOrEmpty(currentPageName) && currentPageName != "FlightListPage" && currentPageName != "TabletMainPage")
								mp.Detail = Device.Idiom == TargetIdiom.Phone ? new CustomNavigationPage(new Views.FlightListPage()) : new CustomNavigationPage(new Views.TabletMainPage());
							break;
						case GALRANIA.Core.Common.Keys.Enums.BottomTabMenuType.AirportsPage:
							// Each page tab builds a new page wrapped in CustomNavigationPage only
							// when the current page has a different type name.
							if (!String.IsNullOrEmpty(currentPageName) && currentPageName != "AirportsPage")
								mp.Detail = new CustomNavigationPage(new Views.AirportsPage());
							break;
						case GALRANIA.Core.Common.Keys.Enums.BottomTabMenuType.RoutesPage:
							if (!String.IsNullOrEmpty(currentPageName) && currentPageName != "RoutesPage")
								mp.Detail = new CustomNavigationPage(new Views.RoutesPage());
							break;
						case GALRANIA.Core.Common.Keys.Enums.BottomTabMenuType.FlightWatchPage:
							if (!String.IsNullOrEmpty(currentPageName) && currentPageName != "FlightWatchPage")
								mp.Detail = new CustomNavigationPage(new Views.FlightWatchPage());
							break;
						case GALRANIA.Core.Common.Keys.Enums.BottomTabMenuType.Hamburger:
							// The hamburger opens the master pane whatever page is current,
							// without checking the page name.
							mp.IsPresented = true;
							break;
					}
				}
			}
		}
	}
}
