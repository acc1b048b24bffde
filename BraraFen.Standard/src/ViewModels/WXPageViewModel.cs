using System.Collections.Generic;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Models;

namespace BraraFen.Standard.ViewModels
{
    /// <summary>
    /// The weather (METAR and TAF) of one airport, shown by WXPage.
    /// </summary>
    public class WXPageViewModel : BaseViewModel
    {
        private List<WXModel> _wxs;
        private string _airportName;

        public List<WXModel> WXs
        {
            get => _wxs;
            set => Set(ref _wxs, value);
        }

        public string AirportName
        {
            get => _airportName;
            set => Set(ref _airportName, value);
        }
    }
}
