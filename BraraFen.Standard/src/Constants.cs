using System.ComponentModel;
using System.Runtime.CompilerServices;
using GALRANIA.Core.Services;

namespace BraraFen.Standard
{
    /// <summary>
    /// Values the XAML binds to. IsTestMode is the API's test-mode flag (UrlSelectorService), so the
    /// tablet switch and the nav bar's hidden switch change the same thing.
    /// </summary>
    public class Constants : INotifyPropertyChanged
    {
#if DEBUG
        public static readonly bool IsTestVersion = true;
#else
        public static readonly bool IsTestVersion = false;
#endif

        public static Constants Instance { get; } = new Constants();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsTestMode
        {
            get => UrlSelectorService.IsTestMode;
            set
            {
                if (UrlSelectorService.IsTestMode == value)
                {
                    return;
                }

                UrlSelectorService.IsTestMode = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
