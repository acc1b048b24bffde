/*
 * Defines a flight-list row that Realm can persist and that also serves as a bindable item for a
 * list view. Each stored property reads and writes the Realm object while the instance is managed,
 * and a private backing field while it is not, raising change notifications only in the unmanaged
 * case. Properties marked Ignored (crew, an extra object, mark image path, selection) live only in
 * fields and are never persisted. Derived display values such as FirstListColumn, DepDest and the
 * marker visibility flags are computed on read, so the setters of their sources also announce
 * them. The nested helper copies backing-field values into Realm once an instance is added,
 * reports Id as the primary key and creates empty instances.
 */
using System;
using System.Linq;
using GALRANIA.Core.Common.HelperClasses;
using Realms;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Every persisted property has two modes: before the object is added to a Realm, IsManaged is
    /// false and values sit in the underscore fields; afterwards GetValue and SetValue go to the
    /// database and the fields are no longer read by the getters.
    /// </summary>
    [Preserve(true, false)]
    [Woven(typeof(RealmHelper))]
    public class FlightList : RealmObject, GALRANIA.Core.Entities.Interfaces.IEntity
    {

        /// <summary>
        /// Holds the crew only in memory; a FlightList read back from Realm starts with this null.
        /// </summary>
        private Crew[] _crew;
        [Ignored]
        public Crew[] Crew
        {
            get { return _crew; }
            set
            {
                // The static object.Equals compares arrays by reference, so assigning a new array
                // with the same crew members still stores it and raises a notification.
                if (Equals(_crew, value))
                {
                    return;
                }
                _crew = value;
                RaisePropertyChanged(nameof(Crew));
            }
        }

        [Preserve]
        [WovenProperty]
        public string Alt1
        {
            // Every persisted getter follows this shape: a managed instance reads the stored
            // column and an unmanaged one returns its backing field.
            get { if (IsManaged) { return (string)GetValue(nameof(Alt1)); } return _alt1; }
            set
            {
                // The equality shortcut applies only to unmanaged instances; a managed instance
                // writes through SetValue on every assignment, even when the value is unchanged.
                if (!IsManaged && string.Equals(_alt1, value, StringComparison.Ordinal))
                {
                    return;
                }
                // The managed branch raises no notification itself; only the unmanaged branch
                // calls RaisePropertyChanged.
                if (IsManaged)
                {
                    SetValue(nameof(Alt1), value);
                }
                else
                {
                    _alt1 = value;
                    RaisePropertyChanged(nameof(Alt1));
                }
            }
        }

        private string _alt1;

        /// <summary>
        /// Kept in memory only and typed as object, so any value can be attached for display.
        /// </summary>
        [Ignored]
        public Object Alt2
        {
            get { return _alt2; }
            set
            {
                // Equals uses the value's own override here, so two boxed ints of 5 count as equal
                // and the second assignment is ignored.
                if (Equals(_alt2, value))
                {
                    return;
                }
                _alt2 = value;
                RaisePropertyChanged(nameof(Alt2));
            }
        }

        private Object _alt2;

        /// <summary>
        /// Auch bedienen
        /// </summary>
        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public int Id
        {
            // Id is the Realm primary key; TryGetPrimaryKeyValue in RealmHelper reads it through
            // this getter.
            get { if (IsManaged) { return (int)GetValue(nameof(Id)); } return _id; }
            set
            {
                // This setter compares with the backing field in both modes, unlike the other
                // persisted setters, which compare only when unmanaged.
                if (_id == value)
                {
                    return;
                }
                if (IsManaged)
                {
                    // The managed path writes through SetValueUnique, the Realm call for a
                    // primary-key property, instead of SetValue.
                    SetValueUnique(nameof(Id), value);
                }
                else
                {
                    _id = value;
                    RaisePropertyChanged(nameof(Id));
                }
            }
        }

        private int _id;
        /// <summary>
        /// für Orders und Sync
        /// </summary>
        [Preserve]
        [WovenProperty]
        public int FplId
        {
            get { if (IsManaged) { return (int)GetValue(nameof(FplId)); } return _fplId; }
            set
            {
                // Same pattern as Alt1, with an int comparison; note that 0 is treated as a
                // default by CopyToRealm when skipDefaults is set.
                if (!IsManaged && _fplId == value)
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(FplId), value);
                }
                else
                {
                    _fplId = value;
                    RaisePropertyChanged(nameof(FplId));
                }
            }
        }

        private int _fplId;
        /// <summary>
        /// für Orders und Anzeige CallSign
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string FlightlogId
        {
            get { if (IsManaged) { return (string)GetValue(nameof(FlightlogId)); } return _flightlogId; }
            set
            {
                if (!IsManaged && string.Equals(_flightlogId, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(FlightlogId), value);
                }
                else
                {
                    _flightlogId = value;
                    // FirstListColumn is computed from FlightlogId, so bound views are told to
                    // refresh it before the property itself.
                    RaisePropertyChanged(nameof(FirstListColumn));
                    RaisePropertyChanged(nameof(FlightlogId));
                }
            }
        }

        private string _flightlogId;
        /// <summary>
        /// für "pink" -> gekürzter Airport
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Dep
        {
            get { if (IsManaged) { return (string)GetValue(nameof(Dep)); } return _dep; }
            set
            {
                if (!IsManaged && string.Equals(_dep, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(Dep), value);
                }
                else
                {
                    _dep = value;
                    // DepDest is built from Dep and Dest, so changing either one announces DepDest
                    // as well.
                    RaisePropertyChanged(nameof(DepDest));
                    RaisePropertyChanged(nameof(Dep));
                }
            }
        }

        private string _dep;
        /// <summary>
        /// für "pink" -> gekürzter Airport
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Dest
        {
            get { if (IsManaged) { return (string)GetValue(nameof(Dest)); } return _dest; }
            set
            {
                if (!IsManaged && string.Equals(_dest, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(Dest), value);
                }
                else
                {
                    _dest = value;
                    // Mirrors Dep: DepDest is announced because it includes this value.
                    RaisePropertyChanged(nameof(DepDest));
                    RaisePropertyChanged(nameof(Dest));
                }
            }
        }

        private string _dest;

        [Preserve]
        [WovenProperty]
        public DateTimeOffset Std
        {
            get { if (IsManaged) { return (DateTimeOffset)GetValue(nameof(Std)); } return _std; }
            set
            {
                // DateTimeOffset.Equals compares instants, so 12:00+00:00 and 14:00+02:00 are
                // equal and the second assignment is dropped, leaving the earlier offset stored.
                if (!IsManaged && DateTimeOffset.Equals(_std, value))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(Std), value);
                }
                else
                {
                    _std = value;
                    RaisePropertyChanged(nameof(Std));
                }
            }
        }

        private DateTimeOffset _std;
        [Preserve]
        [WovenProperty]
        public DateTimeOffset Sta
        {
            get { if (IsManaged) { return (DateTimeOffset)GetValue(nameof(Sta)); } return _sta; }
            set
            {
                if (!IsManaged && DateTimeOffset.Equals(_sta, value))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(Sta), value);
                }
                else
                {
                    _sta = value;
                    RaisePropertyChanged(nameof(Sta));
                }
            }
        }

        private DateTimeOffset _sta;
        [Preserve]
        [WovenProperty]
        public string AcfTail
        {
            get { if (IsManaged) { return (string)GetValue(nameof(AcfTail)); } return _acfTail; }
            set
            {
                if (!IsManaged && string.Equals(_acfTail, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(AcfTail), value);
                }
                else
                {
                    _acfTail = value;
                    RaisePropertyChanged(nameof(AcfTail));
                }
            }
        }

        private string _acfTail;
        [Preserve]
        [WovenProperty]
        public string AtcCtot
        {
            get { if (IsManaged) { return (string)GetValue(nameof(AtcCtot)); } return _atcCtot; }
            set
            {
                if (!IsManaged && string.Equals(_atcCtot, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(AtcCtot), value);
                }
                else
                {
                    _atcCtot = value;
                    RaisePropertyChanged(nameof(AtcCtot));
                }
            }
        }

        private string _atcCtot;
        [Preserve]
        [WovenProperty]
        public string Toa
        {
            get { if (IsManaged) { return (string)GetValue(nameof(Toa)); } return _toa; }
            set
            {
                if (!IsManaged && string.Equals(_toa, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(Toa), value);
                }
                else
                {
                    _toa = value;
                    RaisePropertyChanged(nameof(Toa));
                }
            }
        }
        private string _toa;
        [Preserve]
        [WovenProperty]
        public string AtcId
        {
            get { if (IsManaged) { return (string)GetValue(nameof(AtcId)); } return _atcId; }
            set
            {
                if (!IsManaged && string.Equals(_atcId, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(AtcId), value);
                }
                else
                {
                    _atcId = value;
                    RaisePropertyChanged(nameof(AtcId));
                }
            }
        }

        private string _atcId ;

        [Preserve]
        [WovenProperty]
        public DateTimeOffset LastEdit
        {
            get { if (IsManaged) { return (DateTimeOffset)GetValue(nameof(LastEdit)); } return _lastEdit; }
            set
            {
                if (!IsManaged && DateTimeOffset.Equals(_lastEdit, value))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(LastEdit), value);
                }
                else
                {
                    _lastEdit = value;
                    RaisePropertyChanged(nameof(LastEdit));
                }
            }
        }
        /// <summary>
        /// Like Std and Sta, this value is copied to Realm unconditionally by CopyToRealm, even
        /// when it is the default.
        /// </summary>
        private DateTimeOffset _lastEdit;

        /// <summary>
        /// Display text for the first list column; it is recomputed from FlightlogId on every read.
        /// </summary>
        public string FirstListColumn
        {
            get
            {
                return GetFlightIdToShow(FlightlogId);
            }
        }

        /// <summary>
        /// Turns a flight log id into a display label, for example "AB123(A320)-X" becomes "AB123",
        /// a newline, then "A320"; null or empty input yields an empty string.
        /// </summary>
        public static string GetFlightIdToShow(string flightlogId)
        {

            if (string.IsNullOrEmpty(flightlogId))
            {
                return string.Empty;
            }
            var acftType = string.Empty;
            var result = flightlogId;

            // Only the text before the first hyphen is kept, so "-X" leaves an empty first part
            // and the method returns an empty string.
            var parts = result.IndexOf("-", StringComparison.Ordinal) != -1
                ? result.Split('-')
                : new[] {result};
            result = parts[0];

            // A parenthesis separates the flight id from the aircraft type, e.g. "AB123(A320)"
            // gives "AB123" and "A320"; without one the type stays empty.
            if (result.IndexOf("(", StringComparison.Ordinal) != -1)
            {
                var innerParts = result.Split('(');
                result = innerParts[0];
                // Only the segment after the first '(' is used, so "A(B(C)" gives type "B";
                // TrimEnd removes every trailing ')'.
                acftType = innerParts[1].TrimEnd(')');

            }

            var flightIdToShow = result;
            // The newline goes in only when both parts are non-empty, so "(A320)" shows just
            // "A320" and "AB123" shows just "AB123".
            if (!(string.IsNullOrEmpty(flightIdToShow) || string.IsNullOrEmpty(acftType)))
            {
                flightIdToShow += "\n";
            }
            flightIdToShow += acftType;
            return flightIdToShow;
        }


        public string DepDest
        {
            // String concatenation treats null as empty, so Dep "FRA" with Dest "MUC" gives
            // "FRA-MUC", and an unset Dest gives "FRA-".
            get { return Dep + "-" + Dest; }
        }


        /// <summary>
        /// Backing field for the in-memory image path that drives the two visibility flags below.
        /// </summary>
        private string _markImagePath;
        [Ignored]
        public string MarkImagePath
        {
            get { return _markImagePath; }
            set
            {
                if (string.Equals(_markImagePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _markImagePath = value;
                // Both visibility flags derive from this path, so they are announced together with
                // it.
                RaisePropertyChanged(nameof(IsMarkerVisible));
                RaisePropertyChanged(nameof(IsImageVisible));
                RaisePropertyChanged(nameof(MarkImagePath));
            }
        }

        /// <summary>
        /// Read from the shared CommonStatic instance on each access; no change notification is
        /// raised if that value changes.
        /// </summary>
        [Ignored]
        public double MarkImageHeight => CommonStatic.Instance.GetMediumHeight;

        /// <summary>
        /// Width is 65 percent of the medium height, for example 20 gives 13.
        /// </summary>
        [Ignored]
        public double MarkImageWidth => CommonStatic.Instance.GetMediumHeight * .65;
        /// <summary>
        /// Row height is 2.5 times the medium height, for example 20 gives 50.
        /// </summary>
        [Ignored]
        public double RowMarkHeight => CommonStatic.Instance.GetMediumHeight * 2.5;
        [Ignored]
        public bool IsMarkerVisible
        {
            get
            {
                // The match ignores case and may sit anywhere in the path, so
                // "Images/Vert_Mark.png" counts as a marker.
                return !string.IsNullOrEmpty(MarkImagePath) && MarkImagePath.ToLower().Contains("vert_mark.png");
            }
        }

        /// <summary>
        /// Always the opposite of IsMarkerVisible, so a null or empty path shows the image rather
        /// than the marker.
        /// </summary>
        [Ignored]
        public bool IsImageVisible => !IsMarkerVisible;


        [Preserve]
        [WovenProperty]
        public string DestAirportFull
        {
            get { if (IsManaged) { return (string)GetValue(nameof(DestAirportFull)); } return _destAirportFull; }
            set
            {
                if (!IsManaged && string.Equals(_destAirportFull, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(DestAirportFull), value);
                }
                else
                {
                    _destAirportFull = value;
                    RaisePropertyChanged(nameof(DestAirportFull));
                }
            }
        }

        private string _destAirportFull;
        [Preserve]
        [WovenProperty]
        public string DepAirportFull
        {
            get { if (IsManaged) { return (string)GetValue(nameof(DepAirportFull)); } return _depAirportFull; }
            set
            {
                if (!IsManaged && string.Equals(_depAirportFull, value, StringComparison.Ordinal))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(DepAirportFull), value);
                }
                else
                {
                    _depAirportFull = value;
                    RaisePropertyChanged(nameof(DepAirportFull));
                }
            }
        }

        private string _depAirportFull;

        /// <summary>
        /// Selection state for the list view, held only in memory and not persisted.
        /// </summary>
        [Ignored]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool _isSelected;

        [Preserve]
        [WovenProperty]
        public DateTimeOffset CreatedDate
        {
            get { if (IsManaged) { return (DateTimeOffset)GetValue(nameof(CreatedDate)); } return _createdDate; }
            set
            {
                if (!IsManaged && DateTimeOffset.Equals(_createdDate, value))
                {
                    return;
                }
                if (IsManaged)
                {
                    SetValue(nameof(CreatedDate), value);
                }
                else
                {
                    _createdDate = value;
                    RaisePropertyChanged(nameof(CreatedDate));
                }
            }
        }

        private DateTimeOffset _createdDate;

        /// <summary>
        /// The parameterless constructor is what CreateInstance uses; Preserve keeps it from being
        /// removed by a linker.
        /// </summary>
        [Preserve]
        public FlightList()
        {
        }

        /// <summary>
        /// Realm helper for FlightList, used to copy values in, read the primary key and create
        /// instances.
        /// </summary>
        class RealmHelper : global::Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            [Preserve]
            public void CopyToRealm(global::Realms.RealmObjectBase instance, bool update, bool skipDefaults)
            {
                // By this point the instance is managed, so each assignment below takes the
                // managed branch of its setter and writes the backing-field value into Realm.
                var typedInstance = (FlightList)instance;
                // With skipDefaults set, strings that are null and FplId when it is 0 are not
                // written; without it, every listed property is copied.
                if (!skipDefaults || typedInstance._alt1 != null)
                {
                    typedInstance.Alt1 = typedInstance._alt1;
                }

                if (!skipDefaults || typedInstance._fplId != default(int))
                {
                    typedInstance.FplId = typedInstance._fplId;
                }

                if (!skipDefaults || typedInstance._flightlogId != null)
                {
                    typedInstance.FlightlogId = typedInstance._flightlogId;
                }

                if (!skipDefaults || typedInstance._dep != null)
                {
                    typedInstance.Dep = typedInstance._dep;
                }

                if (!skipDefaults || typedInstance._dest != null)
                {
                    typedInstance.Dest = typedInstance._dest;
                }

                // DateTimeOffset properties have no default check and are written on every copy,
                // whatever skipDefaults is.
                typedInstance.Std = typedInstance._std;
                typedInstance.Sta = typedInstance._sta;
                if (!skipDefaults || typedInstance._acfTail != null)
                {
                    typedInstance.AcfTail = typedInstance._acfTail;
                }

                if (!skipDefaults || typedInstance._atcCtot != null)
                {
                    typedInstance.AtcCtot = typedInstance._atcCtot;
                }

                if (!skipDefaults || typedInstance._toa != null)
                {
                    typedInstance.Toa = typedInstance._toa;
                }

                if (!skipDefaults || typedInstance._atcId != null)
                {
                    typedInstance.AtcId = typedInstance._atcId;
                }

                typedInstance.LastEdit = typedInstance._lastEdit;
                if (!skipDefaults || typedInstance._destAirportFull != null)
                {
                    typedInstance.DestAirportFull = typedInstance._destAirportFull;
                }

                if (!skipDefaults || typedInstance._depAirportFull != null)
                {
                    typedInstance.DepAirportFull = typedInstance._depAirportFull;
                }

                // Id is not copied here; the primary key is supplied through
                // TryGetPrimaryKeyValue.
                typedInstance.CreatedDate = typedInstance._createdDate;
            }

            /// <summary>
            /// Always succeeds and returns the current Id through the public getter, so managed and
            /// unmanaged instances both report their key.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(global::Realms.RealmObject instance, out object value)
            {
                var typedInstance = (FlightList)instance;
                value = typedInstance.Id;
                return true;
            }

            /// <summary>
            /// Returns a new unmanaged FlightList with all fields at their defaults.
            /// </summary>
            public global::Realms.RealmObjectBase CreateInstance()
            {
                return new FlightList();
            }
        }
    }
}
