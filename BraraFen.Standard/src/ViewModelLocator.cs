using System;
using System.Collections.Generic;
using Autofac;
using BraraFen.Standard.ViewModels;

namespace BraraFen.Standard
{
    /// <summary>
    /// The view models of the pages. The flight list and the airports view model are shared: each
    /// list control and airports page registers itself on its one instance, resolved from the
    /// container on first use (a new container, a new App, starts a new set). The others come new
    /// from the container, which registers view models per dependency, so each page shows only its
    /// own flight or login state.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static IContainer _container;

        public static LoginPageViewModel LoginPageViewModel => StartUp._containerAutoFac.Resolve<LoginPageViewModel>();

        public static FlightListViewModel FlightListViewModel => Get<FlightListViewModel>();

        public static FlightDetailsViewModel FlightDetailsViewModel => StartUp._containerAutoFac.Resolve<FlightDetailsViewModel>();

        public static FlightDetialListItem FlightDetialListItem => StartUp._containerAutoFac.Resolve<FlightDetialListItem>();

        public static FilingActionsViewModel FilingActionsViewModel => StartUp._containerAutoFac.Resolve<FilingActionsViewModel>();

        public static DelayTimePickerViewModel DelayTimePickerViewModel => StartUp._containerAutoFac.Resolve<DelayTimePickerViewModel>();

        public static AirportsViewModel AirportsViewModel => Get<AirportsViewModel>();

        public static FlightWatchPageViewModel FlightWatchPageViewModel => StartUp._containerAutoFac.Resolve<FlightWatchPageViewModel>();

        private static T Get<T>()
        {
            lock (Instances)
            {
                if (_container != StartUp._containerAutoFac)
                {
                    Instances.Clear();
                    _container = StartUp._containerAutoFac;
                }

                if (!Instances.TryGetValue(typeof(T), out var instance))
                {
                    instance = _container.Resolve<T>();
                    Instances[typeof(T)] = instance;
                }

                return (T)instance;
            }
        }
    }
}
