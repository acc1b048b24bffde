/*
 * Stores airports and looks one up by ICAO code through the shared Repository base. Lookups are
 * mapped to AirportDto with the injected AutoMapper instance, and lookup errors are logged through
 * Utils and then rethrown to the caller.
 */
using AutoMapper;
using GALRANIA.Core.DAL.DALUtils;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common.HelperClasses;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class AirportDal : Repository<Airport>, IAirportRepository
    {
        private readonly IMapper _mapper;
        public AirportDal(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// update and insert
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task InsertOrUpdateAirport(Airport value)
        {
            await InsertOrUpdateAsync(value, true);
        }

        public async Task InsertOrUpdateAirport(System.Collections.Generic.List<Airport> value)
        {
            await InsertCollections(value, false);
        }

        public async Task<AirportDto> GetAirportDb(string icao)
        {
            try
            {
                // A null or empty code returns null without querying the database.
                if (string.IsNullOrEmpty(icao))
                {
                    return null;
                }

                // Matching ignores case under the current culture, so "abcd" finds a row stored as
                // "ABCD"; when several rows match, only the first is returned.
                var airports = await this.GetWithPredicateMap<Airport, AirportDto>(_mapper, airport => airport.Icao.Equals(icao, StringComparison.CurrentCultureIgnoreCase));
                return airports.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }
    }
}
