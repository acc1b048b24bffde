using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys.Enums;
using Xamarin.Forms;

namespace GALRANIA.Core.Common.HelperClasses
{
    public static class ToastUtils
    {
        /// <summary>
        /// Shows a toast through the platform's IToast on the main thread; callers may be on any
        /// thread and do not wait for it.
        /// </summary>
        public static void ShowTemporayMessage(ToastType type, string message, uint timeMSec = 2000)
        {
            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>()?.ShowToast(type, message, timeMSec));
        }
    }
}
