using System;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using GALRANIA.Core.CustomControls.NavigationService;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BraraFen.Tests.CustomControls
{
    public class NavigationServiceTests : IDisposable
    {
        public class DetailPage : ContentPage
        {
            public DetailPage(int id) { Title = "int"; }

            public DetailPage(object item) { Title = "object"; }
        }

        private readonly Application _previous = Application.Current;
        private readonly NavigationPage _root;
        private readonly ViewNavigationService _service;

        public NavigationServiceTests()
        {
            TestPlatform.EnsureInitialized();
            _root = new NavigationPage(new ContentPage { Title = "root" });
            Application.Current = new Application { MainPage = _root };
            _service = new ViewNavigationService(new ContainerBuilder().Build());
            _service.Configure("Detail", typeof(DetailPage));
        }

        public void Dispose() => Application.Current = _previous;

        [Fact]
        public async Task NavigateWithParameter_BuildsPageWithConstructorOfParameterType()
        {
            await _service.NavigateAsync("Detail", 7, false);
            Assert.Equal("int", _root.CurrentPage.Title);

            // No constructor takes a string, so the one taking a base type of it is used.
            await _service.NavigateAsync("Detail", "EKCH", false);
            Assert.Equal("object", _root.CurrentPage.Title);
        }

        [Fact]
        public async Task GoBack_ReturnsToPreviousPage()
        {
            await _service.NavigateAsync("Detail", 7, false);
            await _service.GoBack();
            Assert.Equal("root", _root.CurrentPage.Title);
            Assert.Equal(1, _root.Navigation.NavigationStack.Count);
        }

        [Fact]
        public void SetRootPage_TakesRegisteredPageFromContainer()
        {
            var registered = new ContentPage { Title = "login" };
            var builder = new ContainerBuilder();
            builder.RegisterInstance(registered);
            var service = new ViewNavigationService(builder.Build());
            service.Configure("LoginPage", typeof(ContentPage));

            Assert.Same(registered, service.SetRootPage("LoginPage").RootPage);
        }

        /// <summary>Minimal platform services so that Xamarin.Forms objects can be built.</summary>
        private class TestPlatform : DispatchProxy
        {
            public static void EnsureInitialized()
            {
                try { _ = Device.PlatformServices; }
                catch (InvalidOperationException)
                {
                    Device.PlatformServices = Create<IPlatformServices, TestPlatform>();
                    DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                }
            }

            private class SystemResources : ISystemResourcesProvider
            {
                public IResourceDictionary GetSystemResources() => new ResourceDictionary();
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == nameof(IPlatformServices.GetAssemblies)) return AppDomain.CurrentDomain.GetAssemblies();
                if (method.Name == nameof(IPlatformServices.BeginInvokeOnMainThread)) ((Action)args[0])();
                var type = method.ReturnType;
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
