using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IFlightListItemRepository
    {
        Task UpdateFlights(IEnumerable<FlightListItem> flights, bool update);

        /// <summary>
        /// All stored flight-list items, mapped for the list and its filter.
        /// </summary>
        Task<List<FlightListItemDto>> GetFlights();
    }
}
