/*
 * Base page for the app's screens: it turns on the iOS safe area, creates a cancellation token
 * source per page and calls the OrientationChanged hook when the allocated size really changes. On
 * appearing and disappearing it forwards the event to a BaseViewModel found in BindingContext,
 * giving it the page's Navigation first so the view model can navigate from its OnAppearing.
 */
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace GALRANIA.Core.Common.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class BaseContentPage : ContentPage
    {
        /// <summary>
        /// A new source is made in the constructor for each page instance; the nullable token field
        /// holds that source's token.
        /// </summary>
        public CancellationTokenSource BaseCancellationTokenSource;
        public CancellationToken? BaseCancellationToken;
        protected enum OrientationValue
        {
            Portrait,
            Landscape
        }


        protected double _oldWidth;
        protected double _oldHeight;

        public BaseContentPage()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BaseCancellationTokenSource = new CancellationTokenSource();
            BaseCancellationToken = BaseCancellationTokenSource.Token;
        }
        protected virtual void OrientationChanged(OrientationValue orientation)
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Both sides must match exactly to skip, so any change reports again; e.g. 400x800
            // then 800x400 reports Landscape, and an equal width and height counts as Portrait.
            if (Math.Abs(_oldWidth - width) <= 0 && Math.Abs(_oldHeight - height) <= 0)
                return;
            // The size is kept first: a page that changes its grid in OrientationChanged is laid
            // out again at once, and that repeat is then ignored.
            _oldWidth = width;
            _oldHeight = height;
            OrientationChanged(width > height ? OrientationValue.Landscape : OrientationValue.Portrait);
        }

        protected override void OnAppearing()
        {
            if (BindingContext is BaseViewModel vm)
            {
                vm.Navigation = Navigation;
                vm.OnAppearing();
            }


            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                var eff = new StatusBarEffect {IsDarkText = false};
                // Checked by type so that showing the same page again does not add a second
                // effect.
                if (!Effects.OfType<StatusBarEffect>().Any())
                    Effects.Add(eff);
            }
        }

        protected override void OnDisappearing()
        {
            (BindingContext as BaseViewModel)?.OnDisappearing();
            base.OnDisappearing();
        }
    }
}
