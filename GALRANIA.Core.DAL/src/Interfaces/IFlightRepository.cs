/*
 * Contract for saving a Flight and reading one back by id as a StoredFlightDto.
 */
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IFlightRepository
    {
        Task InsertOrUpdateFlight(Flight flight);

        Task<StoredFlightDto> GetFilghtDb(int id);
    }
}
