/*
 * Holds the NOTAM list and airport name for one page; both setters go through the base class Set
 * helper with their backing fields.
 */
using System.Collections.Generic;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Models;

namespace BraraFen.Standard.ViewModels
{
    /// <summary>
    /// The NOTAMs of one airport, shown by NotamsPage.
    /// </summary>
    public class NotamsPageViewModel : BaseViewModel
    {
        private List<NotamModel> _notams;
        private string _airportName;

        public List<NotamModel> Notams
        {
            get => _notams;
            set => Set(ref _notams, value);
        }

        public string AirportName
        {
            get => _airportName;
            set => Set(ref _airportName, value);
        }
    }
}
