using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        private static readonly LoggerAdapter Logger = LogManagerAdapter.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

#if OTHER_VERSION // the copy built is the next one in this file; this one is written for another model (CalculationItem.Caption/ItemTypeID/IsCalculated..., CTCItem.Depreciation/Amount/SAR/IsOnlyForSpecialIncome... exist nowhere)
        /// <summary>
        /// Adds itemCount items to the group, each with one plain CTC item and, when the group
        /// allows special income, one extra CTC item per income category. Runs only while the lock
        /// in lockInfo is held, and items are saved one at a time, so a failure partway through
        /// leaves the earlier items saved.
        /// </summary>
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int itemCount, string itemTitle, int calcHeaderID, LockInfo lockInfo)
        {
            Logger.TraceEnter(nameof(AddItems), new Tuple<string, string>("traceLevel", "1"));
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception batchException = null;

                try
                {
                    var calcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);

                    var calcGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);

                    var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);

                    var currentCalcItems = calcItems.FilterByGroup(calculationGroupID);

                    for (var i = 0; i < itemCount; i++)
                    {
                        var newName = itemTitle;

                        var nextCount = 1;

                        // Picks the first free caption: the bare title, then title2, title3 and so
                        // on. With "Other" and "Other2" already in the group, the next item
                        // becomes "Other3". The count restarts at 1 for every item, and the search
                        // ends because each step tries a new caption.
                        while (true)
                        {
                            if (nextCount == 1)
                            {
                                newName = itemTitle;
                            }
                            else
                            {
                                newName = $"{itemTitle}{nextCount}";
                            }

                            // Captions are compared exactly, case included, and only against items
                            // of this group. Items from other groups may share the caption.
                            if (!currentCalcItems.Any(calcItem => calcItem.Caption == newName))
                            {
                                break;
                            }

                            nextCount++;
                        }

                        // The ID passed to LogChange is read before the entity is saved, so it is
                        // whatever the new entity holds at that point, not a key issued by the
                        // database.
                        var newItem = db.CalculationItem.Create();
                        db.CalculationItem.Add(newItem);

                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem,
                            calcItem =>
                            {
                                calcItem.CalculationGroupID = calculationGroupID;
                                calcItem.ItemTypeID = 5;
                                calcItem.IsCalculated = false;
                                calcItem.IsCondition = false;
                                calcItem.IsReadOnly = false;
                                calcItem.IsPercentage = false;
                                calcItem.IsNumber = true;
                                calcItem.IsDecimal = false;
                                calcItem.IsCurrency = false;
                                calcItem.IsJsonDelta = false;
                                calcItem.ShowCaption = true;
                                calcItem.IsDeferredTax = false;
                                calcItem.IsHidden = false;
                                calcItem.IsSyncId = false;
                                calcItem.IsDeferredTaxParent = false;
                                calcItem.IsCountOnlyValue = false;
                                calcItem.IsCTCDependent = false;
                                calcItem.IsCTCDependentReadOnly = false;
                                calcItem.IsParentSumCTC = false;
                                calcItem.IsTrigger = false;
                                calcItem.IsClearOnOverride = false;
                                calcItem.IsCalculatedOnSuggestion = false;
                                calcItem.IsDeferredTaxFullyProvided = false;
                                calcItem.IsLineItem = false;
                                calcItem.ParentWorksheetItemID = 0;
                                calcItem.ReferenceGuid = string.Empty;
                                calcItem.IsReadOnlyAggregate = false;
                                calcItem.IsParentSumVisible = true;
                                calcItem.IsAlwaysRecalculate = false;

                                // The caption is set inside the change callback, so the logged
                                // change includes it along with the fixed defaults above.
                                calcItem.Caption = newName;
                            });

                        // Adding the new item to the working list makes the next pass of the
                        // caption search see it, so two items added in one call never share a
                        // caption.
                        currentCalcItems.Add(newItem);

                        // Saved here so the CTC items below take the new item's key.
                        await db.SaveChangesAsync();

                        var newCTCItem = db.CTCItem.Create();
                        db.CTCItem.Add(newCTCItem);

                        LogLogic.LogChange(db.TransactionID, newCTCItem.CTCItemID, lockInfo.UserID, newCTCItem,
                            newItemCTCItem =>
                            {
                                newItemCTCItem.CalcHeaderID = calcHeaderID;
                                // Links to the key the save above gave the new item.
                                newItemCTCItem.CalculationItemID = newItem.CalculationItemID;

                                newItemCTCItem.Depreciation = false;
                                newItemCTCItem.AmortisationArt11Dot4 = false;
                                newItemCTCItem.AmortisationArt23 = false;
                                newItemCTCItem.UnitsOfProduction = false;
                                newItemCTCItem.RecoupmentIAA = false;
                                newItemCTCItem.RecoupmentIAAAsset = false;
                                newItemCTCItem.RecoupmentIAAWriteOff = false;
                                newItemCTCItem.UnrealisedForeignExchangeAmount = false;
                                newItemCTCItem.UnrealisedForeignExchange = false;
                                newItemCTCItem.ExcludeFromBooksDebit = false;
                                newItemCTCItem.ExcludeFromBooksCredit = false;
                                newItemCTCItem.Amount = false;
                                newItemCTCItem.SAR = false;
                                newItemCTCItem.ALLFormula = false;
                                newItemCTCItem.S11G1 = false;
                                newItemCTCItem.PopulateComparativeAmount = false;
                                newItemCTCItem.IsOnlyForSpecialIncome = false;
                            });

                        // The extra special-income rows are added only when the group allows it
                        // and the calculation has at least one income category. Otherwise the item
                        // gets just the plain CTC row.
                        if (calcGroup.AllowSpecialIncome && incomeCategories.Count > 0)
                        {
                            foreach (var companyIncomeCategory in incomeCategories)
                            {
                                var specialNewItem = db.CTCItem.Create();
                                db.CTCItem.Add(specialNewItem);

                                LogLogic.LogChange(db.TransactionID, specialNewItem.CTCItemID, lockInfo.UserID, specialNewItem,
                                    specialNewItemCTCItem =>
                                    {
                                        specialNewItemCTCItem.CalcHeaderID = calcHeaderID;
                                        specialNewItemCTCItem.CalculationItemID = newItem.CalculationItemID;
                                        specialNewItemCTCItem.CompanyIncomeCategoryID = companyIncomeCategory.CompanyIncomeCategoryID;

                                        specialNewItemCTCItem.Depreciation = false;
                                        specialNewItemCTCItem.AmortisationArt11Dot4 = false;
                                        specialNewItemCTCItem.AmortisationArt23 = false;
                                        specialNewItemCTCItem.UnitsOfProduction = false;
                                        specialNewItemCTCItem.RecoupmentIAA = false;
                                        specialNewItemCTCItem.RecoupmentIAAAsset = false;
                                        specialNewItemCTCItem.RecoupmentIAAWriteOff = false;
                                        specialNewItemCTCItem.UnrealisedForeignExchangeAmount = false;
                                        specialNewItemCTCItem.UnrealisedForeignExchange = false;
                                        specialNewItemCTCItem.ExcludeFromBooksDebit = false;
                                        specialNewItemCTCItem.ExcludeFromBooksCredit = false;
                                        specialNewItemCTCItem.Amount = false;
                                        specialNewItemCTCItem.SAR = false;
                                        specialNewItemCTCItem.ALLFormula = false;
                                        specialNewItemCTCItem.S11G1 = false;
                                        specialNewItemCTCItem.PopulateComparativeAmount = false;
                                        // Only these per-category rows set IsOnlyForSpecialIncome
                                        // to true and carry a CompanyIncomeCategoryID. The plain
                                        // row above leaves the category unset.
                                        specialNewItemCTCItem.IsOnlyForSpecialIncome = true;
                                    });
                            }
                        }

                        // Saving inside the loop writes each item's CTC rows as a separate batch.
                        await db.SaveChangesAsync();
                    }

                    // The group is read again from the database so sequencing covers the saved
                    // items as stored, not the in-memory list used for caption checks.
                    currentCalcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID).FilterByGroup(calculationGroupID);

                    ModifyHelper.SequenceCalculationItems(db, currentCalcItems);
                }
                catch (Exception ex)
                {
                    // The exception is held so a once-off lock can still be released before it
                    // surfaces again.
                    batchException = ex;
                }

                // The screen lock is removed for once-off locks on success and on failure alike.
                // Other locks stay held for the caller.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (batchException != null)
                {
                    // Rethrowing through ExceptionDispatchInfo keeps the original stack trace,
                    // which a plain "throw ex" would reset.
                    ExceptionDispatchInfo.Capture(batchException).Throw();
                }
            }
            catch (Exception ex)
            {
                Logger.TraceLeave(nameof(AddItems), ex, new Tuple<string, string>("traceLevel", "1"));

                throw;
            }

            Logger.TraceLeave(nameof(AddItems), new Tuple<string, string>("traceLevel", "1"));
        }
#endif

        /// <summary>
        /// Adds itemCount items to the group, each with one CTC item without an income category
        /// and, when the group allows special income, one more CTC item per income category of
        /// the calculation. The steps are those of the copy above, in the model's terms, as the
        /// RTC screen does them (RTCLogic.AddItems): the caption is the item's DisplayText, each
        /// item is saved before its CTC items are made so they take its key, and the CTC items
        /// start at zero with the destination a new CTC item has (0).
        /// </summary>
        public static async Task AddItems(IRenveFenDbContext db, int calcHeaderID, int calculationGroupID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            Logger.TraceEnter(nameof(AddItems), new Tuple<string, string>("traceLevel", "1"));
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var calcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID);

                    var calcGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);

                    var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeaderID);

                    var currentCalcItems = calcItems.FilterByGroup(calculationGroupID);

                    for (var i = 0; i < itemCount; i++)
                    {
                        string newName;

                        var nextCount = 1;

                        // The first free name in the group: the title, then title2, title3 ...
                        while (true)
                        {
                            newName = nextCount == 1 ? itemTitle : $"{itemTitle}{nextCount}";

                            if (!currentCalcItems.Any(calcItem => calcItem.DisplayText == newName))
                            {
                                break;
                            }

                            nextCount++;
                        }

                        var newItem = db.CalculationItem.Create();
                        db.CalculationItem.Add(newItem);

                        LogLogic.LogChange(db.TransactionID, newItem.CalculationItemID, lockInfo.UserID, newItem,
                            calcItem =>
                            {
                                calcItem.CalculationGroupID = calculationGroupID;
                                calcItem.DisplayText = newName;
                            });

                        // Saved here so the CTC items below take the new item's key.
                        await db.SaveChangesAsync();

                        currentCalcItems.Add(newItem);

                        CreateHelper.CreateCTCItem(db, calcHeaderID, calculationGroupID, newItem.CalculationItemID, null, 0, 0, 0, lockInfo);

                        if (calcGroup.AllowSpecialIncome && incomeCategories.Count > 0)
                        {
                            foreach (var companyIncomeCategory in incomeCategories)
                            {
                                CreateHelper.CreateCTCItem(db, calcHeaderID, calculationGroupID, newItem.CalculationItemID, companyIncomeCategory.CompanyIncomeCategoryID, 0, 0, 0, lockInfo);
                            }
                        }

                        await db.SaveChangesAsync();
                    }

                    currentCalcItems = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeaderID).FilterByGroup(calculationGroupID);

                    ModifyHelper.SequenceCalculationItems(db, currentCalcItems);
                }
                finally
                {
                    // A once-off lock is released whether or not the additions succeeded.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceLeave(nameof(AddItems), ex, new Tuple<string, string>("traceLevel", "1"));

                throw;
            }

            Logger.TraceLeave(nameof(AddItems), new Tuple<string, string>("traceLevel", "1"));
        }

        /// <summary>
        /// Maps a row of the hidden mapping sheet onto a CTC item, stores that row's value on the
        /// item, then recalculates the CTC and the journal. Runs only while the lock in lockInfo is
        /// held.
        /// </summary>
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo)
        {
            Logger.TraceEnter(nameof(AddMapping), new Tuple<string, string>("traceLevel", "1"));
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                Exception batchException = null;

                try
                {
                    var ctcItem = DatabaseSelector.TrackCTCItem(db, itemId);

                    // Looks up the Excel metadata for this item among the "TP" entries of the tax
                    // period, filtered to type "CTC", an empty subtype and this item ID.
                    var excelMeta = DatabaseSelector.TrackExcelMetasByCalculationTypeAndID(db, "TP", taxPeriodId).FilterByItemTypeSubtypeAndID("CTC", string.Empty, itemId);

                    // The value is the third field of the mapping info for the given row of the
                    // hidden mapping sheet in the user's rendered workbook. Convert.ToDecimal
                    // throws when that field cannot be converted, and the exception is then
                    // rethrown after the lock handling below.
                    var value = Convert.ToDecimal(WorkbookUtils.GetMappingInfo(WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet((await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodId, lockInfo.UserID)).RenderedWorkbook)), row).Item3);
                    WorkbookLogic.AddMappingPassthrough(db, "TP", taxPeriodId, itemType, itemId, row, lockInfo);

                    UpdateMappedItemValuePassthrough(db, ctcItem, excelMeta, value, lockInfo);

                    // Changes are saved before recalculation, so the CTC and journal calculations
                    // work from the new mapping and value.
                    await db.SaveChangesAsync();

                    var calcHeader = await DatabaseSelector.SelectCalcHeader(db, ctcItem.CalcHeaderID);

                    // The CTC is recalculated before the journal, which follows it for the
                    // header's tax period.
                    await CalculationLogic.CalculateCTC(db, ctcItem.CalcHeaderID, lockInfo);

                    await CalculationLogic.CalculateJournal(db, calcHeader.TaxPeriodId, lockInfo);
                }
                catch (Exception ex)
                {
                    batchException = ex;
                }

                // As in AddItems, a once-off lock is released whether the mapping succeeded or
                // failed.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }

                if (batchException != null)
                {
                    ExceptionDispatchInfo.Capture(batchException).Throw();
                }
            }
            catch (Exception ex)
            {
                Logger.TraceLeave(nameof(AddMapping), ex, new Tuple<string, string>("traceLevel", "1"));

                throw;
            }

            Logger.TraceLeave(nameof(AddMapping), new Tuple<string, string>("traceLevel", "1"));
        }
    }
}
