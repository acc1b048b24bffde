using System;
using System.Collections.Generic;
using Autofac;
using BraraFen.Standard.ViewModels;

namespace BraraFen.Standard
{
    /// <summary>
    /// One shared instance of each view model, resolved from the container on first use. The
    /// container registers view models per dependency, so the pages that read the same view model
    /// here (phone and tablet list, details panel and its cells) share its state. A new container
    /// (a new App) starts a new set.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        private static IContainer _container;

        public static LoginPageViewModel LoginPageViewModel => Get<LoginPageViewModel>();

        public static FlightListViewModel FlightListViewModel => Get<FlightListViewModel>();

        public static FlightDetailsViewModel FlightDetailsViewModel => Get<FlightDetailsViewModel>();

        public static FlightDetialListItem FlightDetialListItem => Get<FlightDetialListItem>();

        public static FilingActionsViewModel FilingActionsViewModel => Get<FilingActionsViewModel>();

        public static DelayTimePickerViewModel DelayTimePickerViewModel => Get<DelayTimePickerViewModel>();

        public static AirportsViewModel AirportsViewModel => Get<AirportsViewModel>();

        public static FlightWatchPageViewModel FlightWatchPageViewModel => Get<FlightWatchPageViewModel>();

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
