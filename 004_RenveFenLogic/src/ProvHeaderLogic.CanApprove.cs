using DevExpress.Spreadsheet;
using DevExpress.Utils.Svg;
using MoreLinq;
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Objects;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Utilities;
using CalcType = RenveFen.Data.CalcType;
using Lock = RenveFen.Data.Lock;
using TaxPeriod = RenveFen.Data.TaxPeriod;
using Group = RenveFen.Framework.Model.Entities.Group;
using Entities = RenveFen.Framework.Model.Entities;
using Company = RenveFen.Data.Company;
using System.Web.UI;
using System.Security.Policy;

namespace RenveFen.Logic {
    ///
    /// This class contains business rules related to Provision Headers.
    /// The methods in this class can only perform actions that are
    /// allowed based on the User's role membership.
    ///

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "<Pending>")]
    public static partial class ProvHeaderLogic {
        private static Tracer.Serilog.Adapters.LoggerAdapter Logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ProvHeaderLogic));

        #region Static Methods

        #region Business Rules
        /// <summary>
        /// Returns a flag set describing which input still blocks the move to
        /// TargetCalculationStateName. An empty mask means nothing is missing, or the state check
        /// did not pass.
        /// </summary>
        public static async Task<CalculationApproval> CanApprove(IRenveFenDbContext db, int provHeaderID, string TargetCalculationStateName, LockInfo lockInfo) {
            var approvalMask = default(CalculationApproval);
            var provHeader = await DatabaseSelector.SelectProvHeader(db, provHeaderID);
            var header = db.ProvHeader.Include(x => x.CalculationState).Single(ch => ch.ProvHeaderID == provHeaderID);

            // Missing input is only looked for when CheckState returns a positive value; any other
            // result skips every check and returns the empty mask.
            if (LogLogic.CheckState(TargetCalculationStateName, header.CalculationState.StateName, true) > 0) {
                var calGroups = FetchHelper.SelectCalculationGroupsProvCTCByHeader(db, provHeaderID);
                var calItems = FetchHelper.SelectCalculationItemsProvCTCByHeader(db, provHeaderID);
                var cc = FetchHelper.SelectProvEstimationTypesForProvHeader(db, provHeaderID);
                // Only estimation types that use both accrual and estimate are checked for
                // user-entered lines.
                var pets = cc.Where(et => et.UseAccrual && et.UseEstimate).ToList();

                var modes = DatabaseSelector.SelectProvCTCLineModesForProvHeader(db, provHeaderID);
                //
                // Determine workbook to analyze
                //
                var container = await db.WorkbookCache.GetOrAddWorkbook("PH", provHeaderID);

                //
                // iRows is the collection of used rows in the Mapping Worksheet
                //
                var hiddenWorksheet = container.RenderedWorkbook.GetHiddenMappingWorksheet();
                var iRows = hiddenWorksheet.GetUsedRows();
                var mappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "PH", provHeaderID);

                //
                // Iterate through all groups to see if any are blank.
                //
                foreach (var group in calGroups) {
                    //
                    // Skip the groups in the ppPR worksheet
                    //
                    if (group.GroupCode == "CTC_Q" || group.GroupCode == "CTC_R") {
                        continue;
                    }
                    else if (group.AllowEdit) {
                        foreach (var et in pets) {
                            // A line mode whose CreatedByUserID is 0 is treated as never filled in
                            // by a user.
                            if (modes.FilterItemByTypeAndCalculationGroup(et.ProvEstimationTypeID, group.CalculationGroupID).CreatedByUserID == 0) {
                                //
                                // sufficient for any missing values in PPRT_A
                                //
                                approvalMask |= CalculationApproval.Files_Are_Required;
                                // The first blank found ends the whole check, so the mapping flags
                                // below are not added to a Files_Are_Required result.
                                return approvalMask;
                            }
                        }
                        //
                        // no need to check rows
                        //
                        continue;
                    }

                    // Items are walked in Sequence order, and the group exemptions below are
                    // matched on Sequence, not on list position.
                    var sortedItems = calItems.FilterByGroup(group.CalculationGroupID).OrderBy(ci => ci.Sequence).ToList();
                    foreach (var ci in sortedItems) {
                        //
                        // PPRT_T exempts Row 2 because it's against RTC's collection
                        //
                        if (group.GroupCode == "CTC_T" && ci.Sequence == 2) {
                            continue;
                        }
                        //
                        // PPRT_P Row 4 and up are exempt because new types
                        // are added automatically.  Rows 5 and up have
                        // 0 data because it's client-variable.
                        //
                        else if (group.GroupCode == "CTC_P" && ci.Sequence >= 4) {
                            continue;
                        }
                        //
                        // PPRT_V Row 2 exempted because zero data,
                        // could be some invisible rows beyond 2.
                        //
                        else if (group.GroupCode == "CTC_V" && ci.Sequence == 2) {
                            continue;
                        }
                        foreach (var et in pets) {
                            if (modes.FilterItemByTypeAndCalculationItem(et.ProvEstimationTypeID, ci.CalculationItemID).CreatedByUserID == 0) {
                                //
                                // We've found a blank somewhere - exit with that flag value.
                                //
                                approvalMask |= CalculationApproval.Files_Are_Required;
                                // Same early exit as for editable groups; the result carries only
                                // Files_Are_Required.
                                return approvalMask;
                            }
                        }
                    }
                }

                // This loop runs only when no group or item blank was found above.
                foreach (var m in mappings) {
                    //
                    // There may be some mapped cells, and this ppRT value may be blank
                    //
                    var mi = iRows.GetMappingInfo(m.WorksheetRow);

                    //
                    // If additional information is required for the line, the selected value will be true.
                    //
                    if (mi.Item2) {
                        // The prefix before the first ':' picks the flag. With no ':', the whole
                        // ItemType is used. Any other prefix adds no flag.
                        switch (m.ItemType.Split(':')[0]) {
                            case "PH": {
                                // Flags OR together, so several mapped rows can set more than one
                                // kind of required field in the same result.
                                approvalMask |= CalculationApproval.Core_Fields_Are_Required;
                                break;
                            }
                            case "PCTC": {
                                approvalMask |= CalculationApproval.Payment_Fields_Are_Required;
                                break;
                            }
                            case "PRTC":
                            case "PRTCGV": {
                                approvalMask |= CalculationApproval.Non_Payment_Fields_Are_Required;
                                break;
                            }
                        }
                    }
                }
            }
            return approvalMask;
        }
        #endregion

        #endregion
    }
}
