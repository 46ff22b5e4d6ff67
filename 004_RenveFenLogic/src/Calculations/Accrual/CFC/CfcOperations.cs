using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Data;
using System.Windows.Forms;
using RenveFen.Framework;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        public const string OtherCfcIncomeTitle = "Other CFC Income";
        public const string IncomeItemTitle = "Calculated CFC Income";
        public const string RebateItemTitle = "Calculated CFC 6quat rebate";

#if OTHER_VERSION // written for another model (ControlledForeignCompanyCalculation.Name, db.UserId, CTCItem.ExcelMeta); the copies built are RenameCfc in CfcOperations.DeleteAndRenameCfc.cs, AddMapping in CfcOperations.HistoryEntryAndMapping.cs
        #region CFC Operations
        /// <summary>
        /// Renames a calculated CFC.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="cfcId">CFC Calculation PK.</param>
        /// <param name="newName"></param>
        /// <returns></returns>
        [Trace]
        public static async Task RenameCfc(IRenveFenDbContext db, int cfcId, string newName)
        {
            // get cfc from db (calculation)
            var entity = await db.ControlledForeignCompanyCalculation.Where(x => x.Id == cfcId).FirstOrDefaultAsync();
            // set its new Name
            entity.Name = newName;
            // Saving stamps the change with the context's current user.
            await db.SaveChangesAsync(db.UserId);
        }

        #endregion CFC Operations
        /// <summary>
        /// Adds a mapping to a chart item for a calculated CFC. This function operates on whichever chart is currently loaded in the CTC model context.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="taxPeriodId"></param>
        /// <param name="itemType"></param>
        /// <param name="itemId"></param>
        /// <param name="row"></param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        /// <returns></returns>
        [Trace]
        public static async Task AddMapping(IRenveFenDbContext db, int taxPeriodId, string itemType, long itemId, int row, LockInfo lockInfo)
        {
            if (itemType == "")
            {
                // FirstOrDefaultAsync can return null here, and the next line dereferences item
                // without checking for it.
                var item = await db.CTCItem.Include(x => x.ExcelMeta).Where(x => x.CalcHeaderID == taxPeriodId && x.CTCItemID == itemId).FirstOrDefaultAsync();
                UpdateMappedItemValuePassthrough(db, item, item.ExcelMeta.Count != 0 ? item.ExcelMeta.FirstOrDefault() : null, 0, lockInfo);
            }
        }

#endif
        /// <summary>
        /// Updates the value of a mapped item unless the item has no creating user.
        /// </summary>
        /// <returns>False when the item was not updated.</returns>
        [Trace(TraceLevel = Tracer.Serilog.Models.Enums.TraceLevel.Verbose)]
        private static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, CTCItem item, ExcelMeta meta, decimal value, LockInfo lockInfo)
        {
            // Items with a CreatedByUserID of 0 are left untouched, and the caller is told so
            // through the false result.
            if (item.CreatedByUserID == 0)
            {
                return false;
            }
            UpdateCellValuePassthrough(db, item, meta, value, lockInfo);

            return true;
        }

#if OTHER_VERSION // written for another model (XmlDataGridMultiplePaste.DocItem/CTCItemID, CTCItem.ExcelMeta); the copy built of UpdateCellValueBeforeChanges is in CfcOperations.ValueAndExemptionUpdates.cs
        /// <summary>
        /// Updates multiple CFC calulation values.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="cellValues">Data containing the new value which should be applied to the CFC.</param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        [Trace]
        public static async Task<bool> UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            foreach (var cellValue in cellValues)
            {
                if (cellValue.DocItem == null)
                {
                    // CTCItemID arrives as a string and is parsed here. A non-numeric ID throws a
                    // FormatException partway through, after earlier cells have already been
                    // handled.
                    long currentItemId = long.Parse(cellValue.CTCItemID);
                    if (cellValue.ColumnIndex != 0)
                    {
                        // For any column other than 0, the pasted value is parsed as an item ID
                        // and passed to the decimal overload as a value.
                        var changedItemId = long.Parse(cellValue.Value); // Use Changed ID to discern what was updated
                        await UpdateCellValueBeforeChanges(db, currentItemId, changedItemId, lockInfo);
                    }
                    else
                    {
                        // An empty pasted value counts as 0. Any other non-numeric text throws.
                        await UpdateCellValueBeforeChanges(db, currentItemId, cellValue.Value != "" ? decimal.Parse(cellValue.Value) : 0, lockInfo);
                    }
                }
                else
                {
                    // Processing stops at the first cell that has a DocItem and returns false.
                    // Cells handled before it have already been updated.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates a CFC value without adjusting roll forwards.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="currentItemId"></param>
        /// <param name="newValue">New CFC value.</param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        [Trace]
        public static async Task<bool> UpdateCellValueBeforeChanges(IRenveFenDbContext db, long currentItemId, decimal newValue, LockInfo lockInfo)
        {
            var item = await db.CTCItem.Include(x => x.ExcelMeta).Where(x => x.CTCItemID == currentItemId).FirstOrDefaultAsync();
            // If no item matches the ID, item is null and this line throws. If the item has no
            // Excel metadata, meta is null and nothing is removed.
            UpdateCellValuePassthrough(db, item, item.ExcelMeta.FirstOrDefault(), newValue, lockInfo);

            return true;
        }

#endif
        /// <summary>
        /// Updates the specified CFC value.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="item">The ctc calculation item which gets updated with the new value.</param>
        /// <param name="newValue">New CFC value.</param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        [Trace(TraceLevel = Tracer.Serilog.Models.Enums.TraceLevel.Verbose)]
        private static void UpdateCellValuePassthrough(IRenveFenDbContext db, CTCItem item, ExcelMeta meta, decimal newValue, LockInfo lockInfo)
        {
            // Nothing is logged or removed when the value is unchanged. Excel metadata is
            // discarded only when the value actually changes.
            if (newValue != item.CalculationValue)
            {
                // The change is applied through LogChange so that it is recorded against the
                // transaction and the user.
                LogLogic.LogChange(db.TransactionID, item.CTCItemID, lockInfo.UserID, item, (i) => i.CalculationValue = newValue);

                if (meta != null)
                {
                    db.ExcelMeta.Remove(meta);
                }
            }
        }

#if OTHER_VERSION // written for another model (CalcHeader.ctcCalculationStateID, ControlledForeignCompanyCreateRequest/History members, CloneCtcCalculation, LogService); the copies built are in CfcOperations.HistoryEntryAndMapping/CfcOperations.ChangeCfcCalculationCurrency/CfcOperations.DeleteAndRenameCfc/CfcOperations.ValueAndExemptionUpdates/CfcOperations.UpdateForeignCompanyValues.cs (the CfcOperations.ApproveRelatedCfcCalculations/CfcOperations.CreateCfcCalculationsIfNeeded copies of ApproveRelatedCfcCalculations/CreateCfcCalculationsFor*IfNeeded wait on CreateOrRollForwardCfcCalculation, CfcOperations.CreateOrRollForwardCfcCalculation.cs; CreateCfc in CfcOperations.ChangeCfcCalculationCurrency is wrapped)
        /// <summary>
        /// Approves all CFC calculations related to the trigger calculation which were nto Rejected, updating any changes to the Approved Website and it's FC owners.
        /// This should always be used when approving related CFC calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentCtcCalcHeaderId">The CTC Calculation Header which may indirectly reference the CFC Calculations.</param>
        /// <param name="lockInfo"></param>
        /// <returns></returns>
        [Trace]
        public static async Task ApproveRelatedCfcCalculations(IRenveFenDbContext db, int parentCtcCalcHeaderId, LockInfo lockInfo)
        {
            // Single throws if no state, or more than one state, is named "Approved". Approval
            // cannot proceed without exactly one such state.
            var approvedState = await db.CalculationState.SingleAsync(x => x.StateName == "Approved");
            // Calculations whose header is already in state "2" are left out, so only the others
            // are moved to the approved state.
            var cfcsToApprove = await db.ControlledForeignCompanyCalculation
                .Where(x => x.ParentCtcCalcHeaderId == parentCtcCalcHeaderId && x.CalculationCalcHeader.ctcCalculationStateID != "2")
                .ToListAsync();

            foreach (var cfcCalc in cfcsToApprove)
            {
                // Set each calculation to approved
                LogLogic.LogChange(db.TransactionID, cfcCalc.CalculationCalcHeaderId, lockInfo.UserID, cfcCalc.CalculationCalcHeader, x => x.ctcCalculationStateID = approvedState.Id.ToString());
                if (cfcCalc.ControlledForeignCompany.LinkedForeignCompanyId != null)
                {
                    // Each CFC Calc's owner will always need to be updated with the latest value
                    LogLogic.LogChange(db.TransactionID, cfcCalc.Id, lockInfo.UserID, cfcCalc, x => x.ForeignCompanyCalculationBeforeEditsID = cfcCalc.ControlledForeignCompany.LinkedForeignCompanyWebsiteID);
                }
            }

            // The save is skipped when nothing matched, so a parent header with no related CFC
            // calculations commits nothing.
            if (cfcsToApprove.Any())
            {
                await db.SaveChangesAsync(db.UserId);
            }
        }

#endif

        // RollbackIfNeeded stands only here (called by GlobalLogic.RollbackAndSaveUpdate.cs RollbackCalculation); it fits the model, so it is built
        [Trace]
        public static void RollbackIfNeeded(IRenveFenDbContext db, int calcHeaderId, LockInfo lockInfo)
        {
            // This looks up the single state named "Needs Adjustments" and throws if there is none
            // or more than one. This method runs synchronously, unlike the approve path.
            var rejectedState = db.CalculationState.Single(x => x.StateName == "Needs Adjustments");
            var cfcCalcs = db.ControlledForeignCompanyCalculation
                .Include(x => x.CalculationCalcHeader)
                .Include(x => x.ControlledForeignCompany)
                .Where(x => x.CtcCalcHeaderId == calcHeaderId)
                .ToList();
            foreach (var cfcCalc in cfcCalcs)
            {
                LogLogic.LogChange(db.TransactionID, cfcCalc.CalculationCalcHeaderId, lockInfo.UserID, cfcCalc.CalculationCalcHeader, x => x.CalculationStateId = rejectedState.CalculationStateID);
                if (cfcCalc.ControlledForeignCompany.LinkedForeignCompanyId != null)
                {
                    // Clearing the before-edits ID reverses what approval set. After this, value
                    // usage falls back to the CFC's linked foreign company.
                    LogLogic.LogChange(db.TransactionID, cfcCalc.Id, lockInfo.UserID, cfcCalc, x => x.ForeignCompanyCalculationBeforeEditsID = null);
                }
            }

            if (cfcCalcs.Any())
            {
                db.SaveChanges();
            }
        }

#if OTHER_VERSION // written for another model (see above)
        [Trace]
        public static async Task UpdateForeignCompanyValueUsage(IRenveFenDbContext db, int controlledForeignCompanyCalculationId, LockInfo lockInfo)
        {
            var cfc = await db.ControlledForeignCompany.Include(x => x.CalculatedCFCs.Select(y => y.CalculationCalcHeader)).Where(x => x.CalculatedCFCs.Any(y => y.Id == controlledForeignCompanyCalculationId)).SingleAsync();

            var approvedState = await db.CalculationState.SingleAsync(x => x.StateName == "Approved");

            var doApprove = true;
            // Every calculation of the CFC has its dictionary property synced whether or not it is
            // state "2". The whole set is approved further down only if all of them were already
            // in state "2".
            foreach (var calc in cfc.CalculatedCFCs)
            {
                if (calc.CalculationCalcHeader.ctcCalculationStateID != "2")
                {
                    doApprove = false;
                }

                // Update forign company value usage
                var propName = cfc.OwnershipType == 1 ? $"_{calc.CalculationCalcHeaderId}_CFC_DirectValueForeignCompanyID" : $"_{calc.CalculationCalcHeaderId}_CFC_IndirectValueForeignCompanyID";
                var property = db.Author.Dictionary.FirstOrDefault(x => x.PropertyName == propName);
                if (property != null)
                {
                    // The value stored before edits takes precedence. The linked foreign company
                    // is used only when no before-edits value exists, so a rollback that sets it
                    // to null falls back to the link.
                    var newValue = calc.ForeignCompanyCalculationBeforeEditsID ?? cfc.LinkedForeignCompanyId;
                    var oldValue = property.Value;
                    if (oldValue != newValue)
                    {
                        property.Value = newValue;
                        // This saves through db.Context and not through the user-stamped
                        // SaveChangesAsync, so each property change is committed on its own inside
                        // the loop.
                        await db.Context.SaveChangesAsync();
                    }
                }
            }

            if (doApprove)
            {
                var approvedForeignCompanyCalcHeaders = cfc.CalculatedCFCs.Select(x => x.CalculationCalcHeader).ToList();
                foreach (var calcHeader in approvedForeignCompanyCalcHeaders)
                {
                    LogLogic.LogChange(db.TransactionID, calcHeader.ID, lockInfo.UserID, calcHeader, x => x.ctcCalculationStateID = approvedState.Id.ToString());
                }

                await db.SaveChangesAsync(db.UserId);
            }
        }

        [Trace]
        private static async Task UpdateForeignCompanyValues(IRenveFenDbContext db, int controlledForeignCompanyCalculationId, LockInfo lockInfo)
        {
            var cfcCalc = await db.ControlledForeignCompanyCalculation.Where(x => x.Id == controlledForeignCompanyCalculationId).SingleAsync();
            var cfc = await db.ControlledForeignCompany.Where(x => x.Id == cfcCalc.ControlledForeignCompanyId).SingleAsync();
            if (cfcCalc.ForeignCompanyCalculationBeforeEditsID != null)
            {
                if (cfcCalc.ForeignCompanyCalculationBeforeEditsID != cfc.LinkedForeignCompanyId)
                {
                    cfc.LinkedForeignCompanyId = (int)cfcCalc.ForeignCompanyCalculationBeforeEditsID;
                    await db.SaveChangesAsync(db.UserId);
                }
            }
            else
            {
                if (cfcCalc.ForeignCompanyCalculationBeforeEditsID != cfc.LinkedForeignCompanyId)
                {
                    cfcCalc.ForeignCompanyCalculationBeforeEditsID = cfc.LinkedForeignCompanyId;
                    await db.SaveChangesAsync(db.UserId);
                }
            }
        }

        /// <summary>
        /// Updates exemption booleans for a calculated cfc.
        /// </summary>
        /// <param name="db">The entity framework DB context.</param>
        /// <param name="cfcCalcId"></param>
        /// <param name="fbeExemption1"></param>
        /// <param name="fbeExemption2"></param>
        /// <param name="fbeExemption3"></param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        /// <returns></returns>
        [Trace]
        public static async Task UpdateFbeExemptions(IRenveFenDbContext db, int cfcCalcId, bool fbeExemption1, bool fbeExemption2, bool fbeExemption3, LockInfo lockInfo)
        {
            var entity = await db.ControlledForeignCompanyCalculation.Where(x => x.Id == cfcCalcId).SingleAsync();

            LogLogic.LogChange(db.TransactionID, cfcCalcId, lockInfo.UserID, entity, x =>
            {
                x.During9701Exemption = fbeExemption1;
                x.IncomeAccruedExemption = fbeExemption2;
                x._86KExemption = fbeExemption3;
            });

            await db.SaveChangesAsync(db.UserId);
        }
        #region History Operations

        /// <summary>
        /// Creates a new CFC.
        /// </summary>
        /// <param name="db">An entity framework database context.</param>
        /// <param name="request">Data pertaining to the new CFC.</param>
        /// <param name="lockInfo">Anonymous object containing the user name and ID.</param>
        /// <returns></returns>
        [Trace]
        public static async Task CreateCfc(IRenveFenDbContext db, ControlledForeignCompanyCreateRequest request, LockInfo lockInfo)
        {
            // The fiscal period end month must fall between 1 and 12 inclusive.
            if (request.FiscalPeriodEndMonth <= 0 || request.FiscalPeriodEndMonth > 12)
                throw new ArgumentException("Invalid month format.");

            // Exactly one T6 tax period must exist for the taxpayer and year. If there is none the
            // call throws ArgumentException, and if there are duplicates SingleOrDefault throws.
            var taxPeriodId = db.TaxPeriod.Where(x => x.RecordTypeCode == "T6" && x.TaxPayerId == request.TaxPayerId && x.CalendarYear == request.YearForCfc).SingleOrDefault()?.TaxPeriodId ?? throw new ArgumentException("Corresponding tax period not found.");

            // Only qualifying CFCs need a custom code that exists and whose parent code matches
            // the requested jurisdiction code.
            if (request.Type == CfcType.Qualifying)
            {
                if (!request.CustomCodeId.HasValue)
                    throw new ArgumentNullException("customCodeId", "Value cannot be null.");

                if (!db.CustomCode.Select(x => x.CustomCodeId).Contains(request.CustomCodeId.Value))
                    throw new ArgumentException("Invalid new jurisdictional code.");

                var customCode = db.CustomCode.Where(x => x.CustomCodeId == request.CustomCodeId).SingleOrDefault();

                if (customCode != null)
                {
                    if (customCode.ParentCode != request.JurisdictionCode)
                    {
                        throw new ArgumentException("Invalid parent code for jurisdictional code.", "customCodeId");
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid jurisdictional code selected.", "customCodeId");
                }
            }

            var cfc = new ControlledForeignCompany
            {
                Name = request.CfcDetails,
                LinkedForeignCompanyId = request.CustomCodeId,
                JurisdictionCode = request.JurisdictionCode ?? default,
                ControlledForeignCompanyTypeCode = request.Type,
                TaxPayerId = request.TaxPayerId
            };

            db.ControlledForeignCompany.Add(cfc);

            // The CFC is saved first so that its generated Id exists before it is used in the
            // history query and the event text.
            await db.SaveChangesAsync(db.UserId);

            // This takes the highest row among date-less type "1" history entries of the new CFC,
            // or 0 when none exist, so the creation entry gets the next row.
            var lastestMaxRow = db.ControlledForeignCompanyHistory.Where(x => x.Month == DateTime.MinValue && x.Day == DateTime.MinValue && x.Type == "1" && x.ControlledForeignCompanyId == cfc.Id).Max(x => (int?)x.Row) ?? 0;

            // These sums run over every CFC calculation in the table, not only those of this CFC.
            // An empty table gives the NotApplicable value.
            var trigger104Calc = db.ControlledForeignCompanyCalculation
                .Sum(x => (int?)x.TriggerSection104AdjustmentAmount)
                .GetValueOrDefault((int)AdjustmentType.NotApplicable);

            var trigger107Calc = db.ControlledForeignCompanyCalculation
                .Sum(x => (int?)x.TriggerSection107AdjustmentAmount)
                .GetValueOrDefault((int)AdjustmentType.NotApplicable);

            // Create History Entry Record.
            // A row of "0" is used for CFC detail entries, as CFC history
            // should be displayed at the top of the history screen.
            db.ControlledForeignCompanyHistory.Add(new ControlledForeignCompanyHistory()
            {
                Row = lastestMaxRow + 1,
                Month = DateTime.MinValue,
                Day = DateTime.MinValue,
                Event = $"CFC #{cfc.Id} Created.",
                ControlledForeignCompanyId = cfc.Id,
                Ownership = request.DirectPercent + request.AttributedPercent,
                CfcQualification = true,
                Type = "1",
                CreatedByUserID = lockInfo.UserID,
                CtcTaxReturnYear = trigger104Calc == (int)AdjustmentType.Positive
                    || trigger107Calc == (int)AdjustmentType.Positive
                    ? ""
                    : "2",
            });

            await db.SaveChangesAsync(db.UserId);

            // Single requires exactly one calc header in state "2" for this tax period, otherwise
            // it throws.
            await CreateCfcCalculationsForTaxReturnYearIfNeeded(db, db.CalcHeader.Single(x => x.CtcTaxPeriodId == taxPeriodId && x.ctcCalculationStateID == "2").ID, taxPeriodId, lockInfo);

            // Calculations cloned for the new CFC get all three exemptions set to true. This
            // happens only when a calculation was created.
            var cfcCalc = await db.ControlledForeignCompanyCalculation.Where(x => x.ControlledForeignCompanyId == cfc.Id).FirstOrDefaultAsync();
            if (cfcCalc != null)
            {
                await UpdateFbeExemptions(db, cfcCalc.Id, true, true, true, lockInfo);      // Explicit save
            }
        }

        [Trace]
        public static async Task DeleteCfcHistoryEntry(IRenveFenDbContext db, int historyEntryId)
        {
            var entryType = await db.ControlledForeignCompanyHistory.Where(x => x.Id == historyEntryId).Select(x => x.Type).SingleAsync();
            // Entries of type "HI" can never be deleted through this path and throw a
            // FormatException. Any other type is allowed through.
            if (entryType != "HI")
            {
                var history = await db.ControlledForeignCompanyHistory
                    .Where(x => x.Id == historyEntryId)
                    .SingleAsync();

                // Deletion requires both a row number and a creating user. Entries with no row, or
                // with a creating user ID of 0, are refused with an exception rather than skipped.
                if (history.Row != null && history.CreatedByUserID != 0)
                {
                    // The selected entry is saved as Deleted first. The cascade queries below
                    // filter on !Deleted, so this entry is excluded from their matches and is kept
                    // as a soft-deleted record.
                    history.Deleted = true;
                    await db.SaveChangesAsync(db.UserId);

                    // The cascade matches every type "1" entry of the same CFC whose row is at or
                    // after the deleted row and that is not already deleted. Their edits are
                    // removed first so that no edit is left referring to a removed entry.
                    await db.ControlledForeignCompanyHistory
                        .Where(x => x.Type == "1" && x.ControlledForeignCompanyId == history.ControlledForeignCompanyId && x.Row >= history.Row && !x.Deleted)
                        .SelectMany(x => x.Edits)
                        .ForEachAsync(x => db.ControlledForeignCompanyHistoryEdit.Remove(x));

                    // Initial and final state rows referenced by the matched history entries are
                    // removed here, before those entries are themselves removed in the next query.
                    await db.ControlledForeignCompanyHistory
                        .Where(x => x.Type == "1" && x.ControlledForeignCompanyId == history.ControlledForeignCompanyId && x.Row >= history.Row && !x.Deleted)
                        .Select(x => x.InitialState)
                        .Where(x => x != null)
                        .ForEachAsync(x => db.ControlledForeignCompanyHistory.Remove(x));

                    await db.ControlledForeignCompanyHistory
                        .Where(x => x.Type == "1" && x.ControlledForeignCompanyId == history.ControlledForeignCompanyId && x.Row >= history.Row && !x.Deleted)
                        .Select(x => x.FinalState)
                        .Where(x => x != null)
                        .ForEachAsync(x => db.ControlledForeignCompanyHistory.Remove(x));

                    // Only in this last step are the later-row entries themselves removed.
                    // Everything queued is committed by the single save that follows.
                    await db.ControlledForeignCompanyHistory
                        .Where(x => x.Type == "1" && x.ControlledForeignCompanyId == history.ControlledForeignCompanyId && x.Row >= history.Row && !x.Deleted)
                        .ForEachAsync(x => db.ControlledForeignCompanyHistory.Remove(x));

                    await db.SaveChangesAsync(db.UserId);
                }
                else
                {
                    throw new IndexOutOfRangeException("Deletable cfc history entry has no row.");
                }
            }
            else
            {
                throw new FormatException($"Cannot delete HI type events. Provided entry ID -> [{historyEntryId}]");
            }
        }

        [Trace]
        public static async Task ChangeCfcCalculationCurrency(IRenveFenDbContext db, int cfcID, int newCurrencyID)
        {
            var cfc = await db.ControlledForeignCompany.SingleAsync(x => x.Id == cfcID);
            var cfcCalculations = await db.ControlledForeignCompanyCalculation.Where(x => x.ControlledForeignCompanyId == cfc.Id).Include(x => x.CtcCalcHeader)
                .ToCachedListAsync();

            // This query updates the tracked CFC loaded above. All changes are committed by the
            // one save at the end.
            await db.ControlledForeignCompany.Where(x => x.Id == cfcID).ForEachAsync(e => e.CurrencyTypeCode = newCurrencyID);
            if (cfcCalculations != null)
            {
                cfcCalculations.ForEach(c => c.CurrencyTypeCode = newCurrencyID);

                var headerIds = cfcCalculations.Select(x => x.CalculationCalcHeaderId).ToList();
                // Only calc items whose ParentPropertyID starts with the 17-character prefix
                // "CFCForm1134Part23" are given the new currency.
                await db.CalcItems.Where(x => headerIds.Contains(x.CalcHeaderID) && x.ParentPropertyID.Substring(0, 17) == "CFCForm1134Part23")
                    .ForEachAsync(z => z.Currency = newCurrencyID.ToString());
            }

            await db.SaveChangesAsync(db.UserId);
        }

        [Trace]
        public static async Task AddOrUpdateCfcHistoryEntry(IRenveFenDbContext db, ControlledForeignCompanyHistoryEntry requestData, LockInfo lockInfo)
        {
            if (requestData.HistoryEntryId.HasValue)
            {
                // When the sums have no value, each falls back to 2. These totals are read before
                // the entry is updated.
                var trigger104Calc = db.ControlledForeignCompanyCalculation
                    .Sum(x => (int?)x.TriggerSection104AdjustmentAmount)
                    ?? 2;

                var trigger107Calc = db.ControlledForeignCompanyCalculation
                    .Sum(x => (int?)x.TriggerSection107AdjustmentAmount)
                    ?? 2;

                var trigger104Prior = db.ControlledForeignCompanyCalculation
                    .Sum(x => (int?)x.PriorPeriodTriggerSection104AdjustmentAmount)
                    ?? 2;

                var trigger107Prior = db.ControlledForeignCompanyCalculation
                    .Sum(x => (int?)x.PriorPeriodTriggerSection107AdjustmentAmount)
                    ?? 2;

                await AddOrUpdateCfcHistoryEntry(
                    db,
                    requestData.ControlledForeignCompanyId,
                    requestData.ActionDate,
                    requestData.EventEntry,
                    requestData.OwnershipPercentage,
                    requestData.CfcQualification,
                    lockInfo,
                    requestData.HistoryEntryId.Value);

                // Calculations are created only for lock type 1, when a current trigger sum is 2
                // and neither prior trigger sum is 1.
                if (lockInfo.LockType == 1 && (trigger104Calc == 2 || trigger107Calc == 2)
                            &&  trigger104Prior != 1 && trigger107Prior != 1)
                {
                    await CreateCfcCalculationsForCtcCalcHeaderIfNeeded(db, db.CalcHeader.Single(x => x.ctcCalculationStateID == "2").ID, lockInfo);
                }
            }
            else
            {
                var cfcSummaryData = db.ControlledForeignCompany
                    .Where(x => x.Id == requestData.ControlledForeignCompanyId)
                    .Select(x => new
                    {
                        x.TaxPayerId,
                        x.ControlledForeignCompanyTypeCode,
                        x.JurisdictionCode,
                        x.LinkedForeignCompanyId
                    })
                    .Single();

                var taxPeriod = db.TaxPeriod
                    .Where(x => x.TaxPayerId == cfcSummaryData.TaxPayerId && x.TaxPeriodId == requestData.TaxPeriodId)
                    .Select(x => new
                    {
                        x.TaxPeriodId,
                        x.NineDigitNumber,
                        x.CalendarYear,
                        x.StateID,
                        x.ReportingPeriodTypeID
                    })
                    .Single();

                // When there is no history entry ID, a new CFC is created from the existing CFC's
                // summary, with the requested ownership as direct percent and 0 attributed.
                await CreateCfc(db, new ControlledForeignCompanyCreateRequest()
                {
                    DirectPercent = requestData.OwnershipPercentage,
                    AttributedPercent = 0,
                    TaxPayerId = cfcSummaryData.TaxPayerId,
                    YearForCfc = taxPeriod.CalendarYear,
                    CustomCodeId = cfcSummaryData.LinkedForeignCompanyId,
                    JurisdictionCode = cfcSummaryData.JurisdictionCode,
                    Type = cfcSummaryData.ControlledForeignCompanyTypeCode,
                    CfcDetails = "Initial CFC Event"
                }, lockInfo);

                await AddOrUpdateCfcHistoryEntry(
                    db,
                    requestData.ControlledForeignCompanyId,
                    new DateTime(taxPeriod.CalendarYear, (int)(TaxOptions)taxPeriod.StateID, 1),
                    requestData.EventEntry,
                    requestData.OwnershipPercentage,
                    requestData.CfcQualification,
                    lockInfo);

                if (lockInfo.LockType == 1)
                {
                    await CreateCfcCalculationsForTaxReturnYearIfNeeded(db, db.CalcHeader.Single(x => x.ctcCalculationStateID == "2").ID, requestData.TaxPeriodId, lockInfo);
                }
            }
        }

        #endregion History Operations

        [Trace]
        public static async Task AddOrUpdateCfcHistoryEntry(
            IRenveFenDbContext db,
            int cfcId,
            DateTime actionDate,
            ControlledForeignCompanyHistory.EventEntry eventEntry,
            decimal ownershipPercentage,
            bool cfcQualification,
            LockInfo lockInfo,
            int historyEntryId = 0)
        {
            if (historyEntryId > 0)
            {
                // An ID that matches no entry updates nothing, and the save then commits nothing
                // without raising an error.
                await db.ControlledForeignCompanyHistory
                    .Where(x => x.Id == historyEntryId)
                    .ForEachAsync(x =>
                    {
                        x.ActionDate = actionDate;
                        x.EventDescriber = eventEntry;
                        x.Ownership = ownershipPercentage;
                        x.CfcQualification = cfcQualification;
                    });

                await db.SaveChangesAsync(db.UserId);
            }
            else
            {
                // Unlike CreateCfc, this row calculation ignores deleted entries. After deletions,
                // row numbers can therefore be reused.
                var latestMaxRow = db.ControlledForeignCompanyHistory
                    .Where(x => x.Month == DateTime.MinValue && x.Day == DateTime.MinValue && x.Type == "1" && x.ControlledForeignCompanyId == cfcId && !x.Deleted)
                    .Max(x => (int?)x.Row) ?? 0;

                db.ControlledForeignCompanyHistory.Add(new ControlledForeignCompanyHistory()
                {
                    Row = latestMaxRow + 1,
                    ActionDate = actionDate,
                    EventDescriber = eventEntry,
                    Ownership = ownershipPercentage,
                    CfcQualification = cfcQualification,
                    ControlledForeignCompanyId = cfcId,
                    Type = "1",
                    CreatedByUserID = lockInfo.UserID
                });

                await db.SaveChangesAsync(db.UserId);
            }
        }

        /// <summary>
        /// Creates an empty foreign company calculation for the corresponding tax year,
        /// by cloning the target tax year cfc calculation from the prior tax period,
        /// if the cloned calculation does not already exist.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentCtcCalcHeaderId">The PK for the calculation "header" record. Header contains basic info like Created By & Date, etc.</param>
        /// <param name="taxReturnYearId">The PK of the tax period.</param>
        /// <param name="lockInfo"><see cref="LockInfo"/> object reflecting the current user info.</param>
        /// <returns></returns>
        [Trace]
        public static async Task CreateCfcCalculationsForTaxReturnYearIfNeeded(IRenveFenDbContext db, int parentCtcCalcHeaderId, int taxReturnYearId, LockInfo lockInfo)
        {
            // Any failure is logged and swallowed. Callers continue as though the calculations had
            // been created.
            try
            {
                CtcCalculationValueServicesAdapter Services = new CtcCalculationValueServicesAdapter();
                TaxPeriod taxPeriod = await db.TaxPeriod.Where(x => x.TaxPeriodId == taxReturnYearId).SingleAsync();
                var hasCfcs = await db.ControlledForeignCompany.Where(x => x.TaxPayerId == taxPeriod.TaxPayerId).AnyAsync();
                if (hasCfcs)
                {
                    var parentCalcHeader = await db.CalcHeader.Where(x => x.ID == parentCtcCalcHeaderId).SingleAsync();
                    // A prior header ID of 0 means there is no prior period, and in that case
                    // nothing is cloned.
                    int priorCtcCalcHeaderId = (int)await Services.GetPreviousTaxPeriod(db, parentCalcHeader.CtcTaxPeriodId, taxPeriod.ReportingPeriod);
                    if (priorCtcCalcHeaderId != 0)
                    {
                        // Calculations of the prior header are cloned under the new parent header,
                        // skipping those whose CFC is deleted.
                        await db.ControlledForeignCompanyCalculation
                            .Where(x => x.ParentCtcCalcHeaderId == priorCtcCalcHeaderId && !x.ControlledForeignCompany.Deleted)
                            .ForEachAsync(x => CloneCtcCalculation(db, x, parentCtcCalcHeaderId, lockInfo));
                    }
                    // This save carries no user ID, unlike the other saves in this file.
                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, ex);
                LogService.GetInstance().TraceEvent(ex.Source + ":", System.Diagnostics.TraceEventType.Error);
            }
        } // End Function: CreateCfcCalculationsForTaxReturnYearIfNeeded

        /// <summary>
        /// Creates an empty foreign company calculation for the corresponding ctc calc header (calendar year),
        /// by cloning the cfc calculations from the same tax payer's prior tax period,
        /// if the cloned calculation does not already exist.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="parentCalcHeaderId">The PK for the calculation "header" record. Header contains basic info like Created By & Date, etc.</param>
        /// <param name="lockInfo"><see cref="LockInfo"/> object reflecting the current user info.</param>
        /// <returns></returns>
        [Trace]
        public static async Task CreateCfcCalculationsForCtcCalcHeaderIfNeeded(IRenveFenDbContext db, int parentCalcHeaderId, LockInfo lockInfo)
        {
            try
            {
                // The original header ID is kept so that clones attach to it, even after
                // parentCalcHeaderId is reassigned below.
                int catchId = parentCalcHeaderId;
                CtcCalculationValueServicesAdapter Services = new CtcCalculationValueServicesAdapter();
                var parentTaxPeriodId = await db.CalcHeader.Where(x => x.ID == parentCalcHeaderId).Select(x => x.CtcTaxPeriodId).SingleAsync();
                var parentTaxPeriod = await db.TaxPeriod.Where(x => x.TaxPeriodId == parentTaxPeriodId).SingleAsync();
                var hasCfcs = await db.ControlledForeignCompany.Where(x => x.TaxPayerId == parentTaxPeriod.TaxPayerId).AnyAsync();
                if (hasCfcs)
                {
                    // If there is a current type "0" header for the same taxpayer and year, it
                    // replaces the given header when looking up the prior period.
                    var parentTaxPeriodCalcHeader = await db.TaxPeriod
                        .Where(x => x.TaxPayerId == parentTaxPeriod.TaxPayerId && x.CalendarYear == parentTaxPeriod.CalendarYear)
                        .SelectMany(x => x.CalcHeaders)
                        .Where(x => x.CurrentCalc && x.ctcCalculationTypeID == "0")
                        .SingleOrDefaultAsync();

                    if (parentTaxPeriodCalcHeader != null)
                    {
                        parentCalcHeaderId = parentTaxPeriodCalcHeader.ID;
                    }
                    
                    int priorCalcHeaderId = (int)await Services.GetPreviousTaxPeriod(db, parentCalcHeaderId, parentTaxPeriod.ReportingPeriod);
                    if (priorCalcHeaderId != 0)
                    {
                        parentCalcHeaderId = priorCalcHeaderId;
                        await db.ControlledForeignCompanyCalculation
                            .Where(x => x.ParentCtcCalcHeaderId == priorCalcHeaderId && !x.ControlledForeignCompany.Deleted)
                            .ForEachAsync(x => CloneCtcCalculation(db, x, catchId, lockInfo));
                    }

                    await db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, ex);
                LogService.GetInstance().TraceEvent(ex.Source + ":", System.Diagnostics.TraceEventType.Error);
            }
        }
#endif
    }
}
