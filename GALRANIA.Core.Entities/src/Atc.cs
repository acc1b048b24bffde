/*
 * Stores a Realm-persisted record made of thirty-one string members, an integer flight number and
 * a creation timestamp. Each member is a property that branches on IsManaged. Before the object
 * belongs to a Realm, the property reads and writes a private field and raises PropertyChanged
 * itself. Afterwards it reads and writes through GetValue and SetValue, keyed by the property's
 * name. The nested RealmHelper, named by the Woven attribute, creates blank instances. Its
 * CopyToRealm carries the values held in the private fields into storage by assigning each one
 * back through its property, so values set before adding are the ones that get persisted.
 */
using System;
using Realms;
using Realms.Weaving;
using GALRANIA.Core.Entities.Interfaces;

namespace GALRANIA.Core.Entities
{
    /// <summary>
    /// Preserve(true, false) keeps every member of the class from being removed by the linker, with
    /// no condition attached, and Woven names RealmHelper as the helper for this type.
    /// </summary>
    [Preserve(true, false)]
    [Woven(typeof(Atc.RealmHelper))]
    public class Atc : RealmObject, IEntity
    {
        /// <summary>
        /// Backing storage for the unmanaged state. These fields are also what CopyToRealm reads
        /// when the object is added, so a value set before adding reaches storage only through
        /// them; once managed, the getters stop reading them.
        /// </summary>
        private string _atcid;
        private string _atctoa;
        private string _atcrule;
        private string _atctype;
        private string _atcnum;
        private string _atcwake;
        private string _atcequi;
        private string _atcssr;
        private string _atcdep;
        private string _atctime;
        private string _atcspeed;
        private string _atcfl;
        private string _atcroute;
        private string _atcdest;
        private string _atceet;
        private string _atcalt1;
        private string _atcalt2;
        private string _atcinfo;
        private string _atcendu;
        private string _atcpers;
        private string _atcradi;
        private string _atcsurv;
        private string _atcjack;
        private string _atcding;
        private string _atccap;
        private string _atccover;
        private string _atccolo;
        private string _atcacco;
        private string _atcrem;
        private string _atcpic;
        private string _atcctot;
        /// <summary>
        /// Zero is both this field's default and the value CopyToRealm treats as unset when
        /// skipDefaults is true.
        /// </summary>
        private int _flightid;
        /// <summary>
        /// Never null; an Atc whose CreatedDate was never assigned holds default(DateTimeOffset),
        /// the minimum value with a zero offset.
        /// </summary>
        private DateTimeOffset _createddate;

        [Preserve]
        [WovenProperty]
        public string AtcId
        {
            // On the managed path the key is nameof(AtcId), the literal string "AtcId", so
            // renaming the property also renames the key passed to GetValue and SetValue; the cast
            // to string passes a stored null through unchanged.
            get { return IsManaged ? (string)GetValue(nameof(AtcId)) : _atcid; }
            set {
                // The ordinal comparison checks the private field, so it is made only while the
                // object is unmanaged; a managed object always writes, since its field can differ
                // from the database. The same pattern is used in every setter below.
                if (!IsManaged && string.Equals(_atcid, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcid = value;
                    RaisePropertyChanged(nameof(AtcId));
                }
                else
                    SetValue(nameof(AtcId), value);
            }
        }

        /// <summary>
        /// The key follows the property's exact spelling, lower-case toa included, as with Atcpic
        /// further down; no key is normalised anywhere in this class.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Atctoa
        {
            get { return IsManaged ? (string)GetValue(nameof(Atctoa)) : _atctoa; }
            set {
                if (!IsManaged && string.Equals(_atctoa, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atctoa = value;
                    // The field is assigned before RaisePropertyChanged so that a handler reading
                    // Atctoa in response to the event already sees the new value.
                    RaisePropertyChanged(nameof(Atctoa));
                }
                else
                    SetValue(nameof(Atctoa), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcRule
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcRule)) : _atcrule; }
            set {
                if (!IsManaged && string.Equals(_atcrule, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcrule = value;
                    RaisePropertyChanged(nameof(AtcRule));
                }
                else
                    SetValue(nameof(AtcRule), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcType
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcType)) : _atctype; }
            set {
                if (!IsManaged && string.Equals(_atctype, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atctype = value;
                    RaisePropertyChanged(nameof(AtcType));
                }
                else
                    SetValue(nameof(AtcType), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcNum
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcNum)) : _atcnum; }
            set {
                if (!IsManaged && string.Equals(_atcnum, value, StringComparison.Ordinal))
                    return;
                // On the managed branch this setter raises no PropertyChanged of its own; any
                // notification then depends on SetValue.
                if (!IsManaged)
                {
                    _atcnum = value;
                    RaisePropertyChanged(nameof(AtcNum));
                }
                else
                    SetValue(nameof(AtcNum), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcWake
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcWake)) : _atcwake; }
            set {
                if (!IsManaged && string.Equals(_atcwake, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcwake = value;
                    RaisePropertyChanged(nameof(AtcWake));
                }
                else
                    SetValue(nameof(AtcWake), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcEqui
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcEqui)) : _atcequi; }
            set {
                // string.Equals treats two nulls as equal, so assigning null to a field that is
                // still null returns early with no notification, while null and an empty string
                // differ and do raise it.
                if (!IsManaged && string.Equals(_atcequi, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcequi = value;
                    RaisePropertyChanged(nameof(AtcEqui));
                }
                else
                    SetValue(nameof(AtcEqui), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcSsr
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcSsr)) : _atcssr; }
            set {
                if (!IsManaged && string.Equals(_atcssr, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcssr = value;
                    RaisePropertyChanged(nameof(AtcSsr));
                }
                else
                    SetValue(nameof(AtcSsr), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcDep
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcDep)) : _atcdep; }
            set {
                if (!IsManaged && string.Equals(_atcdep, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcdep = value;
                    RaisePropertyChanged(nameof(AtcDep));
                }
                else
                    SetValue(nameof(AtcDep), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcTime
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcTime)) : _atctime; }
            set {
                // The ordinal comparison compares characters exactly, with no culture or case
                // folding: with the field holding "0930", assigning "0930" returns early, but
                // "0930 " or a differently cased value counts as a change and raises the event.
                if (!IsManaged && string.Equals(_atctime, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atctime = value;
                    RaisePropertyChanged(nameof(AtcTime));
                }
                else
                    SetValue(nameof(AtcTime), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcSpeed
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcSpeed)) : _atcspeed; }
            set {
                if (!IsManaged && string.Equals(_atcspeed, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcspeed = value;
                    RaisePropertyChanged(nameof(AtcSpeed));
                }
                else
                    SetValue(nameof(AtcSpeed), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcFl
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcFl)) : _atcfl; }
            set {
                if (!IsManaged && string.Equals(_atcfl, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcfl = value;
                    RaisePropertyChanged(nameof(AtcFl));
                }
                else
                    SetValue(nameof(AtcFl), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcRoute
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcRoute)) : _atcroute; }
            set {
                if (!IsManaged && string.Equals(_atcroute, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcroute = value;
                    RaisePropertyChanged(nameof(AtcRoute));
                }
                else
                    SetValue(nameof(AtcRoute), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcDest
        {
            // No property reads or writes another, so setting AtcDest changes only AtcDest and
            // raises only its own name.
            get { return IsManaged ? (string)GetValue(nameof(AtcDest)) : _atcdest; }
            set {
                if (!IsManaged && string.Equals(_atcdest, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcdest = value;
                    RaisePropertyChanged(nameof(AtcDest));
                }
                else
                    SetValue(nameof(AtcDest), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcEet
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcEet)) : _atceet; }
            set {
                if (!IsManaged && string.Equals(_atceet, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atceet = value;
                    RaisePropertyChanged(nameof(AtcEet));
                }
                else
                    SetValue(nameof(AtcEet), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcAlt1
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcAlt1)) : _atcalt1; }
            set {
                if (!IsManaged && string.Equals(_atcalt1, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcalt1 = value;
                    RaisePropertyChanged(nameof(AtcAlt1));
                }
                else
                    SetValue(nameof(AtcAlt1), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcAlt2
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcAlt2)) : _atcalt2; }
            set {
                if (!IsManaged && string.Equals(_atcalt2, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcalt2 = value;
                    RaisePropertyChanged(nameof(AtcAlt2));
                }
                else
                    SetValue(nameof(AtcAlt2), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcInfo
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcInfo)) : _atcinfo; }
            set {
                if (!IsManaged && string.Equals(_atcinfo, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcinfo = value;
                    RaisePropertyChanged(nameof(AtcInfo));
                }
                else
                    SetValue(nameof(AtcInfo), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcEndu
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcEndu)) : _atcendu; }
            set {
                if (!IsManaged && string.Equals(_atcendu, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcendu = value;
                    RaisePropertyChanged(nameof(AtcEndu));
                }
                else
                    SetValue(nameof(AtcEndu), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcPers
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcPers)) : _atcpers; }
            set {
                if (!IsManaged && string.Equals(_atcpers, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcpers = value;
                    RaisePropertyChanged(nameof(AtcPers));
                }
                else
                    SetValue(nameof(AtcPers), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcRadi
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcRadi)) : _atcradi; }
            set {
                if (!IsManaged && string.Equals(_atcradi, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcradi = value;
                    RaisePropertyChanged(nameof(AtcRadi));
                }
                else
                    SetValue(nameof(AtcRadi), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcSurv
        {
            // Because the unmanaged getter returns the field directly, reading AtcSurv before it
            // is ever set gives null, not an empty string.
            get { return IsManaged ? (string)GetValue(nameof(AtcSurv)) : _atcsurv; }
            set {
                if (!IsManaged && string.Equals(_atcsurv, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcsurv = value;
                    RaisePropertyChanged(nameof(AtcSurv));
                }
                else
                    SetValue(nameof(AtcSurv), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcJack
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcJack)) : _atcjack; }
            set {
                if (!IsManaged && string.Equals(_atcjack, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcjack = value;
                    RaisePropertyChanged(nameof(AtcJack));
                }
                else
                    SetValue(nameof(AtcJack), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcDing
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcDing)) : _atcding; }
            set {
                if (!IsManaged && string.Equals(_atcding, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcding = value;
                    RaisePropertyChanged(nameof(AtcDing));
                }
                else
                    SetValue(nameof(AtcDing), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcCap
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcCap)) : _atccap; }
            set {
                if (!IsManaged && string.Equals(_atccap, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atccap = value;
                    RaisePropertyChanged(nameof(AtcCap));
                }
                else
                    SetValue(nameof(AtcCap), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcCover
        {
            // Like every string member, AtcCover accepts any string or null; there is no length,
            // format or emptiness check on either path.
            get { return IsManaged ? (string)GetValue(nameof(AtcCover)) : _atccover; }
            set {
                if (!IsManaged && string.Equals(_atccover, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atccover = value;
                    RaisePropertyChanged(nameof(AtcCover));
                }
                else
                    SetValue(nameof(AtcCover), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcColo
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcColo)) : _atccolo; }
            set {
                if (!IsManaged && string.Equals(_atccolo, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atccolo = value;
                    RaisePropertyChanged(nameof(AtcColo));
                }
                else
                    SetValue(nameof(AtcColo), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcAcco
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcAcco)) : _atcacco; }
            set {
                if (!IsManaged && string.Equals(_atcacco, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcacco = value;
                    RaisePropertyChanged(nameof(AtcAcco));
                }
                else
                    SetValue(nameof(AtcAcco), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcRem
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcRem)) : _atcrem; }
            set {
                if (!IsManaged && string.Equals(_atcrem, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcrem = value;
                    RaisePropertyChanged(nameof(AtcRem));
                }
                else
                    SetValue(nameof(AtcRem), value);
            }
        }

        /// <summary>
        /// Atcpic keeps its lower-case p, so both the storage key and the name passed to
        /// RaisePropertyChanged are "Atcpic", and listeners matching on the property name must use
        /// that exact spelling.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Atcpic
        {
            get { return IsManaged ? (string)GetValue(nameof(Atcpic)) : _atcpic; }
            set {
                if (!IsManaged && string.Equals(_atcpic, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcpic = value;
                    RaisePropertyChanged(nameof(Atcpic));
                }
                else
                    SetValue(nameof(Atcpic), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public string AtcCtot
        {
            get { return IsManaged ? (string)GetValue(nameof(AtcCtot)) : _atcctot; }
            set {
                if (!IsManaged && string.Equals(_atcctot, value, StringComparison.Ordinal))
                    return;
                if (!IsManaged)
                {
                    _atcctot = value;
                    RaisePropertyChanged(nameof(AtcCtot));
                }
                else
                    SetValue(nameof(AtcCtot), value);
            }
        }

        /// <summary>
        /// Held as a plain number, not as a link to another Realm object, so reading it yields the
        /// integer only and no related object.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public int FlightId
        {
            // The unboxing cast to int requires GetValue to return a boxed int on the managed
            // path; null there cannot become zero and would throw.
            get { return IsManaged ? (int)GetValue(nameof(FlightId)) : _flightid; }
            set {
                // Integers compare by value, so with _flightid at 42, assigning 42 to an unmanaged
                // object returns before any notification.
                if (!IsManaged && _flightid == value)
                    return;
                if (!IsManaged)
                {
                    _flightid = value;
                    RaisePropertyChanged(nameof(FlightId));
                }
                else
                    SetValue(nameof(FlightId), value);
            }
        }

        [Preserve]
        [WovenProperty]
        public DateTimeOffset CreatedDate
        {
            // The value is stored as a DateTimeOffset. DateTimeOffset.Equals compares the UTC
            // instant, so two values with the same instant and different offsets count as equal,
            // and an unmanaged object's setter returns early for them.
            get { return IsManaged ? (DateTimeOffset)GetValue(nameof(CreatedDate)) : _createddate; }
            set {
                if (!IsManaged && DateTimeOffset.Equals(_createddate, value))
                    return;
                if (!IsManaged)
                {
                    _createddate = value;
                    RaisePropertyChanged(nameof(CreatedDate));
                }
                else
                    SetValue(nameof(CreatedDate), value);
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field one level deep, including those declared by the Realm
        /// base classes. The fields declared here are immutable strings, an int and a
        /// DateTimeOffset. Setting a property on an unmanaged copy therefore writes only the copy's
        /// own field and leaves the original unchanged.
        /// </summary>
        public Atc DeepCopy()
        {
            return (Atc)MemberwiseClone();
        }

        /// <summary>
        /// Parameterless and empty, so every field starts at its default: null strings, zero
        /// FlightId and default CreatedDate. RealmHelper.CreateInstance calls it, and Preserve
        /// keeps it available for that.
        /// </summary>
        [Preserve]
        public Atc()
        {
        }

        /// <summary>
        /// Private helper named by the Woven attribute; outside this class it is reachable only
        /// through that attribute and the IRealmObjectHelper interface it implements.
        /// </summary>
        private class RealmHelper : IRealmObjectHelper
        {
            /// <summary>
            /// Returns a fresh unmanaged Atc with every field at its default; any values arrive
            /// later through the properties.
            /// </summary>
            public RealmObjectBase CreateInstance()
            {
                return new Atc();
            }

            /// <summary>
            /// Moves values from the private fields into storage by assigning each one through its
            /// property. The assignments take effect only if the object is managed when this runs.
            /// On an unmanaged object each setter would find its field already equal to the value
            /// and return.
            /// </summary>
            [Preserve]
            public void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults)
            {
                // The cast throws InvalidCastException if instance is some other RealmObjectBase,
                // so this helper serves only Atc objects.
                var atc = (Atc)instance;
                // Each line reads the private field rather than the property, because once managed
                // the getter reads from storage instead of the value held before adding. With
                // skipDefaults true a null field is skipped: if _atcid is null, AtcId is not
                // written and storage keeps whatever it already holds. With skipDefaults false
                // every field is written, nulls included.
                if (!skipDefaults || atc._atcid != null)
                    atc.AtcId = atc._atcid;
                if (!skipDefaults || atc._atctoa != null)
                    atc.Atctoa = atc._atctoa;
                if (!skipDefaults || atc._atcrule != null)
                    atc.AtcRule = atc._atcrule;
                if (!skipDefaults || atc._atctype != null)
                    atc.AtcType = atc._atctype;
                if (!skipDefaults || atc._atcnum != null)
                    atc.AtcNum = atc._atcnum;
                if (!skipDefaults || atc._atcwake != null)
                    atc.AtcWake = atc._atcwake;
                if (!skipDefaults || atc._atcequi != null)
                    atc.AtcEqui = atc._atcequi;
                if (!skipDefaults || atc._atcssr != null)
                    atc.AtcSsr = atc._atcssr;
                if (!skipDefaults || atc._atcdep != null)
                    atc.AtcDep = atc._atcdep;
                if (!skipDefaults || atc._atctime != null)
                    atc.AtcTime = atc._atctime;
                if (!skipDefaults || atc._atcspeed != null)
                    atc.AtcSpeed = atc._atcspeed;
                if (!skipDefaults || atc._atcfl != null)
                    atc.AtcFl = atc._atcfl;
                if (!skipDefaults || atc._atcroute != null)
                    atc.AtcRoute = atc._atcroute;
                if (!skipDefaults || atc._atcdest != null)
                    atc.AtcDest = atc._atcdest;
                if (!skipDefaults || atc._atceet != null)
                    atc.AtcEet = atc._atceet;
                if (!skipDefaults || atc._atcalt1 != null)
                    atc.AtcAlt1 = atc._atcalt1;
                if (!skipDefaults || atc._atcalt2 != null)
                    atc.AtcAlt2 = atc._atcalt2;
                if (!skipDefaults || atc._atcinfo != null)
                    atc.AtcInfo = atc._atcinfo;
                if (!skipDefaults || atc._atcendu != null)
                    atc.AtcEndu = atc._atcendu;
                if (!skipDefaults || atc._atcpers != null)
                    atc.AtcPers = atc._atcpers;
                if (!skipDefaults || atc._atcradi != null)
                    atc.AtcRadi = atc._atcradi;
                if (!skipDefaults || atc._atcsurv != null)
                    atc.AtcSurv = atc._atcsurv;
                if (!skipDefaults || atc._atcjack != null)
                    atc.AtcJack = atc._atcjack;
                if (!skipDefaults || atc._atcding != null)
                    atc.AtcDing = atc._atcding;
                if (!skipDefaults || atc._atccap != null)
                    atc.AtcCap = atc._atccap;
                if (!skipDefaults || atc._atccover != null)
                    atc.AtcCover = atc._atccover;
                if (!skipDefaults || atc._atccolo != null)
                    atc.AtcColo = atc._atccolo;
                if (!skipDefaults || atc._atcacco != null)
                    atc.AtcAcco = atc._atcacco;
                if (!skipDefaults || atc._atcrem != null)
                    atc.AtcRem = atc._atcrem;
                if (!skipDefaults || atc._atcpic != null)
                    atc.Atcpic = atc._atcpic;
                // A persisted property added to the class also needs a line here; one left out is
                // never copied from its field into storage when the object is added.
                if (!skipDefaults || atc._atcctot != null)
                    atc.AtcCtot = atc._atcctot;
                // For the integer the skipped default is 0 instead of null: with skipDefaults
                // true, a _flightid of 0 leaves FlightId unwritten, while 7 is written.
                if (!skipDefaults || atc._flightid != 0)
                    atc.FlightId = atc._flightid;
                // CreatedDate has no skip test and is written on every call, so an Atc added
                // without a creation time stores default(DateTimeOffset) even when skipDefaults is
                // true.
                atc.CreatedDate = atc._createddate;
            }

            /// <summary>
            /// Every Atc reports no primary key: value is set to null and the method returns false
            /// for any instance, without reading it.
            /// </summary>
            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                value = null;
                return false;
            }

            /// <summary>
            /// Empty constructor kept by Preserve so the helper can still be constructed when
            /// nothing references the constructor directly.
            /// </summary>
            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
