/*
 * Stores one setting as a Realm object: an integer primary key Id, a string Value and a
 * CreatedDate. Each property uses its backing field while unmanaged and GetValue or SetValue once
 * managed.
 */
using GALRANIA.Core.Common.Keys;
using Realms;
using System;

namespace GALRANIA.Core.Entities
{
    public class DbSettings : RealmObject, Interfaces.IEntity
    {
        private int _Id;
        /// <summary>
        /// As the primary key, Id is written with SetValueUnique when managed; an unmanaged object
        /// starts with Id 0, so two objects added without setting Id would have colliding keys.
        /// </summary>
        [PrimaryKey, Preserve]
        public int Id
        {
            get { return IsManaged ? (int)this.GetValue(nameof(Id)) : _Id; }
            set
            {
                if (_Id == value)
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
                    this.SetValueUnique(nameof(Id), value);
                }
            }
        }

        private string _Value;
        [Preserve]
        public string Value
        {
            get { return IsManaged ? (string)this.GetValue(nameof(Value)) : _Value; }
            set
            {
                // Ordinal comparison; null and the empty string differ, so switching between them
                // raises PropertyChanged.
                if (!IsManaged && String.Equals(_Value, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (!IsManaged)
                {
                    _Value = value;
                    RaisePropertyChanged(nameof(Value));
                }
                else
                {
                    this.SetValue(nameof(Value), value);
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
                // The check compares instants, so assigning the same moment in another offset
                // leaves the stored value and its offset unchanged.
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
