/*
 * Contract for inserting or updating a DbSettings entity.
 */
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface ISettingRepository
    {
        Task InsertOrUpdateSetting(DbSettings value);
    }
}
