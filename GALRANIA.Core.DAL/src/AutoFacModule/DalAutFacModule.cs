/*
 * Autofac module mapping each DAL interface to its implementation; a container gets these
 * registrations once the module is passed to RegisterModule.
 */
using Autofac;
using GALRANIA.Core.DAL.Interfaces;

namespace GALRANIA.Core.DAL.AutoFacModule
{
    /// <summary>
    /// Registers the DAL services and repositories; IMapper comes from the app's container.
    /// </summary>
    public class DalAutFacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // No lifetime is given, so Autofac's default applies and every resolve builds a new
            // instance.
            builder.RegisterType<DalServices>().As<IDalServices>();
            builder.RegisterType<AirportDal>().As<IAirportRepository>();
            builder.RegisterType<AtcDal>().As<IAtcRepository>();
            builder.RegisterType<CrewDal>().As<ICrewRepository>();
            builder.RegisterType<DbPdfDal>().As<IPdfRepository>();
            builder.RegisterType<DbSettingsDal>().As<ISettingRepository>();
            builder.RegisterType<FilterDbSettingsDal>().As<IFilterDbSettingsRepository>();
            builder.RegisterType<FlightDal>().As<IFlightRepository>();
            builder.RegisterType<RoutePointDal>().As<IRoutePointRepository>();
            // Each implementation's constructor dependencies must also be registered in the same
            // container, or resolving it fails.
            builder.RegisterType<FlightListItemDal>().As<IFlightListItemRepository>();
        }
    }
}
