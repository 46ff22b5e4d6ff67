/*
 * Asks the server whether a group's divisions or companies fit a tax period or date range and
 * turns the answer into a single go or stop flag for the caller. Both methods post their
 * arguments, switch on the returned enum and show a modal message box for any value other than
 * NONE. A return of true means the caller should stop; warnings are shown but return false, so
 * work continues. Any enum value not named in a switch falls to the default case, which is treated
 * as a stop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Data;

namespace RenveFen.Helpers
{
    public static class CalculationHelper
    {
        /// <summary>
        /// Returns true only for CompanyNotDivisionData, NotAWorkbook or an unlisted value; NONE
        /// returns false silently, and the remaining named cases warn and return false.
        /// </summary>
        public static bool IsDivisionMismatch(int groupID, int taxPeriodID)
        {
            try
            {
                // The dictionary keys are the parameter names sent with the post.
                Dictionary<string, object> parms = new Dictionary<string, object>();
                parms.Add("GroupID", groupID);
                parms.Add("TaxPeriodID", taxPeriodID);
                DivisionMismatchType retVal = Utils.ServerPostCall<DivisionMismatchType>("Calculation/CheckDivisionMismatch", parms);
                // The message box blocks until the user closes it, so the result is returned only
                // after the message has been acknowledged.
                switch (retVal)
                {
                    case DivisionMismatchType.NONE:
                        return false;

                    case DivisionMismatchType.CompanyNotDivisionData:
                        // Error
                        XtraMessageBox.Show("Some of the companies in this group are not specified\nas divisions", "Mismatch in group data.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;

                    case DivisionMismatchType.NotAWorkbook:
                        // Error
                        XtraMessageBox.Show("Some of the divisions in the group have ITLs that have not\nbeen accepted", "Mismatch in group data.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return true;

                    // The cases from here to the default show warning-level dialogs and let the
                    // caller carry on.
                    case DivisionMismatchType.FinalOutOfRange:
                        // Warning
                        XtraMessageBox.Show("Some of the divisions in this group have final calculations\nthat end before the current tax period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;

                    case DivisionMismatchType.TaxPeriodNotMatching:
                        // Warning
                        XtraMessageBox.Show("Some of the divisions in this group have been excluded because\nthey have tax period end dates that do not match the end date\nof this tax period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;

                    case DivisionMismatchType.InitialFinalOutOfRange:
                        // Warning
                        XtraMessageBox.Show("Some of the divisions in this group have tax period end dates\nthat do not match the end date of this tax period.\n\nSome of the divisions in this group have been excluded because\nthey have tax period end dates that do not match the end date\nof this tax period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;

                    // Any value not listed above, including one added to the enum later, is shown
                    // with a stop icon and blocks the caller.
                    default:
                        // Error
                        XtraMessageBox.Show("None of the divisions in this group have any calculations within this period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return true;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as IsDivisionMismatch, but checks the group's first and final calculation
        /// dates against startDate and endDate; only the default case returns true.
        /// </summary>
        public static bool IsGroupMismatch(int groupID, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Check to see if the group has good initial/final dates
                Dictionary<string, object> parms = new Dictionary<string, object>();
                parms.Add("GroupID", groupID);
                parms.Add("StartDate", startDate);
                parms.Add("EndDate", endDate);
                // The server result is used only in the switch below; nothing else about it is
                // kept.
                GroupMismatchType retVal = Utils.ServerPostCall<GroupMismatchType>("Calculation/CheckGroupMismatch", parms);
                switch (retVal)
                {
                    case GroupMismatchType.NONE:
                        // NO ERROR - RETURN FALSE
                        return false;
                    case GroupMismatchType.FirstOutOfRange:
                        // Warning
                        XtraMessageBox.Show("Some of the companies in this group have first calculations\nthat begin after the start of this period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false; // THIS IS A WARNING, NOT A HARD STOP
                    case GroupMismatchType.FinalOutOfRange:
                        // Warning
                        XtraMessageBox.Show("Some of the companies in this group have final calculations\nthat end before the end of this period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false; // THIS IS A WARNING, NOT A HARD STOP
                    // Covers a group with both problems at once and shows one combined warning
                    // instead of two.
                    case GroupMismatchType.InitialFinalOutOfRange:
                        XtraMessageBox.Show("Some of the companies in this group have initial or final calculations\nthat do not match the start and end dates of this period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false; // THIS IS A WARNING, NOT A HARD STOP
                    default:
                        // Error
                        XtraMessageBox.Show("None of the companies in this group have any calculations within this period.", "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return true;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
