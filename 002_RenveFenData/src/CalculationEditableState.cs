/*
 * Holds five flags, set once in the constructor and read-only afterwards, describing whether a
 * calculation is locked and whether the user is a reviewer, plus one combined data-lock flag.
 */
namespace RenveFen.Data
{
    public class CalculationEditableState
    {
        readonly bool _lockedByState;
        readonly bool _lockedBySecurity;
        readonly bool _isReviewer;
        readonly bool _lockedAsDesignatedEntity;
        readonly bool _lockedByApprovedState;

        /// <summary>
        /// The reviewer flag is the last parameter but not the last field, so positional callers
        /// must pass it fifth.
        /// </summary>
        public CalculationEditableState(bool lockedByState, bool lockedBySecurity, bool lockedAsDesignatedEntity, bool lockedByApprovedState, bool isReviewer)
        {
            _lockedByState = lockedByState;
            _lockedBySecurity = lockedBySecurity;
            _lockedAsDesignatedEntity = lockedAsDesignatedEntity;
            _lockedByApprovedState = lockedByApprovedState;
            _isReviewer = isReviewer;
        }

        public bool LockedByState { get { return _lockedByState; } }
        public bool LockedBySecurity { get { return _lockedBySecurity; } }
        public bool Reviewer { get { return _isReviewer; } }
        public bool LockedAsDesignatedEntity { get { return _lockedAsDesignatedEntity; } }
        public bool LockedByApprovedState { get { return _lockedByApprovedState; } }
        /// <summary>
        /// True if either the state lock or the security lock is set; the designated-entity and
        /// approved-state locks do not count here.
        /// </summary>
        public bool CalculationDataLocked { get { return LockedByState || LockedBySecurity; } }
    }
}
