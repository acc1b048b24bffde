using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using GALRANIA.Core.Common.HelperClasses;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class AtcDal : Repository<Atc>, IAtcRepository
    {
        public async Task InsertOrUpdateAtc(Atc atc)
        {
            // Atc has no primary key, so the flight's stored row is removed first; it would be added again otherwise.
            await RemoveWhere(stored => stored.FlightId == atc.FlightId);
            // This passes true as the second argument, the same as the other single-entity saves.
            await InsertOrUpdateAsync(atc, true);
        }
    }
}
