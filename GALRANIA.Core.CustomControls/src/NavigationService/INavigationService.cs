using System;
using System.Threading.Tasks;

namespace GALRANIA.Core.CustomControls.NavigationService
{
    /// <summary>
    /// Page navigation by key. Keys are bound to page types once at start with Configure.
    /// </summary>
    public interface INavigationService
    {
        void Configure(string pageKey, Type pageType);

        Task NavigateAsync(string pageKey, bool animated);

        /// <summary>
        /// Pushes the page built with the constructor that takes the parameter's type.
        /// </summary>
        Task NavigateAsync(string pageKey, object parameter, bool animated);

        Task GoBack();
    }
}
