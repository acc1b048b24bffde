using GALRANIA.Core.Common.Keys;
using Realms;
using System;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Overflight cost for one airspace region.
    /// </summary>
    public class FirOverflightCost : RealmObject, Interfaces.IEntity
    {
        /// <summary>
        /// Fir, Distance and Cost are plain properties, so the object store keeps them. Assigning
        /// them raises no PropertyChanged, unlike CreatedDate.
        /// </summary>
        public string Fir { get; set; }
        public int Distance { get; set; }
        public int Cost { get; set; }

        private DateTimeOffset _createdDate;
        [Preserve]
        public DateTimeOffset CreatedDate
        {
            get { return IsManaged ? (DateTimeOffset)this.GetValue(nameof(CreatedDate)) : _createdDate; }
            set
            {
                // An unchanged instant returns early without a notification.
                if (!IsManaged && DateTimeOffset.Equals(_createdDate, value))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _createdDate = value;
                    RaisePropertyChanged(nameof(CreatedDate));
                }
                else
                {
                    this.SetValue(nameof(CreatedDate), value);
                }
            }
        }

    }
}
