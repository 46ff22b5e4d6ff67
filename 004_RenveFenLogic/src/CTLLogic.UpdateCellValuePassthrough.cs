using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using UnitsNet;
using System.Linq;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Microsoft.AspNet.SignalR;
using Z.EntityFramework.Extensions;
using Z.EntityFramework.Plus;
using UnitsNet.Units;
using System.Data.Entity.Validation;
using Newtonsoft.Json;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class CTLLogic
    {
        /// <summary>
        /// Stores one pasted value on a CTL item and, when the opening-balance header is accepted,
        /// posts the change as a delta to the matching opening-balance journal. It ends with
        /// SaveChanges, so each call commits its own changes.
        /// </summary>
        public static void UpdateCellValuePassthrough(IRenveFenDbContext db, CTLItem ctlItem, ExcelMeta meta, int currentTaxPeriodID, decimal value, string journalName, string drJournal, string crJournal, CTLOBHeader obCTL, CTLItem obItem, CalculationGroup itemCalcGroup, CalculationItem itemCalcItem, TaxYear currentYear, TaxYear valueYear, TaxYear lastAcceptedYear, TaxJournalHeader journalHeader, IEnumerable<TaxJournalItem> journalItems, IEnumerable<CompanyJournal> companyJournals, int decimalPlaces, LockInfo lockInfo)
        {
            try
            {
                // The old value must be read before LogChange overwrites it, because the journal
                // posts only the difference between old and new.
                var oldValue = ctlItem.Value;
                decimal currentValue = value;
                LogLogic.LogChange(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, item =>
                {
                    // The value is rounded to the company's decimal places before it is stored, so
                    // the delta below uses the rounded figure, not the raw pasted one.
                    item.Value = currentValue.Round(decimalPlaces);
                });
                // Journals are touched only for an accepted opening-balance header. Otherwise only
                // the item value changes.
                if (obCTL.IsAccepted)
                {
                    // This is a delta, not a total. With an old value of 100, a pasted 150.456 and
                    // 2 decimal places, the stored value is 150.46 and 50.46 is added to DR, CR,
                    // YTD DR and YTD CR alike. A paste that leaves the value unchanged gives 0.
                    decimal journalValue = ctlItem.Value - oldValue;
                    var createTemplateOB = false;
                    // A value year that ends before the last accepted year starts is a
                    // balance-forward year. There, a template journal is posted only for a
                    // user-created CTL_C item whose display text matches the current year's
                    // description.
                    if (valueYear.EndDate < lastAcceptedYear.StartDate)
                    {//Value updated outside of current Accepted year (in a balance forward year)
                        if ((itemCalcGroup.GroupCode == InterCompanyGroupCode.CTL_C.ToString()) && itemCalcItem.CreatedByUserID != 0 && itemCalcItem.DisplayText == currentYear.Description)
                        {
                            createTemplateOB = true;
                        }
                    }
                    else
                    {
                        // A value in the last accepted year or later always produces a template
                        // journal.
                        createTemplateOB = true;
                    }

                    // When no template journal is posted, the value is copied to the existing
                    // opening-balance item instead. CreatedByUserID of 0 marks a placeholder item
                    // that is not stored, so it is left alone.
                    if (!createTemplateOB && obItem != null && obItem.CreatedByUserID != 0)
                    {
                        // The reload matches on RowVersion, so the copy applies only if the row
                        // has not changed since it was read.
                        InitHelper.ProxyWithCopyBack(obItem, item => db.CTLItem.Where(i => i.CTLItemID == item.CTLItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                        {
                            item.Value = ctlItem.Value;
                        });
                    }
                    // Each group code maps to one fixed company journal code (CTL_C to JN_05
                    // through CTL_J to JN_13). CTL_K instead creates a new journal on every
                    // non-zero change. Any other group code posts nothing.
                    if (createTemplateOB)
                    {
                        bool newJournal = false;
                        switch (itemCalcGroup.GroupCode)
                        {
                            case nameof(InterCompanyGroupCode.CTL_C):
                                {//CTL - Template OB Inocme/Expense to Retained Earnings - JN_05
                                    bool createJournal = true;
                                    // FilterItem looks the journal up by code in the company
                                    // journals loaded by the caller, so that list must contain
                                    // JN_05.
                                    var JN_05_Group = companyJournals.FilterItem("JN_05");

                                    TaxJournalItem JN_05_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_05_Group.CompanyJournalID);
                                    // A CreatedByUserID of 0 means the lookup returned a
                                    // placeholder rather than a stored item, so a fresh entity is
                                    // created in its place and added on this header and journal.
                                    newJournal = JN_05_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_05_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_05_Item);
                                        JN_05_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_05_Item.CompanyJournalID = JN_05_Group.CompanyJournalID;
                                    }
                                    // All four totals move by the same delta, so DR and CR stay
                                    // equal to each other, as do the two YTD totals.
                                    var newDRValue = JN_05_Item.DRValue + journalValue;
                                    var newCRValue = JN_05_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_05_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_05_Item.YearToDateCRValue + journalValue;

                                    // An update is skipped only when every new total is zero and
                                    // the item already is zero. This avoids writing an empty row,
                                    // but still lets an item that had a balance be cleared to
                                    // zero.
                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_05_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        // JournalItemChange decides whether anything actually
                                        // differs. Only then is the item written, so unchanged
                                        // journals keep their RowVersion.
                                        if (CalculationLogic.JournalItemChange(JN_05_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            // Totals are rounded here, but the comparison above
                                            // used the unrounded totals.
                                            InitHelper.ProxyWithCopyBack(JN_05_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }
                                }
                                break;
                            case nameof(InterCompanyGroupCode.CTL_D):
                                {//CTL - Template OB Income From Source To Foreign Branch Profit - JN_06
                                    bool createJournal = true;
                                    // Same delta posting as the CTL_C case, against JN_06.
                                    var JN_06_Group = companyJournals.FilterItem("JN_06");

                                    TaxJournalItem JN_06_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_06_Group.CompanyJournalID);
                                    newJournal = JN_06_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_06_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_06_Item);
                                        JN_06_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_06_Item.CompanyJournalID = JN_06_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_06_Item.DRValue + journalValue;
                                    var newCRValue = JN_06_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_06_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_06_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_06_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_06_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_06_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }
                                }
                                break;
                            case nameof(InterCompanyGroupCode.CTL_E):
                                {//CTL - Template OB Non-Assessable Income To Retained Earnings - JN_08
                                    bool createJournal = true;
                                    // Same delta posting, against JN_08.
                                    var JN_08_Group = companyJournals.FilterItem("JN_08");

                                    TaxJournalItem JN_08_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_08_Group.CompanyJournalID);
                                    newJournal = JN_08_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_08_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_08_Item);
                                        JN_08_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_08_Item.CompanyJournalID = JN_08_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_08_Item.DRValue + journalValue;
                                    var newCRValue = JN_08_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_08_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_08_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_08_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_08_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_08_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }

                                }
                                break;
                            case nameof(InterCompanyGroupCode.CTL_F):
                                {//CTL - Template OB Capital Allowance To Retained Earnings - JN_07
                                    bool createJournal = true;
                                    // Same delta posting, against JN_07.
                                    var JN_07_Group = companyJournals.FilterItem("JN_07");

                                    TaxJournalItem JN_07_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_07_Group.CompanyJournalID);
                                    newJournal = JN_07_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_07_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_07_Item);
                                        JN_07_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_07_Item.CompanyJournalID = JN_07_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_07_Item.DRValue + journalValue;
                                    var newCRValue = JN_07_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_07_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_07_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_07_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_07_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_07_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }

                                }
                                break;
                            case nameof(InterCompanyGroupCode.CTL_G):
                                {//CTL - Template OB Permanent Differences To Retained Earnings - JN_09
                                    bool createJournal = true;
                                    // Same delta posting, against JN_09.
                                    var JN_09_Group = companyJournals.FilterItem("JN_09");

                                    TaxJournalItem JN_09_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_09_Group.CompanyJournalID);
                                    newJournal = JN_09_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_09_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_09_Item);
                                        JN_09_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_09_Item.CompanyJournalID = JN_09_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_09_Item.DRValue + journalValue;
                                    var newCRValue = JN_09_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_09_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_09_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_09_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_09_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_09_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }
                                }

                                break;
                            case nameof(InterCompanyGroupCode.CTL_H):
                                {//CTL - Template OB Deferred Tax To Retained Earnings - JN_10
                                    bool createJournal = true;
                                    // Same delta posting, against JN_10.
                                    var JN_10_Group = companyJournals.FilterItem("JN_10");

                                    TaxJournalItem JN_10_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_10_Group.CompanyJournalID);
                                    newJournal = JN_10_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_10_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_10_Item);
                                        JN_10_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_10_Item.CompanyJournalID = JN_10_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_10_Item.DRValue + journalValue;
                                    var newCRValue = JN_10_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_10_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_10_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_10_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_10_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_10_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }

                                }
                                break;

                            case nameof(InterCompanyGroupCode.CTL_I):
                                {//CTL - Template OB Division D - BS Change in Set Aside / Assigned Earnings
                                    bool createJournal = true;
                                    // Same delta posting, against JN_12.
                                    var JN_12_Group = companyJournals.FilterItem("JN_12");

                                    TaxJournalItem JN_12_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_12_Group.CompanyJournalID);
                                    newJournal = JN_12_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_12_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_12_Item);
                                        JN_12_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_12_Item.CompanyJournalID = JN_12_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_12_Item.DRValue + journalValue;
                                    var newCRValue = JN_12_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_12_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_12_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_12_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_12_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_12_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }

                                }
                                break;
                            case nameof(InterCompanyGroupCode.CTL_J):
                                {//CTL - Template OB Division E - BS Change in Set Aside / Assigned Earnings
                                    bool createJournal = true;
                                    // Same delta posting, against JN_13.
                                    var JN_13_Group = companyJournals.FilterItem("JN_13");

                                    TaxJournalItem JN_13_Item = journalItems
                                        .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_13_Group.CompanyJournalID);
                                    newJournal = JN_13_Item.CreatedByUserID == 0;
                                    if (newJournal)
                                    {
                                        JN_13_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_13_Item);
                                        JN_13_Item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        JN_13_Item.CompanyJournalID = JN_13_Group.CompanyJournalID;
                                    }
                                    var newDRValue = JN_13_Item.DRValue + journalValue;
                                    var newCRValue = JN_13_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_13_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_13_Item.YearToDateCRValue + journalValue;

                                    if (newDRValue == decimal.Zero
                                        && newCRValue == decimal.Zero
                                        && newYTDDRValue == decimal.Zero
                                        && newYTDCRValue == decimal.Zero
                                        && JN_13_Item.IsZero())
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        if (CalculationLogic.JournalItemChange(JN_13_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                        {
                                            InitHelper.ProxyWithCopyBack(JN_13_Item, item => newJournal ? item : db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                            {
                                                item.DRValue = newDRValue.Round(decimalPlaces);
                                                item.CRValue = newCRValue.Round(decimalPlaces);
                                                item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                                item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                            });
                                        }
                                    }

                                }

                                break;
                            case nameof(InterCompanyGroupCode.CTL_K):
                                {//CTL - Template OB Journal - JN-14
                                    // CTL_K does not accumulate. Each non-zero change gets its own
                                    // journal, with the delta as its amount.
                                    var newDRValue = journalValue;
                                    var newCRValue = journalValue;
                                    var newYTDDRValue = journalValue;
                                    var newYTDCRValue = journalValue;
                                    var createJournal = true;

                                    // A zero delta creates no journal, so re-pasting an unchanged
                                    // value adds nothing.
                                    if (journalValue == decimal.Zero)
                                    {
                                        createJournal = false;
                                    }

                                    if (createJournal)
                                    {
                                        // The code carries a timestamp to the second, so two CTL_K
                                        // changes within the same second produce identical journal
                                        // codes.
                                        string journalCode = $"{InterCompanyJournalCode.JN_14}-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                        // The new company journal is marked as a system journal
                                        // and named after the group, item and line text built by
                                        // the caller.
                                        var JN_Group = db.CompanyJournal.Create();
                                        db.CompanyJournal.Add(JN_Group);
                                        LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, item =>
                                        {
                                            item.IsSystem = true;
                                            item.MostRecentIndex = 0;
                                            item.Code = journalCode;
                                            item.Description = journalName;
                                            item.ReportIncludeCompanyDetail = false;
                                            item.ReportIncludeGroupItemDetail = false;
                                        });

                                        TaxJournalItem JN_Item = db.TaxJournalItem.Create();
                                        db.TaxJournalItem.Add(JN_Item);
                                        // The journal line is tied to the period's header and to
                                        // the new company journal. It takes its GL accounts from
                                        // the CTL item's own company journal.
                                        LogLogic.LogChange(db.TransactionID, JN_Item.TaxJournalItemID, lockInfo.UserID, JN_Item, item =>
                                        {
                                            item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                            item.TaxJournalCompanyID = journalHeader.CompanyID;
                                            item.CompanyJournal = JN_Group;
                                            item.DRGLAccount = drJournal;
                                            item.CRGLAccount = crJournal;
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }
                                break;
                            default:
                                break;

                        }
                    }
                }
                // The paste metadata is removed only by the call that receives it. Callers pass
                // null to every other call.
                if (null != meta)
                {
                    db.ExcelMeta.Remove(meta);
                }
                // Saving inside each call means a failure on a later item leaves earlier items
                // already committed.
                db.SaveChanges();
            }
            catch (System.Exception e)
            {
                // Rethrown unchanged. The catch only keeps the stack for callers.
                throw;
            }
        }

#if OTHER_VERSION // another copy of this member: CTLLogic.UpdateCalculationGroup.cs; this one is of another program version
        /// <summary>
        /// Applies a multi-cell paste to CTL items of one tax period. It converts units where the
        /// item type needs it and posts each value through UpdateCellValuePassthrough.
        /// </summary>
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            var templateAsFlatted = new DataGridTemplate(db, cellValues, RenveFenModule.TaxProvisioning).FlattenTemplateStructure();
            ExcelMeta meta = null;
            // Paste metadata is created only when the pasted values add up to more than zero.
            // Blank cells count as 0, so an all-zero or net-negative paste carries no metadata.
            if (templateAsFlatted.SumBy(s => s.Value ?? 0M) > 0)
            {
                 meta = db.ExcelMeta.Create();
            }
            var changedCtlItems = db.CTLItem.Include(i => i.CTLHeader.CalculationItem)
                                            .Include(i => i.CompanyJournal)
                                            .Where(i => cellValues.Select(c => c.CtlItemId).Contains(i.CTLItemID)).ToList();

            // The period, years and journals all come from the first changed item, so every pasted
            // cell must belong to the same tax period. An empty paste throws here.
            var firstCTLitem = changedCtlItems.First();
            var taxPeriod = db.TaxPeriod.Include(i => i.TaxYear).Include(i => i.TaxDivisionState).Single(i => i.TaxPeriodID == firstCTLitem.CTLHeader.CalculationItem.TaxPeriodID);
            // The last accepted year decides, per item, whether a template journal is posted or
            // the opening-balance item is updated.
            var lastAcceptedYear = await taxPeriod.TaxDivisionState.GetLastAcceptedStateYear(db);
            var taxPeriodLogic = new CalculationPeriodLogic(db, db.Company.Find(taxPeriod.CompanyID).CompanyCode);
            var allTaxYears = await taxPeriodLogic.GetTaxYears(null, taxPeriod.TaxPeriodID);

            // Exactly one journal header must exist for the period and division, or Single throws.
            var journalHeader = db.TaxJournalHeader.Single(i => i.TaxPeriodID == taxPeriod.TaxPeriodID && i.DivisionID == taxPeriod.TaxDivisionState.DivisionID);
            // Journal items and company journals are loaded once and shared by every item in the
            // loop, so changes made for one item are seen by the next.
            var journalItems = db.TaxJournalItem.Where(i => i.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID).ToList();
            var companyJournals = new CalculationJournalLogic(db, taxPeriod.CompanyID).GetCompanyJournals();

            foreach (var ctlItem in changedCtlItems)
            {
                var itemCalcItem = ctlItem.CTLHeader.CalculationItem;
                var itemCalcGroup = itemCalcItem.CalculationGroup;
                // Every calculation item needs exactly one opening-balance header.
                var obCTL = db.CTLOBHeader.Include(i => i.CTLOBItem).Single(i => i.CalculationItemID == itemCalcItem.CalculationItemID);
                // When a cell appears twice for the same item, only the first value and its
                // MetaSkip flag are used.
                var value = cellValues.Where(w => w.CtlItemId == ctlItem.CTLItemID).Select(s => s.Value).FirstOrDefault();
                var metaSkip = cellValues.Where(w => w.CtlItemId == ctlItem.CTLItemID).Select(s => s.MetaSkip).FirstOrDefault();
                // obItem may be null when the opening-balance header has no line for this item.
                var obItem = obCTL.CTLOBItem.SingleOrDefault(i => i.CTLItemID == ctlItem.CTLItemID);
                var decimalPlaces = db.Company.Find(taxPeriod.CompanyID).DecimalPlaces;

                // Types whose code contains "MAN" keep the value as pasted. All other types are
                // converted from the cell's unit to the configured unit.
                if (!ctlItem.CTLHeader.ConfigType.Code.Contains("MAN"))
                {
                     // When the two unit type IDs are equal, the value passes through unchanged.
                     // Otherwise UnitsNet converts it between the units those IDs map to.
                     value = cellValues.Where(w => w.CtlItemId == ctlItem.CTLItemID).Select(s => s.CTLHeaderCell.NumberUnitTypeID == s.CTLHeaderCell.ConfigNumberUnitTypeID ? s.Value
                                                                                           : Quantity.From(s.Value, ((NumberUnitType)s.CTLHeaderCell.NumberUnitTypeID).GetConstantValue<UnitEnum>())
                                                                                                     .ToUnit(((NumberUnitType)s.CTLHeaderCell.ConfigNumberUnitTypeID).GetConstantValue<UnitEnum>()).Value)
                                                                                                     .FirstOrDefault();
                }
                


                // First throws if the period's own year is missing from the year list.
                var currentYear = allTaxYears.First(a => a.TaxYearID == taxPeriod.TaxYearID);
                // The value year is always the last year in the list, whatever year the item
                // belongs to.
                var valueYear = allTaxYears.Last();

                // The metadata goes to the first item whose cell is not marked MetaSkip. After
                // that it is cleared, so only one call removes it.
                if (meta != null)
                {
                    UpdateCellValuePassthrough(db, ctlItem, metaSkip ? null : meta, taxPeriod.TaxPeriodID, value, (itemCalcGroup.Description ?? "") + " - " + itemCalcItem.DisplayText + " - " + ctlItem.Description,
                    ctlItem.CompanyJournal.DRGLAccount, ctlItem.CompanyJournal.CRGLAccount, obCTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                    if (!metaSkip)
                    {
                        meta = null;
                    }
                }
                else
                {
                    // Once the metadata has been handed over, all later items are posted with
                    // null.
                    UpdateCellValuePassthrough(db, ctlItem, null, taxPeriod.TaxPeriodID, value, (itemCalcGroup.Description ?? "") + " - " + itemCalcItem.DisplayText + " - " + ctlItem.Description,
                    ctlItem.CompanyJournal.DRGLAccount, ctlItem.CompanyJournal.CRGLAccount, obCTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                }
            }
        }
#endif
#if OTHER_VERSION // another copy of this member: ITLLogic.UpdateFunctions.cs (_detachITLItem renamed _detachCTLItem, the one built; CTLLogic.DetachCTLItemOtherVersion.cs is a third, listed out); this one is of another program version (CTLConfigurationValueType, TaxJournalItem.IsNew declared nowhere)
        /// <summary>
        /// Detaches a CTL header from its calculation item. It zeroes balance-sheet lines where a
        /// template journal applies, reverses each line's value out of the opening-balance
        /// journals, and returns the calculation ID the header belonged to.
        /// </summary>
        private static async Task<long> _detachCTLItem(IRenveFenDbContext db, int ctlHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            long calculationID;
            // With no accepted year at all, reversal always applies.
            var actualLastYear = await db.GetLastAcceptedStateYearForCalculationGroup(ctlHeaderID, RenveFenModule.TaxProvisioning);
            var createTemplateOB = false;
            if (null != actualLastYear)
            {
                var detachYear = await db.CalculationItem.Where(i => i.CalculationItemID == calculationItemID).Select(i => i.TaxPeriod.TaxYear).SingleAsync();
                // Detaching in a year that ends before the last accepted year starts reverses
                // journals only when a user-changed calculation item in the accepted year uses the
                // same company journal.
                if (detachYear.EndDate < actualLastYear.StartDate)
                {//Detaching in  a non current  year
                    // This takes the company journal of the header's first CTL item.
                    var CompanyJournalID = db.CTLItem.Where(i => i.CTLHeaderID == ctlHeaderID).First().CompanyJournalID;
                    if (db.CalculationItem.Where(i => i.CompanyJournalID == CompanyJournalID
                                                    && i.TaxPeriod.TaxYearID == actualLastYear.TaxYearID)
                                          .AsEnumerable()
                                          .Any(i => CalculationLogic.ItemCreatedByUserIDChanged(i, null))
                       )
                    {//Creation source is from a calc item in current year
                        createTemplateOB = true;
                    }
                }
                else
                {
                    createTemplateOB = true;
                }
            }
            else
            {
                createTemplateOB = true;
            }


            // The calculation ID must be read before the header's CalculationItemID is cleared
            // below, or the lookup through the header would find nothing.
            calculationID = db.GetCalculationIDViaCTLHeaderID(ctlHeaderID);

            // Clearing both the navigation property and the foreign key, together with the
            // overrides, is what unlinks the header from the calculation item.
            LogLogic.LogChange(db.TransactionID, ctlHeaderID, lockInfo.UserID, db.CTLHeader.Include(i => i.CTLItem).Where(i => i.CTLHeaderID == ctlHeaderID).First(),
                item =>
                {
                    item.CalculationItem = null;
                    item.CalculationItemID = null;
                    item.OverrideConfigName = null;
                    item.OverrideDescription = null;
                }
            );

            var ctlItems = db.CTLItem.Include(i => i.CTLHeader.CTLOBItem).Include(i => i.CTLHeader).Where(i => i.CTLHeaderID == ctlHeaderID).ToList();
            var oldValues = ctlItems.ToDictionary(i => i.CTLItemID, i => i.Value);

            foreach (var ctlItem in ctlItems)
            {
                decimal newValue = ctlItem.Value;
                if (createTemplateOB)
                {
                    // Only MANBS lines are zeroed. Every other type keeps its value.
                    switch ((CTLConfigurationValueType)ctlItem.ConfigType)
                    {
                        case CTLConfigurationValueType.MANBS:
                            {//Balance Sheet Entry
                                newValue = 0m;
                            }
                            break;
                        default:
                            break;
                    }
                }
                LogLogic.LogChange(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, item =>
                {
                    item.Value = newValue;
                });
            }

            // Decimal places, journal header and company journals all come from the first line, so
            // the header must have at least one CTL item or First throws.
            var decimalPlaces = db.Company.Find((await db.CTLItem.Where(i => i.CTLItemID == ctlItems.First().CTLItemID).Include(i => i.TaxPeriod).SingleAsync())
                                                                                        .TaxPeriod
                                                                                        .CompanyID).DecimalPlaces;
            var journalHeader = db.TaxJournalHeader.Single(i => i.TaxPeriodID == ctlItems.First().TaxPeriodID && i.DivisionID == ctlItems.First().DivisionID);
            var journalItems = db.TaxJournalItem.Where(i => i.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID).ToList();
            var companyJournals = new CalculationJournalLogic(db, db.Company.Find(db.TaxPeriod.Find(ctlItems.First().TaxPeriodID).CompanyID).CompanyID).GetCompanyJournals();

            if (createTemplateOB)
            {
                foreach (var ctlItem in ctlItems)
                {
                    // The reversal is the negated line value. A line at 200 subtracts 200 from DR,
                    // CR, YTD DR and YTD CR of its journal. It uses the value the line held
                    // before the zeroing loop above.
                    decimal journalValue = 0m - oldValues[ctlItem.CTLItemID];

                    switch ((CTLConfigurationValueType)ctlItem.ConfigType)
                    {
                        // Manual and automatic variants of a type share one journal. The mapping
                        // mirrors the group-code mapping used when values are posted.
                        case CTLConfigurationValueType.MANCO:
                        case CTLConfigurationValueType.AUTCO:
                            {//CTL - Template OB Inocme/Expense to Retained Earnings - JN_05
                                var JN_05_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_05.ToString());

                                TaxJournalItem JN_05_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_05_Group.CompanyJournalID);

                                // Only journal items that already exist are reversed. A
                                // placeholder is never created here, since there is nothing to
                                // take back.
                                if (!JN_05_Item.IsNew)
                                {
                                    var newDRValue = JN_05_Item.DRValue + journalValue;
                                    var newCRValue = JN_05_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_05_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_05_Item.YearToDateCRValue + journalValue;

                                    // The item is written only when JournalItemChange reports a
                                    // difference.
                                    if (CalculationLogic.JournalItemChange(JN_05_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_05_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }
                            }
                            break;
                        case CTLConfigurationValueType.MANFT:
                        case CTLConfigurationValueType.AUTFT:
                            {//CTL - Template OB Income From Source To Foreign Branch Profit - JN_06
                                // Same reversal, against JN_06.
                                var JN_06_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_06.ToString());

                                TaxJournalItem JN_06_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_06_Group.CompanyJournalID);

                                if (!JN_06_Item.IsNew)
                                {
                                    var newDRValue = JN_06_Item.DRValue + journalValue;
                                    var newCRValue = JN_06_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_06_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_06_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_06_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_06_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }
                            break;
                        case CTLConfigurationValueType.MANNT:
                        case CTLConfigurationValueType.AUTNT:
                            {//CTL - Template OB Non-Assessable Income To Retained Earnings - JN_08
                                // Same reversal, against JN_08.
                                var JN_08_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_08.ToString());

                                TaxJournalItem JN_08_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_08_Group.CompanyJournalID);

                                if (!JN_08_Item.IsNew)
                                {
                                    var newDRValue = JN_08_Item.DRValue + journalValue;
                                    var newCRValue = JN_08_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_08_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_08_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_08_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_08_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }
                            break;
                        case CTLConfigurationValueType.MANCA:
                        case CTLConfigurationValueType.AUTCA:
                            {//CTL - Template OB Capital Allowance To Retained Earnings - JN_07
                                // Same reversal, against JN_07.
                                var JN_07_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_07.ToString());

                                TaxJournalItem JN_07_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_07_Group.CompanyJournalID);

                                if (!JN_07_Item.IsNew)
                                {
                                    var newDRValue = JN_07_Item.DRValue + journalValue;
                                    var newCRValue = JN_07_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_07_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_07_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_07_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_07_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }
                            break;
                        case CTLConfigurationValueType.MANPD:
                        case CTLConfigurationValueType.AUTPD:
                            {//CTL - Template OB Permanent Differences To Retained Earnings - JN_09
                                // Same reversal, against JN_09.
                                var JN_09_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_09.ToString());

                                TaxJournalItem JN_09_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_09_Group.CompanyJournalID);

                                if (!JN_09_Item.IsNew)
                                {
                                    var newDRValue = JN_09_Item.DRValue + journalValue;
                                    var newCRValue = JN_09_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_09_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_09_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_09_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_09_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }
                            }
                            break;
                        case CTLConfigurationValueType.MANTI:
                        case CTLConfigurationValueType.AUTTI:
                            {//CTL - Template OB Deferred Tax To Retained Earnings - JN_10
                                // Same reversal, against JN_10.
                                var JN_10_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_10.ToString());

                                TaxJournalItem JN_10_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_10_Group.CompanyJournalID);

                                if (!JN_10_Item.IsNew)
                                {
                                    var newDRValue = JN_10_Item.DRValue + journalValue;
                                    var newCRValue = JN_10_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_10_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_10_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_10_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_10_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }
                            break;

                        case CTLConfigurationValueType.MANBS:
                        case CTLConfigurationValueType.AUTBS:
                            {//CTL - Template OB Division D - BS Change in Set Aside / Assigned Earnings
                                // Same reversal, against JN_12.
                                var JN_12_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_12.ToString());

                                TaxJournalItem JN_12_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_12_Group.CompanyJournalID);

                                if (!JN_12_Item.IsNew)
                                {
                                    var newDRValue = JN_12_Item.DRValue + journalValue;
                                    var newCRValue = JN_12_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_12_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_12_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_12_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_12_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }
                            break;
                        case CTLConfigurationValueType.MANBD:
                        case CTLConfigurationValueType.AUTBD:
                            {//CTL - Template OB Division E - BS Change in Set Aside / Assigned Earnings
                                // Same reversal, against JN_13.
                                var JN_13_Group = companyJournals.FilterItem(InterCompanyJournalCode.JN_13.ToString());

                                TaxJournalItem JN_13_Item = journalItems
                                    .FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_13_Group.CompanyJournalID);

                                if (!JN_13_Item.IsNew)
                                {
                                    var newDRValue = JN_13_Item.DRValue + journalValue;
                                    var newCRValue = JN_13_Item.CRValue + journalValue;
                                    var newYTDDRValue = JN_13_Item.YearToDateDRValue + journalValue;
                                    var newYTDCRValue = JN_13_Item.YearToDateCRValue + journalValue;

                                    if (CalculationLogic.JournalItemChange(JN_13_Item
                                            , newDRValue
                                            , newCRValue
                                            , newYTDDRValue
                                            , newYTDCRValue
                                            , default
                                            , default
                                            , default
                                            , default))
                                    {
                                        InitHelper.ProxyWithCopyBack(JN_13_Item, item => db.TaxJournalItem.Where(i => i.TaxJournalItemID == item.TaxJournalItemID && i.RowVersion == item.RowVersion).SingleOrDefault(), item =>
                                        {
                                            item.DRValue = newDRValue.Round(decimalPlaces);
                                            item.CRValue = newCRValue.Round(decimalPlaces);
                                            item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                            item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                        });
                                    }
                                }

                            }

                            break;
                        // TMPJN creates a new journal holding the reversal instead of adjusting an
                        // existing one. A zero line creates nothing.
                        case CTLConfigurationValueType.TMPJN:
                            {//CTL - Template OB Journal - JN-14
                                var newDRValue = journalValue;
                                var newCRValue = journalValue;
                                var newYTDDRValue = journalValue;
                                var newYTDCRValue = journalValue;
                                var createJournal = true;

                                if (journalValue == decimal.Zero)
                                {
                                    createJournal = false;
                                }

                                if (createJournal)
                                {
                                    // A timestamp to the second makes up the code, so reversals in
                                    // the same second share a code.
                                    string journalCode = $"{InterCompanyJournalCode.JN_14}-{DateTime.Now.ToString("yyMMddHHmmss")}";
                                    var JN_Group = db.CompanyJournal.Create();
                                    LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, item =>
                                    {
                                        item.IsSystem = true;
                                        item.MostRecentIndex = 0;
                                        item.JournalCode = journalCode;
                                        // The journal is named by the line's override description
                                        // and uses the line's own GL accounts.
                                        item.Description = ctlItem.OverrideDescription;
                                        item.ReportIncludeCompanyDetail = false;
                                        item.ReportIncludeGroupItemDetail = false;
                                    });

                                    TaxJournalItem JN_Item = db.TaxJournalItem.Create();
                                    LogLogic.LogChange(db.TransactionID, JN_Item.TaxJournalItemID, lockInfo.UserID, JN_Item, item =>
                                    {
                                        item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                                        item.TaxJournalCompanyID = journalHeader.CompanyID;
                                        item.CompanyJournalID = JN_Group.CompanyJournalID;
                                        item.DRGLAccount = ctlItem.DRGLAccount;
                                        item.CRGLAccount = ctlItem.CRGLAccount;
                                        item.DRValue = newDRValue.Round(decimalPlaces);
                                        item.CRValue = newCRValue.Round(decimalPlaces);
                                        item.YearToDateDRValue = newYTDDRValue.Round(decimalPlaces);
                                        item.YearToDateCRValue = newYTDCRValue.Round(decimalPlaces);
                                    });
                                }
                            }
                            break;
                        default:
                            break;

                    }
                }

            }

            // Everything in the detach, including the header unlink, is committed by this single
            // save.
            db.SaveChanges();
            return calculationID;
        }
#endif
#if OTHER_VERSION // another copy of this member: CTLLogic.UpdateCalculationItem.cs; this one is of another program version (DataGridTemplate, CalculationPeriodLogic, CalculationResult, DimensionValueAdjustment declared nowhere)
        /// <summary>
        /// Applies a paste to constants and CTL items of one calculation item, recalculates each
        /// affected header, and returns the regenerated dimension adjustments serialized as JSON.
        /// </summary>
        public static async  Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            var templateAsFlatted = new DataGridTemplate(db, cellValues).FlattenTemplateStructure();
            ExcelMeta meta = null;
            // Metadata is created only for a paste whose values add up to more than zero, as in
            // UpdateCalculationGroup.
            if(templateAsFlatted.SumBy(s => s.Value ?? 0M) > 0)
            {
                 meta = db.ExcelMeta.Create();
            }
            // Cells are matched to constants and CTL items by Guid, so one Guid can hit a constant
            // and a CTL item alike.
            var changedConstantsItems = db.CalculationConstantsItem.Where(i => cellValues.Select(c => c.Guid).Contains((long)i.CalculationConstantsItemID)).ToList();
            var changedCtlItems = db.CTLItem.Include(i => i.CTLHeader.CalculationItem)
                                            .Include(i => i.CompanyJournal)
                                            .Where(i => cellValues.Select(c => c.Guid).Contains((long)i.CTLItemID))
                                            .Select(s => s.CTLHeader)
                                            .Distinct()
                                            .ToList();

            // The period and its division state come from the first matching header, so every cell
            // must belong to one period. A paste with no CTL item throws here.
            var firstCtlItem = db.CTLItem.Include(i => i.CTLHeader.CalculationItem)
                                            .Include(i => i.CompanyJournal)
                                            .Where(i => cellValues.Select(c => c.Guid).Contains((long)i.CTLItemID))
                                            .Select(s => s.CTLHeader)
                                            .Distinct()
                                            .Include(i => i.CalculationItem.TaxPeriod.TaxDivisionState)
                                            .First();
            
            var taxPeriod = firstCtlItem.CalculationItem.TaxPeriod;
            var lastAcceptedYear = await taxPeriod.TaxDivisionState.GetLastAcceptedStateYear(db);
            var taxPeriodLogic = new CalculationPeriodLogic(db, db.Company.Find(taxPeriod.CompanyID).CompanyCode);
            var allTaxYears = await taxPeriodLogic.GetTaxYears(null, taxPeriod.TaxPeriodID);
            // One logger, keyed to the first header's calculation item, serves every header.
            var logger = new CalculationLogger(db, firstCtlItem.CalculationItem.CalculationItemID);
            var  ir = new List<string>();
            var journalHeader = db.TaxJournalHeader.Single(i => i.TaxPeriodID == taxPeriod.TaxPeriodID && i.DivisionID == taxPeriod.TaxDivisionState.DivisionID);
            var journalItems = db.TaxJournalItem.Where(i => i.TaxJournalHeaderID == journalHeader.TaxJournalHeaderID).ToList();
            var companyJournals = new CalculationJournalLogic(db, taxPeriod.CompanyID).GetCompanyJournals();
            var decimalPlaces = db.Company.Find(taxPeriod.CompanyID).DecimalPlaces;
            foreach (var cons in changedConstantsItems)
            {
                // When a Guid appears twice, the first value wins. A constant with no value gets
                // null.
                cons.CalculatedValue = cellValues.Where(w => w.Guid == (long)cons.CalculationConstantsItemID).Select(s => s.Value).FirstOrDefault(); ;
            }
            // Constants are saved before any header is recalculated, so the recalculation reads
            // the new constants.
            db.SaveChanges();
            foreach (var ctlHeader in changedCtlItems)
            {
                CalculationResult calculationResult;

                // Item amounts are refreshed from the constants before the pasted values are
                // applied over them.
                await ctlHeader.UpdateCTLItemAmounts(db, false, journalHeader, journalItems, companyJournals, decimalPlaces);


                // All items of the header are re-read and passed through, not only the pasted
                // ones. An item without a cell is passed its current value.
                var changedCtlItemsForHeader = db.CTLItem.Include(i => i.CTLHeader)
                                            .Include(i => i.CTLHeader.CalculationItem)
                                            .Include(i => i.CompanyJournal)
                                            .Where(i => i.CTLHeaderID == ctlHeader.CTLHeaderID)
                                            .Select(s => s.CTLHeader)
                                            .First().CTLItem;

                foreach (var ctlItem in changedCtlItemsForHeader)
                {
                    var itemCalcItem = ctlItem.CTLHeader.CalculationItem;
                    var itemCalcGroup = itemCalcItem.CalculationGroup;
                    var obCTL = db.CTLOBHeader.Include(i => i.CTLOBItem).Single(i => i.CalculationItemID == itemCalcItem.CalculationItemID);
                    var value = cellValues.Where(w => w.Guid == ctlItem.CTLItemID).Select(s => s.Value).DefaultIfEmpty(ctlItem.Value).FirstOrDefault();
                    var metaSkip = cellValues.Where(w => w.Guid == ctlItem.CTLItemID).Select(s => s.MetaSkip).FirstOrDefault();
                    var obItem = obCTL.CTLOBItem.SingleOrDefault(i => i.CTLItemID == ctlItem.CTLItemID);

                    var currentYear = allTaxYears.First(a => a.TaxYearID == taxPeriod.TaxYearID);
                    var valueYear = allTaxYears.Last();
                    // The metadata goes to the first item not marked MetaSkip across all headers,
                    // then is cleared.
                    if (meta != null)
                    {
                        UpdateCellValuePassthrough(db, ctlItem, metaSkip ? null : meta, taxPeriod.TaxPeriodID, value, (itemCalcGroup.Description ?? "") + " - " + itemCalcItem.DisplayText + " - " + ctlItem.Description,
                        ctlItem.CompanyJournal.DRGLAccount, ctlItem.CompanyJournal.CRGLAccount, obCTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                        if (!metaSkip)
                        {
                            meta = null;
                        }
                    }
                    else
                    {
                        UpdateCellValuePassthrough(db, ctlItem, null, taxPeriod.TaxPeriodID, value, (itemCalcGroup.Description ?? "") + " - " + itemCalcItem.DisplayText + " - " + ctlItem.Description,
                         ctlItem.CompanyJournal.DRGLAccount, ctlItem.CompanyJournal.CRGLAccount, obCTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                    }
                }
                var calculationItem = ctlHeader.CalculationItem;
                calculationResult = new CalculationResult
                {
                    CalculationItemID = calculationItem.CalculationItemID,
                    CalculationItem = calculationItem,
                    CalculationGroup = calculationItem.CalculationGroup,
                    TaxPeriod = taxPeriod,
                    TaxJournalHeader = journalHeader,
                    JournalItems = journalItems,
                    CompanyJournals = companyJournals,
                    DecimalPlaces = decimalPlaces
                };
                // Constant groups are recalculated and saved before the full recalculation, which
                // depends on them.
                await calculationResult.RecalculateConstantGroup(db);
                db.SaveChanges();
                try
                {
                   // The full recalculation always targets the first header's calculation item,
                   // whichever header this pass handles.
                   await Recalculation(db, firstCtlItem.CalculationItem, logger,lockInfo);
                }
                catch (System.Exception e)
                {
                    // A failed recalculation is only traced. The loop carries on, so dimension
                    // adjustments are still rebuilt and later headers still processed.
                    LoggerAdapter.GetInstance().TraceEvent(System.Diagnostics.Tracing.EventLevel.Informational, 0, "UpdateCalculationItem", new TraceParameter[]
                    {
                        new TraceParameter("LockInfo","HIT")
                    },true);
                }
                // Existing adjustments for the item are deleted in the database directly,
                // bypassing the change tracker, before new ones are generated.
                db.DimensionValueAdjustment.Where(d => d.CalculationItemID == ctlHeader.CalculationItem.CalculationItemID).Delete();
                // Each adjustment is returned as its own JSON string, and the results from all
                // headers are collected in order.
                ir.AddRange(taxPeriod.TaxDivisionState.TaxState.AdjustDimensions(ctlHeader.CalculationItem).Select(i => JsonConvert.SerializeObject(i)));
            }
            return ir;
        }
#endif

#if OTHER_VERSION // another copy of this member: CTLLogic.AddTaxYear.cs; this one is of another program version (CalculationItem.TaxPeriod, TaxDivision, GetMinDateForCalculationItem declared nowhere)
        /// <summary>
        /// Adds a tax year after the latest year (forward) or before the earliest data (backward),
        /// then rolls the calculation into it. It returns false when a backward year cannot be
        /// added.
        /// </summary>
        public static async Task<bool> AddTaxYear(IRenveFenDbContext db, bool forward, int taxPeriodID, LockInfo lockInfo)
        {
            
            // The period ID parameter is used as a calculation item ID.
            var calculationItem = db.CalculationItem.Single(i => i.CalculationItemID == taxPeriodID);
            var targetDiv = calculationItem.TaxPeriod.TaxDivisionState.Division;
            var targetTaxYear = calculationItem.TaxPeriod.TaxYear;
            TaxYear allocatedTaxYear;
            TaxPeriod allocatedTaxPeriod;
            if(forward)
            {
                // Forward always starts from the year with the latest end date across all tax
                // years.
                allocatedTaxYear = await db.TaxYear.Include(i => i.TaxPeriod).OrderByDescending(i => i.EndDate).FirstAsync();
                var tmpTaxYear = db.TaxYear.Create();
                // A new year is built only when the latest year is the target's own year. For an
                // end of 30 June, the new year runs from 1 July to 30 June the next year, and Year
                // and Description take the start date's year.
                if(allocatedTaxYear == targetTaxYear)
                {
                    LogLogic.LogChange(db.TransactionID, tmpTaxYear.TaxYearID, lockInfo.UserID, tmpTaxYear,
                        item =>
                        {
                            item.StartDate = allocatedTaxYear.EndDate.AddDays(1);
                            item.EndDate = allocatedTaxYear.EndDate.AddDays(1).AddYears(1).AddDays(-1);
                            item.Description = allocatedTaxYear.EndDate.AddDays(1).Year.ToString();
                            item.Year = allocatedTaxYear.EndDate.AddDays(1).Year;
                        }
                    );
                }
                // System divisions always get a new period. Otherwise an existing later year is
                // reused with the company's existing period in it, and First throws if that
                // company has none.
                if (allocatedTaxYear == targetTaxYear)
                {
                    allocatedTaxYear = tmpTaxYear;
                    allocatedTaxPeriod = db.TaxPeriod.Create();
                }
                else if (targetDiv.IsSystem)
                {
                    allocatedTaxPeriod = db.TaxPeriod.Create();
                }
                else
                {
                    allocatedTaxPeriod = allocatedTaxYear.TaxPeriod.First(i => i.CompanyID == calculationItem.TaxPeriod.CompanyID);
                }
            } 
            else
            {
                // Any inactive division sourced from this year blocks adding an earlier year.
                var disabledDiv = await db.TaxDivision.Where(i => i.CalculationRowHeaderID == targetDiv.CalculationRowHeaderID && i.SourceTaxYearID == calculationItem.TaxPeriod.TaxYearID && i.IsActive == false).CountAsync();
                if(disabledDiv > 0)
                {

                    return false;
                }

                // The minimum date of the calculation item bounds the search for an earlier year.
                var firstDate = db.GetMinDateForCalculationItem(taxPeriodID);

                // Of the years ending before that date, the one with the latest end date is
                // chosen. FirstAsync throws when no such year exists.
                allocatedTaxYear = await db.TaxYear.Include(i => i.TaxPeriod.Select(p => p.TaxDivisionState)).Where(i => i.EndDate < firstDate).OrderByDescending(i => i.EndDate).FirstAsync();
                // If that year is the target's own year, there is nothing earlier to add.
                if(allocatedTaxYear == targetTaxYear)
                {
                    return false;
                }
                // The chosen earlier year must already have a period for this company.
                allocatedTaxPeriod = allocatedTaxYear.TaxPeriod.First(i => i.CompanyID == calculationItem.TaxPeriod.CompanyID);
            }

            bool dummy;
            // The out flag from RollForward is not used here.
            await CalculationPeriodLogic.RollForward(db, calculationItem, targetDiv, allocatedTaxYear, allocatedTaxPeriod, forward,lockInfo, out dummy);
            if(forward)
            {
                // A forward year is unhidden and cleared as a copy only after the roll forward has
                // filled it.
                allocatedTaxPeriod.TaxYear.IsHidden = false;
                allocatedTaxPeriod.TaxYear.IsCopy = false;
            }
            db.SaveChanges();
            return true;
        }
#endif
    }
}
