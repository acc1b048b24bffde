/*
 * Platform contract to show a toast of a given type for some milliseconds.
 */
using System.Threading.Tasks;
using GALRANIA.Core.Common.Keys.Enums;

namespace GALRANIA.Core.Common.Interfaces
{
    public interface IToast
    {
        Task<int> ShowToast(ToastType type, string message, uint timeMSec);
    }
}
