using Realms;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    /// <summary>
    /// Session and whole-database services of the data layer.
    /// </summary>
    public interface IDalServices
    {
        bool IsSessionExpired();

        Task<bool> DeleteAllDateBase();

        Task<Realm> InitRealm();
    }
}
