/*
 * Builds the app's Autofac container once at start-up and stores it in a static field that pages
 * use to open lifetime scopes. It registers services, pages, the view models from the app assembly
 * and the AutoMapper profiles found in loaded assemblies. IApiServices is resolved right after
 * building, so registration errors surface here. Such errors are logged and rethrown, and the
 * service locator is set only on success.
 */
using AutoMapper;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.CustomControls.NavigationService;
using GALRANIA.Core.DAL.AutoFacModule;
using GALRANIA.Core.Services;
using GALRANIA.Core.Services.Interfaces;
using BraraFen.Standard.Interfaces;
using BraraFen.Standard.Views;
using Autofac;
using Autofac.Builder;
using Autofac.Extras.CommonServiceLocator;
using System;
using System.Reflection;
using System.Linq;
using CommonServiceLocator;
using Xamarin.Forms;
using BraraFen.Standard.Controls;

namespace BraraFen.Standard
{ 
    public class StartUp
    {
        /// <summary>
        /// Stays null until Intialize finishes building the container; MenuPage.SaveFilterSettings
        /// begins its scopes from it.
        /// </summary>
        public static IContainer _containerAutoFac;
        #region Method
        public static void Intialize()
        {
            var builder = new ContainerBuilder();

            // Only assemblies already loaded when this runs are scanned for AutoMapper profiles.
            var assemblyAll = AppDomain.CurrentDomain.GetAssemblies();

            builder.RegisterModule<DalAutFacModule>();
            builder.RegisterType<FilterSettings>().As<IFilterSettings>();
            builder.RegisterType<ApiManager>().As<IApiManager>().SingleInstance();
            builder.RegisterType<ApiServices>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<ViewNavigationService>().As<INavigationService>().SingleInstance();
            // Resolutions of IApiManager are wrapped by UrlSelectorService around the single
            // ApiManager instance.
            builder.RegisterDecorator<UrlSelectorService, IApiManager>();
            builder.RegisterType<ModeSwitcherService>().As<IModeSwitcher>().InstancePerDependency();

            builder.RegisterType<LoginPage>();
            builder.RegisterType<StackLayoutFlightList>();
            builder.RegisterType<MenuPage>();

            // Public, non-abstract BaseViewModel types from the App assembly are registered as
            // themselves, with a new instance for each resolve.
            builder.RegisterAssemblyTypes(typeof(App).Assembly)
               .Where(x =>
                   typeof(BaseViewModel).IsAssignableFrom(x) &&
                   !x.IsAbstract &&
                   x.IsPublic
               )
               .AsSelf()
               .InstancePerDependency();

            //AutoMapper
            builder.RegisterAssemblyTypes(assemblyAll)
               .Where(x =>
                          typeof(Profile).IsAssignableFrom(x) &&
                          !x.IsAbstract &&
                          x.IsPublic
               )
               .As<Profile>();

            // The mapper configuration collects every registered Profile. AutoActivate builds it
            // when the container is built, so profile errors appear inside the try below.
            builder.Register(c => new MapperConfiguration(cfg =>
            {
                foreach (var profile in c.Resolve<System.Collections.Generic.IEnumerable<Profile>>())
                {
                    cfg.AddProfile(profile);
                }
            })).AsSelf().SingleInstance().AutoActivate();

            builder.Register(c => c.Resolve<MapperConfiguration>().CreateMapper()).As<IMapper>().SingleInstance();

            try
            {
                _containerAutoFac = builder.Build();

                // Resolved eagerly so that construction failures of the API services are caught,
                // logged and rethrown here rather than at first use.
                _containerAutoFac.Resolve<IApiServices>();
            }
            catch (Exception ex)
            {
                ex.TrackErrorWithAdditionalParam();
                throw;
            }

            var serviceLocator = new AutofacServiceLocator(_containerAutoFac);
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }
        #endregion Method
    }
}
