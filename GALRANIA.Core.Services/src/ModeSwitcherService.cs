using System;
using GALRANIA.Core.Services.Interfaces;

namespace GALRANIA.Core.Services
{
    /// <summary>
    /// Counts taps: five taps, each within three seconds of the first, run CallBack once and start
    /// the count again.
    /// </summary>
    public class ModeSwitcherService : IModeSwitcher
    {
        private const int TapsToSwitch = 5;
        private static readonly TimeSpan TapWindow = TimeSpan.FromSeconds(3);

        private int _taps;
        private DateTime _firstTap;

        public Action CallBack { get; set; }

        public void ClickListener()
        {
            var now = DateTime.UtcNow;
            if (_taps == 0 || now - _firstTap > TapWindow)
            {
                _taps = 0;
                _firstTap = now;
            }

            _taps++;
            if (_taps >= TapsToSwitch)
            {
                _taps = 0;
                CallBack?.Invoke();
            }
        }
    }
}
