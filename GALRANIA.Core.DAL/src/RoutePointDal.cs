/*
 * Stores routes through the Repository<RoutePoint> base, deleting a flight's old points before
 * inserting the new ones so that no point of the old route survives.
 */
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class RoutePointDal : Repository<RoutePoint>, IRoutePointRepository
    {
        /// <summary>
        /// Replaces the stored route of the flight with the given points.
        /// </summary>
        public async Task SaveRoutesDb(int flightId, IList<RoutePoint> routePoints)
        {
            try
            {
                // Null leaves the stored route untouched, while an empty list deletes it and
                // inserts nothing.
                if (routePoints == null)
                {
                    return;
                }

                await RemoveWhere(routePoint => routePoint.FlightId == flightId);
                foreach (var routePoint in routePoints)
                {
                    // Overwrites any FlightId the caller set, so every inserted point belongs to
                    // this flight.
                    routePoint.FlightId = flightId;
                }

                await InsertCollections(routePoints.ToList(), false);
            }
            catch (Exception ex)
            {
                // The error is reported and then rethrown with its stack trace kept, so callers
                // still see the failure.
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }
    }
}
