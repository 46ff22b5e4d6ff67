using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using IncomeCategory = RenveFen.Framework.Model.Entities.IncomeCategory;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region Available Methods

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        /// <summary>
        /// Returns a boolean indicating if royalty tables are valid for a given date
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="date">The evaluation date</param>
        /// <returns>true or false</returns>
        internal static async Task<bool> IsRoyaltyValid(IRenveFenDbContext db, DateTime? date)
        {
            return await Task.Run(() =>
            {
                // A missing date means the current local time, so callers can pass null to ask
                // about today.
                if (!date.HasValue) date = DateTime.Now;

                var ttArr = db.TaxTables.ToArray();
                // Every tax table is loaded into memory first, so the current-date filter runs on
                // the full set rather than in the database.
                var ttFiltered = EnumerableFilter.FilterByCurrent(ttArr, date.Value);
                // The non-short-circuit | evaluates both sides, so the answer is true when at
                // least one tax table is current on the date, or when there are no tax tables at
                // all.
                return ttFiltered.Any() | ttArr.Length == 0;
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        public static async Task<bool> IsRoyaltyCurrentlyAvailable(IRenveFenDbContext db)
        {
            return await Task.Run(() =>
            {
                // Task.Run unwraps the inner Task<bool>, so the caller gets the validity result
                // itself rather than a nested task.
                return IsRoyaltyValid(db, null);
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.SystemRefCodeChecks.cs
        public static async Task<bool> IsDesignatedEntitiesEnabled(IRenveFenDbContext db)
        {
            return await Task.Run(() =>
            {
                var company = db.Company.FirstOrDefault();
                // Only the first company row is consulted. With no company the feature counts as
                // off, and any mode other than Disabled counts as on.
                return company != null && company.DesignatedCalculationMode != DesignatedCalculationMode.Disabled;
            });
        }
#endif

        #region ReferenceType

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddReferenceCodesAndTypes.cs
        public static async Task AddReferenceType(IRenveFenDbContext db, ReferenceType rt, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                CreateHelper.CreateReferenceType(db, rt.Code, rt.Description, rt.Sequence, lockInfo, saveChanges: true);
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateRatesAndReferenceType.cs
        public static async Task UpdateReferenceType(IRenveFenDbContext db, ReferenceType rt, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var existingRt = db.ReferenceType.SingleOrDefault(rf => rf.ReferenceTypeID == rt.ReferenceTypeID);
                existingRt.Code = rt.Code;
                existingRt.Description = rt.Description;
                existingRt.Sequence = rt.Sequence;
                // The Created* fields are overwritten on every edit, so they record the last user,
                // time and IP to change the row, not the original creator.
                existingRt.CreatedByUserID = lockInfo.UserID;
                existingRt.CreatedDateTime = DateTime.Now;
                existingRt.CreatedFromIP = lockInfo.RemoteIPAddress;
                // Marking the whole entity Modified makes the update write every mapped column,
                // not only the ones that changed.
                db.Entry(existingRt).State = EntityState.Modified;
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteReferenceCodeAndType.cs
        public static async Task DeleteReferenceType(IRenveFenDbContext db, int referenceTypeID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var rt = db.ReferenceType.SingleOrDefault(r => r.ReferenceTypeID == referenceTypeID);
                db.ReferenceType.Remove(rt);
                // The delete is logged with the entity still in memory. Both the removal and the
                // log call happen before the single SaveChanges.
                LogLogic.LogDelete<ReferenceType>(db.TransactionID, rt.ReferenceTypeID, lockInfo.UserID, rt, null);
                db.SaveChanges();
            });
        }
#endif

        #endregion

        #region IncomeCategory

#if OTHER_VERSION // another copy of this member: ManagerLogic.AddReferenceCodesAndTypes.cs; this one is of another version (CreateHelper.CreateIncomeCategory, IncomeCategory.Code/MineType/... the 005 model lacks)
        public static async Task AddIncomeCategory(IRenveFenDbContext db, IncomeCategory ic, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                CreateHelper.CreateIncomeCategory(db, ic.Code, ic.MineType, ic.MineNumber, ic.Description, ic.ExcelMapping, ic.ExportSequence, ic.IsIsolated, ic.IsNewMine, ic.IsRefined, ic.PermitToOperateTemplateCompany, ic.PublicNation, ic.Sequence, lockInfo, true);
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateCurrencyCategoryEmail.cs
        public static async Task UpdateIncomeCategory(IRenveFenDbContext db, IncomeCategory ic, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var existingIc = db.IncomeCategory.SingleOrDefault(r => r.IncomeCategoryID == ic.IncomeCategoryID);
                existingIc.Code = ic.Code;
                existingIc.MineType = ic.MineType;
                existingIc.MineNumber = ic.MineNumber;
                existingIc.Description = ic.Description;
                existingIc.ExcelMapping = ic.ExcelMapping;
                existingIc.ExportSequence = ic.ExportSequence;
                existingIc.IsIsolated = ic.IsIsolated;
                existingIc.IsNewMine = ic.IsNewMine;
                existingIc.IsRefined = ic.IsRefined;
                existingIc.PermitToOperateTemplateCompany = ic.PermitToOperateTemplateCompany;
                existingIc.PublicNation = ic.PublicNation;
                existingIc.Sequence = ic.Sequence;
                // As with reference types, the Created* fields here end up holding the last
                // editor, time and IP.
                existingIc.CreatedByUserID = lockInfo.UserID;
                existingIc.CreatedDateTime = DateTime.Now;
                existingIc.CreatedFromIP = lockInfo.RemoteIPAddress;
                db.Entry(existingIc).State = EntityState.Modified;
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
        public static async Task DeleteIncomeCategory(IRenveFenDbContext db, int incomeCategoryID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var ic = db.IncomeCategory.SingleOrDefault(r => r.IncomeCategoryID == incomeCategoryID);
                // The deletion is logged before the entity is removed from the context, and both
                // are saved together below.
                LogLogic.LogDelete<IncomeCategory>(db.TransactionID, ic.IncomeCategoryID, lockInfo.UserID, ic, null);
                db.IncomeCategory.Remove(ic);
                db.SaveChanges();
            });
        }
#endif

        public static RenveFen.Framework.Model.Entities.CompanyIncomeCategory AddCompanyIncomeCategoryPassthrough(IRenveFenDbContext db, RenveFen.Data.CompanyIncomeCategory ic, LockInfo lockInfo)
        {
            // Unlike the async variant, this passes saveChanges as true, so the helper does the
            // saving and the created entity is returned to the caller.
            return CreateHelper.CreateCompanyIncomeCategory(db, ic.CompanyID, ic.Code, ic.Description, ic.Sequence, ic.MineType, ic.MineNumber, ic.IsNewMine, ic.IsIsolated, ic.IsRefined, lockInfo, save: true);
        }

#if OTHER_VERSION // another copy of this member: ManagerLogic.CompanyIncomeCategoryEdits.cs; this one calls CreateHelper.CreateCompanyIncomeCategory(saveChanges:) of another version
        public static async Task<int> AddCompanyIncomeCategory(IRenveFenDbContext db, RenveFen.Data.CompanyIncomeCategory ic, LockInfo lockInfo)
        {
            int retVal = 0;

            await Task.Run(() =>
            {
                // The helper is told not to save, so nothing reaches the database here and the
                // caller must call SaveChanges. The returned ID is whatever the new entity holds
                // before that save.
                retVal = CreateHelper.CreateCompanyIncomeCategory(db, ic.CompanyID, ic.Code, ic.Description, ic.Sequence, ic.MineType, ic.MineNumber, ic.IsNewMine, ic.IsIsolated, ic.IsRefined, lockInfo, saveChanges: false).CompanyIncomeCategoryID;
            });

            return retVal;
        }
#endif

        internal static void AddRTCIncomeCategoryPassthrough(IRenveFenDbContext db, int companyIncomeCategoryID, RTCHeader rtc, List<CalculationGroup> rtcCalcGroups, List<CalculationItem> rtcCalcItems, LockInfo lockInfo)
        {
            // Only groups that allow special income get rows. Each such group gets one group-level
            // row with a null calculation item, then one row per item in item sequence order.
            // Every amount starts at zero, and nothing is saved here.
            foreach (var calcGroup in rtcCalcGroups)
            {
                if (calcGroup.AllowSpecialIncome)
                {
                    CreateHelper.CreateRTCItem(db, rtc.RTCHeaderID, calcGroup.CalculationGroupID, null, companyIncomeCategoryID, 0M, lockInfo, false);
                }

                foreach (var calcItem in rtcCalcItems.FilterByGroup(calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence))
                {
                    if (calcGroup.AllowSpecialIncome)
                    {
                        CreateHelper.CreateRTCItem(db, rtc.RTCHeaderID, calcGroup.CalculationGroupID, calcItem.CalculationItemID, companyIncomeCategoryID, 0M, lockInfo, false);
                    }
                }
            }
        }

        /// <summary>
        /// Delete the calculation items and worksheet mappings associated with the specified company income category.  NOTE: changes must be saved for this to take effect.
        /// </summary>
        internal static void DeleteRTCIncomeCategoryPassthrough(IRenveFenDbContext db, int companyIncomeCategoryID, List<CalculationGroup> rtcCalcGroups, List<CalculationItem> rtcCalcItems, List<RTCItem> rtcItems, List<WorksheetMapping> worksheetMappings, LockInfo lockInfo)
        {
            // Only items belonging to the given company income category are touched. The removals
            // take effect only when the caller saves.
            foreach (var rtcItem in rtcItems)
            {
                if (rtcItem.CompanyIncomeCategoryID == companyIncomeCategoryID)
                {
                    var calcGroup = rtcCalcGroups.FilterItem(rtcItem.CalculationGroupID);
                    var calcItem = rtcCalcItems.FilterItem(rtcItem.CalculationItemID);

                    var wsMapping = worksheetMappings.FilterDetail("RTC", string.Empty, rtcItem.RTCItemID);
                    // A non-zero CreatedByUserID is taken as the sign that a real worksheet
                    // mapping was found for this item. Only then is the mapping removed.
                    if (wsMapping.CreatedByUserID != 0)
                    {
                        db.WorksheetMapping.Remove(wsMapping);
                    }

                    // The item is removed from the context, not from the rtcItems list, so the
                    // enumeration over that list is not disturbed.
                    db.RTCItem.Remove(rtcItem);
                }
            }
        }

#if OTHER_VERSION // another copy of this member: ManagerLogic.UpdateCompanyIncomeCategoryOtherVersion.cs / ManagerLogic.CompanyIncomeCategoryEdits.cs; this one is of another version (CompanyIncomeCategory.CompanyIncomeCategoryID/ExportSequence, LockInfo.RemoteIPAddress the model lacks)
        public static async Task UpdateCompanyIncomeCategory(IRenveFenDbContext db, RenveFen.Data.CompanyIncomeCategory ic, int calcHeaderId, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var existingIc = db.CompanyIncomeCategory.SingleOrDefault(r => r.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID);
                existingIc.Code = ic.Code;
                existingIc.MineType = ic.MineType;
                existingIc.MineNumber = ic.MineNumber;
                existingIc.Description = ic.Description;
                existingIc.ExportSequence = ic.ExportSequence;
                existingIc.IsIsolated = ic.IsIsolated;
                existingIc.IsNewMine = ic.IsNewMine;
                existingIc.IsRefined = ic.IsRefined;
                existingIc.Sequence = ic.Sequence;
                // The Created* fields are restamped with the editing user, time and IP on each
                // update.
                existingIc.CreatedByUserID = lockInfo.UserID;
                existingIc.CreatedDateTime = DateTime.Now;
                existingIc.CreatedFromIP = lockInfo.RemoteIPAddress;
                db.Entry(existingIc).State = EntityState.Modified;
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member: ManagerLogic.UserXmlAndCategoryDeletion.cs; this one is of another version (ActionLogger.LogDelete of 5 arguments)
        public static async Task DeleteCompanyIncomeCategory(IRenveFenDbContext db, int cicID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var cic = db.CompanyIncomeCategory.SingleOrDefault(r => r.CompanyIncomeCategoryID == cicID);
                LogLogic.LogDelete<RenveFen.Framework.Model.Entities.CompanyIncomeCategory>(db.TransactionID, cic.CompanyIncomeCategoryID, lockInfo.UserID, cic, null);
                db.CompanyIncomeCategory.Remove(cic);
                db.SaveChanges();
            });
        }
#endif

        private static void RenumberCompanyIncomeCategoriesPassthrough(IRenveFenDbContext db, List<RenveFen.Framework.Model.Entities.CompanyIncomeCategory> cicList, int userID)
        {
            // Sequences are rewritten as 1..n in list order, which also closes any gaps. For
            // example, stored sequences 10, 20, 30 become 1, 2, 3.
            var sequence = 1;

            foreach (var cic in cicList)
            {
                // Each sequence change goes through the change log instead of a direct assignment,
                // so every renumbered row is recorded against the user.
                LogLogic.LogChange(db.TransactionID, cic.CompanyIncomeCategoryID, userID, cic, c => c.Sequence = sequence);
                sequence++;
            }
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.MoveCompanyIncomeCategoryUp.cs
        public static async Task MoveCompanyIncomeCategoryToTop(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                // The list is limited to the single company's categories and ordered by the
                // current sequence. SingleOrDefault throws if more than one company row exists.
                var companyID = db.Company.SingleOrDefault().CompanyID;
                var cicColl = db.CompanyIncomeCategory.Where(cic => cic.CompanyID == companyID).OrderBy(cic => cic.Sequence).ToList();
                var cic = cicColl.SingleOrDefault(r => r.CompanyIncomeCategoryID == companyIncomeCategoryID);
                cicColl.Remove(cic);
                // Moving the item to index 0 and renumbering gives it sequence 1. For example, C
                // in A, B, C becomes C=1, A=2, B=3.
                cicColl.Insert(0, cic);
                RenumberCompanyIncomeCategoriesPassthrough(db, cicColl, lockInfo.UserID);
                db.SaveChanges();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.MoveCompanyIncomeCategoryUp.cs
        public static async Task MoveCompanyIncomeCategoryUp(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var companyID = db.Company.SingleOrDefault().CompanyID;
                var cicColl = db.CompanyIncomeCategory.Where(cic => cic.CompanyID == companyID).OrderBy(cic => cic.Sequence).ToList();
                var cic = cicColl.SingleOrDefault(r => r.CompanyIncomeCategoryID == companyIncomeCategoryID);
                var idx = cicColl.IndexOf(cic);

                // An index of 0 (already at the top) or -1 (not in this company's list) leaves
                // everything unchanged and saves nothing.
                if (idx > 0)
                {
                    cicColl.Remove(cic);
                    // After the removal, idx - 1 is the slot of the former predecessor, so the two
                    // items swap places.
                    cicColl.Insert(idx - 1, cic);
                    RenumberCompanyIncomeCategoriesPassthrough(db, cicColl, lockInfo.UserID);
                    db.SaveChanges();
                }
            });
        }
#endif

        public static async Task MoveCompanyIncomeCategoryDown(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var companyID = db.Company.SingleOrDefault().CompanyID;
                var cicColl = db.CompanyIncomeCategory.Where(cic => cic.CompanyID == companyID).OrderBy(cic => cic.Sequence).ToList();
                var cic = cicColl.SingleOrDefault(r => r.CompanyIncomeCategoryID == companyIncomeCategoryID);
                var idx = cicColl.IndexOf(cic);

                // This skips an item that was not found or that is already last, so idx + 1 stays
                // within the list.
                if (idx >= 0 && idx < cicColl.Count - 1)
                {
                    cicColl.Remove(cic);
                    // After the removal, idx + 1 places the item just after its former successor.
                    cicColl.Insert(idx + 1, cic);
                    RenumberCompanyIncomeCategoriesPassthrough(db, cicColl, lockInfo.UserID);
                    db.SaveChanges();
                }
            });
        }

        public static async Task MoveCompanyIncomeCategoryToBottom(IRenveFenDbContext db, int companyIncomeCategoryID, LockInfo lockInfo)
        {
            await Task.Run(() =>
            {
                var companyID = db.Company.SingleOrDefault().CompanyID;
                var cicColl = db.CompanyIncomeCategory.Where(cic => cic.CompanyID == companyID).OrderBy(cic => cic.Sequence).ToList();
                var cic = cicColl.SingleOrDefault(r => r.CompanyIncomeCategoryID == companyIncomeCategoryID);
                cicColl.Remove(cic);
                // Appending and renumbering gives the item sequence n, where n is the number of
                // categories for the company.
                cicColl.Add(cic);
                RenumberCompanyIncomeCategoriesPassthrough(db, cicColl, lockInfo.UserID);
                db.SaveChanges();
            });
        }
        #endregion
        #endregion
    }
}
