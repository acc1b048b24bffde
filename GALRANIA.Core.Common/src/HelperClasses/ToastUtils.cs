using System.Threading.Tasks;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys.Enums;
using Xamarin.Forms;

namespace GALRANIA.Core.Common.HelperClasses
{
    public static class ToastUtils
    {
        /// <summary>
        /// Shows a toast through the platform's IToast on the main thread; callers may be on any
        /// thread and need not wait for the task, which ends with the toast's call.
        /// </summary>
        public static Task<int> ShowTemporayMessage(ToastType type, string message, uint timeMSec = 2000)
        {
            return Device.InvokeOnMainThreadAsync(() => DependencyService.Get<IToast>()?.ShowToast(type, message, timeMSec) ?? Task.FromResult(0));
        }
    }
}
