/*
 * Shows a PDF file in a Telerik PdfViewer under a centered white title, and shares the same file
 * through the platform IShare service. The viewer gets its source only once, in the constructor,
 * and only if the path is non-empty and the file exists; sharing uses the stored path either way.
 * On iOS the root page's gesture is switched off in OnAppearing and back on in OnDisappearing, so
 * these two overrides must stay paired or the gesture stays off after leaving.
 */
using System;
using System.IO;
using GALRANIA.Core.CustomControls.NavigationService;
using NavigationService = GALRANIA.Core.CustomControls.NavigationService;
using BraraFen.Standard.Interfaces;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BraraFen.Standard.Views
{
    /// <summary>
    /// Display pdf page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayPdfPage : ContentPage
    {

        /// <summary>
        /// Set once in the constructor and kept for the share handler, which passes it on even when
        /// the viewer was given no source.
        /// </summary>
        string _pdfPath;
        MemoryStream _stream;

        /// <summary>
        /// Constructor that load a pdf document to the control.
        /// </summary>
        public DisplayPdfPage(string pdfPath, string title)
        {
            InitializeComponent();

            _pdfPath = pdfPath;
            Title = title;

            NavigationService.CustomNavigationPage.SetTitlePosition(this, NavigationService.CustomNavigationPage.TitleAlignment.Center);
            NavigationService.CustomNavigationPage.SetTitleColor(this, Color.White);

            // Set the pdf path. This will display the pdf!
            if (!string.IsNullOrEmpty(_pdfPath))
            {
                // A missing file leaves the viewer blank instead of throwing.
                if (File.Exists(_pdfPath) == true)
                    pdfViewer.Source = _pdfPath;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The cast chain gives null unless MainPage is a NavigationPage whose root is a
            // MasterDetialMainPage, and then the gesture is left untouched.
            var mainPage = (Application.Current.MainPage as NavigationPage)?.RootPage as MasterDetialMainPage;
            if (mainPage != null && Device.RuntimePlatform == Device.iOS)
                mainPage.IsGestureEnabled = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Same lookup as in OnAppearing, so that the page disabled before is the one enabled
            // again.
            var mainPage = (Application.Current.MainPage as NavigationPage)?.RootPage as MasterDetialMainPage;
            if (mainPage != null && Device.RuntimePlatform == Device.iOS)
                mainPage.IsGestureEnabled = true;
        }

        /// <summary>
        /// Triggers when user clicks the share button. Shares the pdf file.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        async void MenuItem_OnClickedShareItem_Clicked(object sender, EventArgs e)
        {
            // Shares by file path; the path is not checked here.
            await DependencyService.Get<IShare> ().Show ("Share", "Sharing PDF", _pdfPath);
        }


        void DisplayPdfPage_OnBindingContextChanged(object sender, EventArgs e)
        {
        }

        void TextSearch_OnSearchButtonPressed(object sender, EventArgs e)
        {
        }

        void TextSearch_OnTextChanged(object sender, TextChangedEventArgs e)
        {            
        }

        void pdfViewer_SourceException(object sender, SourceExceptionEventArgs e)
        {
        }

       
    }
}
