/*
 * Saves a flight's crew rows through the shared Repository base, and logs errors through Utils
 * before rethrowing them. The flight-id overload replaces the flight's stored crew, while the
 * FlightListItem overload only inserts or updates the crew it is given.
 */
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common.HelperClasses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class CrewDal : Repository<Crew>, ICrewRepository
    {
        /// <summary>
        /// Save crew in database
        /// </summary>
        /// <param name="flightId"></param>
        /// <param name="crews"></param>
        /// <returns></returns>
        public async Task SaveCrewDb(int flightId, IList<Crew> crews)
        {
            try
            {
                // A null list returns before anything is removed, so the stored crew stay as they
                // were; an empty list removes them all and saves none.
                if (crews == null)
                {
                    return;
                }

                // Crew have no primary key, so the flight's stored crew are removed before saving.
                await RemoveWhere(stored => stored.FlightId == flightId);
                foreach (var crew in crews)
                {
                    // Stamping the id keeps each saved row findable by the FlightId lookups that
                    // load a flight's crew.
                    crew.FlightId = flightId;
                    await InsertOrUpdateAsync(crew, false);
                }
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }
        public async Task SaveCrewDb(FlightListItem flightListItem, IList<Crew> crews)
        {
            try
            {
                if (crews == null)
                {
                    return;
                }

                foreach (var crew in crews)
                {
                    await InsertOrUpdateAsync(crew, false);
                }
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }
    }
}
