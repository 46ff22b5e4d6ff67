/*
 * Produces read-only views of one calculation: its CT XML, a flag set describing whether it is
 * locked, editable, approved or reviewable for the caller's roles, a company income category list
 * as XML, and a mismatch check for a tax period. The XML methods build their content through other
 * CTCLogic members and return it as a single unformatted string.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Services;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        public static async Task<string> GetCTXML(IRenveFenDbContext db, IServerVersionInfoService serverVersionInfoService, int calcHeaderID, bool showFC, LockInfo lockInfo, string[] roles, bool returnCapexBreakdown) {
            // The two XML parts go under one "u" root in this order, and disabling formatting
            // keeps whitespace out of the returned string.
            var (xml1, xml2) = await CreateCTXML(db, serverVersionInfoService, calcHeaderID, showFC, lockInfo, roles, returnCapexBreakdown);
            return new XmlList("u"){ xml1, xml2 }.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<CalculationEditableState> GetCalculationEditableState(IRenveFenDbContext db, int calcHeaderID, string[] roles) {
            // Single throws if no header has this id.
            var header = db.CalcHeader
                .Include(x => x.Company)
                .Include(x => x.CalculationState)
                .Single(ch => ch.Id == calcHeaderID);
            // True when any group names this header's company as its designated entity.
            var isUserRFCEntity = await db.Group.AnyAsync(x => x.DesignatedEntityCompanyID == header.CompanyId);
            var isReviewable = false;
            // Every role check below can only clear this flag, so a user with several roles gets
            // false if any one rule applies.
            var isEditable = true;
            // "Approved" sets both isLocked and isApproved, while "Locked" and "Audited" set only
            // isLocked.
            var isLocked = new List<string>{ "Approved", "Locked", "Audited" }.Contains(header.CalculationState.StateName);
            var isApproved = new List<string>{ "Approved" }.Contains(header.CalculationState.StateName);
            if (roles.Contains("Preparer") || roles.Contains("Preparer (Capture Only)")) {
                if (header.CalculationState.StateName == "New" || header.CalculationState.StateName == "Needs Adjustments") {
                    isEditable = false;
                }
            }
            if (roles.Contains("Reviewer")) {
                // Example: a Reviewer on a header in "Review Requested" whose company has
                // ReviewerCalculationEditable set ends with isEditable false.
                if (header.Company.ReviewerCalculationEditable && header.CalculationState.StateName == "Review Requested") {
                    isEditable = false;
                }
                // This does not depend on the company's reviewer flag.
                if (header.CalculationState.StateName == "Reviewed") {
                    isReviewable = true;
                }
            }
            if (roles.Contains("Approver") && header.Company.ApproverCalculationEditable && header.CalculationState.StateName == "Approval Requested") {
                isEditable = false;
            }
            return new CalculationEditableState(isLocked, isEditable, isUserRFCEntity, isApproved, isReviewable);
        }

        public static async Task<string> GetCompanyIncomeCategoryListXML(IRenveFenDbContext db, int companyID, int calcHeaderID) {
            return (await CreateCompanyIncomeCategoryListXML(db, companyID, calcHeaderID)).ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<bool> HasMismatch(IRenveFenDbContext db, int taxPeriodId) {
            // Both values are rounded to this many places before comparing, so with 2 places
            // 10.004 and 10.001 both become 10.00 and report no mismatch.
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var groupCodes = new List<string>{"CTC_O", "CTC_P"};
            // Only rows without an income category are loaded, so each group should yield one
            // total row.
            var items = db.CTCItem
                    .Include(x => x.CalculationGroup)
                    .Include(x => x.CalculationItem)
                    .Where(x => x.CalcHeader.TaxPeriodId == taxPeriodId && groupCodes.Contains(x.CalculationGroup.GroupCode) && x.CompanyIncomeCategoryID == null)
                .ToList();
            // Single throws when the period has zero or several CTC_O rows.
            var value1 = Math.Round(items.Single(x => x.CalculationGroup.GroupCode == "CTC_O").CalculationValue, decimalPlaces);
            // Of the CTC_P rows, the one compared is the item with sequence 6, and rows without a
            // calculation item are skipped.
            var value2 = Math.Round(items.Single(x => x.CalculationGroup.GroupCode == "CTC_P" && x.CalculationItem != null && x.CalculationItem.Sequence == 6).CalculationValue, decimalPlaces);
            return value1 != value2;
        }
    }
}
