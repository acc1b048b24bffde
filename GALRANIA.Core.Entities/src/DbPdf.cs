/*
 * Records a downloaded PDF as a Realm object keyed by a string Id, using the same managed and
 * unmanaged property pattern as the other entities. FlightId, DocType and DownloadTime are
 * persisted. Two [Ignored] properties derive a file name from them: FilePathMaskDoDelete builds a
 * prefix, and FilePath appends the formatted download time and the extension. Because those names
 * are never stored, the unmanaged setters of their inputs also raise PropertyChanged for them.
 */
using System;
using Realms;
using GALRANIA.Core.Common.Keys;

namespace GALRANIA.Core.Entities
{
	public class DbPdf : RealmObject, Interfaces.IEntity
	{
		private string _Id;
		[PrimaryKey, Preserve]
		public string Id
		{
			get { return IsManaged ? (string)this.GetValue(nameof(Id)) : _Id; }
			set
			{
				if (String.Equals(_Id, value, StringComparison.Ordinal))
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
					// The primary key is written with SetValueUnique rather than SetValue.
					this.SetValueUnique(nameof(Id), value);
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
                if (!IsManaged && _FlightId == value)
                {
                    return;
                }

                if (!IsManaged)
                {
                    _FlightId = value;
                    // Both derived names read FlightId, so listeners bound to them are told to
                    // refresh as well; only the unmanaged path raises these extra notifications.
                    RaisePropertyChanged(nameof(FilePathMaskDoDelete));
                    RaisePropertyChanged(nameof(FilePath));
                    RaisePropertyChanged(nameof(FlightId));
                }
                else
                {
                    this.SetValue(nameof(FlightId), value);
                }
            }
        }

        private int _DocType;
        [Preserve]
        public int DocType
        {
            get { return IsManaged ? (int)this.GetValue(nameof(DocType)) : _DocType; }
            set
            {
                if (!IsManaged && _DocType == value)
                {
                    return;
                }

                if (!IsManaged)
                {
                    _DocType = value;
                    RaisePropertyChanged(nameof(FilePathMaskDoDelete));
                    RaisePropertyChanged(nameof(FilePath));
                    RaisePropertyChanged(nameof(DocType));
                }
                else
                {
                    this.SetValue(nameof(DocType), value);
                }
            }
        }

        private string _FileName;
		/// <summary>
		/// [Required] makes the stored string non-nullable in the schema.
		/// </summary>
		[Required, Preserve]
		public string FileName
		{
			get { return IsManaged ? (string)this.GetValue(nameof(FileName)) : _FileName; }
			set
			{
				if (!IsManaged && String.Equals(_FileName, value, StringComparison.Ordinal))
				{
					return;
				}

				if (!IsManaged)
				{
					_FileName = value;
					RaisePropertyChanged(nameof(FileName));
				}
				else
				{
					this.SetValue(nameof(FileName), value);
				}
			}
		}

		private DateTimeOffset _DownloadTime;
		[Preserve]
		public DateTimeOffset DownloadTime
		{
			get { return IsManaged ? (DateTimeOffset)this.GetValue(nameof(DownloadTime)) : _DownloadTime; }
			set
			{
				if (!IsManaged && DateTimeOffset.Equals(_DownloadTime, value))
				{
					return;
				}

				if (!IsManaged)
				{
					_DownloadTime = value;
                    // Only FilePath depends on DownloadTime; the prefix does not, so it gets no
                    // notification.
                    RaisePropertyChanged(nameof(FilePath));
                    this.RaisePropertyChanged(nameof(DownloadTime));
				}
				else
				{
					this.SetValue(nameof(DownloadTime), value);
				}
			}
		}

        /// <summary>
        /// Not persisted; it is recomputed on each read. Example: FlightId 42 and DocType 3 give
        /// the prefix "42_3_", followed by DownloadTime formatted with
        /// CommonConstants.DefaultDateTimeFormat and then ".pdf".
        /// </summary>
        [Ignored]
        public string FilePath
        {
            get
            {
                return FilePathMaskDoDelete + DownloadTime.ToString(CommonConstants.DefaultDateTimeFormat) + ".pdf";
            }
        }

        [Ignored]
        public string FilePathMaskDoDelete
        {
            get
            {
                // Every FilePath for a given FlightId and DocType starts with this prefix,
                // whatever its DownloadTime, so the prefix matches all downloads of that document
                // type for that flight.
                return FlightId.ToString() + "_" + DocType.ToString() + "_";
            }
        }

        private DateTimeOffset _createdDate;
		[Preserve]
		public DateTimeOffset CreatedDate
		{
			get { return IsManaged ? (DateTimeOffset)this.GetValue(nameof(CreatedDate)) : _createdDate; }
			set
			{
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
		/// Shallow copy; each backing field declared here is a string, int or DateTimeOffset, so
		/// none of them can be changed through the copy's shared references.
		/// </summary>
		public DbPdf DeepCopy()
		{
			return (DbPdf)this.MemberwiseClone();
		}
	}
}
