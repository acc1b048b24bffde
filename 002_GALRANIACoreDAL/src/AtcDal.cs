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
            // This passes true as the second argument, the same as the other single-entity saves.
            await InsertOrUpdateAsync(atc, true);
        }
    }
}
