/*
 * Holds one status row as nine settable fields and gives it value equality. Equals compares all
 * nine fields and GetHashCode combines the same nine, so two instances read from the same row
 * count as one in List.Contains, a HashSet or a Dictionary key. Because every field stays
 * settable, an instance changed while it sits in a hashed collection is no longer found there.
 * System is imported for HashCode.
 */
using System;

namespace SQLTables
{
    /// <summary>
    /// A purchase status: the text reps see, the internal text, its abbreviation, notes and the
    /// colours it is shown in. Flags are 0 or 1.
    /// </summary>
    public class StatusType
    {
        #region Private Members

        private string _RepStatus = string.Empty;
        private string _InternalStatus = string.Empty;
        private string _Abbrev = string.Empty;
        private string _StatusNotes = string.Empty;
        private string _Foreground = string.Empty;
        private string _Background = string.Empty;
        /// <summary>
        /// The three flags are plain ints compared numerically, so a flag of 1 and a flag of 2 make
        /// two statuses differ.
        /// </summary>
        private int _Active = 0;
        private int _UserDeletable = 0;
        private int _UserModifiable = 0;

        #endregion

        #region Public Properties

        public string RepStatus
        {
            get { return _RepStatus; }
            set { _RepStatus = value; }
        }

        public string InternalStatus
        {
            get { return _InternalStatus; }
            set { _InternalStatus = value; }
        }

        public string Abbrev
        {
            get { return _Abbrev; }
            set { _Abbrev = value; }
        }

        public string StatusNotes
        {
            get { return _StatusNotes; }
            set { _StatusNotes = value; }
        }

        public string Foreground
        {
            get { return _Foreground; }
            set { _Foreground = value; }
        }

        public string Background
        {
            get { return _Background; }
            set { _Background = value; }
        }

        public int Active
        {
            get { return _Active; }
            set { _Active = value; }
        }

        public int UserDeletable
        {
            get { return _UserDeletable; }
            set { _UserDeletable = value; }
        }

        public int UserModifiable
        {
            get { return _UserModifiable; }
            set { _UserModifiable = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Two status types are equal when every stored field is equal, so a row read twice is
        /// found by List.Contains.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast gives null both for a null argument and for an object of another type,
            // so either case returns false instead of throwing.
            StatusType other = obj as StatusType;
            if (other == null) return false;

            // String fields use ordinal, case-sensitive ==, so "Open" and "open" make two
            // different statuses.
            return RepStatus == other.RepStatus
                && InternalStatus == other.InternalStatus
                && Abbrev == other.Abbrev
                && StatusNotes == other.StatusNotes
                && Foreground == other.Foreground
                && Background == other.Background
                && Active == other.Active
                && UserDeletable == other.UserDeletable
                && UserModifiable == other.UserModifiable;
        }

        public override int GetHashCode()
        {
            // HashCode.Combine takes at most eight values, so the six strings are combined first
            // and that result is combined with the three flags. Hash values differ between process
            // runs, so they must not be stored.
            return HashCode.Combine(HashCode.Combine(RepStatus, InternalStatus, Abbrev, StatusNotes, Foreground, Background),
                Active, UserDeletable, UserModifiable);
        }

        #endregion
    }
}
