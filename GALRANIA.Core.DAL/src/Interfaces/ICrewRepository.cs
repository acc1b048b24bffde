/*
 * Contract for saving a crew list, keyed either by a flight id or by a FlightListItem.
 */
using GALRANIA.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface ICrewRepository
    {
        Task SaveCrewDb(int flightId, IList<Crew> crews);

        Task SaveCrewDb(FlightListItem flightListItem, IList<Crew> crews);
    }
}
