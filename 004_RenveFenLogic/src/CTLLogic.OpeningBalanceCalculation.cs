/*
 * Builds and maintains opening-balance (CTLOB) data for a company. CreateObCalculation saves a new
 * calc header, then fills a CTLOBComputation and runs Compute. Compute zeroes the loaded items,
 * writes item-level values, then group-level values, then rolls children into parents, with only
 * the selected tax year receiving computed amounts. Other methods copy imported values between two
 * contexts, remap years, write journal tax backwards year by year, and relink values to source
 * balances. The rest rename, clone or re-point calculation groups, calculation items and CTL
 * items, applying each edit through LogLogic.LogChange and then persisting it with SaveChanges.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Data.Entity.Core.EntityClient;
using System.Collections;
using System.Data.Entity;
using MoreLinq;
using Newtonsoft.Json;
using RenveFen.Utilities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

#endregion

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Contains no await, so all the work runs on the caller's thread before the task is
        /// returned. The tuple hands back the saved header and the same CTLOBItems list that
        /// Compute changed in place.
        /// </summary>
        public static async Task<(CalcHeader, List<CTLOBItem>)> CreateObCalculation(LockInfo lockInfo, IRenveFenDbContext db,
            int taxPeriodID)
        {
            // The tax years returned with the period drive the item lookup below, and the period's
            // end year becomes PeriodOfAssessment.
            var (taxPeriod, taxYears) = DatabaseSelector.GetTaxPeriodParameters(db, taxPeriodID);

            // The header starts as NotStarted; Compute resets the status of the first header in
            // its list to NotStarted again before it computes.
            var calcHeader = new CalcHeader
            {
                CompanyID = lockInfo.CompanyID,
                Status = CalculationTemplateStatus.NotStarted,
                TemplateType = Framework.Model.Constants.CalculationTemplateType.CTL,
                TemplateTypeSub = Framework.Model.Constants.CalculationTemplateTypeSub.Standard,
                TemplateVersion = (int)CalculationTemplateVersion.SAST_2019,
                DateCreated = DateTime.Now,
                DateModified = DateTime.Now,
                CreatedByUserID = lockInfo.UserID,
                ModifiedByUserID = lockInfo.UserID,
                PeriodOfAssessment = taxPeriod.EndDate.Year,
                EntityMappingType = EntityMappingConstants.CTLOBHeader,
                TaxPeriodID = taxPeriodID
            };
            // Saved on its own before any computation, so the header stays in the database even if
            // Compute later throws.
            _ = db.CalcHeader.Add(calcHeader);
            _ = db.SaveChanges();

            // Tax year IDs are passed as strings; the resulting list is the working set that
            // Compute searches and, for parent groups, adds to.
            var CTLOBItems = DatabaseSelector.GetCTLOBItems(db, lockInfo.CompanyID, taxYears.Select(i => i.TaxYearID.ToString()).ToArray()).ToList();

            CTLHeader ctlHeader = DatabaseSelector.GetCTLHeader(db, lockInfo.CompanyID);

            // ToDictionary throws if two CTL items share a CTLItemID, so the header's items must
            // have unique IDs.
            Dictionary<long, CTLItem> dicCTLItem = ctlHeader.CTLItems.ToDictionary(ctlItem => ctlItem.CTLItemID, ctlItem => ctlItem);

            // Only non-template groups (ForTemplate false) take part in the opening-balance
            // computation.
            List<CalculationGroup> calculationGroups = ctlHeader.CalculationTemplate.CalculationGroup.Where(i => i.ForTemplate == false).ToList();

            (List<CalculationGroup>, List<CalculationGroup>) significantChildrenAndParents = DatabaseSelector.GetSignificantChildrenAndParents(db, calculationGroups.ToList());

            // Item1 holds the child groups that get their own values; Item2 holds the parents that
            // are later summed from those children.
            List<CalculationGroup> significantChildren = significantChildrenAndParents.Item1;
            List<CalculationGroup> significantParents = significantChildrenAndParents.Item2;

            // CTL items and calculation items are narrowed to those attached to the significant
            // child groups, so Compute only values these.
            List<CTLItem> significantCTLItems = DatabaseSelector.GetSignificantCTLItemsOnGroups(significantChildren, dicCTLItem);

            List<CalculationItem> significantCalcItems = DatabaseSelector.GetSignificantCalcItemsOnGroups(significantChildren);

            // Every value Compute writes is written once per year in this list, with non-selected
            // years set to zero.
            List<TaxYear> taxYearsPlusPrevious = DatabaseSelector.CTLDocumentGetTaxYearsPlusPrevious(db, taxYears);

            // Compute works by side effect: it updates entities in the shared context and in
            // CTLOBItems, and saves several times as it goes.
            new CTLOBComputation
            {
                // obCTL below is the first CTLOBHeader in the context; its SelectedYearAsInt
                // decides which year receives the computed values.
                ctlHeader = ctlHeader,
                CTLItems = dicCTLItem,
                calculationGroups = calculationGroups,
                calcGroupsWithCalcItemsOnly = significantParents,
                calcGroupChildren = significantChildren,
                CTLItemsSignificant = significantCTLItems,
                CalcItemsSignificant = significantCalcItems,
                CTLOBItems = CTLOBItems,
                db = db,
                lockInfo = lockInfo,
                CalcHeaders = new List<CalcHeader> { calcHeader },
                obCTL = db.CTLOBHeader.FirstOrDefault(),
                companyID = lockInfo.CompanyID,
                taxPeriodID = taxPeriodID,
                taxPeriod = taxPeriod,
                taxYears = taxYears,
                taxYearsPlusPrevious = taxYearsPlusPrevious,              
                decimalPlaces = db.SystemParameters.FirstOrDefault().ValueDecimals
            }
            .Compute(); //sets values to the CTLOB items

            // The returned list includes parent items Compute added, but not new items SaveValues
            // created, which go to the context only.
            return (calcHeader, CTLOBItems);
        }

        /// <summary>
        /// Copies values from a work context into the main context's opening balance, then marks it
        /// Completed, sets its tax-matching property and selected years, saves, and pushes the
        /// result into the CTL header through CTLOBToCTL and CTLHeaderCheck.
        /// </summary>
        public static async Task SaveImportedBUItems(LockInfo lockInfo, IRenveFenDbContext mainDb, IRenveFenDbContext workDb)
        {
            // The first CTLOBHeader in the main context is the one that receives the imported
            // values.
            var ctlOB = mainDb.CTLOBHeader.FirstOrDefault();

            var mainDbCTLOBItems = ctlOB.CTLOBItems.ToList();
            List<CTLOBProperties> ctlOBprops = ctlOB.CTLOBProperties.ToList();

            // Work items are read for the tax years held in lockInfo, not for the years of the
            // main header.
            var workDbCTLOBItems = DatabaseSelector.GetCTLOBItems(workDb, lockInfo.CompanyID, lockInfo.TaxYearIDs.ToArray()).ToList();
            // Each description is the calculation item's text when present, otherwise the group's
            // text; this is the key used to pair items across the two databases.
            var descriptionsToSet = workDbCTLOBItems.Select(i => i.CalculationItem?.DisplayText ?? i.CalculationGroup.DisplayText).ToArray();

            await Task.Run(() =>
            {
                // Items are updated one at a time through the main context's change tracking;
                // each iteration writes only its own item.
                foreach (var mainCTLOBi in mainDbCTLOBItems)
                {
                    //use display text because master and user bu could have different calculation item ids
                    string mainDescription = mainCTLOBi.CalculationItem?.DisplayText ?? mainCTLOBi.CalculationGroup.DisplayText;

                    // A linear search over the array; main items whose description has no
                    // counterpart in the work data are left unchanged.
                    if (descriptionsToSet.Contains(mainDescription))
                    {
                        // A pair must also agree on tax year and group ID; the first work item
                        // that matches all three is used.
                        var workCTLOBi = workDbCTLOBItems.FirstOrDefault(w => (w.CalculationItem?.DisplayText ?? w.CalculationGroup.DisplayText) == mainDescription &&
                                                                               w.TaxYearID == mainCTLOBi.TaxYearID && w.CalculationGroupID == mainCTLOBi.CalculationGroupID);

                        // Convert.ToDecimal on a null work value gives 0, so a null work value
                        // only differs when the main value is not 0; in that case the main value
                        // becomes null.
                        if (workCTLOBi != null && Convert.ToDecimal(workCTLOBi.Value) != mainCTLOBi.Value)
                        {
                            int? workCalcItemID = workCTLOBi?.CalculationItemID;

                            // The main item's calculation item is repointed only when it has no
                            // CTL item link (CTLItemID 0) and the IDs actually differ.
                            if (mainCTLOBi.CTLItemID == 0 && workCalcItemID != null && mainCTLOBi.CalculationItemID != workCalcItemID)
                            {
                                mainCTLOBi.CalculationItemID = workCalcItemID;
                            }
                            mainCTLOBi.Value = workCTLOBi.Value;
                        }
                    }
                }

                // Completed is set whether or not any value changed above.
                ctlOB.CalcStatusID = Framework.Model.Constants.CalculationTemplateStatus.Completed;

                //Update CTL OB ID type and tax year properties
                int taxMatchTypeID = Convert.ToInt32(CTLOBPropertyNameEnum.TaxMatchingBasisEnum);
                // Taken from the first work item only; a missing or null value is stored as the
                // string form of null.
                int? taxMatchTypeIDFromOB = workDbCTLOBItems.Select(i => i.TaxMatchingBasisTypeID).FirstOrDefault();

                // The property row is found by the mapping ID derived from the tax-matching enum
                // and must exist on the header.
                CTLOBProperties taxMatchType = ctlOBprops.FirstOrDefault(tt => tt.CTLOBPropertyMappingID == taxMatchTypeID);
                taxMatchType.CTLOBPropertyValue = Convert.ToString(taxMatchTypeIDFromOB);

                // The first year ID in the work items' order, after grouping; 0 when there are no
                // work items.
                int firstTaxyear = workDbCTLOBItems.GroupBy(i => i.TaxYearID).Select(i => i.Key).FirstOrDefault();
                var firstTaxYearenddate = workDb.TaxYear.Where(i => i.TaxYearID == firstTaxyear).Select(i => i.EndDate).FirstOrDefault();
                // When the first year has an end date, the selected years run from that year back
                // to the year six years earlier, seven end years in all.
                if (firstTaxYearenddate.HasValue)
                {
                    // Example: an end date of 30 Apr 2023 gives 30 Apr 2017, so the range passed
                    // on ends at year 2017.
                    DateTime prevSevenYearsEndDate = firstTaxYearenddate.Value.AddYears(-6);
                    ctlOB.SelectedTaxYear = JsonConvert.SerializeObject(DatabaseSelector.GetTaxYearsFromMinToMax(workDb, firstTaxyear, prevSevenYearsEndDate.Year).ToArray());
                }
                else
                {
                    // Without an end date, the distinct years among the first seven work items are
                    // used, which can be fewer than seven years.
                    ctlOB.SelectedTaxYear = JsonConvert.SerializeObject(workDbCTLOBItems.Take(7).GroupBy(i => i.TaxYearID).Select(i => i.Key).ToArray());
                }

                // Template IDs are regenerated before the save, so the saved header already
                // carries the new IDs.
                Splitter.RegenerateCalculationTemplateIDs(ctlOB);
                _ = mainDb.SaveChanges();

                // The CTL header is read after the save so CTLOBToCTL works from the persisted
                // opening balance.
                var ctlHeader = mainDb.CTLHeader.FirstOrDefault();
                CTLOBToCTL ctlOBToCTL = new CTLOBToCTL(ctlHeader, mainDb);
                ctlOBToCTL.Execute();
                // isCalcGroupUpdated, set during Execute, tells the check whether calculation
                // groups changed.
                CTLHeaderCheck.CheckCTLItems(lockInfo.UserID, ctlHeader, mainDb, ctlOBToCTL.isCalcGroupUpdated);

                // A second save persists what CTLOBToCTL and the check changed.
                mainDb.SaveChanges();
            });
        }

        /// <summary>
        /// Remaps the tax year of every CTLOBItem row in the context through a string-keyed map;
        /// for example, with {"101": "205"} items in year 101 move to 205.
        /// </summary>
        public static void RenameCTLOBYear(LockInfo lockInfo, IRenveFenDbContext db, Dictionary<string, string> ctlOBTaxYearIDs)
        {
            Parallel.ForEach(db.CTLOBItem, item =>
            {
                // Items without a tax year, and years missing from the map, are left as they are.
                if (!(item.TaxYearID == null))
                {
                    string taxYearID = item.TaxYearID.ToString();
                    if (ctlOBTaxYearIDs.TryGetValue(taxYearID, out string calcHeaderTaxYear))
                    {
                        // Convert.ToInt32 throws FormatException when the mapped value is not an
                        // integer string.
                        item.TaxYearID = Convert.ToInt32(calcHeaderTaxYear);
                    }
                }
            });
            // One save persists every remapped item.
            _ = db.SaveChanges();
        }
        /// <summary>
        /// Writes the same taxPayable into a CTLOBJournal row for the entry year and for each
        /// earlier year, creating rows that do not exist yet.
        /// </summary>
        public static void SaveCTLOBJournalTax(LockInfo lockInfo, IRenveFenDbContext db, CTLOBHeader obCTL, Decimal taxPayable, int entryTaxYearID)
        {
            //create CTL OB for these, if not exists
            var taxYear = db.TaxYear.Where(i => i.TaxYearID == entryTaxYearID).Select(i => i.Description).FirstOrDefault();
            // The year description is read as a year; Parse throws FormatException if it does not
            // form a date with "30 Apr".
            var actualEndDate = DateTime.Parse($"30 Apr {taxYear}");
            var originalEndDate = actualEndDate;
            var originalTaxYear = taxYear;
            var taxYearID = entryTaxYearID;
            // The loop stops once the derived end date is no longer after this start date.
            var start = db.CompanyFinancialYear.Where(i => i.CompanyID == lockInfo.CompanyID).Select(i => i.StartDate).FirstOrDefault();
            // Example: entry description 2024 and a start date of 1 Mar 2021 give end dates 30 Apr
            // 2024, 2023, 2022 and 2021, so four journal rows; 30 Apr 2020 ends the loop.
            while (actualEndDate > start)
            {
                //if midyear...
                if (DatabaseSelector.CompanyIsMidYear(lockInfo.CompanyID))
                {
                    // For mid-year companies the current ID is adjusted with AddNeededTaxYear
                    // before each lookup, so the row written is for the adjusted year.
                    taxYearID = DatabaseSelector.AddNeededTaxYear(db, taxYearID, 12);
                }
                //save current year
                CTLOBJournal journal = db.CTLOBJournal.Where(ctl => ctl.TaxYearID == taxYearID
                &&
                ctl.CTLOBHeaderID == obCTL.CTLOBHeaderID).FirstOrDefault();
                // A new row starts at 0 and is immediately given taxPayable below.
                if (journal == null)
                {
                    journal = new CTLOBJournal();
                    journal.CTLOBHeaderID = obCTL.CTLOBHeaderID;
                    journal.TaxYearID = taxYearID;
                    journal.Value = 0;
                    db.CTLOBJournal.Add(journal);

                }
                // Existing rows are overwritten, not added to, so repeating the call with a new
                // amount replaces earlier amounts.
                journal.Value = taxPayable;
                // Saved once per year, so rows written before a failure stay saved.
                _ = db.SaveChanges();

                // The date and the year ID step back separately; only the date controls when the
                // loop ends.
                actualEndDate = actualEndDate.AddYears(-1);
                taxYearID = DatabaseSelector.PreviousTaxYearIDNullable(db, taxYearID);
                taxYear = db.TaxYear.Where(i => i.TaxYearID == taxYearID).Select(i => i.Description).FirstOrDefault();

            }
            // The connection is closed explicitly once all years are written.
            db.Database.Connection.Close();
        }

        /// <summary>
        /// Runs as a RenveFenTask step: the audit call passed as the second argument is evaluated
        /// before the body runs, and the one at the end of the body runs after all updates.
        /// </summary>
        private static async Task UpdateCTLOBItems(LockInfo lockInfo, IRenveFenDbContext db,
            Entities.DTO.SaveChangesData saveChangesData)
        {
            await Utilities.RenveFenTask.Step(async () =>
                {
                    int decimalPlaces = DatabaseSelector.GetDecimalPlaces(db);
                    var ctlOBHeaders = db.CTLOBHeader.ToList();

                    // Each change names a calculation group through its Column text, which must
                    // parse as an integer; for every OB header the matching item is fetched and
                    // made tracked, then saved.
                    foreach (var groupDescOrValueChange in saveChangesData.CalcGroupDescOrValueChanges)
                    {
                        int calcGroupID = Convert.ToInt32(groupDescOrValueChange.Column);

                        string newDescription = groupDescOrValueChange.Value;

                        foreach (var ctlOBHeader in ctlOBHeaders)
                        {
                            var ctlOBItem = DatabaseSelector.GetCTLOBItemBasedOnCalcGroupID(db, ctlOBHeader.CTLOBHeaderID, calcGroupID);

                            // Headers with no item for that group are skipped.
                            if (ctlOBItem == null) //unlikely though
                            {
                                continue;
                            }

                            TrackCTLOBItem(db, ctlOBItem);

                            // Saves on the shared context after each item.
                            _ = db.SaveChanges();
                        }
                    }

                    // The second pass rebuilds the special-income adjustment for each header.
                    foreach (var ctlOBHeader in ctlOBHeaders)
                    {
                        var specialIncomes = db.CTLOBSpecialIncome.Where(i => i.CTLOBHeaderID == ctlOBHeader.CTLOBHeaderID).ToList();

                        // Running totals keyed by calculation item ID; an entry is created at 0
                        // the first time an income for that item is seen.
                        Dictionary<int, decimal> incomeValuesByCalcItem = new Dictionary<int, decimal>();

                        foreach (var specialIncome in specialIncomes)
                        {
                            // The target item must be in the header's selected year, visible, not
                            // linked, on the special-income account, not based on financials, and
                            // tied to the income's calculation item.
                            var ctlOBItem = ctlOBHeader.CTLOBItems.FirstOrDefault(x => x.TaxYearID == ctlOBHeader.SelectedYearAsInt
                           && x.Hidden == false
                           && x.LinkedItems == false
                           && x.AccountCode == DatabaseSelector.SpecialIncomeAccountCode
                           && x.CmpBasedOnFinancials == false
                           && x.CalculationItemID.HasValue
                           && x.CalculationItemID.Value == specialIncome.CalculationItemID);

                            // Incomes with no such item are ignored.
                            if (ctlOBItem != null)
                            {
                                if (!incomeValuesByCalcItem.ContainsKey(ctlOBItem.CalculationItemID.Value))
                                {
                                    incomeValuesByCalcItem.Add(ctlOBItem.CalculationItemID.Value, 0);
                                }

                                // For IncomeType "W" the running total plus the amount is
                                // multiplied by (100 + GrossUpAllowancePct) / 100; otherwise the
                                // amount is simply added, e.g. 0 + 1000 gives 1000.
                                var newSpecialTotalvalue = Convert.ToDecimal(specialIncome.IncomeType == "W" ?
                                        (incomeValuesByCalcItem[ctlOBItem.CalculationItemID.Value] + specialIncome.Amount) * ((100 + specialIncome.GrossUpAllowancePct) / 100) :
                                        incomeValuesByCalcItem[ctlOBItem.CalculationItemID.Value] + specialIncome.Amount);

                                // The difference between the new total and the running total
                                // before this income.
                                var amountDiff = newSpecialTotalvalue - incomeValuesByCalcItem[ctlOBItem.CalculationItemID.Value];

                                bool increasePlugItem = amountDiff > 0;


                                // Candidates share the special-income filters above and also carry
                                // the "PNL_QV" tax-payable account code.
                                var potentialThreePercentItems = ctlOBHeader.CTLOBItems.Where(x => x.TaxPayableAccountCode == "PNL_QV" &&
                                x.Hidden == false &&
                                x.LinkedItems == false &&
                                x.AccountCode == DatabaseSelector.SpecialIncomeAccountCode &&
                                x.CmpBasedOnFinancials == false &&
                                x.TaxYearID == ctlOBHeader.SelectedYearAsInt &&
                                x.CalculationItemID.HasValue);

                                // Only the first candidate whose balance sheet item has
                                // Percentage3Value set receives the computed value.
                                RenveFen.Framework.Model.Entities.CTLOBItem threePercentCTLItem = potentialThreePercentItems.FirstOrDefault(x => x.CalculationItem.BalanceSheetItem.Percentage3Value == true);

                                decimal scenario3PercentValue = 0;

                                if (threePercentCTLItem != null)
                                {
                                    // All flagged candidates contribute their calculation items to
                                    // the value, even though only one item is written.
                                    var calcItems = potentialThreePercentItems.Where(x => x.CalculationItem.BalanceSheetItem.Percentage3Value == true)
                                        .Select(i => i.CalculationItem).ToList();
                                    
                                    // The value is recomputed for each special income that found
                                    // an item, so the last computation is what stays saved.
                                    scenario3PercentValue = await DatabaseSelector.GetScenario3PValue(db,
                                            calcItems.ToList(),
                                            ctlOBHeader.SelectedYearAsInt);

                                    // The item is made tracked before it is changed so the save
                                    // below writes it.
                                    TrackCTLOBItem(db, threePercentCTLItem);
                                     threePercentCTLItem.Value = scenario3PercentValue;
                                    _ = db.SaveChanges();
                                }

                            }
                        }
                    }
                    // Called after both passes finish without an exception.
                    AuditLog.SetRunning("Update CTLOBItems", 48);
                },
                AuditLog.SetRunning("Update CTLOBItems", 47));
        }

        /// <summary>
        /// Attaches the item only when the context's lookup does not already return a tracked item
        /// with this ID.
        /// </summary>
        private static void TrackCTLOBItem(IRenveFenDbContext db, CTLOBItem ctlOBItem)
        {
            var trackedItem = DatabaseSelector.TrackCTLOBItem(db, ctlOBItem.CTLOBItemID);
            if (trackedItem == null)
            {
                db.CTLOBItem.Attach(ctlOBItem);
            }
        }

        /// <summary>
        /// Sets items to values taken from source balances, keyed by CTLItemID; repopulateFrom must
        /// parse as an integer.
        /// </summary>
        public static void ChangeValueLinkAndSaveToCTLOB(LockInfo lockInfo, EntityConnection con, IRenveFenDbContext db, CTLOBHeader obCTL, CTLHeader ctlHeader, string repopulateFrom)
        {
            var CTLValueFromSourceBalances = DatabaseSelector.GetCTLValueFromSourceBalances(db, ctlHeader, Convert.ToInt32(repopulateFrom));

            // Items whose CTLItemID has no source value are left untouched.
            Parallel.ForEach(obCTL.CTLOBItems, (ctlOBItem) =>
            {
                if (CTLValueFromSourceBalances.TryGetValue(ctlOBItem.CTLItemID, out decimal newValue))
                {
                    // Items with an ObError keep their current value but are still marked as based
                    // on financials and lose their comments.
                    if (ctlOBItem.ObError == null)
                    {
                        ctlOBItem.Value = newValue;
                    }
                    ctlOBItem.CmpBasedOnFinancials = true;
                    ctlOBItem.Comments = null;
                }
            });

            // One save persists all changed items.
            _ = db.SaveChanges();
        }

        /// <summary>
        /// Only the flag is cleared; the item keeps whatever value it has.
        /// </summary>
        public static void ChangeValueUnlink(LockInfo lockInfo, IRenveFenDbContext db, CTLOBItem ctlOBItem)
        {
            ctlOBItem.CmpBasedOnFinancials = false;
            _ = db.SaveChanges();
        }

        /// <summary>
        /// The comment replaces any previous text; ChangeValueLinkAndSaveToCTLOB clears it again
        /// when it relinks the item.
        /// </summary>
        public static void SaveCTLOBItemComments(LockInfo lockInfo, IRenveFenDbContext db, CTLOBItem ctlOBItem, string comments)
        {
            ctlOBItem.Comments = comments;
            _ = db.SaveChanges();
        }

        /// <summary>
        /// Runs the stored procedure for each item in turn on one shared context, then saves.
        /// </summary>
        public static void SaveCTLOBSpecialIncomeItems(LockInfo lockInfo, IRenveFenDbContext db, IEnumerable<CTLOBSpecialIncome> ctlOBSpecialItems, int companyID)
        {
            // Each stored procedure call executes immediately, so calls made before a failing one
            // are not undone by this method.
            try
            {
                foreach (var x in ctlOBSpecialItems)
                {
                    CTLOBSpecialIncomeProc(db, x);
                }
                _ = db.SaveChanges();
            }
            catch (Exception e)
            {
                // The failure is logged and then rethrown to the caller.
                Logger.Log(e.StackTrace, e.Message);
                throw e;
            }
        }

        public static void CTLOBSpecialIncomeProc(IRenveFenDbContext db, CTLOBSpecialIncome x)
        {
            // ExecuteSqlCommand runs the procedure at once, outside the context's change tracking.
            db.Database.ExecuteSqlCommand("ctlSpecialIncomeProc @CompanyID, @CTLOBHeaderID, @CalculationItemID, @IncomeType, @Source, @ChargeableAmount, @SupportingDocs, @GrossUpAllowancePct, @Amount",
            db.Database.CreateSqlParameter("CompanyID", x.CompanyID),
            db.Database.CreateSqlParameter("CTLOBHeaderID", x.CTLOBHeaderID),
            db.Database.CreateSqlParameter("CalculationItemID", x.CalculationItemID),
            db.Database.CreateSqlParameter("IncomeType", x.IncomeType),
            db.Database.CreateSqlParameter("Source", x.SourceCountry),
            db.Database.CreateSqlParameter("ChargeableAmount", x.ChargeableAmount),
            db.Database.CreateSqlParameter("SupportingDocs", x.SupportingDocumentation),
            db.Database.CreateSqlParameter("GrossUpAllowancePct", x.GrossUpAllowancePct),
            db.Database.CreateSqlParameter("Amount", x.Amount));
        }

        /// <summary>
        /// Renames a group found by ID; otherwise it looks up the template group by ID and original
        /// code and first creates a local non-template copy of it, then renames that copy.
        /// </summary>
        public static CalculationGroup RenameCalcGroup(LockInfo lockInfo, IRenveFenDbContext db, Row so)
        {
            CalculationGroup rtn = db.CalculationGroup.Where(obj => obj.CalculationGroupID == so.CalculationGroupID).FirstOrDefault();

            // A missing row means the ID belongs to a group not yet present under that ID, so a
            // local copy may be needed.
            if (rtn == null) //check if already in the template
            {
                CalculationGroup searched = DatabaseSelector.GetCalcGroupByCalculationGroupIdAndROriginalCode(db, so.CalculationGroupID, so.OriginalCode);
                // Returns null when neither the group nor a template match exists; nothing is
                // saved.
                if (searched == null)
                {
                    return null;
                }

                //explicitly check if record is already added locally
                CalculationGroup alreadyAdded = db.CalculationGroup.Where(obj => obj.OriginalCalculationGroupID == so.CalculationGroupID && obj.ForTemplate == false && obj.Active == true && obj.Deleted == false).FirstOrDefault();
                // An active, undeleted local copy of the same original already exists, so a second
                // copy is refused with an ArgumentException.
                if (alreadyAdded != null)
                {
                    throw new System.ArgumentException("This calculation group has already been changed in this Tax Computation, text display cannot be reverted.", "Cannot rename this calculation group");
                }

                // The copy points back to the template through OriginalCalculationGroupID and is
                // saved first so it has an ID for the change log.
                rtn = new CalculationGroup();
                rtn.CalculationTemplateID = searched.CalculationTemplateID;
                rtn.ForTemplate = false;
                rtn.OriginalCalculationGroupID = searched.CalculationGroupID;
                rtn.OriginalCode = searched.OriginalCode;
                rtn.CreatedByUserID = lockInfo.UserID;
                rtn.DateCreated = DateTime.Now;
                db.CalculationGroup.Add(rtn);
                _ = db.SaveChanges();
            }

            // LogLogic.LogChange receives the transaction, entity ID, user and entity and applies
            // the lambda to it; the save below persists the change.
            LogLogic.LogChange(db.TransactionID, rtn.CalculationGroupID, lockInfo.UserID, rtn, (x) =>
            {
                x.DisplayText = so.CellDisplaytext;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            _ = db.SaveChanges();
            return rtn;

        }


        //for multiple pasting
        public static CalculationGroup RenameCalcGroup(LockInfo lockInfo, IRenveFenDbContext db, XmlDataGridMultiplePaste cell)
        {
            CalculationGroup rtn = db.CalculationGroup.Where(obj => obj.CalculationGroupID == cell.GroupCalculationID).FirstOrDefault();
            if (rtn == null) //check if already in the template
            {
                CalculationGroup searched = DatabaseSelector.GetCalcGroupByCalculationGroupIdAndROriginalCode(db, cell.GroupCalculationID, cell.ParentCode);
                if (searched == null)
                {
                    return null;
                }

                //explicitly check if record is already added locally
                CalculationGroup alreadyAdded = db.CalculationGroup.Where(obj => obj.OriginalCalculationGroupID == cell.GroupCalculationID && obj.ForTemplate == false && obj.Active == true && obj.Deleted == false).FirstOrDefault();
                if (alreadyAdded != null)
                {
                    // The existing copy is renamed only when no CTL item refers to the pasted
                    // group ID; otherwise an ArgumentException is thrown.
                    var calculationitem = db.CTLItem.Where(i => i.CalculationGroupID == (int)cell.GroupCalculationID).FirstOrDefault();
                    if (calculationitem == null)
                    {
                        LogLogic.LogChange(db.TransactionID, alreadyAdded.CalculationGroupID, lockInfo.UserID, alreadyAdded, (x) =>
                        {
                            x.DisplayText = cell.CellDisplaytext;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });

                        _ = db.SaveChanges();
                        // Returns null even though the copy was renamed and saved.
                        return null;
                    }

                    throw new System.ArgumentException("This calculation group has already been changed in this Tax Computation, text display cannot be reverted.", "Cannot rename this calculation group");
                }

                // New copies follow the same rules as in the Row version.
                rtn = new CalculationGroup();
                rtn.CalculationTemplateID = searched.CalculationTemplateID;
                rtn.ForTemplate = false;
                rtn.OriginalCalculationGroupID = searched.CalculationGroupID;
                rtn.OriginalCode = searched.OriginalCode;
                rtn.CreatedByUserID = lockInfo.UserID;
                rtn.DateCreated = DateTime.Now;
                db.CalculationGroup.Add(rtn);
                _ = db.SaveChanges();
            }

            // The pasted cell text becomes the group's display text.
            LogLogic.LogChange(db.TransactionID, rtn.CalculationGroupID, lockInfo.UserID, rtn, (x) =>
            {
                x.DisplayText = cell.CellDisplaytext;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            _ = db.SaveChanges();
            return rtn;
        }

        /// <summary>
        /// Returns a template group matching the row's code, initial text and template ID, creating
        /// one from the source group's flags when none exists; repeated calls reuse the first one
        /// created.
        /// </summary>
        public static CalculationGroup CreateCTLItemForCalcGroup(LockInfo lockInfo, IRenveFenDbContext db, Row so)
        {
            var newOPItem = db.CalculationGroup.Where(obj => obj.Code == so.ItemCode && obj.DisplayText == so.InitialDisplaytext && obj.CalculationTemplateID == so.CalculationTemplateID &&
                obj.ForTemplate == true).FirstOrDefault();

            // No match, so the group named by the row supplies sequence, parent and permission
            // flags for the new template group.
            if (newOPItem == null)
            {
                CalculationGroup calcGroup = db.CalculationGroup.Where(i => i.CalculationGroupID == so.CalculationGroupID).FirstOrDefault();
                if (calcGroup == null)
                {
                    // Returns null when the source group is missing.
                    return null;
                }


                // The new group is a sibling of the source: it takes the same parent and sequence
                // but the row's code and initial text.
                newOPItem = new CalculationGroup();
                newOPItem.Sequence = calcGroup.Sequence;
                newOPItem.Code = so.ItemCode;
                newOPItem.ParentCalculationGroupID = calcGroup.ParentCalculationGroupID;
                newOPItem.Hidden = calcGroup.Hidden;
                newOPItem.DisplayText = so.InitialDisplaytext;
                newOPItem.AllowChildren = calcGroup.AllowChildren;
                newOPItem.AllowEdit = calcGroup.AllowEdit;
                newOPItem.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
                newOPItem.AllowDTCMap = calcGroup.AllowDTCMap;
                newOPItem.LinkedItems = calcGroup.LinkedItems;
                newOPItem.NegativeNumbers = calcGroup.NegativeNumbers;
                newOPItem.EnforceSign = calcGroup.EnforceSign;
                newOPItem.CalculationTemplateID = calcGroup.CalculationTemplateID;
                newOPItem.ForTemplate = true;
                newOPItem.CreatedByUserID = lockInfo.UserID;
                newOPItem.DateCreated = DateTime.Now;
                newOPItem.ModifiedByUserID = lockInfo.UserID;
                newOPItem.DateModified = DateTime.Now;
                db.CalculationGroup.Add(newOPItem);
                // Saved so the returned group has its ID for later calls.
                db.SaveChanges();
            }

            return newOPItem;

        }

        //with multiple paste
        public static CalculationGroup CreateCTLItemForCalcGroup(LockInfo lockInfo, IRenveFenDbContext db, XmlDataGridMultiplePaste cell)
        {
            var newOPItem = db.CalculationGroup.Where(obj => obj.Code == cell.Code && obj.DisplayText == cell.CellDisplaytext && obj.CalculationTemplateID == cell.CalcTemplateID &&
                obj.ForTemplate == true).FirstOrDefault();

            if (newOPItem == null)
            {
                // Returns null below when the source group is missing.
                CalculationGroup calcGroup = db.CalculationGroup.Where(i => i.CalculationGroupID == (int)cell.GroupCalculationID).FirstOrDefault();
                if (calcGroup == null)
                {
                    return null;
                }
                // The template ID of the new group comes from the source group, not from the cell.
                newOPItem = new CalculationGroup();
                newOPItem.Sequence = calcGroup.Sequence;
                newOPItem.Code = cell.Code;
                newOPItem.GroupCode = cell.GroupCode;
                newOPItem.ParentCalculationGroupID = calcGroup.ParentCalculationGroupID;
                newOPItem.Hidden = calcGroup.Hidden;
                newOPItem.DisplayText = cell.CellDisplaytext;
                newOPItem.AllowChildren = calcGroup.AllowChildren;
                newOPItem.AllowEdit = calcGroup.AllowEdit;
                newOPItem.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
                newOPItem.AllowDTCMap = calcGroup.AllowDTCMap;
                newOPItem.LinkedItems = calcGroup.LinkedItems;
                newOPItem.NegativeNumbers = calcGroup.NegativeNumbers;
                newOPItem.EnforceSign = calcGroup.EnforceSign;
                newOPItem.CalculationTemplateID = calcGroup.CalculationTemplateID;
                newOPItem.ForTemplate = true;
                newOPItem.CreatedByUserID = lockInfo.UserID;
                newOPItem.DateCreated = DateTime.Now;
                newOPItem.ModifiedByUserID = lockInfo.UserID;
                newOPItem.DateModified = DateTime.Now;
                db.CalculationGroup.Add(newOPItem);
                // Saved so the returned group has its ID.
                db.SaveChanges();
            }

            return newOPItem;

        }
        
        /// <summary>
        /// Returns a template item in the row's group matching code and initial text, creating one
        /// modelled on the first item of that group when none exists.
        /// </summary>
        public static CalculationItem AddCalcItem(LockInfo lockInfo, IRenveFenDbContext db, Row so)
        {
            var newItem = db.CalculationItem.Where(obj => obj.Code == so.ItemCode && obj.DisplayText == so.InitialDisplaytext && obj.CalculationGroupID == so.CalculationGroupID &&
                obj.ForTemplate == true).FirstOrDefault();

            if (newItem == null)
            {
                // The first item found in the group serves as the model; a group with no items
                // gives null.
                CalculationItem ci = db.CalculationItem.Where(i => i.CalculationGroupID == so.CalculationGroupID).FirstOrDefault();
                if (ci == null)
                {
                    return null;
                }
                // Settings are copied from the model; only code and display text come from the
                // row.
                newItem = new CalculationItem();
                newItem.Sequence = ci.Sequence;
                newItem.ConsolidationDisallowed = ci.ConsolidationDisallowed;
                newItem.Code = so.ItemCode;
                newItem.CalculationGroupID = ci.CalculationGroupID;
                newItem.ValueMapType = ci.ValueMapType;
                newItem.ValueType = ci.ValueType;
                newItem.Hidden = ci.Hidden;
                newItem.DisplayText = so.InitialDisplaytext;
                newItem.AllowChildren = ci.AllowChildren;
                newItem.DTCMarkerID = ci.DTCMarkerID;
                newItem.DTCMarkerID = ci.DTCMarkerID;
                newItem.LinkedCalculationItemID = ci.LinkedCalculationItemID;
                newItem.ForTemplate = true;
                newItem.ValueTypePerGroupMap = ci.ValueTypePerGroupMap;
                newItem.CreatedByUserID = lockInfo.UserID;
                newItem.DateCreated = DateTime.Now;
                newItem.ModifiedByUserID = lockInfo.UserID;
                newItem.DateModified = DateTime.Now;
                db.CalculationItem.Add(newItem);
                // Saved so callers such as ChangeCTLItem can use the new item's ID.
                db.SaveChanges();
            }
            return newItem;
        }

        //multiple paste
        public static CalculationItem AddCalcItem(LockInfo lockInfo, IRenveFenDbContext db, XmlDataGridMultiplePaste cell)
        {
            var newItem = db.CalculationItem.Where(obj => obj.Code == cell.Code && obj.DisplayText == cell.CellDisplaytext && obj.CalculationGroupID == (int)cell.GroupCalculationID &&
                obj.ForTemplate == true).FirstOrDefault();

            if (newItem == null)
            {
                // Returns null below when the group has no items.
                CalculationItem ci = db.CalculationItem.Where(i => i.CalculationGroupID == (int)cell.GroupCalculationID).FirstOrDefault();
                if (ci == null)
                {
                    return null;
                }
                newItem = new CalculationItem();
                newItem.Sequence = ci.Sequence;
                newItem.ConsolidationDisallowed = ci.ConsolidationDisallowed;
                newItem.Code = cell.Code;
                newItem.CalculationGroupID = ci.CalculationGroupID;
                newItem.ValueMapType = ci.ValueMapType;
                newItem.ValueType = ci.ValueType;
                newItem.Hidden = ci.Hidden;
                newItem.DisplayText = cell.CellDisplaytext;
                newItem.AllowChildren = ci.AllowChildren;
                newItem.DTCMarkerID = ci.DTCMarkerID;
                newItem.DTCMarkerID = ci.DTCMarkerID;
                newItem.LinkedCalculationItemID = ci.LinkedCalculationItemID;
                newItem.ForTemplate = true;
                newItem.ValueTypePerGroupMap = ci.ValueTypePerGroupMap;
                newItem.CreatedByUserID = lockInfo.UserID;
                newItem.DateCreated = DateTime.Now;
                newItem.ModifiedByUserID = lockInfo.UserID;
                newItem.DateModified = DateTime.Now;
                db.CalculationItem.Add(newItem);
                // Saved so the returned item has its ID.
                db.SaveChanges();
            }
            return newItem;
        }

        /// <summary>
        /// Repoints the row's CTL item to newItem; newItem must already carry its ID, as items
        /// returned by AddCalcItem do.
        /// </summary>
        public static void ChangeCTLItem(LockInfo lockInfo, IRenveFenDbContext db, CalculationItem newItem, Row so)
        {
            var ctlItem = db.CTLItem.Where(i => i.CTLItemID == so.CTLItemID).FirstOrDefault();


            // The CTL item must exist; the lookup result is used without a null check.
            LogLogic.LogChange(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, (x) =>
            {
                x.CalculationItemID = newItem.CalculationItemID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            db.SaveChanges();
        }

        /// <summary>
        /// Multiple-paste variant keyed on the cell's CTL item ID.
        /// </summary>
        public static void ChangeCTLItem(LockInfo lockInfo, IRenveFenDbContext db, CalculationItem newItem, XmlDataGridMultiplePaste cell)
        {
            var ctlItem = db.CTLItem.Where(i => i.CTLItemID == cell.CTLItemId).FirstOrDefault();


            LogLogic.LogChange(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, (x) =>
            {
                x.CalculationItemID = newItem.CalculationItemID;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            db.SaveChanges();
        }

        /// <summary>
        /// Turns the row's group into a non-template group and, when newCalcGroup holds no CTL item
        /// for the old group ID, moves the old group's dependants over to newCalcGroup.
        /// </summary>
        public static void ChangeCalcGroup(LockInfo lockInfo, IRenveFenDbContext db, CalculationGroup newCalcGroup, Row so)
        {
            var calcGroup = db.CalculationGroup.Where(i => i.CalculationGroupID == so.CalculationGroupID).FirstOrDefault();

            LogLogic.LogChange(db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID, calcGroup, (x) =>
            {
                x.ForTemplate = false;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // The check looks for a CTL item in newCalcGroup that still carries the old group ID.
            RenveFen.Framework.Model.Entities.CTLItem ctlItem = newCalcGroup.CTLItems.FirstOrDefault(i => i.CalculationGroupID == (int)so.CalculationGroupID);

            if (ctlItem == null)
            {
                // When the new group has no items and allows no children, the old group's items
                // move across; otherwise only its CTL items and their dependants move.
                if (newCalcGroup.CalculationItems.Count == 0 && newCalcGroup.AllowChildren == false)
                {
                    foreach (var cig in calcGroup.CalculationItems)
                    {
                        // DeleteCTLItems receives all CTL items of the calculation item and
                        // returns one entity, which Remove marks for deletion on the next save.
                        db.CTLItem.Remove(DatabaseSelector.DeleteCTLItems(db, cig.CTLItems.ToList()));

                        LogLogic.LogChange(db.TransactionID, cig.CalculationItemID, lockInfo.UserID, cig, (x) =>
                        {
                            x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    // CTL items, tax journal items and review comments of the old group are each
                    // given the new group ID.
                    foreach (var ctlItem1 in calcGroup.CTLItems)
                    {
                        LogLogic.LogChange(db.TransactionID, ctlItem1.CTLItemID, lockInfo.UserID, ctlItem1, (x) =>
                        {
                            x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    foreach (var taxJournalItm in calcGroup.TaxJournalItems)
                    {
                        LogLogic.LogChange(db.TransactionID, taxJournalItm.TaxJournalItemID, lockInfo.UserID, taxJournalItm, (x) =>
                        {
                            x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    foreach (var calcReviewComment in calcGroup.CalcReviewComments)
                    {
                        LogLogic.LogChange(db.TransactionID, calcReviewComment.Id, lockInfo.UserID, calcReviewComment, (x) =>
                        {
                            x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    // Review comments still on the old group after the relink above are passed to
                    // DeleteCalcReviewComments.
                    DatabaseSelector.DeleteCalcReviewComments(db, calcGroup.CalcReviewComments.Where(c => c.CalculationGroupID == calcGroup.CalculationGroupID).ToList());

                    // Persists the moves before the follow-up queries below read the database.
                    _ = db.SaveChanges();


                    // Runs once per CTL item; each query returns the rows that still carry the old
                    // group ID in the database and moves them as well.
                    foreach (var ctlItem1 in calcGroup.CTLItems)
                    {

                        var taxJournalItems = db.TaxJournalItem.Where(ctlItm => ctlItm.CalculationGroupID == so.CalculationGroupID).ToList();
                        foreach (var taxJournalItm in taxJournalItems)
                        {
                            LogLogic.LogChange(db.TransactionID, taxJournalItm.TaxJournalItemID, lockInfo.UserID, taxJournalItm, (x) =>
                            {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                        var calcReviewComments = db.CalcReviewComment.Where(ctlItm => ctlItm.CalculationGroupID == so.CalculationGroupID).ToList();
                        foreach (var calcReviewComment in calcReviewComments)
                        {
                            LogLogic.LogChange(db.TransactionID, calcReviewComment.Id, lockInfo.UserID, calcReviewComment, (x) =>
                            {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }
                    }
                }
                else
                {
                    // Queried from the database, so these are the CTL items saved under the old
                    // group ID.
                    var calculationGroupCTLItems = db.CTLItem.Where(ctlItm => ctlItm.CalculationGroupID == so.CalculationGroupID).ToList();

                    foreach (var ctlItem1 in calculationGroupCTLItems)
                    {
                        LogLogic.LogChange(db.TransactionID, ctlItem1.CTLItemID, lockInfo.UserID, ctlItem1, (x) =>
                        {
                            x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });


                        // Tax journal items and review comments are moved only inside this loop,
                        // so a group with no CTL items keeps them on the old ID.
                        var taxJournalItems = db.TaxJournalItem.Where(ctlItm => ctlItm.CalculationGroupID == so.CalculationGroupID).ToList();
                        foreach (var taxJournalItm in taxJournalItems)
                        {
                            LogLogic.LogChange(db.TransactionID, taxJournalItm.TaxJournalItemID, lockInfo.UserID, taxJournalItm, (x) =>
                            {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                        var calcReviewComments = db.CalcReviewComment.Where(ctlItm => ctlItm.CalculationGroupID == so.CalculationGroupID).ToList();
                        foreach (var calcReviewComment in calcReviewComments)
                        {
                            LogLogic.LogChange(db.TransactionID, calcReviewComment.Id, lockInfo.UserID, calcReviewComment, (x) =>
                            {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                    }
                }

            }
            // One save persists every change made in this method, including the ForTemplate flag.
            _ = db.SaveChanges();
        }

        /// <summary>
        /// Turns the row's item into a non-template item and repoints the first CTL item that used
        /// it, along with its review comments, to newItem.
        /// </summary>
        public static void ChangeCalcCalcItem(LockInfo lockInfo, IRenveFenDbContext db, CalculationItem newItem, Row so)
        {
            var calcItem = db.CalculationItem.Where(i => i.CalculationItemID == so.CalculationItemID).FirstOrDefault();

            // Only the first CTL item for the old item is repointed.
            var ctlItem = db.CTLItem.Where(i => i.CalculationItemID == so.CalculationItemID).FirstOrDefault();

            LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
            {
                x.ForTemplate = false;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            // Review comments move only when such a CTL item exists.
            if (ctlItem != null)
            {
                LogLogic.LogChange(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, (x) =>
                {
                    x.CalculationItemID = newItem.CalculationItemID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

                var calcReviewComments = db.CalcReviewComment.Where(ctlItm => ctlItm.CalculationItemID == so.CalculationItemID).ToList();
                foreach (var calcReviewComment in calcReviewComments)
                {
                    LogLogic.LogChange(db.TransactionID, calcReviewComment.Id, lockInfo.UserID, calcReviewComment, (x) =>
                    {
                        x.CalculationItemID = newItem.CalculationItemID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }
            }
            // One save persists the flag and any repointing.
            _ = db.SaveChanges();
        }

        /// <summary>
        /// Renames the row's item, trying in turn a local copy of it, a local item with its ID, and
        /// the template item with its ID; when none match it creates a local copy carrying the new
        /// text.
        /// </summary>
        public static void RenameCalcItem(LockInfo lockInfo, IRenveFenDbContext db, Row so)
        {
            Logger.Log("[RenameCalcItem]", JsonConvert.SerializeObject(so));
            // A local copy is a non-template item whose OriginalCalculationItemID is the row's
            // item ID.
            CalculationItem localCalcItem = db.CalculationItem.FirstOrDefault(i => i.OriginalCalculationItemID == so.CalculationItemID && i.ForTemplate == false);
            if (localCalcItem != null)
            {
                LogLogic.LogChange(db.TransactionID, localCalcItem.CalculationItemID, lockInfo.UserID, localCalcItem, (x) =>
                {
                    x.DisplayText = so.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                db.SaveChanges();

                return;
            }

            // The row's ID may itself be a local (non-template) item.
            CalculationItem ci = db.CalculationItem.FirstOrDefault(i => i.CalculationItemID == so.CalculationItemID && i.ForTemplate == false);
            if (ci != null)
            {
                LogLogic.LogChange(db.TransactionID, ci.CalculationItemID, lockInfo.UserID, ci, (x) =>
                {
                    x.DisplayText = so.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                db.SaveChanges();
                return;
            }

            // In this branch the template item is renamed in place.
            var calcItem = db.CalculationItem.Where(obj => obj.CalculationItemID == so.CalculationItemID && obj.ForTemplate == true)
                .FirstOrDefault();
            Logger.Log("[RenameCalcItem] template type calcitem", JsonConvert.SerializeObject(calcItem));
            if (calcItem != null)
            {
                LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                {
                    x.DisplayText = so.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                db.SaveChanges();
            }
            else
            {

                //bureau selected
                calcItem = db.CalculationItem.FirstOrDefault(i => i.OriginalCalculationItemID == so.CalculationItemID && i.ForTemplate == false);
                if (calcItem == null)
                {

                    // The new local item takes its settings from the row and records the row's ID
                    // as its original.
                    calcItem = new CalculationItem();
                    calcItem.ConsolidationDisallowed = so.ConsolidationDisallowed;
                    calcItem.Sequence = so.Sequence;
                    calcItem.Code = so.ItemCode;
                    calcItem.CalculationGroupID = Convert.ToInt32(so.CalculationGroupID);
                    calcItem.ValueMapType = so.ValueMapType;
                    calcItem.ValueType = so.ValueType;
                    calcItem.Hidden = so.Hidden;
                    calcItem.AllowChildren = so.AllowChildren;
                    // The cast requires the row to carry a DTC marker ID.
                    calcItem.DTCMarkerID = (int)so.DTCMarkerID;
                    calcItem.LinkedCalculationItemID = so.LinkedCalculationItemID;
                    calcItem.ForTemplate = false;
                    calcItem.ValueTypePerGroupMap = so.ValueTypePerGroupMap;
                    calcItem.CreatedByUserID = lockInfo.UserID;
                    calcItem.DateCreated = DateTime.Now;
                    calcItem.ModifiedByUserID = lockInfo.UserID;
                    calcItem.DateModified = DateTime.Now;
                    calcItem.OriginalCalculationItemID = so.CalculationItemID;
                    calcItem.DisplayText = so.CellDisplaytext;

                    db.CalculationItem.Add(calcItem);
                    db.SaveChanges();
                }
                else
                {
                    LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                    {
                        x.DisplayText = so.CellDisplaytext;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                    db.SaveChanges();
                }
                return;
            }
        }


        /// <summary>
        /// Multiple-paste rename that returns the renamed item, or null when no candidate is found.
        /// </summary>
        public static CalculationItem RenameCalcItem(LockInfo lockInfo, IRenveFenDbContext db, XmlDataGridMultiplePaste cell)
        {
            var calcItem = db.CalculationItem.Where(obj => obj.CalculationItemID == cell.CalcItemId && obj.ForTemplate == true).FirstOrDefault();
            // A template item with this ID is renamed in place whether its Code is empty or not.
            if (calcItem != null && String.IsNullOrEmpty(calcItem.Code) == false)
            {
                LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                {
                    x.DisplayText = cell.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                db.SaveChanges();
            }
            else if (calcItem != null && String.IsNullOrEmpty(calcItem.Code) == true) //new CalcItem
            {
                LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                {
                    x.DisplayText = cell.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
                db.SaveChanges();
            }
            else
            {
                //bureau selected
                if (cell.CalcItemId != null)
                {
                    // Search order when there is no template item: a local copy of the cell's
                    // item, then a local item with the parent item ID, then any item with the
                    // cell's ID.
                    calcItem = db.CalculationItem.FirstOrDefault(i => i.OriginalCalculationItemID == cell.CalcItemId && i.ForTemplate == false);
                }
                if (calcItem == null)
                {
                    //added calc items sa bureau
                    calcItem = db.CalculationItem.Where(i => i.CalculationItemID == cell.ParentCalcItemId && i.ForTemplate == false).FirstOrDefault();
                }
                // The last lookup is skipped only when the cell's item ID is 0.
                if (calcItem == null && cell.CalcItemId != 0)
                {
                    //OG template type
                    calcItem = db.CalculationItem.Where(obj => obj.CalculationItemID == cell.CalcItemId).FirstOrDefault();
                }
                if (calcItem != null)
                {
                    LogLogic.LogChange(db.TransactionID, calcItem.CalculationItemID, lockInfo.UserID, calcItem, (x) =>
                    {
                        x.DisplayText = cell.CellDisplaytext;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                    db.SaveChanges();
                }
                else
                {
                    return null;
                }
            }
            // A final save runs even after the branches above already saved.
            db.SaveChanges();
            return calcItem;
        }

        /// <summary>
        /// Sets the CTL item's display text to the pasted text through the change log and saves.
        /// </summary>
        public static CTLItem RenameCTLItem(CTLItem ctlitem, LockInfo lockInfo, IRenveFenDbContext db, XmlDataGridMultiplePaste cell)
        {
            LogLogic.LogChange(db.TransactionID, ctlitem.CTLItemID, lockInfo.UserID, ctlitem, (x) =>
            {
                x.DisplayText = cell.CellDisplaytext;
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;
            });

            db.SaveChanges();
            return ctlitem;
        }
    }

    public partial class CTLOBComputation
    {
        /// <summary>
        /// The fields are filled by CreateObCalculation before Compute is called and are shared by
        /// all the methods of this class.
        /// </summary>
        public CTLHeader ctlHeader;
        /// <summary>
        /// CTL items keyed by CTLItemID, from the CTL header.
        /// </summary>
        public Dictionary<long, CTLItem> CTLItems;
        public List<CalculationGroup> calculationGroups;
        /// <summary>
        /// Parent groups whose values are summed from their children in the last pass of Compute.
        /// </summary>
        public List<CalculationGroup> calcGroupsWithCalcItemsOnly;
        /// <summary>
        /// Child groups valued directly from tax journal items or expression maps.
        /// </summary>
        public List<CalculationGroup> calcGroupChildren;
        /// <summary>
        /// SaveValues copies the matching CTL item's ID and account code onto each item-level CTLOB
        /// item.
        /// </summary>
        public List<CTLItem> CTLItemsSignificant;
        public List<CalculationItem> CalcItemsSignificant;
        public IRenveFenDbContext db;
        public LockInfo lockInfo;

        /// <summary>
        /// Only the first header is used, and only to reset its status.
        /// </summary>
        public List<CalcHeader> CalcHeaders;
        /// <summary>
        /// Working list searched by group, item and year; Compute adds parent items to it, while
        /// SaveValues adds new items to the context only.
        /// </summary>
        public List<CTLOBItem> CTLOBItems;
        /// <summary>
        /// Its SelectedYearAsInt is the one year that receives computed values; all other years get
        /// zero.
        /// </summary>
        public CTLOBHeader obCTL;
        /// <summary>
        /// The number of decimal places used to round tax journal amounts.
        /// </summary>
        public int decimalPlaces;

        /// <summary>
        /// Passed on to the journal lookup and compared with CompanyFinancialYear.CompanyID.
        /// </summary>
        public int? companyID;
        public int taxPeriodID;
        public TaxPeriod taxPeriod;
        public List<TaxYear> taxYears;
        /// <summary>
        /// Every write loops over this list, so it sets which years get rows.
        /// </summary>
        public List<TaxYear> taxYearsPlusPrevious;

        /// <summary>
        /// Passes run in a fixed order: reset, item values, group values, parent totals, because
        /// parents sum the child values written before them.
        /// </summary>
        public void Compute()
        {
            try
            {
                //clear existing ob
                if (CalcHeaders.Count > 0)
                {
                    // The local CTLOBItems declared below shadows the field inside this block.
                    CalcHeader calcHeader = CalcHeaders.FirstOrDefault();
                    calcHeader.Status = CalculationTemplateStatus.NotStarted;
                    var CTLOBItems = DatabaseSelector.GetLoadedCTLOBItems(db, calcHeader.CompanyID);
                    if (CTLOBItems.Count > 0)
                    {
                        // Zeroed in memory; the values are persisted by the next SaveChanges.
                        CTLOBItems.ToList().ForEach(s => s.Value = Decimal.Zero);
                    }
                }

                // Each significant item takes its value from its first tax journal item, else from
                // its first expression map; items with neither stay at zero.
                foreach (var ciSig in CalcItemsSignificant)
                {
                    // The CTL item with the same calculation item ID is passed on so SaveValues
                    // can copy its ID and account code.
                    var ctl = CTLItemsSignificant.Where(i => i.CalculationItemID == ciSig.CalculationItemID).FirstOrDefault();
                    var taxJnlItm = ciSig.TaxJournalItems.FirstOrDefault();
                    if (taxJnlItm != null)
                    {
                        decimal? value = ForLoopTaxJournalComputation(this, taxJnlItm);
                        SaveValues(calcGroupChildren, value, ctl, ciSig);
                    }
                    else
                    {
                        var exp = ciSig.ExpressionMaps.FirstOrDefault();
                        if (exp != null)
                        {
                            decimal? value = ForLoopDMLComputation(this, exp);
                            SaveValues(calcGroupChildren, value, ctl, ciSig);
                        }
                    }
                }
                db.SaveChanges();

                // Groups use only their group-level tax journal items and expression maps, those
                // without a CalculationItemID.
                foreach (var cgSig in calcGroupChildren)
                {
                    var taxJnlItm = cgSig.TaxJournalItems.Where(i => i.CalculationItemID == null).FirstOrDefault();
                    if (taxJnlItm != null)
                    {
                        decimal? value = ForLoopTaxJournalComputation(this, taxJnlItm);
                        SaveValues(cgSig, value);
                    }
                    else
                    {
                        var exp = cgSig.ExpressionMaps.Where(i => i.CalculationItemID == null).FirstOrDefault();
                        if (exp != null)
                        {
                            decimal? value = ForLoopDMLComputation(this, exp);
                            SaveValues(cgSig, value);
                        }
                    }
                }
                db.SaveChanges();

                foreach (var parent in calcGroupsWithCalcItemsOnly)
                {
                    // The number of years other than the selected one; for example, seven years
                    // including the selected one give 6.
                    int renveFenYearsMinusCurrentCount = taxYearsPlusPrevious.Count - taxYearsPlusPrevious.Count(i => i.TaxYearID == obCTL.SelectedYearAsInt);
                    // The children of this parent, in their list order.
                    var children = calcGroupChildren.Where(i => i.ParentCalculationGroupID == parent.CalculationGroupID).ToList();

                    // Child-group counts per parent; rebuilt for every parent although it does not
                    // depend on the parent.
                    Dictionary<int, int> childrenCounts = calcGroupChildren.GroupBy(i => i.ParentCalculationGroupID).ToDictionary(g => g.Key, g => g.Count());

                    // Parent totals are built year by year from the child items of the same year.
                    foreach (var year in taxYearsPlusPrevious)
                    {
                        foreach (var child in children)
                        {
                            // A missing parent item for this year is created, saved, added to the
                            // working list and found again.
                            var parentCTLOBItem = CTLOBItems.Where(i => i.CalculationGroupID == parent.CalculationGroupID && i.TaxYearID == year.TaxYearID).FirstOrDefault();
                            if (parentCTLOBItem == null)
                            {
                                var item = new CTLOBItem();
                                item.CTLOBHeaderID = obCTL.CTLOBHeaderID;
                                item.CalculationGroupID = parent.CalculationGroupID;
                                item.TaxYearID = year.TaxYearID;
                                db.CTLOBItem.Add(item);
                                db.SaveChanges();
                                CTLOBItems.Add(item);
                                parentCTLOBItem = CTLOBItems.Where(i => i.CalculationGroupID == parent.CalculationGroupID && i.TaxYearID == year.TaxYearID).FirstOrDefault();
                            }
                            // First throws if a child has no item for this year in the working
                            // list.
                            var childCTLOBItem = CTLOBItems.First(i => i.CalculationGroupID == child.CalculationGroupID && i.TaxYearID == year.TaxYearID);

                            // Parents with no children recorded get no total.
                            if (childrenCounts.ContainsKey(parent.CalculationGroupID) == true)
                            {
                                // Summing happens only when the child count equals the number of
                                // non-selected years: with seven years that number is 6, so a
                                // parent with six children is summed and one with three is not.
                                if (childrenCounts[parent.CalculationGroupID] == renveFenYearsMinusCurrentCount)
                                {
                                    // In the selected year the parent is reset to 0 before the
                                    // first child is added, so children accumulate; in other
                                    // years it is reset only while it is still zero or null, so
                                    // children accumulate there too.
                                    if ((year.TaxYearID == obCTL.SelectedYearAsInt && child == children[0]) ||
                                        (
                                        year.TaxYearID != obCTL.SelectedYearAsInt &&
                                        (parentCTLOBItem.Value == decimal.Zero || parentCTLOBItem.Value == null)
                                        )
                                        )
                                    {
                                        parentCTLOBItem.Value = 0;
                                    }
                                    // The same item as parentCTLOBItem, found again with the same
                                    // predicate.
                                    var ctlOBItem = CTLOBItems.First(i => i.CalculationGroupID == parent.CalculationGroupID && i.TaxYearID == year.TaxYearID);
                                    // Lifted decimal addition: a null child value makes the parent
                                    // null.
                                    ctlOBItem.Value += childCTLOBItem.Value;
                                }
                            }
                        }
                    }
                }
                db.SaveChanges();
            }
            catch (Exception e)
            {
                // The failure is logged and rethrown; earlier passes have already saved their
                // changes.
                Logger.Log(e.StackTrace, e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Writes a group-level value to every year: the selected year gets value and each other
        /// year gets zero, e.g. 500 for the selected year and 0 for the rest.
        /// </summary>
        public void SaveValues(CalculationGroup calcGroup, decimal? value = 0m)
        {
            foreach (var year in taxYearsPlusPrevious)
            {
                // The lookup matches only group and year, so the first item for the group in that
                // year is used, with or without a CalculationItemID.
                var ctlOBItem = CTLOBItems.Where(i => i.CalculationGroupID == calcGroup.CalculationGroupID && i.TaxYearID == year.TaxYearID).FirstOrDefault();
                if (ctlOBItem == null)
                {
                    // New items go only into the context, not into the CTLOBItems list.
                    var ctlOBItemTemp = new CTLOBItem();
                    ctlOBItemTemp.CTLOBHeaderID = obCTL.CTLOBHeaderID;
                    ctlOBItemTemp.CalculationGroupID = calcGroup.CalculationGroupID;
                    ctlOBItemTemp.TaxYearID = year.TaxYearID;
                    ctlOBItemTemp.Value = (year.TaxYearID == obCTL.SelectedYearAsInt) ? value : decimal.Zero;
                    db.CTLOBItem.Add(ctlOBItemTemp);
                }
                else
                {
                    ctlOBItem.Value = (year.TaxYearID == obCTL.SelectedYearAsInt) ? value : decimal.Zero;
                }

            }
            // Saved once after all years.
            db.SaveChanges();
        }

        /// <summary>
        /// Writes an item-level value to every year in the item's group, linking each CTLOB item to
        /// the CTL item passed in.
        /// </summary>
        public void SaveValues(List<CalculationGroup> calcGroup, decimal? value = 0m, CTLItem ctl = null, CalculationItem calcItem = null)
        {
            foreach (var year in taxYearsPlusPrevious)
            {
                // The group is found in the given list by the item's group ID and must be present.
                var calcGroupTemp = calcGroup.Where(i => i.CalculationGroupID == Convert.ToInt32(calcItem.CalculationGroupID)).FirstOrDefault();

                // Items are matched on group, calculation item and year together.
                var ctlOBItem = CTLOBItems.Where(i => i.CalculationGroupID == calcGroupTemp.CalculationGroupID && i.CalculationItemID == calcItem.CalculationItemID && i.TaxYearID == year.TaxYearID).FirstOrDefault();

                if (ctlOBItem == null)
                {
                    var ctlOBItemTemp = new CTLOBItem();
                    ctlOBItemTemp.CTLOBHeaderID = obCTL.CTLOBHeaderID;
                    ctlOBItemTemp.CalculationGroupID = calcGroupTemp.CalculationGroupID;
                    ctlOBItemTemp.CalculationItemID = calcItem.CalculationItemID;
                    ctlOBItemTemp.TaxYearID = year.TaxYearID;
                    ctlOBItemTemp.Value = (year.TaxYearID == obCTL.SelectedYearAsInt) ? value : decimal.Zero;
                    // The CTL item must be supplied; its long ID is cast to int here.
                    ctlOBItemTemp.CTLItemID = (int)ctl.CTLItemID;
                    ctlOBItemTemp.AccountCode = ctl.AccountCode;                   
                    db.CTLOBItem.Add(ctlOBItemTemp);                    
                }
                else
                {
                    ctlOBItem.Value = (year.TaxYearID == obCTL.SelectedYearAsInt) ? value : decimal.Zero;
                    ctlOBItem.CTLItemID = (int)ctl.CTLItemID;
                    ctlOBItem.AccountCode = ctl.AccountCode;
                }

            }
            // Saved once after all years.
            db.SaveChanges();
        }

        /// <summary>
        /// Looks up a tax journal amount for the group of taxJnlItm, chosen by journal code,
        /// rounded to the configured decimal places.
        /// </summary>
        public decimal? ForLoopTaxJournalComputation(CTLOBComputation ctlObContext, TaxJournalItem taxJnlItm)
        {
            // Four passes over the same journal item; their results are added at the end.
            decimal[] forLoopOutputs = new int[] { 0, 1, 2, 3 }
            .Select(i =>
            {
                // A local db shadows the field; both refer to the same context.
                IRenveFenDbContext db = ctlObContext.db;
                int? companyID = db.CompanyID;
                decimal newDRValue = 0;
                decimal newCRValue = 0;
                decimal newYTDDRValue = 0;
                decimal newYTDCRValue = 0;
                CompanyJournal JN_Group;

                // The journal code is built from the description of the selected year.
                var taxCalculationYear = db.TaxYear.Where(j => j.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt).FirstOrDefault();
                string journalCode = taxCalculationYear.Description + "/CTLOB/JN_Group";
                JN_Group = DatabaseSelector.GetCompanyJournal(db, journalCode, ctlObContext.companyID);

                // The per-year lambdas write to the shared locals newCRValue and the others, so
                // when several years match, the last year in the list decides the value; years
                // are not summed here.
                ctlObContext.taxYearsPlusPrevious
                .ForEach(year =>
                {
                    // The journal header is looked up for each year, while the tax period always
                    // comes from the context's tax period.
                    TaxJournalHeader journalHeader = DatabaseSelector.GetMappedOpenTaxJournalHeader(db, year.TaxYearID, (int)companyID);
                    TaxPeriod currentTaxPeriod = DatabaseSelector.GetCurrentTaxPeriodOfTaxYear(db, ctlObContext.taxPeriod);
                    TaxJournalItem itemCalcGroup = DatabaseSelector.FetchCalcGroup(journalHeader.TaxJournalHeaderID, currentTaxPeriod.TaxPeriodID, (int)taxJnlItm.CalculationGroupID, journalCode, db);

                    switch (journalCode)
                    {
                        // The switch compares journalCode with four fixed codes; any other code
                        // leaves all four totals at zero.
                        case "TJN-9495":
                            if (i == 0)
                            {
                                // Math.Round uses banker's rounding, so 2.345 rounded to two
                                // places gives 2.34.
                                newCRValue = Math.Round(DatabaseSelector.GetYearCreditAmountOrValue(journalHeader.TaxJournalHeaderID, (int)taxJnlItm.CalculationGroupID, currentTaxPeriod.TaxPeriodID, db), ctlObContext.decimalPlaces);
                            }
                            break;
                        case "TJN-9496":
                            if (i == 0)
                            {
                                newDRValue = Math.Round(DatabaseSelector.GetYearDebitAmountOrValue(journalHeader.TaxJournalHeaderID, (int)taxJnlItm.CalculationGroupID, currentTaxPeriod.TaxPeriodID, db), ctlObContext.decimalPlaces);
                            }
                            break;
                        case "TJN-9497":
                            if (i == 0)
                            {
                                newYTDCRValue = Math.Round(DatabaseSelector.GetYearToDateCreditAmountOrValue(journalHeader.TaxJournalHeaderID, (int)taxJnlItm.CalculationGroupID, currentTaxPeriod.TaxPeriodID, db), ctlObContext.decimalPlaces);
                            }
                            break;
                        case "TJN-9498":
                            if (i == 0)
                            {
                                newYTDDRValue = Math.Round(DatabaseSelector.GetYearToDateDebitAmountOrValue(journalHeader.TaxJournalHeaderID, (int)taxJnlItm.CalculationGroupID, currentTaxPeriod.TaxPeriodID, db), ctlObContext.decimalPlaces);
                            }
                            break;
                        default:
                            break;
                    }
                   
                });


                // The total that matches the journal code is returned; any other code returns 0.
                return journalCode == "TJN-9495" ? newCRValue :
                       journalCode == "TJN-9496" ? newDRValue :
                       journalCode == "TJN-9497" ? newYTDCRValue :
                       journalCode == "TJN-9498" ? newYTDDRValue : 0;
            })
            .ToArray();

            // Each of the four passes runs the same lookup with identical inputs, so the
            // sum is four times the single value unless some pass returns zero; only the index i
            // gates which passes assign, and every assignment is guarded by i == 0.
            return forLoopOutputs[0] + forLoopOutputs[1] + forLoopOutputs[2] + forLoopOutputs[3];
        }

        /// <summary>
        /// Sums, over every year in taxYearsPlusPrevious, the amount the match logic computes for
        /// the expression map, with a special path for the MAT_FBU_FPA and PLOVO_FBA combination.
        /// </summary>
        public decimal? ForLoopDMLComputation(CTLOBComputation ctlObContext, ExpressionMap exp)
        {

            // Twelve periods in the selected year mean a full year; any other count triggers the
            // mid-year suffix below.
            int totalMonths = db.TaxPeriod.Where(i => i.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt).Count();
            int midYearApril = 0;

            if (totalMonths != 12)
            {
                DateTime endDate = db.TaxPeriod.Where(i => i.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt && i.EndDateMonthType == "CM").First().EndDate;
                // Example: an end month of 2 gives (2 + 2) * 100 = 400, later used as a period ID
                // suffix, so tax year 57 becomes 57400.
                midYearApril = Math.Max(0, 2 + endDate.Month) * 100;
            }
            
            string expCode = exp.Code;
            MappingType mappingType = db.MappingType.FirstOrDefault(c => c.MappingTypeID == exp.MappingTypeID);
            // An empty code when the mapping type is missing, so every code comparison below fails
            // and the default branches apply.
            string matchTypeCode = mappingType != null ?
                mappingType.Code :
                "";
            Logger.Log("CTLOGIC", $"ExpressionMap: {exp.CalculationItem?.DisplayText}");

            // First throws if no "BU" match type exists.
            var matchType = db.MatchType.First(i => i.Code == "BU");
            var expComps = DatabaseSelector.GetExpressionCompositions(db, expCode, matchType.MatchTypeID, DatabaseSelector.GetTaxYear(db, ctlObContext.obCTL.SelectedYearAsInt).PeriodOfAssessment).ToList();


            DateTime endDateAssessmentYearMidYear = DateTime.Parse($"01 {Convert.ToInt32(ctlObContext.obCTL.SelectedYearAsInt) + 12} 00:00:00.000");
            TaxYear taxYearEndingOfAssessmentYearMidYear = DatabaseSelector.GetBasedOnDescriptionOfRateAmount(db, endDateAssessmentYearMidYear);

            // Mid-year details and amounts are loaded only for "FDMLM" and "FDMLMNL"; for other
            // codes both are null, and the same values go into every year's parameters.
            var detailsAssessmentYearMidYear = matchTypeCode == "FDMLM" ? DatabaseSelector.GetDMLDetailsForAssessmentYear(db, taxYearEndingOfAssessmentYearMidYear.TaxYearID, taxYearEndingOfAssessmentYearMidYear.TaxYearID) :
                matchTypeCode == "FDMLMNL" ? DatabaseSelector.GetDMLDetails(db, taxYearEndingOfAssessmentYearMidYear.TaxYearID, taxYearEndingOfAssessmentYearMidYear.TaxYearID) :
                null;

            var amountsAssessmentYearMidYear = matchTypeCode == "FDMLM" ? DatabaseSelector.GetDMLAmountsForAssessmentYear(db, detailsAssessmentYearMidYear.Select(k => k.DMLHeaderID).ToArray()) :
                matchTypeCode == "FDMLMNL" ? DatabaseSelector.GetDMLAmounts(db, detailsAssessmentYearMidYear.Select(k => k.DMLHeaderID).ToArray(), taxYearEndingOfAssessmentYearMidYear.TaxYearID) :
                null;


            var taxYears = DatabaseSelector.GetTaxYearsFromAssessmentYearMapping(db, matchTypeCode);

            // Sum over nullable decimals skips nulls, e.g. 100, null and 50 give 150.
            decimal? value = ctlObContext.taxYearsPlusPrevious
                .Select(i =>
                {
                    var taxYear = new TaxYear();
                    // For MAT_ and PLOVO codes, "FPA" uses the selected year for every iteration;
                    // "FBU" and "MAT" use the iteration year; "FITDA" uses the year before it.
                    if (expCode.Contains("MAT_") || expCode.Contains("PLOVO"))
                    {
                        taxYear =
                        matchTypeCode == "FPA" ? ctlObContext.taxYearsPlusPrevious.First(j => j.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt)
                                                                                                                                                   :
                        matchTypeCode == "FBU" || matchTypeCode == "MAT" ?
                        ctlObContext.taxYearsPlusPrevious.First(j => j.TaxYearID == i.TaxYearID) :
                        matchTypeCode == "FITDA" ?
                        DatabaseSelector.GetTaxYear(db, DatabaseSelector.PreviousTaxYear(db, i.TaxYearID)) :
                        DatabaseSelector.GetTaxYear(db, i.TaxYearID);
                    }

                    else
                    {
                        // For other codes "FPA" also uses the iteration year.
                        taxYear = matchTypeCode == "FBU" || matchTypeCode == "FPA" || matchTypeCode == "MAT" ?
                                    ctlObContext.taxYearsPlusPrevious.First(j => j.TaxYearID == i.TaxYearID) :
                                    matchTypeCode == "FITDA" ?
                                    DatabaseSelector.GetTaxYear(db, DatabaseSelector.PreviousTaxYear(db, i.TaxYearID)) :
                                    DatabaseSelector.GetTaxYear(db, i.TaxYearID);
                    }

                    DateTime endDate = taxYear.EndDate;
                    // Non-January companies with "FBU" or "FPA" and a MAT_ code get a built period
                    // ID, e.g. tax year 57 ending in April (30 days) gives 57030.
                    TaxPeriod taxPeriodToUse =
                    ctlObContext.db.CompanyFinancialYear.FirstOrDefault(c => c.CompanyID == ctlObContext.companyID).StartingMonth != "Jan" && (matchTypeCode == "FBU" || matchTypeCode == "FPA") && expCode.Contains("MAT_") ?
                    new TaxPeriod
                    {
                        TaxPeriodID = Convert.ToInt32($"{taxYear.TaxYearID}0{DateTime.DaysInMonth(taxYear.EndDate.Year, taxYear.EndDate.Month)}")
                    }
                    :
                    matchTypeCode == "FPA" && ctlObContext.taxYearsPlusPrevious.Where(j => j.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt).FirstOrDefault().EndDate.Month != 12 ?
                                        new TaxPeriod
                                        {
                                            TaxPeriodID = Convert.ToInt32($"{taxYear.TaxYearID}{midYearApril}")
                                        } :
                                        DatabaseSelector.GetTaxYearTaxPeriod(db, taxYear.TaxYearID, endDate);

                    // The four codes "FITDA", "FBU", "MAT" and "FPA" read assessment-year details;
                    // other codes read plain details.
                    var details = matchTypeCode == "FITDA" || matchTypeCode == "FBU" || matchTypeCode == "MAT" || matchTypeCode == "FPA" ?
                                  DatabaseSelector.GetDMLDetailsForAssessmentYear(db, taxYear.TaxYearID, i.TaxYearID) :
                                  DatabaseSelector.GetDMLDetails(db, taxYear.TaxYearID, i.TaxYearID);

                    // Assessment-year amounts are used only when some detail's reference code
                    // equals the expression code, and then only for those details.
                    var amounts = details.Any(i => i.ReferencePageNumberDTI == exp.Code) && (matchTypeCode == "FITDA" || matchTypeCode == "FBU" || matchTypeCode == "MAT" || matchTypeCode == "FPA") ?
                                  DatabaseSelector.GetDMLAmountsForAssessmentYear(db, details.Where(k => k.ReferencePageNumberDTI == exp.Code).Select(k => k.DMLHeaderID).ToArray()) :
                                  DatabaseSelector.GetDMLAmounts(db, details.Select(k => k.DMLHeaderID).ToArray());

                    decimal? result = 0m;

                    // The computed amount for this year, before the special path below may replace
                    // it.
                    var output = ctlObContext.ProcessMatchAndComputateRateAmount(new MatchTypeParams
                    {
                        matchTypeCode = matchTypeCode,
                        i = i,
                        ctlObContext = ctlObContext,

                        endDate = endDate,
                        taxPeriodToUse = taxPeriodToUse,

                        details = details,
                        amounts = amounts,

                        detailsAssessmentYearMidYear = detailsAssessmentYearMidYear,
                        amountsAssessmentYearMidYear = amountsAssessmentYearMidYear

                    }).amount;


                    // This path replaces the year's amount with the sum of two computations built
                    // from year i.
                    if (matchTypeCode == "MAT_FBU_FPA" && expCode == "PLOVO_FBA")
                    {
                        // Both entries take their ID and end date from year i.
                        List<TaxYear> matchingTypeTaxYearPair = [
                            new TaxYear { TaxYearID = i.TaxYearID, EndDate = i.EndDate },
                    new TaxYear { TaxYearID = ctlObContext.taxYearsPlusPrevious.First(j => j.TaxYearID == i.TaxYearID).TaxYearID, EndDate = ctlObContext.taxYearsPlusPrevious.First(j => j.TaxYearID == i.TaxYearID).EndDate }
                        ];

                        foreach (TaxYear taxYearPair in matchingTypeTaxYearPair)
                        {
                            // Here matchTypeCode is "MAT_FBU_FPA", so the "FBU" and "FPA" tests
                            // fail and the period always comes from GetTaxYearTaxPeriod.
                            TaxPeriod taxPeriodToUse_FourMonthRule =
                                ctlObContext.db.CompanyFinancialYear.FirstOrDefault(c => c.CompanyID == ctlObContext.companyID).StartingMonth != "Jan" && (matchTypeCode == "FBU" || matchTypeCode == "FPA") && expCode.Contains("MAT_")
                                ? new TaxPeriod
                                {
                                    TaxPeriodID =
                                        Convert.ToInt32($"{taxYearPair.TaxYearID}0{DateTime.DaysInMonth(taxYearPair.EndDate.Year, taxYearPair.EndDate.Month)}")
                                }
                                :
                                matchTypeCode == "FPA" && ctlObContext.taxYearsPlusPrevious.Where(j => j.TaxYearID == ctlObContext.obCTL.SelectedYearAsInt).FirstOrDefault().EndDate.Month != 12
                                ? new TaxPeriod
                                {
                                    TaxPeriodID = Convert.ToInt32($"{taxYearPair.TaxYearID}{midYearApril}")
                                }
                                :
                                DatabaseSelector.GetTaxYearTaxPeriod(db, taxYearPair.TaxYearID, taxYearPair.EndDate);


                            // Since the code here is "PLOVO_FBA", January-start companies pass the
                            // year ID twice, and others pass 0 and then the year ID.
                            var details_FourMonthRule = expCode.Contains("PLOVO_FBA") &&
                                DatabaseSelector.GetCompanyFinancialYear(db, ctlObContext.companyID).StartingMonth == "Jan"
                                ? DefinedTaxMarkerValue.TryGetDetails(db, expCode, taxYearPair.TaxYearID, taxYearPair.TaxYearID)
                                : (expCode == "RATNG_ORIGIP" && DatabaseSelector.GetCompanyFinancialYear(db, ctlObContext.companyID).StartingMonth != "Jan") ||
                                (expCode == "RATNG_FBU"
                                && DatabaseSelector.GetCompanyFinancialYear(db, ctlObContext.companyID).StartingMonth != "Jan")
                                ? DefinedTaxMarkerValue.TryGetDetails(db, expCode, taxYearPair.TaxYearID, taxYearPair.TaxYearID)
                                : matchTypeCode == "MAT_FBU_FPA" && expCode == "PLOVO_FBA"
                                  && DatabaseSelector.GetCompanyFinancialYear(db, ctlObContext.companyID).StartingMonth != "Jan"
                                ? DefinedTaxMarkerValue.TryGetDetails(db, expCode, 0, taxYearPair.TaxYearID)
                                : DefinedTaxMarkerValue.TryGetDetails(db, expCode, 0, taxYearPair.TaxYearID);


                            Logger.Log("[details_FourMonthRule]", JsonConvert.SerializeObject(details_FourMonthRule));
                            // "MAT_FBU_FPA" is not one of the four codes, so the choice depends on
                            // whether any detail has basis "FPA001".
                            var amounts_FourMonthRule =
                                matchTypeCode == "FITDA" ||
                                matchTypeCode == "FBU" ||
                                matchTypeCode == "MAT" ||
                                matchTypeCode == "FPA"
                                ? DatabaseSelector.GetDMLAmountsForAssessmentYear(db, details_FourMonthRule.Select(k => k.DMLHeaderID).ToArray())
                                : details_FourMonthRule.Any(z => z.Basis == "FPA001")
                                ? DatabaseSelector.GetDMLAmounts(db, details_FourMonthRule.Select(k => k.DMLHeaderID).ToArray(), taxYearPair.TaxYearID)
                                : DatabaseSelector.GetDMLAmounts(db, details_FourMonthRule.Select(k => k.DMLHeaderID).ToArray());

                            Logger.Log("[amounts_FourMonthRule]", JsonConvert.SerializeObject(amounts_FourMonthRule));

                            Logger.Log($"[Four Month Rule] TaxPeriod", taxPeriodToUse_FourMonthRule.TaxPeriodID);
                            var fourMonthRuleOutput = ctlObContext.ProcessMatchAndComputateRateAmount(new MatchTypeParams
                            {
                                matchTypeCode = matchTypeCode,
                                i = taxYearPair,
                                ctlObContext = ctlObContext,

                                endDate = taxYearPair.EndDate,
                                taxPeriodToUse = taxPeriodToUse_FourMonthRule,

                                details = details_FourMonthRule,
                                amounts = amounts_FourMonthRule,

                                detailsAssessmentYearMidYear = detailsAssessmentYearMidYear,
                                amountsAssessmentYearMidYear = amountsAssessmentYearMidYear
                            });
                            // Lifted addition: a null amount makes result null for the rest of the
                            // loop.
                            result += fourMonthRuleOutput.amount;
                            Logger.Log($"[Four Month Rule] Result", result);
                        }
                        // The year's amount becomes the summed result.
                        output = result;
                    }
                    return output;

                }).Sum();

            // Sum already returns a value, so the fallback only guards the nullable type.
            return value ?? 0m;

        }

    }
}
