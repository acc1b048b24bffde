using GALRANIA.Core.Common.Keys;
using System;
using System.Threading.Tasks;

namespace BraraFen.Standard.Interfaces
{
    public interface IShare
    {
        Task Show(string title, string message, string filePath);

        void ObserveOrientationDidChange(Action<IDisposable> callback);

        double GetBottomSafeAreaInsets();

        /// <summary>
        /// Orientation resolves through GALRANIA.Core.Common.Keys, because this file does not import
        /// Xamarin.Forms.
        /// </summary>
        Orientation GetDeviceOrientation();

        void RecoverTintColor();
    }
}
