/*
 * Contract for saving the route points of one flight, given by its id.
 */
using GALRANIA.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IRoutePointRepository
    {
        Task SaveRoutesDb(int flightId, IList<RoutePoint> routePoints);
    }
}
