/*
 * Saves a DbSettings record by passing it straight to the shared Repository insert-or-update.
 */
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.DAL.Repository;
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL
{
    public class DbSettingsDal : Repository<DbSettings>, ISettingRepository
    {
        public async Task InsertOrUpdateSetting(DbSettings value)
        {
            await InsertOrUpdateAsync(value, true);
        }
    }
}
