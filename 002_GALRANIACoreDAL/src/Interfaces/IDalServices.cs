using Realms;
using System.Threading.Tasks;

namespace GALRANIA.Core.DAL.Interfaces
{
    public interface IDalServices
    {
        bool IsSessionExpired();

        Task<bool> DeleteAllDateBase();

        Task<Realm> InitRealm();
    }
}
