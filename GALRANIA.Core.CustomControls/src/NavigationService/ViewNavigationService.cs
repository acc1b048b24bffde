using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Xamarin.Forms;

namespace GALRANIA.Core.CustomControls.NavigationService
{
    /// <summary>
    /// Pushes pages onto the navigation stack of the application's main page. Pages the container
    /// registers are resolved from it; the others are created by their constructor.
    /// </summary>
    public class ViewNavigationService : INavigationService
    {
        private readonly ILifetimeScope _container;
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

        public ViewNavigationService(ILifetimeScope container)
        {
            _container = container;
        }

        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public void Configure(string pageKey, Type pageType)
        {
            lock (_pages)
            {
                _pages[pageKey] = pageType;
            }
        }

        public Task NavigateAsync(string pageKey, bool animated)
        {
            return Navigation.PushAsync(CreatePage(pageKey), animated);
        }

        public Task NavigateAsync(string pageKey, object parameter, bool animated)
        {
            return Navigation.PushAsync(CreatePage(pageKey, parameter), animated);
        }

        public Task GoBack()
        {
            return Navigation.PopAsync();
        }

        /// <summary>
        /// Builds the page of the key and returns it as the root of a new navigation page.
        /// </summary>
        public CustomNavigationPage SetRootPage(string rootPageKey)
        {
            return new CustomNavigationPage(CreatePage(rootPageKey));
        }

        private Type GetPageType(string pageKey)
        {
            lock (_pages)
            {
                if (!_pages.TryGetValue(pageKey, out var type))
                    throw new ArgumentException($"No page is configured for the key '{pageKey}'.", nameof(pageKey));
                return type;
            }
        }

        private Page CreatePage(string pageKey)
        {
            var type = GetPageType(pageKey);
            if (_container != null && _container.IsRegistered(type))
                return (Page)_container.Resolve(type);
            return (Page)Activator.CreateInstance(type);
        }

        private Page CreatePage(string pageKey, object parameter)
        {
            if (parameter == null)
                return CreatePage(pageKey);

            var type = GetPageType(pageKey);
            var parameterType = parameter.GetType();
            // A constructor taking exactly the parameter's type wins over one taking a base type
            // or interface of it.
            var constructors = type.GetConstructors()
                .Where(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(parameterType))
                .OrderBy(c => c.GetParameters()[0].ParameterType == parameterType ? 0 : 1)
                .ToList();
            if (constructors.Count == 0)
                throw new InvalidOperationException($"{type.Name} has no constructor taking {parameterType.Name}.");
            return (Page)constructors[0].Invoke(new[] { parameter });
        }
    }
}
