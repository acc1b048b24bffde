/*
 * Contract for saving airports one at a time or as a list, and for reading one back by ICAO code
 * as an AirportDto.
 */
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IAirportRepository
    {
        Task InsertOrUpdateAirport(Airport value);

        Task InsertOrUpdateAirport(List<Airport> value);

        Task<AirportDto> GetAirportDb(string icao);
    }
}
