using AutoMapper;
using GALRANIA.Core.DAL.DALUtils;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Dtos;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class FlightListItemDal : Repository<FlightListItem>, IFlightListItemRepository
    {
        private readonly IMapper _mapper;
        public FlightListItemDal(IMapper mapper) => _mapper = mapper;

        /// <summary>
        /// Saves the flights of the list; with update, a stored flight with the same ID is replaced.
        /// Stored flights that are not in the list stay.
        /// </summary>
        public async Task UpdateFlights(IEnumerable<FlightListItem> flights, bool update)
        {
            try
            {
                await InsertCollections(flights.ToList(), update);
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }

        public async Task<List<FlightListItemDto>> GetFlights()
        {
            return await this.GetWithPredicateMap<FlightListItem, FlightListItemDto>(_mapper, flight => true);
        }
    }
}
