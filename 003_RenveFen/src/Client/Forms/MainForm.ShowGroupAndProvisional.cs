/*
 * Opens calculation views in the main form as documents, for groups over a date range or for a
 * provisional header. Each group method settles on a group id, either directly or through a
 * GroupSelector dialog, then asks for dates with GroupDatesSelector and, except for CBC, rejects
 * the range when CalculationHelper.IsGroupMismatch returns true. A key dictionary of window type,
 * group id and the two dates is handed to BringWindowToFront, and a new control is built only when
 * that call returns false. A built control is initialised, may veto itself through CanShow, and is
 * then passed to AddDocument with the newGroup flag. The provisional methods key on the header id
 * alone and can send a navigation refresh afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs.Calculations.Group;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities;

namespace RenveFen.Client.Forms
{
    public partial class MainForm
    {
        /// <summary>
        /// Opens the DDT view for a group. With exactly one group in the list it is used without a
        /// picker; with zero or several, the picker is shown. A null list throws at groups.Count.
        /// Every path returns without effect on a cancelled dialog, a mismatch or a failed CanShow.
        /// </summary>
        public void ShowGroupDDT(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            // Stays null when the picker is cancelled, and the null check below then ends the
            // method silently.
            int? groupID = null;
            if (groups.Count == 1)
            {
                groupID = groups[0].ID;
            }
            else
            {
                // Scoped to the company and to endDate as period date; with a single group,
                // companyID is never used.
                GroupSelector groupSelector = new GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    PeriodDate = endDate
                };
                if (groupSelector.ShowDialog(this) == DialogResult.OK)
                {
                    groupID = groupSelector.SelectedGroup.ID;
                }
            }

            // The date dialog is still shown for a single group, so the caller's dates are only
            // defaults the user can change.
            if (groupID != null)
            {
                GroupDatesSelector groupDatesSelector = new GroupDatesSelector
                {
                    StartDate = startDate,
                    EndDate = endDate
                };
                if (groupDatesSelector.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Checked against the dates from the dialog, not the caller's arguments, since the
                // user may have edited them.
                if (CalculationHelper.IsGroupMismatch(groupID.Value, groupDatesSelector.StartDate, groupDatesSelector.EndDate))
                {
                    return;
                }

                // Dates are formatted without a time part, so 3 March 09:00 and 3 March 17:00 give
                // the same key text; the "/" in the format is the culture's date separator.
                Dictionary<string, string> keys = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "GroupDDT" },
                    {"GroupID",groupID.Value.ToString() },
                    {"StartDate",groupDatesSelector.StartDate.ToString("yyyy/MM/dd")},
                    {"EndDate",groupDatesSelector.EndDate.ToString("yyyy/MM/dd")}
                };
                // The keys and newGroup go to BringWindowToFront; only a false result leads to
                // building a control here.
                if (!BringWindowToFront(keys, newGroup))
                {
                    UserControls.Calculations.Standard.GroupDDTControl ddtControl = new UserControls.Calculations.Standard.GroupDDTControl()
                    {
                        CurrentLockID = lockID,
                        CurrentGroupID = groupID.Value,
                        StartDate = groupDatesSelector.StartDate,
                        EndDate = groupDatesSelector.EndDate
                    };
                    // Initialise runs before CanShow, so the check sees the control after its
                    // dates, group and lock id are set.
                    ddtControl.Initialise();
                    if (!ddtControl.CanShow(this))
                    {
                        return;
                    }

                    // Reached only when CanShow allowed it; an uninitialised or refused control is
                    // never added.
                    AddDocument(ddtControl, newGroup);
                }
            }
        }

        /// <summary>
        /// Same flow as ShowGroupDDT, differing only in the "GroupDISBS" window type and the
        /// GroupDISBSControl it builds.
        /// </summary>
        public void ShowGroupDISBS(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            int? groupID = null;
            if (groups.Count == 1)
            {
                groupID = groups[0].ID;
            }
            else
            {
                GroupSelector groupSelector = new GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    PeriodDate = endDate
                };
                if (groupSelector.ShowDialog(this) == DialogResult.OK)
                {
                    groupID = groupSelector.SelectedGroup.ID;
                }
            }

            if (groupID != null)
            {
                GroupDatesSelector groupDatesSelector = new GroupDatesSelector
                {
                    StartDate = startDate,
                    EndDate = endDate
                };
                if (groupDatesSelector.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                if (CalculationHelper.IsGroupMismatch(groupID.Value, groupDatesSelector.StartDate, groupDatesSelector.EndDate))
                {
                    return;
                }

                Dictionary<string, string> keys = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "GroupDISBS" },
                    {"GroupID",groupID.Value.ToString() },
                    {"StartDate",groupDatesSelector.StartDate.ToString("yyyy/MM/dd")},
                    {"EndDate",groupDatesSelector.EndDate.ToString("yyyy/MM/dd")}
                };
                if (!BringWindowToFront(keys, newGroup))
                {
                    UserControls.Calculations.Standard.GroupDISBSControl disbsControl = new UserControls.Calculations.Standard.GroupDISBSControl()
                    {
                        CurrentLockID = lockID,
                        CurrentGroupID = groupID.Value,
                        StartDate = groupDatesSelector.StartDate,
                        EndDate = groupDatesSelector.EndDate
                    };
                    disbsControl.Initialise();
                    if (!disbsControl.CanShow(this))
                    {
                        return;
                    }

                    AddDocument(disbsControl, newGroup);
                }
            }
        }

        /// <summary>
        /// Same flow as ShowGroupDDT, differing only in the "GroupCTL" window type and the
        /// GroupCTLControl it builds.
        /// </summary>
        public void ShowGroupCTL(int companyID, List<Group> groups, DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            int? groupID = null;
            if (groups.Count == 1)
            {
                groupID = groups[0].ID;
            }
            else
            {
                GroupSelector groupSelector = new GroupSelector(true)
                {
                    CurrentCompanyID = companyID,
                    PeriodDate = endDate
                };
                if (groupSelector.ShowDialog(this) == DialogResult.OK)
                {
                    groupID = groupSelector.SelectedGroup.ID;
                }
            }

            if (groupID != null)
            {
                GroupDatesSelector groupDatesSelector = new GroupDatesSelector
                {
                    StartDate = startDate,
                    EndDate = endDate
                };
                if (groupDatesSelector.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                if (CalculationHelper.IsGroupMismatch(groupID.Value, groupDatesSelector.StartDate, groupDatesSelector.EndDate))
                {
                    return;
                }

                Dictionary<string, string> keys = new Dictionary<string, string>
                {
                    { "RequestedWindowType", "GroupCTL" },
                    {"GroupID",groupID.Value.ToString() },
                    {"StartDate",groupDatesSelector.StartDate.ToString("yyyy/MM/dd")},
                    {"EndDate",groupDatesSelector.EndDate.ToString("yyyy/MM/dd")}
                };
                if (!BringWindowToFront(keys, newGroup))
                {
                    UserControls.Calculations.Standard.GroupCTLControl ctlControl = new UserControls.Calculations.Standard.GroupCTLControl()
                    {
                        CurrentLockID = lockID,
                        CurrentGroupID = groupID.Value,
                        StartDate = groupDatesSelector.StartDate,
                        EndDate = groupDatesSelector.EndDate
                    };
                    ctlControl.Initialise();
                    if (!ctlControl.CanShow(this))
                    {
                        return;
                    }

                    AddDocument(ctlControl, newGroup);
                }
            }
        }

        /// <summary>
        /// Takes a group id directly, so no picker is shown and companyID is not needed. Unlike the
        /// other group methods it does not call IsGroupMismatch.
        /// </summary>
        public void ShowGroupCBC(int groupID, DateTime startDate, DateTime endDate, Guid lockID, bool newGroup = false)
        {
            GroupDatesSelector groupDatesSelector = new GroupDatesSelector
            {
                StartDate = startDate,
                EndDate = endDate
            };
            if (groupDatesSelector.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Dictionary<string, string> keys = new Dictionary<string, string>
            {
                { "RequestedWindowType", "GroupCBC" },
                {"GroupID",groupID.ToString() },
                {"StartDate",groupDatesSelector.StartDate.ToString("yyyy/MM/dd")},
                {"EndDate",groupDatesSelector.EndDate.ToString("yyyy/MM/dd")}
            };
            if (!BringWindowToFront(keys, newGroup))
            {
                // This control receives its dates through CurrentStartDate and CurrentEndDate
                // rather than StartDate and EndDate.
                UserControls.Calculations.Standard.GroupCBCControl cbcControl = new UserControls.Calculations.Standard.GroupCBCControl()
                {
                    CurrentLockID = lockID,
                    CurrentGroupID = groupID,
                    CurrentStartDate = groupDatesSelector.StartDate,
                    CurrentEndDate = groupDatesSelector.EndDate
                };
                cbcControl.Initialise();
                if (!cbcControl.CanShow(this))
                {
                    return;
                }

                AddDocument(cbcControl, newGroup);
            }
        }

        /// <summary>
        /// Forwards with item 0 and an empty qualifier, which leaves the navigation step in the
        /// full overload switched off.
        /// </summary>
        public void ShowProvHeader(int companyID, int provHeaderID, bool newGroup = false)
        {
            ShowProvHeader(companyID, provHeaderID, 0, string.Empty, newGroup);
        }

        /// <summary>
        /// Keys hold only the window type and header id, so one summary per header is matched
        /// whatever the company argument.
        /// </summary>
        public void ShowProvHeader(int companyID, int provHeaderID, long itemID, string qualifier, bool newGroup = false)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>
            {
                { "RequestedWindowType", "ProvSummary" },
                {"ProvHeaderID",provHeaderID.ToString() }
            };
            if (!BringWindowToFront(keys, newGroup))
            {
                UserControls.Calculations.Provisional.SummaryControl summaryControl = new UserControls.Calculations.Provisional.SummaryControl
                {
                    CurrentCompanyID = companyID,
                    CurrentProvHeaderID = provHeaderID
                };
                summaryControl.Initialise();
                AddDocument(summaryControl, newGroup);
            }

            // if required, navigate to item/qualifier on summary
            if (itemID != 0 || !string.IsNullOrEmpty(qualifier))
            {
                // Sent whether the summary was just added or already existed, and after
                // AddDocument, so a new summary is already in place when the refresh is raised. A
                // qualifier alone, with item 0, is enough to trigger it.
                Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowProvHeader))
                {
                    "PH-NAVIGATE",
                    {"ProvHeaderID",provHeaderID.ToString() },
                    {"ItemID",itemID.ToString() },
                    {"Qualifier",qualifier}
                });
            }
        }

        /// <summary>
        /// Returns early for -1 before forwarding with item 0, which leaves navigation off.
        /// </summary>
        public void ShowProvCTC(int companyID, int provHeaderID, bool newGroup = false)
        {
            // -1 is a sentinel meaning no header, so nothing is opened.
            if (provHeaderID == -1)
            {
                return;
            }
            ShowProvCTC(companyID, provHeaderID, 0, newGroup);
        }

        /// <summary>
        /// Unlike ShowProvHeader, this has no qualifier and, unlike the summary path, it returns
        /// early on a -1 header id.
        /// </summary>
        public void ShowProvCTC(int companyID, int provHeaderID, long itemID, bool newGroup = false)
        {
            if (provHeaderID == -1)
            {
                return;
            }
            Dictionary<string, string> keys = new Dictionary<string, string>
            {
                { "RequestedWindowType", "ProvCTC" },
                {"ProvHeaderID",provHeaderID.ToString() }
            };
            if (!BringWindowToFront(keys, newGroup))
            {
                UserControls.Calculations.Provisional.CTCControl ctcControl = new UserControls.Calculations.Provisional.CTCControl
                {
                    CurrentCompanyID = companyID,
                    CurrentProvHeaderID = provHeaderID
                };
                ctcControl.Initialise();
                AddDocument(ctcControl, newGroup);
            }

            // if required, navigate to item on calculation
            if (itemID != 0)
            {
                Program.DoRefresh(new RefreshData(nameof(MainForm) + "-" + nameof(ShowProvCTC))
                {
                    "PCTC-NAVIGATE",
                    {"ProvHeaderID",provHeaderID.ToString() },
                    {"ItemID",itemID.ToString()}
                });
            }
        }

        /// <summary>
        /// Forwards to the longer overload with item 0 and an empty qualifier, the same defaults
        /// that ShowProvHeader uses.
        /// </summary>
        public void ShowProvRTC(int companyID, int provHeaderID, bool newGroup = false)
        {
            ShowProvRTC(companyID, provHeaderID, 0, string.Empty, newGroup);
        }
    }
}
