namespace GALRANIA.Core.Dtos
{
    using System;
    using System.Collections.Generic;

    using GALRANIA.Core.Dtos.Base;

    /// <summary>
    /// A flight as the details, map and summary screens show it. The airport names are filled in
    /// after the flight is shown, so they raise change notices.
    /// </summary>
    public class FlightDto : BaseDtoModel
    {
        private string _airports4ShowDep;

        private string _airports4ShowDst;

        public int Id { get; set; }

        public string FlightLogId { get; set; }

        public string Dep { get; set; }

        public string Dest { get; set; }

        public DateTime Std { get; set; }

        public DateTime Sta { get; set; }

        public DateTime LastEditDate { get; set; }

        public string FlightSummary { get; set; }

        /// <summary>
        /// "Recalculated. " and/or the ATC cancel/delay status.
        /// </summary>
        public string RecalcCancelDelayText { get; set; }

        public List<string> AdequateApt { get; set; }

        public List<string> AltApts { get; set; }

        public List<string> AdequateNotam { get; set; }

        public DateTime WeatherObsTime { get; set; }

        public DateTime WeatherPlanTime { get; set; }

        public List<RoutePointDto> RoutePoints { get; set; }

        public List<CrewDto> Crews { get; set; }

        public AtcDto AtcData { get; set; }

        public string Airports4ShowDep
        {
            get => this._airports4ShowDep;
            set
            {
                this._airports4ShowDep = value;
                this.RaisePropertyChanged();
            }
        }

        public string Airports4ShowDst
        {
            get => this._airports4ShowDst;
            set
            {
                this._airports4ShowDst = value;
                this.RaisePropertyChanged();
            }
        }
    }
}
