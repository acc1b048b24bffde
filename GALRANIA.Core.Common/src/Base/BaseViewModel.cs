/*
 * Base view model that gets appearing and disappearing calls and a Navigation reference from the
 * base page or view, and gives bindings connectivity, a small font size and a title.
 */
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace GALRANIA.Core.Common.Base
{
    public class BaseViewModel : ViewModelBase, IBaseViewModel
    {
        public INavigation Navigation { get; set; }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        public bool IsConnected => CrossConnectivity.Current.IsConnected;

        public double SmallFontSize => CommonStatic.LabelFontSize(NamedSize.Small);
        public string Title { get; set; }

        public BaseViewModel()
        {
        }
    }

    /// <summary>
    /// Routing effect looked up by a fixed name; the base page adds it on iOS.
    /// </summary>
    public class StatusBarEffect : RoutingEffect
    {
        public bool IsDarkText { get; set; }

        public StatusBarEffect() : base("BraraFenForms.StatusBarEffect")
        {
        }
    }
}
