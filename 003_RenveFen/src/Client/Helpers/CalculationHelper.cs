/*
 * Asks the server whether a group's companies or divisions line up with a tax period or date
 * range, and turns the answer into a message box and a yes/no verdict. Each method posts its
 * arguments under fixed key names to a Calculation endpoint through Utils.ServerPostCall and reads
 * back a mismatch enum. True means the mismatch blocks the caller; false means either no mismatch
 * or one that only earns a warning, shown before returning. XtraMessageBox.Show is modal, so each
 * method returns only after the user closes the box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.Skins;
using DevExpress.XtraEditors;

using RenveFen.Data;
using EnumsNET;
#pragma warning disable CA1416 // Windows specific, only to be used in such projects.
#pragma warning disable CS0618 // Type or member is obsolete.

namespace RenveFen.Client.Helpers
{
    public static class CalculationHelper
    {
        #region Public Methods.

        /// <summary>
        /// Returns true for MemberNotDivision, for MemberNotAccepted and for any value not tested
        /// below. NoMismatch returns false silently, and the other listed cases show an exclamation
        /// box and return false.
        /// </summary>
        public static bool IsDivisionMismatch(int groupID, int taxPeriodID)
        {
            // The key names must match what the CheckDivisionMismatch endpoint reads, and the
            // method goes on only once the call has returned its result.
            DivisionMismatchType result = Utils.ServerPostCall<DivisionMismatchType>("Calculation/CheckDivisionMismatch",
                new Dictionary<string, object>
                {
                    { "GroupID", groupID },
                    { "TaxPeriodID", taxPeriodID }
                });

            if (result == DivisionMismatchType.NoMismatch)
                return false;

            if (result == DivisionMismatchType.MemberNotDivision)
            {
                XtraMessageBox.Show("Some of the companies in this group are not specified\nas divisions", "Mismatch in group data.",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }

            if (result == DivisionMismatchType.MemberNotAccepted)
            {
                XtraMessageBox.Show("Some of the divisions in the group have CTLs that have not\nbeen accepted", "Mismatch in group data.",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }

            // From here the listed cases only warn: each returns false, so the caller carries on
            // after the box is closed.
            if (result == DivisionMismatchType.DivisionEndTooEarly)
            {
                XtraMessageBox.Show("Some of the divisions in this group have final calculations\nthat end before the current tax period.",
                    "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (result == DivisionMismatchType.DivisionPeriodEndMismatch)
            {
                XtraMessageBox.Show("Some of the divisions in this group have been excluded because\nthey have tax period end dates that do not match the end date\nof this tax period.",
					"Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (result == DivisionMismatchType.MemberPeriodEndMismatch)
            {
                // This text joins the DivisionEndTooEarly-style warning about non-matching end
                // dates with the DivisionPeriodEndMismatch text about excluded divisions.
                XtraMessageBox.Show("Some of the divisions in this group have tax period end dates\nthat do not match the end date of this tax period.\n\nSome of the divisions in this group have been excluded because\nthey have tax period end dates that do not match the end date\nof this tax period.",
                    "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // No associated calcs.
            XtraMessageBox.Show("None of the divisions in this group have any calculations within this period.",
                "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Reached by every result not matched above, so any other enum value is treated as
            // blocking and shown with the Hand icon.
            return true;
        }

        /// <summary>
        /// Same pattern as IsDivisionMismatch, against a date range instead of a tax period ID:
        /// only the fallthrough case returns true, and every listed mismatch just warns.
        /// </summary>
        public static bool IsGroupMismatch(int groupID, DateTime startDate, DateTime endDate)
        {
            // StartDate and EndDate go to the server as DateTime values; the comparison with each
            // company's first and final calculations happens there.
            GroupMismatchType result = Utils.ServerPostCall<GroupMismatchType>("Calculation/CheckGroupMismatch",
                new Dictionary<string, object>
                {
                    { "GroupID", groupID },
                    { "StartDate", startDate },
                    { "EndDate", endDate }
                });
            if (result == GroupMismatchType.NoMismatch)
                return false;

            // CalcStartTooLate, CalcEndTooEarly and PeriodMismatch are all non-blocking and return
            // false once the box is dismissed.
            if (result == GroupMismatchType.CalcStartTooLate)
            {
                XtraMessageBox.Show("Some of the companies in this group have first calculations\nthat begin after the start of this period.",
                    "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (result == GroupMismatchType.CalcEndTooEarly)
            {
                XtraMessageBox.Show("Some of the companies in this group have final calculations\nthat end before the end of this period.",
                    "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (result == GroupMismatchType.PeriodMismatch)
            {
                XtraMessageBox.Show("Some of the companies in this group have initial or final calculations\nthat do not match the start and end dates of this period.",
                    "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // No associated calcs.
            XtraMessageBox.Show("None of the companies in this group have any calculations within this period.",
                "Mismatch in group data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            // Any value not tested above ends here with a blocking true.
            return true;
        }

        #endregion Public Methods.
    }
}
