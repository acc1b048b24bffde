/*
 * Xamarin.Forms page that shows NOTAMs through a NotamsPageViewModel binding context, which is
 * created empty, passed in, or built around a given list. Each constructor loads the XAML, sets
 * the context, then calls FillMainItems to title the page and style the custom navigation bar.
 */
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.Models;
using BraraFen.Standard.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotamsPage : ContentPage
    {
         #region Constructors

        public NotamsPage()
        {
            InitializeComponent();
            BindingContext = new NotamsPageViewModel();
            FillMainItems();
        }

        public NotamsPage(NotamsPageViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;

            // Must follow the BindingContext assignment, because FillMainItems casts it; a null
            // viewModel fails there.
            FillMainItems();
        }

        public NotamsPage(List<NotamModel> notams)
        {
            InitializeComponent();

            // Only Notams is set here, so the title takes whatever AirportName the view model
            // holds.
            BindingContext = new NotamsPageViewModel
            {
                 Notams= notams
            };

            FillMainItems();
        }

        #endregion Constructors

        #region Methods

        public void FillMainItems()
        {
            // An AirportName of "Gate" gives the title "NOTAMS - Gate".
            Title = "NOTAMS" + " - " + ((NotamsPageViewModel)BindingContext).AirportName;
            
            CustomNavigationPage.SetTitlePosition(this, CustomNavigationPage.TitleAlignment.Center);
            CustomNavigationPage.SetTitleColor(this, Color.White);
            CustomNavigationPage.SetBarBackground(this, Color.FromHex("#445C74"));
        }

        #endregion Methods
    }
}
