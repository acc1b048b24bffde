/*
 * Models one crew entry as a Realm object that works in two modes, chosen by IsManaged. Before it
 * is added to a realm, each property reads and writes its private backing field and raises
 * PropertyChanged itself. Once it is managed, reads go through GetValue and writes go through
 * SetValue under the property's name, and the backing fields are no longer read. The entry links
 * to a FlightListItem object and also carries an integer FlightId, and nothing here keeps the two
 * in step.
 */
using Realms;
using System;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// No property carries [PrimaryKey], so the store enforces no uniqueness on Id.
    /// </summary>
    public class Crew: RealmObject, Interfaces.IEntity
    {
        private FlightListItem _flightListItem;
        /// <summary>
        /// A link to another realm object; an unmanaged Crew starts with null here.
        /// </summary>
        [Preserve]
        public FlightListItem flightListItem
        {
            get { return IsManaged ? (FlightListItem)this.GetValue(nameof(flightListItem)) : _flightListItem; }
            set
            {
                // Static Equals treats two nulls or the same reference as equal and otherwise
                // defers to FlightListItem's own Equals; an unchanged value raises no
                // notification.
                if (!IsManaged && Equals(_flightListItem, value))
                {
                    return;
                }

                // Unmanaged path: the field is the only storage, so the change notification has to
                // be raised by hand after storing.
                if (!IsManaged)
                {
                    _flightListItem = value;
                    RaisePropertyChanged(nameof(flightListItem));
                }
                else
                {
                    // Managed path: there is no equality check, so every assignment reaches
                    // SetValue; like any managed write, it needs an open write transaction.
                    this.SetValue(nameof(flightListItem), value);
                }
            }
        }

        private string _Id;
        [Preserve]
        public string Id
        {
            get { return IsManaged ? (string)this.GetValue(nameof(Id)) : _Id; }
            set
            {
                // Ordinal comparison, so a case-only change such as "ab" to "AB" counts as a
                // change and raises PropertyChanged.
                if (!IsManaged && String.Equals(_Id, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _Id = value;
                    RaisePropertyChanged(nameof(Id));
                }
                else
                {
                    this.SetValue(nameof(Id), value);
                }
            }
        }

        private string _CrewType;
        [Preserve]
        public string CrewType
        {
            get { return IsManaged ? (string)this.GetValue(nameof(CrewType)) : _CrewType; }
            set
            {
                if (!IsManaged && String.Equals(_CrewType, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _CrewType = value;
                    RaisePropertyChanged(nameof(CrewType));
                }
                else
                {
                    this.SetValue(nameof(CrewType), value);
                }
            }
        }

        private string _CrewName;
        [Preserve]
        public string CrewName
        {
            get { return IsManaged ? (string)this.GetValue(nameof(CrewName)) : _CrewName; }
            set
            {
                if (!IsManaged && String.Equals(_CrewName, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _CrewName = value;
                    RaisePropertyChanged(nameof(CrewName));
                }
                else
                {
                    this.SetValue(nameof(CrewName), value);
                }
            }
        }

        private string _Initials;
        [Preserve]
        public string Initials
        {
            get { return IsManaged ? (string)this.GetValue(nameof(Initials)) : _Initials; }
            set
            {
                if (!IsManaged && String.Equals(_Initials, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _Initials = value;
                    RaisePropertyChanged(nameof(Initials));
                }
                else
                {
                    this.SetValue(nameof(Initials), value);
                }
            }
        }

        private string _Gsm;
        [Preserve]
        public string Gsm
        {
            get { return IsManaged ? (string)this.GetValue(nameof(Gsm)) : _Gsm; }
            set
            {
                if (!IsManaged && String.Equals(_Gsm, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _Gsm = value;
                    RaisePropertyChanged(nameof(Gsm));
                }
                else
                {
                    this.SetValue(nameof(Gsm), value);
                }
            }
        }

        private int _FlightId;
        [Preserve]
        public int FlightId
        {
            get { return IsManaged ? (int)this.GetValue(nameof(FlightId)) : _FlightId; }
            set
            {
                // A fresh unmanaged Crew holds 0, so assigning 0 raises nothing.
                if (!IsManaged && _FlightId == value)
                {
                    return;
                }

                if (!IsManaged)
                {
                    _FlightId = value;
                    RaisePropertyChanged(nameof(FlightId));
                }
                else
                {
                    this.SetValue(nameof(FlightId), value);
                }
            }
        }

        private DateTimeOffset _createdDate;
        [Preserve]
        public DateTimeOffset CreatedDate
        {
            get { return IsManaged ? (DateTimeOffset)this.GetValue(nameof(CreatedDate)) : _createdDate; }
            set
            {
                // DateTimeOffset.Equals compares the UTC instant, so the same moment given with
                // another offset counts as unchanged and the stored offset is kept.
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


        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone shares the same FlightListItem instance,
        /// so changes made to that item through the copy also show on the original.
        /// </summary>
        public Crew DeepCopy()
        {
            return (Crew)this.MemberwiseClone();
        }

    }
}
