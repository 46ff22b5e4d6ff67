/*
 * Holds approval state as a plain container: three CalculationApproval values, four boolean flags
 * and a list of control names, each exposed through a property over a private field. Nothing is
 * checked or derived, so any agreement between the flags and the statuses is left to the code that
 * fills the object.
 */
using System.Collections.Generic;

namespace RenveFen.Data
{
    public class CalculationApprovalDto
    {
        private CalculationApproval approvalDDTStatus;
        public CalculationApproval ApprovalDDTStatus
        {
            get { return approvalDDTStatus; }
            set { approvalDDTStatus = value; }
        }

        private CalculationApproval approvalDISBSStatus;
        public CalculationApproval ApprovalDISBSStatus
        {
            get { return approvalDISBSStatus; }
            set { approvalDISBSStatus = value; }
        }

        /// <summary>
        /// ApprovalCombinedStatus is not computed from the other two statuses, so it must be set on
        /// its own.
        /// </summary>
        private CalculationApproval approvalCombinedStatus;
        public CalculationApproval ApprovalCombinedStatus
        {
            get { return approvalCombinedStatus; }
            set { approvalCombinedStatus = value; }
        }

        private bool isMismatch;
        public bool IsMismatch
        {
            get { return isMismatch; }
            set { isMismatch = value; }
        }

        private bool isDISBSmappingRequired;
        public bool IsDISBSmappingRequired
        {
            get { return isDISBSmappingRequired; }
            set { isDISBSmappingRequired = value; }
        }

        private bool isDDTmappingRequired;
        public bool IsDDTmappingRequired
        {
            get { return isDDTmappingRequired; }
            set { isDDTmappingRequired = value; }
        }

        private bool isDTCNotAccepted;
        public bool IsDTCNotAccepted
        {
            get { return isDTCNotAccepted; }
            set { isDTCNotAccepted = value; }
        }

        /// <summary>
        /// This field starts null because no initializer creates the list, so readers must check
        /// for null before enumerating. The setter stores the caller's list reference, so later
        /// changes to that list show through here.
        /// </summary>
        private List<string> controlNames;
        public List<string> ControlNames
        {
            get { return controlNames; }
            set { controlNames = value; }
        }
    }
}
