/*
 * Computes and stores the JN_02 debit for one DTC calculation item in a tax period.
 * CalculateJournal02 derives a target amount from the item's opening and closing values. It finds
 * the existing journal group and item, falling back to ones filed under earlier calculation item
 * ids. It subtracts what related journal items already debit, and creates or updates the group and
 * item through the db context only when the values change.
 */
using DevExpress.XtraEditors;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity.SqlServer;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using System.Data.Entity;
using UnitsNet;
using UnitsNet.Units;
using System.Text.RegularExpressions;
using RenveFen.Tracer.Serilog.Adapters;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
namespace RenveFen.Logic;

public static partial class CalculationLogic
{
    private static void CalculateJournal02(IRenveFenDbContext db, int companyId, int taxPeriodId, int taxJournalHeaderId, DTCItem dtcItem, string calculationGroupCode, long calculationItemId, List<TaxJournalItem> journalItems, List<CompanyJournal> companyJournals, List<long> previousCalculationItemIDs, LockInfo lockInfo)
    {
        decimal complementValue;
        string journalCode; //journal to debit
        CompanyJournal journalGroup;//journal group to debit
        TaxJournalItem journalItem;
        decimal newDebitValue, newYearToDateDebitValue;
        List<TaxJournalItem> tempJournalItems;
        bool tempBool, newItem;

        // Target amount is the difference of two GetDT results, closing minus opening, both at
        // OpeningRate.
        complementValue = DTCLogic.GetDT(dtcItem.ClosingCA, dtcItem.ClosingTB, dtcItem.OpeningRate) - DTCLogic.GetDT(dtcItem.OpeningCA, dtcItem.OpeningTB, dtcItem.OpeningRate);
        journalCode = CreateDTCJournalCode("JN_02", calculationGroupCode, calculationItemId);
        //must use where each time because the Code attribute can be changed inside the method
        journalGroup = companyJournals.FilterItem(journalCode);
        journalItem = new TaxJournalItem();
        newItem = true;

        //if the Group journal is not found, search the item journal using the previues calculation id filter, (it accepts some migration process)
        if (journalGroup.CreatedByUserID == 0 && !previousCalculationItemIDs.Contains(calculationItemId))
        {
            //try to use the previous ones
            foreach (var prevId in previousCalculationItemIDs)
            {
                journalCode = CreateDTCJournalCode("JN_02", calculationGroupCode, prevId);
                journalGroup = companyJournals.FilterItem(journalCode);
                //try to use previous ids group and the item
                if (journalGroup.CreatedByUserID != 0)
                {
                    // A group found under a previous id is kept, but the loop stops only once that
                    // group also has an item for this tax period.
                    journalItem = journalItems.FilterByCompanyJournalAndTaxPeriod(journalGroup.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new();
                    newItem = journalItem.CreatedByUserID == 0;
                    if (!newItem)
                    {
                        // The item is fetched again through TrackTaxJournalItem so that later
                        // changes are made on the copy the db context tracks.
                        journalItem = db.TrackTaxJournalItem(journalItem.TaxJournalItemID);
                        break;
                    }
                }
            };
        }
        else
        {
            //try to use the current ids group and the item
            journalItem = journalItems.FilterByCompanyJournalAndTaxPeriod(journalGroup.CompanyJournalID, taxPeriodId).FirstOrDefault() ?? new();
            newItem = journalItem.CreatedByUserID == 0;
            // This is done even for a new item; that instance is replaced by
            // db.TaxJournalItem.Create() before it is saved.
            journalItem = db.TrackTaxJournalItem(journalItem.TaxJournalItemID);
        }
        //sum in case the calculation id changed
        var dr = default(decimal);

        // Collects the items already booked for this calculation item, so amounts split across
        // groups or ids are summed.
        var allJournalItems = GetJournalsForBothGroups("JN_02", calculationGroupCode, calculationItemId, companyJournals, journalItems);

        // Items filed under previous ids are added only when this item's own id is not among them.
        if (!previousCalculationItemIDs.Contains(dtcItem.CalculationItemID!.Value))
        {
            foreach (var id in previousCalculationItemIDs)
            {
                tempJournalItems = GetJournalsForBothGroups("JN_02", calculationGroupCode, id, companyJournals, journalItems);

                allJournalItems.AddRange(tempJournalItems);
            }
        }

        // The item being updated is excluded, otherwise its own current value would be subtracted
        // from its new value.
        allJournalItems.RemoveAll(t => t.TaxJournalItemID == journalItem.TaxJournalItemID);

        foreach (var journalItemForDR in allJournalItems)
        {
            var journalForDR = companyJournals.FilterItem(journalItemForDR.CompanyJournalID);
            // For codes matching REGEX_NEWJN the period DRValue is summed; for other codes the
            // YearToDateDRValue is summed.
            if (REGEX_NEWJN.IsMatch(journalForDR.Code))
            {
                dr += journalItemForDR.DRValue;
            }
            else
            {
                dr += journalItemForDR.YearToDateDRValue;
            }
        }

        // Example: a target of 1000 with 300 already debited elsewhere gives a period debit of 700
        // and a year-to-date debit of 1000.
        newDebitValue = complementValue - dr;
        newYearToDateDebitValue = complementValue;

        tempBool = true;
        // All-zero values on an item that is already zero are skipped, so no zero item is created.
        if (newDebitValue == 0 && newYearToDateDebitValue == 0 && journalItem.IsZero())
        {
            tempBool = false; //the journal item wont be changed to 0 on create
        }

        // The same value is passed for each pair of arguments; nothing is written unless
        // JournalItemChange returns true.
        if (tempBool && journalItem.JournalItemChange(newDebitValue, newDebitValue, newYearToDateDebitValue, newYearToDateDebitValue))
        {
            if (journalGroup!.CreatedByUserID == 0) //NEW
            {
                // A new group is created and its fields are set through LogChange; an existing
                // group gets the same fields through ProxyWithCopyBack.
                journalGroup = db.CompanyJournal.Create();
                LogLogic.LogChange(db.TransactionID, journalGroup.CompanyJournalID, lockInfo.UserID, journalGroup, t =>
                {
                    t.CompanyID = companyId;
                    t.TaxJournalNumber = 0;
                    t.Code = journalCode;
                    t.CreatedAmount = 0;
                    t.Description = TaxJournalReportDescription(PaymentCalculationCodes.JN_02, calculationGroupCode, calculationItemId);
                    t.FromJournalCode = calculationGroupCode;
                    t.FromJournalDescription = PaymentCalculationCodes.CalculationGroups[t.FromJournalCode];
                    t.PLReferenceCode = PLCalculationCodes.JN_02;
                    t.ToJournalCode = null;
                    t.ToJournalDescription = null;
                    t.JournalType = JournalType.DTC;
                    t.CalculationItemID = calculationItemId;
                    t.Priority = 1;
                });
            }
            else
            {
                journalGroup.ProxyWithCopyBack(t =>
                {
                    t.CompanyID = companyId;
                    t.TaxJournalNumber = 0;
                    t.Code = journalCode;
                    t.CreatedAmount = 0;
                    t.Description = TaxJournalReportDescription(PaymentCalculationCodes.JN_02, calculationGroupCode, calculationItemId);
                    t.FromJournalCode = calculationGroupCode;
                    t.FromJournalDescription = PaymentCalculationCodes.CalculationGroups[t.FromJournalCode];
                    t.PLReferenceCode = PLCalculationCodes.JN_02;
                    t.ToJournalCode = null;
                    t.ToJournalDescription = null;
                    t.JournalType = JournalType.DTC;
                    t.CalculationItemID = calculationItemId;
                    t.Priority = 1;
                });
            }
            if (journalItem.CreatedByUserID == 0) //NEW
            {
                journalItem = db.TaxJournalItem.Create();
                // The earlier JournalItemChange call worked on a placeholder, so the values are
                // applied again to the created entity.
                journalItem.JournalItemChange(newDebitValue, newDebitValue, newYearToDateDebitValue, newYearToDateDebitValue);
            }
            // The item is linked to the group, tax period and header, and a single SaveChanges
            // then persists both the group and the item.
            LogLogic.LogChange(db.TransactionID, journalItem.TaxJournalItemID, lockInfo.UserID, journalItem, t =>
            {
                t.CompanyJournalID = journalGroup.CompanyJournalID;
                t.TaxPeriodID = taxPeriodId;
                t.TaxJournalHeaderID = taxJournalHeaderId;
            });
            db.SaveChanges();
        }
    }
}
