/*
 * Adds a company income category to an existing calculation under a screen lock. It makes sure the
 * tax period has a rate for the category, then creates CTC rows for every group and item that
 * allows special income. When the calculation has no income categories yet, the new rows start
 * from the existing total values, and worksheet mappings on those total rows are deleted for
 * selected groups. For royalty companies it makes sure a royalty header exists and adds a royalty
 * row for the category at most once. All changes are saved together at the end, and a once-off
 * lock is released even on failure.
 */
using DevExpress.Office.Utils;
using NJsonSchema;
using NJsonSchema.Generation;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Configuration;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        /// <summary>
        /// Changes the caller's group objects: AllowSpecialIncome on CTC_K can be set to false and
        /// stays false after the call returns.
        /// </summary>
        public static async Task AddIncomeCategory(IRenveFenDbContext db, int calcHeaderID, int companyIncomeCategoryID, decimal taxRate, List<CalculationGroup> ctcCalcGroups, List<CalculationItem> ctcCalcItems, LockInfo lockInfo)
        {
            // The lock is taken before the try block, so if taking it fails, the finally block
            // never runs and removes nothing.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);
                // True only for the first income category on this calculation; later categories
                // start at zero and leave mappings alone.
                var createMappings = incomeCategories.Count == 0;
                // Only groups with these codes have mappings on their total rows deleted.
                var ctcBMappingGroupCodes = new string[] { "CTC_A", "CTC_B", "CTC_D", "CTC_E", "CTC_G", "CTC_H", "CTC_I" };

                var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
                var thisRTCHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeaderID);
                
                
                // These lists stay empty unless createMappings is true, so the totals looked up
                // from them are only used in branches guarded by that flag.
                List<CTCItem> ctcCalcTotalItems = new List<CTCItem>();
                List<WorksheetMapping> thisMappingList = new List<WorksheetMapping>();
                
                if (createMappings)
                {
                    ctcCalcTotalItems = DatabaseSelector.SelectCTCItems(db, calcHeaderID);
                    // Mappings are read by calculation type "TP" and the tax period ID, not by
                    // this calculation's ID.
                    thisMappingList = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId);
                }
                
                // A CreatedByUserID of zero counts as "no rate found", so a rate built from
                // taxRate and 0.00M is added for the tax period.
                if (EnumerableFilter.FilterByCompanyIncomeCategory(DatabaseSelector.SelectCICRatesByTaxPeriod(db, calcHeader.TaxPeriodId), companyIncomeCategoryID).CreatedByUserID == 0)
                {
                    CreateHelper.CreateCICRate(db, calcHeader.TaxPeriodId, companyIncomeCategoryID, taxRate, 0.00M, lockInfo);
                }

                // Validity depends on the calculation header's creation date, not on the current
                // date.
                bool validCICRate = await ManagerLogic.IsCICRateValid(db, calcHeader.DateCreated);

                foreach (CalculationGroup calcGroup in ctcCalcGroups)
                {
                    // With no valid rate, CTC_K creates neither its group-level row nor any item
                    // rows for the category.
                    if (!validCICRate && calcGroup.GroupCode == "CTC_K")
                    {
                        calcGroup.AllowSpecialIncome = false; 
                    }

                    // This group-level total supplies the starting values for the group row and
                    // the CTC item ID used to find its mapping.
                    var thisCTCItemTotal = EnumerableFilter.FilterGroupLevelTotalItem(ctcCalcTotalItems, calcGroup.CalculationGroupID);

                    // If creating Mappings, remove any CTC - Total rows
                    if (createMappings && ctcBMappingGroupCodes.Contains(calcGroup.GroupCode))
                    {
                        // A mapping of type "CTC" tied to the total row counts as found when
                        // CreatedByUserID is not zero.
                        var groupMap = EnumerableFilter.FilterDetail(thisMappingList, "CTC", string.Empty, thisCTCItemTotal.CTCItemID);
                        if (groupMap.CreatedByUserID != 0)
                        {
                            // Removing it from the local list as well as the context stops a later
                            // lookup in this run from finding the deleted mapping again.
                            thisMappingList.Remove(groupMap);
                            db.WorksheetMapping.Remove(groupMap);
                            LogLogic.LogDelete(db.TransactionID, groupMap, lockInfo.UserID);
                        }
                    }

                    if (calcGroup.AllowSpecialIncome)
                    {
                        // The group-level row has no calculation item ID and a destination of 0.
                        // For example, on a first category it copies the total's values of 500 and
                        // 450, and otherwise it gets 0 and 0.
                        CreateHelper.CreateCTCItem(db, calcHeaderID, calcGroup.CalculationGroupID, null, companyIncomeCategoryID,
                            createMappings ? thisCTCItemTotal.CalculationValue : 0,
                            createMappings ? thisCTCItemTotal.FCCalculationValue : 0,
                            0, lockInfo, true);
                    }

                    // Items are processed in Sequence order, so their rows are created in that
                    // order.
                    foreach (CalculationItem item in EnumerableFilter.FilterByGroup(ctcCalcItems, calcGroup.CalculationGroupID).OrderBy(ci => ci.Sequence))
                    {
                        // CTC Items - Lev 3
                        thisCTCItemTotal = EnumerableFilter.FilterItemLevelTotalItem(ctcCalcTotalItems, calcGroup.CalculationGroupID, item.CalculationItemID);
                        // Rows of existing income categories for this item. When there are none,
                        // including every time createMappings is false, the new row defaults to
                        // Taxable.
                        var thisCTCIncomeCategoryRows = EnumerableFilter.FilterItemLevelIncomeCategoryRowItems(ctcCalcTotalItems, calcGroup.CalculationGroupID, item.CalculationItemID);

                        // If creating Mappings, remove any CTC - Total rows
                        if (createMappings && ctcBMappingGroupCodes.Contains(calcGroup.GroupCode))
                        {
                            var groupMap = EnumerableFilter.FilterDetail(thisMappingList, "CTC", string.Empty, thisCTCItemTotal.CTCItemID);
                            
                            if (groupMap.CreatedByUserID != 0)
                            {
                                thisMappingList.Remove(groupMap);
                                db.WorksheetMapping.Remove(groupMap);
                                LogLogic.LogDelete(db.TransactionID, groupMap, lockInfo.UserID);
                            }
                        }

                        if (calcGroup.AllowSpecialIncome)
                        {
                            CreateHelper.CreateCTCItem(db, calcHeaderID, calcGroup.CalculationGroupID, item.CalculationItemID, companyIncomeCategoryID,
                                createMappings ? thisCTCItemTotal.CalculationValue : 0,
                                createMappings ? thisCTCItemTotal.FCCalculationValue : 0,
                                thisCTCIncomeCategoryRows.Any() ? thisCTCIncomeCategoryRows.First().Destination : IncomeStatementDestination.Taxable, lockInfo);
                        }
                    }
                }

                // Royalty setup is done only for companies that use royalty and only while royalty
                // is valid for the header's creation date.
                if (company.UseRoyalty)
                {
                    // Get Current Royalty Rate for Current Tax Period
                    bool validRoyalty = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated);

                    // CIC Is Royalty ? Then Create New Royalty Entry:
                    if (validRoyalty)
                    {
                        if (thisRTCHeader.CreatedByUserID == 0)
                        {
                            // A header with a CreatedByUserID of zero counts as missing. It is
                            // created with all amounts zero, and CreateRTL then runs for the tax
                            // period.
                            thisRTCHeader = CreateHelper.CreateRTCHeader(db, calcHeaderID, 0, 0, 0, 0, 0, 0, 0, 0, lockInfo);

                            await CalculationLogic.CreateRTL(db, calcHeader.TaxPeriodId, lockInfo);
                        }

                        // Create Royalty Calculation Item once off:
                        if (!DatabaseSelector.SelectRTCItems(db, thisRTCHeader.RTCHeaderID).Where(item => item.CalcItemId == IDConstants.CalcItem_RTC_Cost_Of_Royalty && item.CompanyIncomeCategoryID == companyIncomeCategoryID).Any())
                        {
                            var ctcCalcTemplateRoyaltyItems = new List<CalculationItem>();
                            // Groups and items come from the royalty header when it already has
                            // groups. Otherwise they come from the company's template named
                            // "Royalty Current Tax Calculation".
                            var ctcCalcTemplateRoyaltyGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, thisRTCHeader.RTCHeaderID);

                            if (ctcCalcTemplateRoyaltyGroups.Count == 0)
                            {
                                // Get Current Year Template to use for Royalty Items
                                var template = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, company.CompanyID, "Royalty Current Tax Calculation");

                                ctcCalcTemplateRoyaltyGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, template.CalculationTemplateID);
                                ctcCalcTemplateRoyaltyItems = FetchHelper.SelectCalculationItemsByTemplate(db, template.CalculationTemplateID);
                            }
                            else
                            {
                                ctcCalcTemplateRoyaltyItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, thisRTCHeader.RTCHeaderID);
                            }

                            // The guarding check on Cost Of Royalty items for this category keeps
                            // this passthrough from being added twice.
                            ManagerLogic.AddRTCIncomeCategoryPassthrough(db, companyIncomeCategoryID, thisRTCHeader, ctcCalcTemplateRoyaltyGroups, ctcCalcTemplateRoyaltyItems, lockInfo);
                        }
                    }
                }

                // This is the method's only save, so an exception in any earlier step leaves this
                // method's pending changes unsaved.
                await db.SaveChangesAsync();
            }
            finally
            {
                // Only once-off locks are released here; any other lock is left in place for its
                // owner.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
    }
}
