/*
 * Saves a flight together with its ATC data, route points and crew, and loads a stored flight back
 * as a StoredFlightDto with those children attached. Saving writes the children through the
 * injected repositories before the flight row itself. Loading first maps the flight row, then
 * fills its route points, crew and ATC data by FlightId on a background task. That task's outcome
 * is handed back through a TaskCompletionSource.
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
    public class FlightDal : Repository<Flight>, IFlightRepository
    {
        private readonly IMapper _mapper;
        private readonly IRoutePointRepository routePointRepository;
        private readonly IAtcRepository atcRepository;
        private readonly ICrewRepository crewRepository;

        public FlightDal(IRoutePointRepository routePointRepository, IAtcRepository atcRepository, ICrewRepository crewRepository, IMapper mapper)
        {
            this.atcRepository = atcRepository;
            this.crewRepository = crewRepository;
            this.routePointRepository = routePointRepository;
            _mapper = mapper;
        }

        public async Task InsertOrUpdateFlight(Flight flight)
        {
            try
            {
                // Children are saved before the flight, so an exception from any of them is
                // logged, rethrown, and stops the flight row from being written.
                if (flight != null)
                {
                    if (flight.AtcData != null)
                    {
                        await atcRepository.InsertOrUpdateAtc(flight.AtcData);
                    }
                    
                    if (flight.RoutePoints != null)
                    {
                        // Route points and crew are keyed by the flight's own Id, while the ATC
                        // record carries its own FlightId.
                        await routePointRepository.SaveRoutesDb(flight.Id, flight.RoutePoints);
                    }

                    if (flight.Crews != null)
                    {
                        await crewRepository.SaveCrewDb(flight.Id, flight.Crews);
                    }
                }

                await InsertOrUpdateAsync(flight, true);
            }
            catch (Exception ex)
            {
                Utils.TrackErrorWithAdditionalParam(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the flight data from database.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The FlightDto.</returns>
        public async Task<StoredFlightDto> GetFilghtDb(int id)
        {
            // Completed either by the background loader's callback or directly when no flight
            // matches; the method returns whatever it is completed with.
            var tcs = new TaskCompletionSource<StoredFlightDto>();

         
            #region Flights with childs

            var flightDto = System.Linq.Enumerable.FirstOrDefault(await this.GetWithPredicateMap<Flight, StoredFlightDto>(_mapper, flight => flight.Id == id));

            if(flightDto != null)
            {
                AsyncRunner(flightDto, (result, exception) =>
                {
                    if (exception != null)
                    {
                        Utils.TrackErrorWithAdditionalParam(exception);
                        // The error completes the TaskCompletionSource, so the awaiting caller receives it.
                        tcs.TrySetException(new Exception(exception.InnerException?.Message ?? exception.Message));
                        return;
                    }

                    tcs.TrySetResult(result);
                });
            }
            else
            {
                // An unknown id returns null, which the callers test for.
                tcs.TrySetResult(null);
            }

            #endregion

            return await tcs.Task;

            void AsyncRunner(StoredFlightDto storedFlight, System.Action<StoredFlightDto, Exception> callback)
            {
                #region Func
                Func<System.Threading.Tasks.Task<StoredFlightDto>> asyncFunc = async () =>
                {
                    // The three child queries use the requested id and run one after another;
                    // ConfigureAwait(false) lets each resume on any thread rather than the
                    // caller's context.
                    storedFlight.RoutePoints = await this.GetWithPredicateMap<RoutePoint, RoutePointDto>(_mapper, routePoint => routePoint.FlightId == id).ConfigureAwait(false);
                    storedFlight.Crews = await this.GetWithPredicateMap<Crew, CrewDto>(_mapper, crew => crew.FlightId == id).ConfigureAwait(false);
                    var data = await this.GetWithPredicateMap<Atc, AtcDto>(_mapper, atc => atc.FlightId == id).ConfigureAwait(false);
                    // Only the first ATC record is kept, and when there is none, AtcData is left
                    // null.
                    storedFlight.AtcData = data.FirstOrDefault();
                    return storedFlight;
                };
                #endregion

                #region Task Wait

                // task.Exception is an AggregateException, so the callback's use of InnerException
                // surfaces the original message, such as a failed query inside asyncFunc, rather
                // than the wrapper's text.
                System.Threading.Tasks.Task.Run(asyncFunc).ContinueWith(
                    task =>
                    {
                        // A faulted asyncFunc reaches the callback with its exception and no result.
                        callback(task.IsFaulted ? null : task.Result, task.Exception);
                    },
                    TaskScheduler.Current);

                #endregion

            }
        }
    }
}
