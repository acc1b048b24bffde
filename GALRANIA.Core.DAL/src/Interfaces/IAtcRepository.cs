/*
 * Contract for inserting or updating one Atc entity.
 */
using GALRANIA.Core.Entities;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IAtcRepository
    {
        Task InsertOrUpdateAtc(Atc atc);
    }
}
