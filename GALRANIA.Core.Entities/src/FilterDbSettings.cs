/*
 * Stores a setting as a Realm object with a string Value, a UserName and a CreatedDate, keyed by
 * the string PrimKey rather than by its integer Id. Each property keeps the shared pattern: a
 * backing field plus PropertyChanged while unmanaged, and GetValue and SetValue once added to a
 * realm.
 */
using GALRANIA.Core.Common.Keys;
using Realms;
using System;

namespace GALRANIA.Core.Entities
{
    public class FilterDbSettings : RealmObject, Interfaces.IEntity
    {
        private int _Id;
        /// <summary>
        /// Id is an ordinary persisted int and not a key, so several records may hold the same Id.
        /// </summary>
        [Preserve]
        public int Id
        {
            get { return IsManaged ? (int)this.GetValue(nameof(Id)) : _Id; }
            set
            {
                if (!IsManaged && _Id == value)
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

		private string _PrimKey;
		/// <summary>
		/// PrimKey is the primary key, so the realm keeps it unique across records; managed writes
		/// go through SetValueUnique instead of SetValue.
		/// </summary>
		[PrimaryKey, Preserve]
		public string PrimKey
		{
			get { return IsManaged ? (string)this.GetValue(nameof(PrimKey)) : _PrimKey; }
			set
			{
				if (String.Equals(_PrimKey, value, StringComparison.Ordinal))
				{
					return;
				}

				if (!IsManaged)
				{
					_PrimKey = value;
					RaisePropertyChanged(nameof(PrimKey));
				}
				else
				{
					this.SetValueUnique(nameof(PrimKey), value);
				}
			}
		}

		private string _UserName;
		[Preserve]
		public string UserName
		{
			get { return IsManaged ? (string)this.GetValue(nameof(UserName)) : _UserName; }
			set
			{
				// Ordinal comparison: user names that differ only in case count as different
				// values.
				if (!IsManaged && String.Equals(_UserName, value, StringComparison.Ordinal))
				{
					return;
				}

				if (!IsManaged)
				{
					_UserName = value;
					RaisePropertyChanged(nameof(UserName));
				}
				else
				{
					this.SetValue(nameof(UserName), value);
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
                // The comparison looks at instants, not offsets; on the managed path every
                // assignment is written whatever its value.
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
