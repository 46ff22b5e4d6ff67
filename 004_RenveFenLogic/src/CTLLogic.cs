using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DevExpress.Data;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using Z.EntityFramework.Plus;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
#if OTHER_VERSION // another copy of this member is built from CTLLogic.IsCalculationEditable.cs
        // Checks if it is possible to edit the Calculation to load data, based on the direction links and the roles of the user.
        // Cant edit if the direction is blocked and the user is not admin.
        internal static async Task<bool> IsCalculationEditable(IRenveFenDbContext db, int taxPeriodID, string[] roles)
        {
            // Without a company for the tax period there is no direction to check, so the
            // calculation counts as editable.
            var (year, company) = await GetYearCompanyFromTaxPeriod(db, taxPeriodID);
            if (company == null) return true;

            var currentDirection = await SelectDirectionFromCompany(db, company.CompanyID);

            // This second query only matches if the company's direction is blocked, so a null
            // result means the direction is not blocked.
            Direction currentDirection2 = await db.Direction
                .FirstOrDefaultAsync(x =>
                    x.IsBlocked == true &&
                    x.DirectionID == currentDirection.DirectionID);

            if (currentDirection2 == null)
            {
                return true;
            }

            // The role check is an exact, case-sensitive match on "Admin". Any other spelling is
            // treated as a non-admin.
            var userSearch = roles.Contains("Admin");

            // If the direction is blocked and the user is not admin, then return false.
            if (currentDirection2 != null && userSearch == false)
            {
                // Only a blocked direction combined with a non-admin user prevents editing.
                return false;
            }

            return true;
        }
#endif

        public static bool IsAccepted(IRenveFenDbContext db, int companyID) =>
            DatabaseSelector.SelectCTLOBHeaderByCompany(db, companyID).IsAccepted;


        public static bool IsAcceptedFromTaxPeriodId(IRenveFenDbContext db, int taxPeriodId)
        {
            // First throws if the tax period does not exist, so an unknown ID fails here rather
            // than returning false.
            int companyId = db.TaxPeriod
                .Where(x => x.TaxPeriodID == taxPeriodId)
                .Select(x => x.TaxYear.CompanyID)
                .First();

            return DatabaseSelector.SelectCTLOBHeaderByCompany(db, companyId)
                .IsAccepted;
        }

#if OTHER_VERSION // another copy of this member is built from CalculationLogic.CTLLogic.cs (this one is of another version: CompletenessConfirmation declared nowhere)
        public static async Task AcceptCTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            // A lock only counts while its end time is still in the future. Expired locks are
            // ignored.
            var outherLock = await db.CompletenessConfirmationLock
                .Where(x => x.TaxPeriodID == taxPeriodID && x.LockEndTime > DateTime.Now)
                .FirstOrDefaultAsync();


            // A live lock held under the caller's own LockID does not block acceptance. Only
            // someone else's lock does.
            if (outherLock != null && outherLock.LockID != lockInfo.LockID)
            {
                throw new EntityAlreadyLockedException(outherLock.LoggedUserName);
            }

            CompletenessConfirmation ct = await DatabaseSelector.SelectCompletenessConfirmationSingleByTaxPeriodID(db, taxPeriodID, lockInfo);

            // Accepting twice throws, and the record is left as it was.
            if (ct.Accepted == true)
            {
                throw new CompletenessConfirmationAcceptedException();
            }

            ct.Accepted = true;
            ct.Accept_date = DateTime.Now;
            ct.Accept_user = db.GetUser().GetDefaultValueForAuditTrail();

            // One save commits the accepted flag, the date and the user together.
            await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CTLLogic.UpdateCellValue.cs
        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
         
            bool existNewRows = cellValues.Any(x => x.IsNew);
            // Record locks are asserted only when the paste creates new rows. Edits to existing
            // rows skip this check.
            if (existNewRows) await db.AssertAllRecordsLockedAsync(lockInfo);


            // Indexing the first element throws on an empty list, so everything below can assume
            // at least one cell.
            CompletenessConfirmation ct = await DatabaseSelector.SelectCompletenessConfirmationComplete(db, cellValues[0].TaxPeriodID);

            if (ct.Accepted == true)
            {
                throw new CompletenessConfirmationAcceptedException();
            }

            // Only rows explicitly marked as not commented are kept. A null Commented value is
            // excluded.
            var comentedRow = cellValues.Where(r => r.Commented.HasValue && !r.Commented.Value).ToList();

            var taxPeriodId = cellValues.FirstOrDefault()?.TaxPeriodID ?? 0;

            foreach (var dgr in cellValues)
            {
                if (dgr.ProvenienceFrom == ProvenienceType.User && dgr.ProvenienceRuleID == null)
                {
                    // This is rebuilt on every user-entered row and gives the same set as above,
                    // since comparing a nullable to false also excludes null.
                    comentedRow = cellValues
                        .Where(r => r.Commented == false)
                        .ToList();
                    
                    if (!dgr.IsNew && comentedRow.Count > 0)
                    {
                        var servFieldIds = comentedRow
                            .Select(r => r.FieldID)
                            .ToHashSet();
                       
                        var servTaxPeriodId = comentedRow
                            .Select(r => r.TaxPeriodID)
                            .FirstOrDefault();

                        var serv = await db.ExceptionalServiceCalculations
                            .Where(r => servFieldIds.Contains(r.DBFieldID) && r.TaxPeriodID == servTaxPeriodId)
                            .ToListAsync();

                        var servCal = await db.ExceptionalEquityServicesCalculations
                            .Where(r => servFieldIds.Contains(r.DBFieldID) && r.TaxPeriodID == servTaxPeriodId)
                            .ToListAsync();

                        // Revenue and GFCF results are matched by RecordID across all pasted
                        // cells, not only the uncommented ones.
                        var revFieldIds = cellValues
                            .Select(r => r.RecordID)
                            .ToHashSet();

                        var revTaxPeriodId = cellValues
                            .Select(r => r.TaxPeriodID)
                            .FirstOrDefault();

                        var revenueCal = db.RevenueCalculations.Where(r => 
                                revFieldIds.Contains(r.RecordID) && r.TaxPeriodID == revTaxPeriodId)
                            .ToList();

                        var gfcfCal = db.GFCFCalculations.Where(r => 
                                revFieldIds.Contains(r.RecordID) && r.TaxPeriodID == revTaxPeriodId)
                            .ToList();
                        
                         // These removals are only marked in the context. No save happens here, so
                         // they are committed by whatever save follows.
                         if (serv.Count > 0) db.ExceptionalServiceCalculations.RemoveRange(serv);
                         if (servCal.Count > 0) db.ExceptionalEquityServicesCalculations.RemoveRange(servCal);
                         if (revenueCal.Count > 0) db.RevenueCalculations.RemoveRange(revenueCal);
                         if (gfcfCal.Count > 0) db.GFCFCalculations.RemoveRange(gfcfCal);
                    }
                }
            }



            // For example, two cells with record IDs 4 and 7 give "4. 7
            // DataGridMultiplePasteReportField:S". A single cell ends in ":N" instead.
            var typeCombinations = string.Join(". ", cellValues.Select(c => c.RecordID).Distinct());

            var autotation = typeCombinations + " " + (cellValues.Count > 1
                ? $"{nameof(DataGridMultiplePasteReportField)}:S"
                : $"{nameof(DataGridMultiplePasteReportField)}:N");
                {

                    foreach (var dgr in cellValues)
                    {
                        // This applies only when exactly one uncommented row is part of the pasted
                        // set.
                        if (dgr.ProvenienceFrom == ProvenienceType.User &&
                            dgr.FieldID == 759 &&
                            comentedRow.Count(x => cellValues.Contains(x)) == 1
                           )
                        {
                            int endtaxperiodId = dgr.TaxPeriodID;
                        
                            // The linked period ID is the current ID plus three, so period 100
                            // pairs with 103.
                            int nextTaxPeriodId = endtaxperiodId + 3;
                        
                            if (endtaxperiodId != 31807 && nextTaxPeriodId != 32710 && comentedRow.Count == 1)
                            {
                                // UpdateAsync runs straight against the database, bypassing the
                                // change tracker and any pending SaveChanges.
                                await db.ReportFields
                                    .Where(x => x.Code == "11967" && x.TaxPeriodID == endtaxperiodId)
                                    .UpdateAsync(x => new ReportField
                                    {
                                        ValueDate = dgr.ValueDate,
                                        ValueLogic = dgr.ValueLogic
                                    });


                                await db.ReportFields
                                    .Where(x => x.Code == "11967" && x.TaxPeriodID == nextTaxPeriodId)
                                    .UpdateAsync(x => new ReportField
                                    {
                                        ValueDate = dgr.ValueDate,
                                        ValueLogic = dgr.ValueLogic
                                    });
                            }
                            else
                            {
                                // If the period is missing, FirstOrDefaultAsync yields 0, and both
                                // existence checks below then find nothing.
                                var ht = await db.TaxPeriod
                                    .Where(x => x.TaxPeriodID == dgr.TaxPeriodID)
                                    .Select(x => x.TaxYear.CompanyID)
                                    .FirstOrDefaultAsync();

                                // Both periods must belong to the same company with the expected
                                // years before either one is updated.
                                if (db.TaxPeriod.Where(x => x.TaxPeriodID == endtaxperiodId &&
                                                            x.TaxYear.Year == 9850 &&
                                                            x.TaxYear.CompanyID == ht).Count() > 0 &&
                                    db.TaxPeriod.Where(x => x.TaxPeriodID == nextTaxPeriodId &&
                                                            x.TaxYear.Year == 9849 &&
                                                            x.TaxYear.CompanyID == ht).Count() > 0
                                   )
                                {
                                    await db.ReportFields
                                        .Where(x => x.Code == "11967" && x.TaxPeriodID == endtaxperiodId)
                                        .UpdateAsync(x => new ReportField
                                        {
                                            ValueDate = dgr.ValueDate,
                                            ValueLogic = dgr.ValueLogic
                                        });


                                    await db.ReportFields
                                        .Where(x => x.Code == "11967" && x.TaxPeriodID == nextTaxPeriodId)
                                        .UpdateAsync(x => new ReportField
                                        {
                                            ValueDate = dgr.ValueDate,
                                            ValueLogic = dgr.ValueLogic
                                        });
                                }
                            }
                        }
                    }
                }

                    // The operation log scope, with its 140-second timeout, wraps only the single
                    // report field update that follows.
                    using (OperationLogManager.AutoStartAndGoAsync(
                db,
                vec.GetTemplate(autotation, new()
                {
                    { "Autotation",autotation }

                }), TimeSpan.FromSeconds(140)))

                await db.UpdateReportFieldAsync(cellValues, lockInfo);


                
            // When the branch below clears and re-triggers the fields itself, this is set to false
            // so the final validation is skipped.
            bool accept = true;

            // The smallest tax period among the pasted cells decides whether this special handling
            // runs.
            if (cellValues.Min(r => r.TaxPeriodID) == 30883)
            {
                var val = cellValues.Where(r => r.FieldID == 16870 && r.ValueDate == new DateTime(1975, 01, 01)).FirstOrDefault();
                if (val != null) 
                {
                    // This relies on the confirmation's TaxPeriod and TaxYear navigations being
                    // available.
                    var docs = await db.SelectAllDocumentsByCompanyIDAndYearAsync(ct.TaxPeriod.TaxYear.CompanyID, 1975, lockInfo);

                    if (docs.Count() == 0 && cellValues.Count > 1)
                    {
                        // This query is lazy, so each loop below re-evaluates the filter over the
                        // cells.
                        var updates = cellValues.Where(r => r.RuleID != RulesCalculationLogic.RULE_19_IMPORT);
                        foreach (var val1 in updates)
                        {
                            // All target fields are cleared in a first pass, so no trigger in the
                            // second pass reads a stale value.
                            await db.ReportFields.Where(r => r.Code == val1.Code && r.TaxPeriodID == val1.TaxPeriodID)
                                .UpdateAsync(x => new ReportField
                                {
                                    ValueDate = null,
                                    ValueLogic = null
                                });
                        }


                        foreach (var val2 in updates)
                        {
                            var processInfo = await RulesLogicCommonMethods.GetProcessInfo(db, val2.RuleID);
                            var loggedUsed = db.GetUser();
                            var fieldFromDB = await db.ReportFields.Where(x => x.Code == val2.Code && x.TaxPeriodID == val2.TaxPeriodID)
                                .Include(x => x.ReportFieldType)
                                .Include(x => x.PivotDBField)
                                .FirstOrDefaultAsync();
                            var fieldsAndTriggers = db.GetTriggersForField(fieldFromDB);

                            //Remove old provenience
                            await fieldFromDB.SetProvenienceAndSave(db, null);

                            //Delete old Automatic values
                            await db.DeleteDataForCalculationRowByCodeAndYear(fieldFromDB.Code, fieldFromDB.TaxPeriodID, lockInfo);

                            //Set new info
                            fieldFromDB.ValueAuto = val2.ValueAuto;
                            // The pasted values replace the stored ones, and the field is marked
                            // as user-edited.
                            fieldFromDB.ValueUser = val2.ValueUser;
                            fieldFromDB.UserEdited = true;
                            fieldFromDB.LoadSourceID = val2.LoadSourceID;
                            fieldFromDB.UserEdit = loggedUsed.GetDefaultValueForAuditTrail();
                            // DateEdit uses local time, the same as the other timestamps in this
                            // class.
                            fieldFromDB.DateEdit = DateTime.Now;

                            {
                                // Connected clients are told that the row is back in its normal
                                // state before the triggers run.
                                var rfm = new ReportFieldMessage
                                {
                                    CompanyID = fieldFromDB.PivotDBField.TaxYear.CompanyID,
                                    ReportFieldID = fieldFromDB.ReportFieldID,
                                    TaxPeriodID = fieldFromDB.TaxPeriodID,
                                    Code = fieldFromDB.Code,
                                    IsManual = val2.ValueIsManual,
                                    RuleID = val2.RuleID,
                                    State = StatesEnum.Normal
                                };

                                await RenveFenHub.ChangeStateRows(rfm, loggedUsed.GetDefaultValueForAuditTrail());
                            }

                            // Dependent fields are recalculated through the trigger cascade after
                            // this field's new values are set.
                            await fieldsAndTriggers.Item2.ExecuteTriggersCascade(db, fieldsAndTriggers.Item1, processInfo, loggedUsed);

                        }
                        // The fields were already saved and re-triggered in this branch, so the
                        // generic validation must not run again.
                        accept = false;
                    }
                    else if (docs.Count() > 0 && cellValues.Count == 1)
                    {
                        // Only the first document's name is used. Like matches it literally unless
                        // the name itself contains wildcards.
                        var documentName = docs.First().DocumentName;
                        var docsRep = await db.ReportFields
                            .FirstOrDefaultAsync(r => DbFunctions.Like(r.Value, documentName)
                            && r.Code == "16870" && r.TaxPeriodID == 31051);

                        if (docsRep != null)
                        {
                            docsRep.DateEdit = DateTime.Now;
                            docsRep.UserEdit = db.GetUser().UserIdentification;
                            docsRep.ProvenienceTypeID = ProvenienceType.User;
                            docsRep.ValueDate = null;
                            docsRep.ValueLogic = null;
                            await db.SaveChangesAsync();
                        }
                    }
                }
            }
            // The generic row validation, tagged with the annotation text, runs only when the
            // branch above did not handle the paste.
            if (accept)
                 await DataGridHelper.ValidateDataGridRow(db.OverrideAddTextValue(autotation), cellValues,taxPeriodId,lockInfo);

            // The last-step marker is updated on every path that does not throw.
            ct.LastStepChanged();
        
        }
#endif

    }
}
