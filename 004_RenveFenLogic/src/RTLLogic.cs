using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using System.Data.Entity;
using Serilog;
using RenveFen.Utilities;
using System.Xml.Linq;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {
        #region RTL

#if OTHER_VERSION // another copy of this member is built from RTLLogic.GetRTLXMLAndDeleteLastYear.cs
        /// <summary>
        /// Check if there the latest rtl exist in this tax period.
        /// </summary>
        public static async Task<bool> IsAccepted(IRenveFenDbContext db, int taxPeriodID)
        {
            // The first search looks for the newest header whose year lies in the current tax
            // year, with either date order allowed; the second takes the newest one up to the
            // year's end, so an earlier accepted header also counts.
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            TaxYear currentYear = taxPeriod.CurrentTaxYear;
            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear >= currentYear.StartDate && a.TaxYear <= currentYear.EndDate) ||
                (a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear <= currentYear.StartDate && a.TaxYear >= currentYear.EndDate))).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

            if (obRTL != null)
            {
                if (obRTL.IsAccepted)
                {
                    return true;
                }
            }

            obRTL = await db.RTLOBHeader.Where(a =>
                (a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear <= currentYear.EndDate)).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

            if (obRTL != null)
            {
                if (obRTL.IsAccepted)
                {
                    return true;
                }
            }

            return false;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.IsPYAMismatch.cs
        /// <summary>
        /// A missing header in both the current and last accepted year counts as a mismatch;
        /// otherwise the result is the reverse of its acceptance flag.
        /// </summary>
        internal static async Task<bool> IsPYAMismatch(IRenveFenDbContext db, int taxPeriodID)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            TaxYear lastAcceptedYear = taxPeriod.LastAcceptedTaxYear;
            TaxYear currentYear = taxPeriod.CurrentTaxYear;
            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear >= currentYear.StartDate && a.TaxYear <= currentYear.EndDate) ||
                (a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear <= currentYear.StartDate && a.TaxYear >= currentYear.EndDate)) &&
                (a.TaxYear >= lastAcceptedYear.StartDate && a.TaxYear <= lastAcceptedYear.EndDate)).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

            if (obRTL != null)
            {
                return !obRTL.IsAccepted;
            }
            else
            {
                return true;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.AcceptRTL.cs
        /// <summary>
        /// Accept RTL
        /// </summary>
        public static async Task AcceptRTL(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            TaxYear currentYear = taxPeriod.CurrentTaxYear;

            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear >= currentYear.StartDate && a.TaxYear <= currentYear.EndDate) ||
                (a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear <= currentYear.StartDate && a.TaxYear >= currentYear.EndDate))).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

            // Only one header is marked accepted: the one in the current year if found, else the
            // newest one before the year's end; nothing is marked if neither exists.
            if (obRTL != null)
            {
                obRTL.IsAccepted = true;
                InitHelper.Save(lockInfo, db, obRTL, "IsAccepted");
            }
            else
            {
                RTLOBHeader obRTLAlternative = await db.RTLOBHeader.Where(a => (a.TaxPeriodID == currentYear.TaxPeriodID && a.TaxYear <= currentYear.EndDate)).
                    OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

                if (obRTLAlternative != null)
                {
                    obRTLAlternative.IsAccepted = true;
                    InitHelper.Save(lockInfo, db, obRTLAlternative, "IsAccepted");
                }
            }

            // Accepting sets the current year's journal to reset all its sources, stamped with the
            // transaction ID and time.
            TaxJournalHeader journalHeader = await db.TaxJournalHeader.Where(a => a.TaxYear.TaxYearID == taxPeriod.CurrentTaxYearID).FirstOrDefaultAsync();
            if (journalHeader != null)
            {
                journalHeader.IsResetAllSource = true;
                journalHeader.ResetAllSourceModifiedByProfileID = db.TransactionID;
                journalHeader.ResetAllSourceDateTime = DateTimeOffset.Now;
                InitHelper.Save(lockInfo, db, journalHeader, "ResetAllSource");
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.UpdateCellValue.cs
        public static async Task UpdateCellValue(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(cellValues[0].TaxPeriodID);
            TaxYear currentTaxYear = taxPeriod.CurrentTaxYear;
            TaxYear lastAcceptedTaxYear = taxPeriod.LastAcceptedTaxYear;

            RTLItem rtlItem;
            RTLItem obItem = null;
            TaxYear valueYear;
            CalculationGroup itemCalcGroup;
            CalculationItem itemCalcItem;
            RTLOBHeader obRTL = null;
            int rtlItemID;
            TaxJournalHeader journalHeader;
            IEnumerable<CompanyJournal> companyJournals;
            IEnumerable<TaxJournalItem> journalItems;
            string journalName = null, drJournal = null, crJournal = null;

            int decimalPlaces = await RenveFenMethods.GetCompanyDecimalPlacesAsync(db);

            companyJournals = await db.CompanyJournal.ToListAsync();
            journalHeader = await ProfileLogic.GetTaxJournalHeaderAsync(db, taxPeriod.CurrentTaxYearID);
            journalItems = journalHeader.TaxJournalItem;
            rtlItem = null;

            foreach (XmlDataGridMultiplePaste row in cellValues)
            {
                // Each row's IDs field must hold one working paper UI ID as an integer.
                WorkingPaperUI wpUI = db.WorkingPaperUI.Find(Convert.ToInt32(row.IDs));

                valueYear = db.TaxYear.Find(row.TaxYearID);
                itemCalcGroup = db.CalculationGroup.Include(a => a.CalculationItem).Include(a => a.CalculationItem.Select(b => b.RTLWorkingPaperUIItem)).Where(a => a.CalculationGroupID == wpUI.CalculationGroupID).FirstOrDefault();
                itemCalcItem = itemCalcGroup.CalculationItem.Where(a => a.RTLWorkingPaperUIItem.Any(b => b.WorkingPaperUIID == wpUI.WorkingPaperUIID)).FirstOrDefault();
                // The calculation item's SearchValue must be XML with an RTLItemID element; a
                // missing element or empty value throws.
                rtlItemID = Convert.ToInt32(XElement.Parse(itemCalcItem.SearchValue).Element("RTLItemID").Value);

                rtlItem = await db.RTLItem.FindAsync(rtlItemID);
                obRTL = await db.RTLOBHeader.FindAsync(rtlItem.RTLOBHeaderID);

                decimal value = Convert.ToDecimal(row.PasteValue);
                UpdateCellValuePassthrough(db, rtlItem, taxPeriod.TaxPeriodID, value, journalName, drJournal, crJournal, obRTL, obItem, itemCalcGroup, itemCalcItem, currentTaxYear, valueYear, lastAcceptedTaxYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
            }
        }
#endif

        public static void UpdateCellValuePassthrough(IRenveFenDbContext db, RTLItem rtlItem, int taxPeriodID, decimal value, string journalName, string drJournal, string crJournal, RTLOBHeader obRTL, RTLItem obItem, CalculationGroup itemCalcGroup, CalculationItem itemCalcItem, TaxYear currentYear, TaxYear valueYear, TaxYear lastAcceptedYear, TaxJournalHeader journalHeader, IEnumerable<TaxJournalItem> journalItems, IEnumerable<CompanyJournal> companyJournals, int decimalPlaces, LockInfo lockInfo)
        {

            decimal tempValue = rtlItem.Value;
            decimal currentValue = value;
            LogLogic.LogChange<RTLItem>(db.TransactionID, rtlItem.RTLItemID, lockInfo.UserID, rtlItem, (data) =>
            {
                data.Value = currentValue;
            });

            // obRTL is always dereferenced here, so callers must pass a header.
            if (obRTL.IsAccepted == true)
            {
                // journalValue is the change just written; for example a value of 120 over an old
                // 100 gives 20, which is added to every journal column below.
                decimal journalValue = rtlItem.Value - tempValue;

                #region obRTL
                bool applyToPRTL = false;
                // Values for years ending before the last accepted year start reach the journal
                // only for user-created RTL_C items named after the current year; all other values
                // go straight to the journal.
                if (valueYear.EndDate < lastAcceptedYear.StartDate)
                {
                    if (itemCalcGroup.GroupCode == "RTL_C" && itemCalcItem.CreatedByUserID != 0 && itemCalcItem.DisplayText == currentYear.Description)
                    {
                        applyToPRTL = true;
                    }
                }
                else
                {
                    applyToPRTL = true;
                }

                // When the value is not posted to the journal, the difference is taken off the
                // matching opening balance item instead.
                if (!applyToPRTL && obItem.CreatedByUserID != 0)
                {
                    InitHelper.ProxyWithCopyBack(obItem, (data) =>
                    {
                        data.Value = data.Value - journalValue;
                        return data;
                    }, (data) =>
                    {
                        data.Value = currentValue;
                    });
                }
                #endregion

                #region TAxJournal
                if (applyToPRTL)
                {
                    TaxJournalItem taxJournalItem;
                    CompanyJournal Cgroup;
                    bool newJournal;
                    decimal newDRValue;
                    decimal newCRValue;
                    decimal newYTDDRValue;
                    decimal newYTDCRValue;
                    bool checkValueJItem;

                    switch (itemCalcGroup.GroupCode)
                    {
                        case "RTL_C":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_22");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            // A journal item with CreatedByUserID 0 is treated as not yet stored,
                            // so a new entity is created for it.
                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            // Skip the update when all four new totals are zero and the stored
                            // item is already zero, so no empty journal row is written.
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        // The copy-back takes off the full pasted value, not
                                        // journalValue; the two differ whenever the item held a
                                        // value before.
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                        case "RTL_D":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_23");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                        case "RTL_E":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_25");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                        case "RTL_F":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_24");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                        case "RTL_G":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_26");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                        case "RTL_H":
                            Cgroup = EnumerableFilter.FilterItem(companyJournals, "JN_27");
                            taxJournalItem = EnumerableFilter.FilterByHeaderAndCompanyJournal(journalItems, journalHeader.TaxJournalHeaderID, Cgroup.CompanyJournalID);

                            newJournal = false;
                            if (taxJournalItem.CreatedByUserID == 0)
                            {
                                newJournal = true;
                                taxJournalItem = db.TaxJournalItem.Create();
                            }

                            newDRValue = taxJournalItem.DRValue + journalValue;
                            newCRValue = taxJournalItem.CRValue + journalValue;
                            newYTDDRValue = taxJournalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = taxJournalItem.YearToDateCRValue + journalValue;

                            checkValueJItem = true;
                            if (newDRValue == decimal.Zero && newCRValue == decimal.Zero && newYTDDRValue == decimal.Zero && newYTDCRValue == decimal.Zero && EnumerableFilter.IsZero(taxJournalItem))
                            {
                                checkValueJItem = false;
                            }

                            if (checkValueJItem)
                            {
                                if (CalculationLogic.JournalItemChange(taxJournalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                                {
                                    InitHelper.ProxyWithCopyBack(taxJournalItem, (data) =>
                                    {
                                        data.DRValue = newDRValue;
                                        data.CRValue = newCRValue;
                                        data.YearToDateDRValue = newYTDDRValue;
                                        data.YearToDateCRValue = newYTDCRValue;
                                        return data;
                                    }, (data) =>
                                    {
                                        data.DRValue = data.DRValue - value;
                                        data.CRValue = data.CRValue - value;
                                        data.YearToDateDRValue = data.YearToDateDRValue - value;
                                        data.YearToDateCRValue = data.YearToDateCRValue - value;
                                    });
                                }
                            }
                            break;
                    }
                }
                #endregion
            }

            // A single save per row commits the item value, the opening balance change and the
            // journal change together.
            db.SaveChanges();
        }

#if OTHER_VERSION // another copy of this member is built from RTLLogic.UpdateCalculationGroup.cs
        public static async Task UpdateCalculationGroup(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(cellValues[0].TaxPeriodID);
            TaxYear currentTaxYear = taxPeriod.CurrentTaxYear;
            TaxYear lastAcceptedTaxYear = taxPeriod.LastAcceptedTaxYear;

            RTLItem rtlItem;
            TaxYear valueYear;
            CalculationGroup itemCalcGroup;
            CalculationItem itemCalcItem;
            RTLOBHeader obRTL = null;
            int rtlItemID;

            int decimalPlaces = await RenveFenMethods.GetCompanyDecimalPlacesAsync(db);

            rtlItem = null;

            foreach (XmlDataGridMultiplePaste row in cellValues)
            {
                WorkingPaperUI wpUI = db.WorkingPaperUI.Find(Convert.ToInt32(row.IDs));

                valueYear = db.TaxYear.Find(row.TaxYearID);
                itemCalcGroup = db.CalculationGroup.Include(a => a.CalculationItem).Include(a => a.CalculationItem.Select(b => b.RTLWorkingPaperUIItem)).Where(a => a.CalculationGroupID == wpUI.CalculationGroupID).FirstOrDefault();
                itemCalcItem = itemCalcGroup.CalculationItem.Where(a => a.RTLWorkingPaperUIItem.Any(b => b.WorkingPaperUIID == wpUI.WorkingPaperUIID)).FirstOrDefault();

                decimal value = Convert.ToDecimal(row.PasteValue);
                RTLItem obItem;
                RTLItem obItemForDoneLaterProcess = null;

                #region Find RTL Item
                // When the period has no header in its date range yet, one is created dated at the
                // period start with four fixed zero-valued items, two calculated chargeable and
                // two adjustment items.
                if (rtlItem == null && db.RTLOBHeader.Where(a => a.TaxPeriodID == taxPeriod.TaxPeriodID && a.TaxYear >= taxPeriod.StartDate && a.TaxYear <= taxPeriod.EndDate).Count() == 0)
                {
                    obRTL = new RTLOBHeader();
                    obRTL.TaxPeriodID = taxPeriod.TaxPeriodID;
                    obRTL.TaxYear = taxPeriod.StartDate;
                    InitHelper.Save(lockInfo, db, obRTL);
                    // rtlItem is never set inside the loop, so the header is found or created
                    // again for every row.
                    rtlItem = null;

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.CalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.IncumbentTaxPayable;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.CalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentialForIncumbencyTaxPayable;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.AdjustmentToCalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentailForIncumbencyreductionA;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.AdjustmentToCalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentailForIncumbencyreductionF;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);
                }
                else if (rtlItem == null) // update existing obRTL in this tax period
                {
                    obRTL = await db.RTLOBHeader.Where(a => (a.TaxPeriodID == taxPeriod.TaxPeriodID && a.TaxYear >= taxPeriod.StartDate && a.TaxYear <= taxPeriod.EndDate)).OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();
                }

                // First look in the database, then in items added but not yet saved, so two pasted
                // rows for the same item share one new entity.
                obItem = await db.RTLItem.
                    FirstOrDefaultAsync(a =>
                        a.RTLOBHeaderID == obRTL.RTLOBHeaderID &&
                        a.RTLSectionID == Convert.ToInt32(itemCalcGroup.RTLSectionID) &&
                        a.CalculationGroupID == Convert.ToInt32(itemCalcGroup.CalculationGroupID) &&
                        a.Name == itemCalcItem.DisplayText);

                if (obItem == null)
                {
                    obItem = db.RTLItem.Local.FirstOrDefault(a => a.RTLOBHeaderID == obRTL.RTLOBHeaderID &&
                                                                  a.RTLSectionID == Convert.ToInt32(itemCalcGroup.RTLSectionID) &&
                                                                  a.CalculationGroupID == Convert.ToInt32(itemCalcGroup.CalculationGroupID) &&
                                                                  a.Name == itemCalcItem.DisplayText);
                    if (obItem == null)
                    {
                        obItem = new RTLItem();
                        obItem.RTLSectionID = Convert.ToInt32(itemCalcGroup.RTLSectionID);
                        obItem.CalculationGroupID = Convert.ToInt32(itemCalcGroup.CalculationGroupID);
                        obItem.Name = itemCalcItem.DisplayText;

                        // The new item is saved later with its header; obItemForDoneLaterProcess
                        // marks that it still needs an ordinal and a link.
                        InitHelper.KeepPendingSave(lockInfo, db, obItem);
                        obRTL.RTLItem.Add(obItem);

                        obItemForDoneLaterProcess = obItem;
                    }
                }
                #endregion

                if (obItemForDoneLaterProcess != null)
                {
                    // For years before the last accepted year, ordinals are set only for the
                    // listed group codes; other groups keep the default.
                    if (valueYear.EndDate < lastAcceptedTaxYear.StartDate)
                    {
                        if (itemCalcGroup.GroupCode == "RTL_C" || itemCalcGroup.GroupCode == "RTL_D" ||
                            itemCalcGroup.GroupCode == "RTL_F" || itemCalcGroup.GroupCode == "RTL_H" ||
                            itemCalcGroup.GroupCode == "RTL_M" || itemCalcGroup.GroupCode == "TAX_AC" || itemCalcGroup.GroupCode == "TAX_AD" ||
                            itemCalcGroup.GroupCode == "RTL_K" || itemCalcGroup.GroupCode == "RTL_J")
                        {
                            if (itemCalcGroup.CalculationItem.Count() != 1)
                            {
                                // The ordinal is the parent group index times 1000 plus the count
                                // of earlier items with lower UI IDs; for example parent group 3
                                // with two such items gives 2002.
                                int increment = 0;
                                foreach (CalculationItem item in itemCalcGroup.CalculationItem)
                                {
                                    int tempItemRTLWPUIID = 0;
                                    RTLWorkingPaperUIItem tempItemRTLWP = item.RTLWorkingPaperUIItem.FirstOrDefault();
                                    if (tempItemRTLWP != null)
                                    {
                                        tempItemRTLWPUIID = tempItemRTLWP.WorkingPaperUIID;
                                    }
                                    if (item == itemCalcItem)
                                    {
                                        break;
                                    }
                                    else if (itemCalcItem.CreatedByUserID == 0)
                                    {
                                        // For system-created items (CreatedByUserID 0) an equal UI
                                        // ID also counts, so ties go ahead of this item; for user
                                        // items only lower IDs count.
                                        if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID <= wpUI.WorkingPaperUIID)
                                        {
                                            increment = increment + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID < wpUI.WorkingPaperUIID)
                                        {
                                            increment = increment + 1;
                                        }
                                    }

                                }

                                obItem.Ordinal = (itemCalcGroup.ParentGroupID - 1) * 1000 + increment;
                            }
                            else
                            {
                                // A group with a single item gets the bare parent index, such as 2
                                // for parent group 3, with no 1000 scale.
                                obItem.Ordinal = itemCalcGroup.ParentGroupID - 1;
                            }
                        }
                    }
                    else
                    {
                        if (itemCalcGroup.CalculationItem.Count() != 1)
                        {
                            int increment = 0;
                            foreach (CalculationItem item in itemCalcGroup.CalculationItem)
                            {
                                int tempItemRTLWPUIID = 0;
                                if (item.RTLWorkingPaperUIItem.FirstOrDefault() != null)
                                {
                                    tempItemRTLWPUIID = item.RTLWorkingPaperUIItem.FirstOrDefault().WorkingPaperUIID;
                                }
                                if (item == itemCalcItem)
                                {
                                    break;
                                }
                                else
                                {
                                    if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID <= wpUI.WorkingPaperUIID)
                                    {
                                        increment = increment + 1;
                                    }
                                }
                            }

                            obItem.Ordinal = (itemCalcGroup.ParentGroupID - 1) * 1000 + increment;
                        }
                        else
                        {
                            obItem.Ordinal = itemCalcGroup.ParentGroupID - 1;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(itemCalcItem.SearchValue))
                    {
                        XElement element = XElement.Parse(itemCalcItem.SearchValue);
                        rtlItemID = Convert.ToInt32(element.Element("RTLItemID").Value);

                        RTLItem tempRTLItem = obItem;
                        // When SearchValue names an existing item, that item takes the section,
                        // group and name of the new entity and is passed on in its place.
                        obItem = InitHelper.ProxyWithCopyBack(db.RTLItem.Find(rtlItemID), (data) =>
                        {
                            data.RTLSectionID = tempRTLItem.RTLSectionID;
                            data.CalculationGroupID = tempRTLItem.CalculationGroupID;
                            data.Name = tempRTLItem.Name;

                            return data;
                        });
                    }

                    LogLogic.LogAccess(db.TransactionID, lockInfo.UserID, "T", string.Format("Drag and Drop {0} - {1}", currentTaxYear.Description, itemCalcItem.DisplayText));
                }
                else
                {
                    LogLogic.LogAccess(db.TransactionID, lockInfo.UserID, "T", string.Format("Update Calculation Item {0} - {1}", currentTaxYear.Description, itemCalcItem.DisplayText));
                }

                // The found or created item is passed on as the item whose value is set.
                UpdateCellValuePassthrough(db, obItem, taxPeriod.TaxPeriodID, value, "JN_22", "JN_23", "JN_22", obRTL, obItem, itemCalcGroup, itemCalcItem, currentTaxYear, valueYear, lastAcceptedTaxYear, null, null, null, decimalPlaces, lockInfo);
            }
        }
#endif

#if OTHER_VERSION // the copy built is RTLLogic.DetachRTLItem.cs (this one reads CalculationItem.SearchValue, RTLItem.IsFixItem/RTLSection, InitHelper.ProxyWithCopyBackOnly/Require, LogLogic.LogAccess, which exist nowhere)
        private async static Task<long> _detachRTLItem(IRenveFenDbContext db, int rtlHeaderID, long calculationItemID, LockInfo lockInfo)
        {
            RTLItem rtlItem;
            CalculationItem itemCalcItem;
            int rtlItemID;

            itemCalcItem = await db.CalculationItem.FindAsync(calculationItemID);
            rtlItemID = Convert.ToInt32(XElement.Parse(itemCalcItem.SearchValue).Element("RTLItemID").Value);

            rtlItem = await db.RTLItem.FindAsync(rtlItemID);

            // Fixed items are never deleted; they are reset to section 15, group 1602, no name and
            // zero value so the fixed set stays complete.
            if (rtlItem.IsFixItem)
            {
                rtlItem = InitHelper.ProxyWithCopyBackOnly(rtlItem, (data) =>
                {
                    data.RTLSectionID = 15;
                    data.CalculationGroupID = 1602;
                    data.Name = null;
                    data.Value = 0;

                    return data;
                });
            }
            else
            {
                InitHelper.Require(lockInfo, db.RTLItem, rtlItem, "Delete");
                db.RTLItem.Remove(rtlItem);
            }

            // The log line reads the item's section after removal, so the section must still be
            // loaded on the removed entity.
            LogLogic.LogAccess(db.TransactionID, lockInfo.UserID, "T", string.Format("Detach {0} - {1} {2}", db.RTLOBHeader.Find(rtlHeaderID).TaxYear, rtlItem.RTLSection.Name, itemCalcItem.DisplayText));

            return await db.SaveChangesAsync();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.UpdateCellValue.cs
        public static async Task<List<string>> UpdateCalculationItem(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            List<string> valueCheck = new List<string>();

            int decimalPlaces = await RenveFenMethods.GetCompanyDecimalPlacesAsync(db);

            // Apply the transaction detail filter for the first row's period and year before any
            // lookups.
            RenveFenMethods.TransactionDetailFilter(db, cellValues[0].TaxPeriodID, cellValues[0].TaxYearID);

            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(cellValues[0].TaxPeriodID);
            TaxYear currentTaxYear = taxPeriod.CurrentTaxYear;
            TaxYear lastAcceptedTaxYear = taxPeriod.LastAcceptedTaxYear;

            RTLItem rtlItem;
            TaxYear valueYear;
            CalculationGroup itemCalcGroup;
            CalculationItem itemCalcItem;
            RTLOBHeader obRTL = null;
            int rtlItemID;

            rtlItem = null;

            foreach (XmlDataGridMultiplePaste row in cellValues)
            {
                WorkingPaperUI wpUI = db.WorkingPaperUI.Find(Convert.ToInt32(row.IDs));

                valueYear = db.TaxYear.Find(row.TaxYearID);

                itemCalcGroup = db.CalculationGroup.Include(a => a.CalculationItem).Include(a => a.CalculationItem.Select(b => b.CreatedByUser)).Include(a => a.CalculationItem.Select(b => b.RTLWorkingPaperUIItem)).Where(a => a.CalculationGroupID == wpUI.CalculationGroupID).FirstOrDefault();
                itemCalcItem = itemCalcGroup.CalculationItem.Where(a => a.RTLWorkingPaperUIItem.Any(b => b.WorkingPaperUIID == wpUI.WorkingPaperUIID)).FirstOrDefault();

                decimal value = Convert.ToDecimal(row.PasteValue);
                RTLItem obItem;
                RTLItem obItemForDoneLaterProcess = null;

                #region Find RTL Item
                if (rtlItem == null && db.RTLOBHeader.Where(a => a.TaxPeriodID == taxPeriod.TaxPeriodID && a.TaxYear >= taxPeriod.StartDate && a.TaxYear <= taxPeriod.EndDate).Count() == 0)
                {
                    obRTL = new RTLOBHeader();
                    obRTL.TaxPeriodID = taxPeriod.TaxPeriodID;
                    obRTL.TaxYear = taxPeriod.StartDate;
                    InitHelper.Save(lockInfo, db, obRTL);
                    rtlItem = null;

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.CalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.IncumbentTaxPayable;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.CalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentialForIncumbencyTaxPayable;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.AdjustmentToCalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentailForIncumbencyreductionA;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);

                    obItem = new RTLItem();
                    obItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                    obItem.RTLSectionID = (int)RTLSection.AdjustmentToCalculatedChargeable;
                    obItem.IsFixItem = true;
                    obItem.CalculationGroupID = (int)CalculationGroupID.PotentailForIncumbencyreductionF;
                    obItem.Value = 0;
                    InitHelper.Save(lockInfo, db, obItem);
                }
                else if (rtlItem == null)
                { // update existing obRTL in this tax period
                    // As in UpdateCalculationGroup, the newest header in the period range is used.
                    obRTL = await db.RTLOBHeader.Where(a => (a.TaxPeriodID == taxPeriod.TaxPeriodID && a.TaxYear >= taxPeriod.StartDate && a.TaxYear <= taxPeriod.EndDate)).OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();
                }

                obItem = await db.RTLItem.FirstOrDefaultAsync(a => a.RTLOBHeaderID == obRTL.RTLOBHeaderID && a.RTLSectionID == Convert.ToInt32(itemCalcGroup.RTLSectionID) && a.CalculationGroupID == Convert.ToInt32(itemCalcGroup.CalculationGroupID) && a.Name == itemCalcItem.DisplayText);
                if (obItem == null)
                {
                    obItem = db.RTLItem.Local.FirstOrDefault(a => a.RTLOBHeaderID == obRTL.RTLOBHeaderID && a.RTLSectionID == Convert.ToInt32(itemCalcGroup.RTLSectionID) && a.CalculationGroupID == Convert.ToInt32(itemCalcGroup.CalculationGroupID) && a.Name == itemCalcItem.DisplayText);

                    if (obItem == null)
                    {
                        obItem = new RTLItem();
                        obItem.RTLSectionID = Convert.ToInt32(itemCalcGroup.RTLSectionID);
                        obItem.CalculationGroupID = Convert.ToInt32(itemCalcGroup.CalculationGroupID);
                        obItem.Name = itemCalcItem.DisplayText;

                        InitHelper.KeepPendingSave(lockInfo, db, obItem);
                        obRTL.RTLItem.Add(obItem);
                        obItemForDoneLaterProcess = obItem;
                    }
                }
                #endregion

                if (obItemForDoneLaterProcess != null)
                {
                    if (valueYear.EndDate < lastAcceptedTaxYear.StartDate)
                    {
                        if (itemCalcGroup.GroupCode == "RTL_C" || itemCalcGroup.GroupCode == "RTL_D" ||
                            itemCalcGroup.GroupCode == "RTL_F" || itemCalcGroup.GroupCode == "RTL_H" ||
                            itemCalcGroup.GroupCode == "RTL_M" || itemCalcGroup.GroupCode == "TAX_AC" || itemCalcGroup.GroupCode == "TAX_AD" ||
                            itemCalcGroup.GroupCode == "RTL_K" || itemCalcGroup.GroupCode == "RTL_J")
                        {
                            if (itemCalcGroup.CalculationItem.Count() != 1)
                            {
                                int increment = 0;
                                foreach (CalculationItem item in itemCalcGroup.CalculationItem)
                                {
                                    int tempItemRTLWPUIID = 0;
                                    if (item.RTLWorkingPaperUIItem.FirstOrDefault() != null)
                                    {
                                        tempItemRTLWPUIID = item.RTLWorkingPaperUIItem.FirstOrDefault().WorkingPaperUIID;
                                    }
                                    if (item == itemCalcItem)
                                    {
                                        break;
                                    }
                                    else if (itemCalcItem.CreatedByUserID == 0)
                                    {
                                        if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID <= wpUI.WorkingPaperUIID)
                                        {
                                            increment = increment + 1;
                                        }
                                    }
                                    else
                                    {
                                        if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID < wpUI.WorkingPaperUIID)
                                        {
                                            increment = increment + 1;
                                        }
                                    }
                                }

                                obItem.Ordinal = (itemCalcGroup.ParentGroupID - 1) * 1000 + increment;
                            }
                            else
                            {
                                obItem.Ordinal = itemCalcGroup.ParentGroupID - 1;
                            }
                        }
                    }
                    else
                    {
                        if (itemCalcGroup.CalculationItem.Count() != 1)
                        {
                            int increment = 0;
                            foreach (CalculationItem item in itemCalcGroup.CalculationItem)
                            {
                                int tempItemRTLWPUIID = 0;
                                if (item.RTLWorkingPaperUIItem.FirstOrDefault() != null)
                                {
                                    tempItemRTLWPUIID = item.RTLWorkingPaperUIItem.FirstOrDefault().WorkingPaperUIID;
                                }
                                if (item == itemCalcItem)
                                {
                                    break;
                                }
                                else
                                {
                                    if (tempItemRTLWPUIID != 0 && tempItemRTLWPUIID <= wpUI.WorkingPaperUIID)
                                    {
                                        increment = increment + 1;
                                    }
                                }
                            }

                            obItem.Ordinal = (itemCalcGroup.ParentGroupID - 1) * 1000 + increment;
                        }
                        else
                        {
                            obItem.Ordinal = itemCalcGroup.ParentGroupID - 1;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(itemCalcItem.SearchValue))
                    {
                        XElement element = XElement.Parse(itemCalcItem.SearchValue);
                        rtlItemID = Convert.ToInt32(element.Element("RTLItemID").Value);

                        RTLItem tempRTLItem = obItem;
                        obItem = InitHelper.ProxyWithCopyBack(db.RTLItem.Find(rtlItemID), (data) =>
                        {
                            data.RTLSectionID = tempRTLItem.RTLSectionID;
                            data.CalculationGroupID = tempRTLItem.CalculationGroupID;
                            data.Name = tempRTLItem.Name;

                            return data;
                        });
                    }

                    LogLogic.LogAccess(db.TransactionID, lockInfo.UserID, "T", string.Format("Drag and Drop {0} - {1}", currentTaxYear.Description, itemCalcItem.DisplayText));
                }
                else
                {
                    LogLogic.LogAccess(db.TransactionID, lockInfo.UserID, "T", string.Format("Update Calculation Item {0} - {1}", currentTaxYear.Description, itemCalcItem.DisplayText));
                }

                UpdateCellValuePassthrough(db, obItem, taxPeriod.TaxPeriodID, value, "JN_22", "JN_23", "JN_22", obRTL, obItem, itemCalcGroup, itemCalcItem, currentTaxYear, valueYear, lastAcceptedTaxYear, null, null, null, decimalPlaces, lockInfo);
            }

            return valueCheck;
        }
#endif
        #endregion

        #region Backup and Restore
#if OTHER_VERSION // another copy of this member is built from RTLLogic.AddTaxYear.cs
        public static async Task AddTaxYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            TaxYear lastAcceptedTaxYear = taxPeriod.LastAcceptedTaxYear;
            TaxYear newTaxYear = taxPeriod.CurrentTaxYear;

            // Only headers created by a real user (not 0 or 1) that fall inside the last accepted
            // year are copied item by item; system-created headers go to the else branch.
            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear >= newTaxYear.StartDate && a.TaxYear <= newTaxYear.EndDate) ||
                (a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear <= newTaxYear.StartDate && a.TaxYear >= newTaxYear.EndDate)) &&
                (a.TaxYear >= lastAcceptedTaxYear.StartDate && a.TaxYear <= lastAcceptedTaxYear.EndDate) &&
                a.CreatedByUserID != 0 && a.CreatedByUserID != 1).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();

            if (obRTL != null)
            {
                if (obRTL.IsAccepted)
                {
                    RTLOBHeader tempObRTL = new RTLOBHeader();
                    tempObRTL.IsAccepted = false;
                    tempObRTL.TaxPeriodID = newTaxYear.TaxPeriodID;
                    tempObRTL.TaxYear = newTaxYear.StartDate;
                    InitHelper.Save(lockInfo, db, tempObRTL);

                    List<RTLItem> RTLItems = new List<RTLItem>();
                    foreach (RTLItem item in db.RTLItem.Where(a => a.RTLOBHeaderID == obRTL.RTLOBHeaderID).OrderBy(a => a.RTLSectionID).ThenBy(a => a.CalculationGroupID).ThenBy(a => a.Ordinal).ThenBy(a => a.Name))
                    {
                        RTLItem rtlItem = InitHelper.NewCreateSpecificFields(lockInfo, db, "RTLItem");
                        rtlItem.RTLOBHeaderID = tempObRTL.RTLOBHeaderID;
                        rtlItem.RTLSectionID = item.RTLSectionID;
                        rtlItem.CalculationGroupID = item.CalculationGroupID;
                        rtlItem.Value = item.Value; // copy across otherwise it would always be 0
                        // Ordinal is kept only for items a real user created; items created by
                        // user 0 or 1 keep the default ordinal of the new row.
                        if (item.CreatedByUserID != 0 && item.CreatedByUserID != 1)
                        {
                            rtlItem.Ordinal = item.Ordinal;
                        }
                        rtlItem.Name = item.Name;
                        rtlItem.IsFixItem = item.IsFixItem;

                        RTLItems.Add(rtlItem);
                    }
                    // All copied items are saved together, so the SQL copies below can find them
                    // through their new keys.
                    InitHelper.KeepPendingSave(lockInfo, db, RTLItems);
                    await db.SaveChangesAsync();

                    // The new header is saved before this insert, so the copied item rows already
                    // have keys; the RTLItemID is rebuilt from the XmlData mapping as the mapped
                    // and source connection values joined by an underscore.
                    DbContextExtension.UpdateDataTable(new List<RTLItemProcess>(), "RTLItemOptionalAdjustment",
                        "INSERT INTO t_RTLItemOptionalAdjustment(RTLItemID, RTLSectionID, Ordinal, OptionalAdjustmentCommentsID, OptionalAdjustmentID, ProvisionOptionalAdjustmentID, " +
                        "OptionalAdjustmentComments, MultipleUse, LinkedRTLItemID, OptionalAdjustmentAmount, DeferredTaxProvisionAmount, OBAmount, AdjustmentAmount, DeferredTaxAmount, " +
                        "CurrentYearDeferredTaxAmount, CurrentYearDeferredTaxAdjustmentAmount, Remarks, CreatedByUserID, CreatedDateTime, ModifiedByUserID, ModifiedDateTime) " +
                        "SELECT " +
                        "( " +
                        "  SELECT         v.ConnectionData +'_'+ sv.ConnectionData " +
                        "  FROM           t_XmlData v " +
                        "  INNER JOIN     t_XmlData sv ON sv.TableName = 'RTLItem' AND v.TableName = 'RTLItem' AND sv.TableKey = v.MappedKey " +
                        "  WHERE          v.ConnectionData = RTLItemOptionalAdjustment.RTLItemID " +
                        ") AS RTLItemID, " +
                        "RTLSectionID, " +
                        "Ordinal, " +
                        "OptionalAdjustmentCommentsID, " +
                        "OptionalAdjustmentID, " +
                        "ProvisionOptionalAdjustmentID, " +
                        "OptionalAdjustmentComments, " +
                        "MultipleUse, " +
                        "LinkedRTLItemID, " +
                        "OptionalAdjustmentAmount, " +
                        "DeferredTaxProvisionAmount, " +
                        "OBAmount, " +
                        "AdjustmentAmount, " +
                        "DeferredTaxAmount, " +
                        "CurrentYearDeferredTaxAmount, " +
                        "CurrentYearDeferredTaxAdjustmentAmount, " +
                        "Remarks, " +
                        $"{lockInfo.UserID} AS CreatedByUserID, " +
                        $"{lockInfo.KeepLockString} AS CreatedDateTime, " +
                        $"{lockInfo.UserID} AS ModifiedByUserID, " +
                        $"{lockInfo.KeepLockString} AS ModifiedDateTime " +
                        "FROM t_RTLItemOptionalAdjustment " +
                        "WHERE RTLItemID IN " +
                        "( " +
                        "  SELECT v.ConnectionData " +
                        "  FROM t_RTLItem rtlItem " +
                        "  INNER JOIN t_XmlData v ON v.ConnectionData = rtlItem.RTLItemID AND v.TableName = 'RTLItem' AND v.MappedKey IN " +
                        "  ( " +
                        "    SELECT TableKey " +
                        "    FROM t_XmlData " +
                        "    WHERE TableName = 'RTLItem' " +
                        "    AND MappedTaxYearID >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = "+ obRTL.RTLOBHeaderID + ") " +
                        "    AND MappedTaxYearID <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = "+ taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + ")) " +
                        "    AND MappedTaxPeriodID IN (SELECT TaxPeriodID FROM t_TaxYear WHERE EndDate >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = " + obRTL.RTLOBHeaderID + ") AND StartDate <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + "))) " +
                        "  ) " +
                        ")", 0, 1500, false);

                    // The first SELECT copies process rows whose item mapping falls in the range
                    // from the accepted header's year to the end of the period's latest tax year;
                    // the UNION ALL part copies the rest with every source field set to zero or an
                    // empty string, so those rows keep their table name but lose their links.
                    DbContextExtension.UpdateDataTable(new List<RTLItemProcess>(), "RTLItemProcess",
                        "INSERT INTO t_RTLItemProcess(RTLItemID, RTLImportDetailID, TableName, IsMaster, SourceTaxPeriodID1, SourceTaxPeriodID2, SourceTaxPeriodID3, SourceCompanyID, SourceBranchID, " +
                        "SourceGLAccountID1, SourceGLAccountID2, SourceGLAccountID3, SourceGLAccountDC, SourcePayrollAccrualTypeID, SourcePayrollAccrualAllocationID, SourcePayrollAccrualExpenseTypeID, " +
                        "SourceAccountCategoryID1, SourceAccountCategoryID2, SourceAccountCategoryID3, SourceAccountCategoryDC, SourceJournalAccountCategoryID1, SourceJournalAccountCategoryID2, SourceJournalAccountCategoryID3, " +
                        "SourceJournalAccountCategoryDC, SourceGlobalCategoryID1, SourceGlobalCategoryID2, SourceGlobalCategoryID3, SourceGlobalCategoryDC, SourceComponentAccountingCode, SourceComponentAccountingItem, " +
                        "SourceResidence, SourceCountryID, SourceAggregateFunctionID, SourceWPSectionID, SourceTaxAdjustmentID, SourceEntertainmentTaxAdjustmentID, SourceAssessmentYear, SourceProvisionTypeID, " +
                        "SourceProvisionSectionID, SourceProvisionCalculationGroupID, SourceRow, SourceAssetTaxPeriodID, SourceAssetCompanyID, SourceAssetCreatedTaxYear, SourceOptionalAdjustmentID, " +
                        "SourceProvisionOptionalAdjustmentID, SourceOptionalAdjustmentCommentsID, SourceOptionalAdjustmentComments, SourceRTLImportDetailID, SourceWPItemTypeID, SourceWPAggregateFunctionID, SourceWPInclExc, " +
                        "SourceWPOverseasProfitID, SourceWPZeroRate, SourceWPOptionTypeID, SourceWPIDsTypeID, SourceWPExceptionValueTypeID, SourceWPCompanyTypeID, SourceWPMergerTypeID, SourceWPSubTypeID, SourceWPSale, " +
                        "SourceWPGLBalanceEffectOnVAT, SourceWPCarryForwardLoss, SourceWPGLBalanceEffectOnAdjustment, SourceWPAgingSegmentationType, SourceWPAgingSegmentationTypeAmount, " +
                        "SourceWPRentalAgreementTerminationPenalty, SourceWPProvisionIndex, SourceWPProvisionIndexName, SourceWPIncomeFromConstructionContract, SourceWPCountryID, SourceWPCommonGroundPercentage, " +
                        "SourceWPIntraSegmentElimination, SourceWPIntraSegmentEliminationType, SourceWPFinancingActivitiesImpact, SourceWPFinancingActivitiesImpactType, SourceWPManufacturingActivitiesImpact, " +
                        "SourceWPManufacturingActivitiesImpactType, SourceWPOperatingActivitiesImpact, SourceWPOperatingActivitiesImpactType, SourceWPSectionType, CreatedByUserID, CreatedDateTime, ModifiedByUserID, ModifiedDateTime)" +
                        "SELECT " +
                        "( " +
                        "  SELECT         v.ConnectionData +'_'+ sv.ConnectionData " +
                        "  FROM           t_XmlData v " +
                        "  INNER JOIN     t_XmlData sv ON sv.TableName = 'RTLItem' AND v.TableName = 'RTLItem' AND sv.TableKey = v.MappedKey " +
                        "  WHERE          v.ConnectionData = RTLItemProcess.RTLItemID " +
                        ") AS RTLItemID, " +
                        "RTLImportDetailID, " +
                        "TableName, " +
                        "IsMaster, " +
                        "SourceTaxPeriodID1, " +
                        "SourceTaxPeriodID2, " +
                        "SourceTaxPeriodID3, " +
                        "SourceCompanyID, " +
                        "SourceBranchID, " +
                        "SourceGLAccountID1, " +
                        "SourceGLAccountID2, " +
                        "SourceGLAccountID3, " +
                        "SourceGLAccountDC, " +
                        "SourcePayrollAccrualTypeID, " +
                        "SourcePayrollAccrualAllocationID, " +
                        "SourcePayrollAccrualExpenseTypeID, " +
                        "SourceAccountCategoryID1, " +
                        "SourceAccountCategoryID2, " +
                        "SourceAccountCategoryID3, " +
                        "SourceAccountCategoryDC, " +
                        "SourceJournalAccountCategoryID1, " +
                        "SourceJournalAccountCategoryID2, " +
                        "SourceJournalAccountCategoryID3, " +
                        "SourceJournalAccountCategoryDC, " +
                        "SourceGlobalCategoryID1, " +
                        "SourceGlobalCategoryID2, " +
                        "SourceGlobalCategoryID3, " +
                        "SourceGlobalCategoryDC, " +
                        "SourceComponentAccountingCode, " +
                        "SourceComponentAccountingItem, " +
                        "SourceResidence, " +
                        "SourceCountryID, " +
                        "SourceAggregateFunctionID, " +
                        "SourceWPSectionID, " +
                        "SourceTaxAdjustmentID, " +
                        "SourceEntertainmentTaxAdjustmentID, " +
                        "SourceAssessmentYear, " +
                        "SourceProvisionTypeID, " +
                        "SourceProvisionSectionID, " +
                        "SourceProvisionCalculationGroupID, " +
                        "SourceRow, " +
                        "SourceAssetTaxPeriodID, " +
                        "SourceAssetCompanyID, " +
                        "SourceAssetCreatedTaxYear, " +
                        "SourceOptionalAdjustmentID, " +
                        "SourceProvisionOptionalAdjustmentID, " +
                        "SourceOptionalAdjustmentCommentsID, " +
                        "SourceOptionalAdjustmentComments, " +
                        "SourceRTLImportDetailID, " +
                        "SourceWPItemTypeID, " +
                        "SourceWPAggregateFunctionID, " +
                        "SourceWPInclExc, " +
                        "SourceWPOverseasProfitID, " +
                        "SourceWPZeroRate, " +
                        "SourceWPOptionTypeID, " +
                        "SourceWPIDsTypeID, " +
                        "SourceWPExceptionValueTypeID, " +
                        "SourceWPCompanyTypeID, " +
                        "SourceWPMergerTypeID, " +
                        "SourceWPSubTypeID, " +
                        "SourceWPSale, " +
                        "SourceWPGLBalanceEffectOnVAT, " +
                        "SourceWPCarryForwardLoss, " +
                        "SourceWPGLBalanceEffectOnAdjustment, " +
                        "SourceWPAgingSegmentationType, " +
                        "SourceWPAgingSegmentationTypeAmount, " +
                        "SourceWPRentalAgreementTerminationPenalty, " +
                        "SourceWPProvisionIndex, " +
                        "SourceWPProvisionIndexName, " +
                        "SourceWPIncomeFromConstructionContract, " +
                        "SourceWPCountryID, " +
                        "SourceWPCommonGroundPercentage, " +
                        "SourceWPIntraSegmentElimination, " +
                        "SourceWPIntraSegmentEliminationType, " +
                        "SourceWPFinancingActivitiesImpact, " +
                        "SourceWPFinancingActivitiesImpactType, " +
                        "SourceWPManufacturingActivitiesImpact, " +
                        "SourceWPManufacturingActivitiesImpactType, " +
                        "SourceWPOperatingActivitiesImpact, " +
                        "SourceWPOperatingActivitiesImpactType, " +
                        "SourceWPSectionType, " +
                        $"{lockInfo.UserID} AS CreatedByUserID, " +
                        $"{lockInfo.KeepLockString} AS CreatedDateTime, " +
                        $"{lockInfo.UserID} AS ModifiedByUserID, " +
                        $"{lockInfo.KeepLockString} AS ModifiedDateTime " +
                        "FROM t_RTLItemProcess " +
                        "WHERE RTLItemID IN " +
                        "( " +
                        "  SELECT v.ConnectionData " +
                        "  FROM t_RTLItem rtlItem " +
                        "  INNER JOIN t_XmlData v ON v.ConnectionData = rtlItem.RTLItemID AND v.TableName = 'RTLItem' AND v.MappedKey IN " +
                        "  ( " +
                        "    SELECT TableKey " +
                        "    FROM t_XmlData " +
                        "    WHERE TableName = 'RTLItem' " +
                        "    AND MappedTaxYearID >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = " + obRTL.RTLOBHeaderID + ") " +
                        "    AND MappedTaxYearID <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + ")) " +
                        "    AND MappedTaxPeriodID IN (SELECT TaxPeriodID FROM t_TaxYear WHERE EndDate >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = " + obRTL.RTLOBHeaderID + ") AND StartDate <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + "))) " +
                        "  ) " +
                        ")" +
                        "UNION ALL " +
                        "SELECT " +
                        "( " +
                        "  SELECT         v.ConnectionData +'_'+ sv.ConnectionData " +
                        "  FROM           t_XmlData v " +
                        "  INNER JOIN     t_XmlData sv ON sv.TableName = 'RTLItem' AND v.TableName = 'RTLItem' AND sv.TableKey = v.MappedKey " +
                        "  WHERE          v.ConnectionData = RTLItemProcess.RTLItemID " +
                        ") AS RTLItemID, " +
                        "0 AS RTLImportDetailID, " +
                        "TableName, " +
                        "0 AS IsMaster, " +
                        "0 AS SourceTaxPeriodID1, " +
                        "0 AS SourceTaxPeriodID2, " +
                        "0 AS SourceTaxPeriodID3, " +
                        "0 AS SourceCompanyID, " +
                        "0 AS SourceBranchID, " +
                        "0 AS SourceGLAccountID1, " +
                        "0 AS SourceGLAccountID2, " +
                        "0 AS SourceGLAccountID3, " +
                        "0 AS SourceGLAccountDC, " +
                        "0 AS SourcePayrollAccrualTypeID, " +
                        "0 AS SourcePayrollAccrualAllocationID, " +
                        "0 AS SourcePayrollAccrualExpenseTypeID, " +
                        "0 AS SourceAccountCategoryID1, " +
                        "0 AS SourceAccountCategoryID2, " +
                        "0 AS SourceAccountCategoryID3, " +
                        "0 AS SourceAccountCategoryDC, " +
                        "0 AS SourceJournalAccountCategoryID1, " +
                        "0 AS SourceJournalAccountCategoryID2, " +
                        "0 AS SourceJournalAccountCategoryID3, " +
                        "0 AS SourceJournalAccountCategoryDC, " +
                        "0 AS SourceGlobalCategoryID1, " +
                        "0 AS SourceGlobalCategoryID2, " +
                        "0 AS SourceGlobalCategoryID3, " +
                        "0 AS SourceGlobalCategoryDC, " +
                        "0 AS SourceComponentAccountingCode, " +
                        "0 AS SourceComponentAccountingItem, " +
                        "0 AS SourceResidence, " +
                        "0 AS SourceCountryID, " +
                        "0 AS SourceAggregateFunctionID, " +
                        "0 AS SourceWPSectionID, " +
                        "0 AS SourceTaxAdjustmentID, " +
                        "0 AS SourceEntertainmentTaxAdjustmentID, " +
                        "0 AS SourceAssessmentYear, " +
                        "0 AS SourceProvisionTypeID, " +
                        "0 AS SourceProvisionSectionID, " +
                        "0 AS SourceProvisionCalculationGroupID, " +
                        "0 AS SourceRow, " +
                        "0 AS SourceAssetTaxPeriodID, " +
                        "0 AS SourceAssetCompanyID, " +
                        "0 AS SourceAssetCreatedTaxYear, " +
                        "0 AS SourceOptionalAdjustmentID, " +
                        "0 AS SourceProvisionOptionalAdjustmentID, " +
                        "0 AS SourceOptionalAdjustmentCommentsID, " +
                        "0 AS SourceOptionalAdjustmentComments, " +
                        "0 AS SourceRTLImportDetailID, " +
                        "0 AS SourceWPItemTypeID, " +
                        "0 AS SourceWPAggregateFunctionID, " +
                        "0 AS SourceWPInclExc, " +
                        "0 AS SourceWPOverseasProfitID, " +
                        "0 AS SourceWPZeroRate, " +
                        "0 AS SourceWPOptionTypeID, " +
                        "0 AS SourceWPIDsTypeID, " +
                        "0 AS SourceWPExceptionValueTypeID, " +
                        "0 AS SourceWPCompanyTypeID, " +
                        "0 AS SourceWPMergerTypeID, " +
                        "0 AS SourceWPSubTypeID, " +
                        "0 AS SourceWPSale, " +
                        "0 AS SourceWPGLBalanceEffectOnVAT, " +
                        "0 AS SourceWPCarryForwardLoss, " +
                        "0 AS SourceWPGLBalanceEffectOnAdjustment, " +
                        "0 AS SourceWPAgingSegmentationType, " +
                        "0 AS SourceWPAgingSegmentationTypeAmount, " +
                        "0 AS SourceWPRentalAgreementTerminationPenalty, " +
                        "0 AS SourceWPProvisionIndex, " +
                        "'' AS SourceWPProvisionIndexName, " +
                        "0 AS SourceWPIncomeFromConstructionContract, " +
                        "0 AS SourceWPCountryID, " +
                        "0 AS SourceWPCommonGroundPercentage, " +
                        "0 AS SourceWPIntraSegmentElimination, " +
                        "0 AS SourceWPIntraSegmentEliminationType, " +
                        "0 AS SourceWPFinancingActivitiesImpact, " +
                        "0 AS SourceWPFinancingActivitiesImpactType, " +
                        "0 AS SourceWPManufacturingActivitiesImpact, " +
                        "0 AS SourceWPManufacturingActivitiesImpactType, " +
                        "0 AS SourceWPOperatingActivitiesImpact, " +
                        "0 AS SourceWPOperatingActivitiesImpactType, " +
                        "'' AS SourceWPSectionType, " +
                        $"{lockInfo.UserID} AS CreatedByUserID, " +
                        $"{lockInfo.KeepLockString} AS CreatedDateTime, " +
                        $"{lockInfo.UserID} AS ModifiedByUserID, " +
                        $"{lockInfo.KeepLockString} AS ModifiedDateTime " +
                        "FROM t_RTLItemProcess " +
                        "WHERE RTLItemID IN " +
                        "( " +
                        "  SELECT v.ConnectionData " +
                        "  FROM t_RTLItem rtlItem " +
                        "  INNER JOIN t_XmlData v ON v.ConnectionData = rtlItem.RTLItemID AND v.TableName = 'RTLItem' AND v.MappedKey NOT IN " +
                        "  ( " +
                        "    SELECT TableKey " +
                        "    FROM t_XmlData " +
                        "    WHERE TableName = 'RTLItem' " +
                        "    AND MappedTaxYearID >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = " + obRTL.RTLOBHeaderID + ") " +
                        "    AND MappedTaxYearID <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + ")) " +
                        "    AND MappedTaxPeriodID IN (SELECT TaxPeriodID FROM t_TaxYear WHERE EndDate >= (SELECT TaxYear from t_RTLOBHeader WHERE RTLOBHeaderID = " + obRTL.RTLOBHeaderID + ") AND StartDate <= (SELECT EndDate FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + " AND TaxYearCreationID = (SELECT MAX(TaxYearCreationID) FROM t_TaxYear WHERE TaxPeriodID = " + taxPeriodID + "))) " +
                        "  ) " +
                        ")", 0, 1500, false);
                }
            }
            // Main Budget RTLHeader soft copy
            else
            {
                obRTL = await db.RTLOBHeader.Where(a =>
                    ((a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear >= newTaxYear.StartDate && a.TaxYear <= newTaxYear.EndDate) ||
                    (a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear <= newTaxYear.StartDate && a.TaxYear >= newTaxYear.EndDate)) &&
                    (a.TaxYear >= lastAcceptedTaxYear.StartDate && a.TaxYear <= lastAcceptedTaxYear.EndDate) &&
                    (a.CreatedByUserID == 0 || a.CreatedByUserID == 1)).
                    OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();
                if (obRTL != null)
                {
                    if (obRTL.IsAccepted)
                    {
                        // Headers created by user 0 or 1 are not copied row by row here; when the
                        // accepted one is found, the whole period is handed to the stored
                        // procedure instead.
                        DbContextExtension.RunSqlKeepLock(db, lockInfo, "EXEC ap_TaxPeriodRTLBackup " + taxPeriodID + "");
                    }
                }
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.GetRTLXMLAndDeleteLastYear.cs
        public static async Task DeleteLastYear(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            TaxYear lastAcceptedTaxYear = taxPeriod.LastAcceptedTaxYear;
            TaxYear newTaxYear = taxPeriod.CurrentTaxYear;

            // Only a user-created header in the last accepted year is removed; its items are
            // deleted before the header.
            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear >= newTaxYear.StartDate && a.TaxYear <= newTaxYear.EndDate) ||
                (a.TaxPeriodID == newTaxYear.TaxPeriodID && a.TaxYear <= newTaxYear.StartDate && a.TaxYear >= newTaxYear.EndDate)) &&
                (a.TaxYear >= lastAcceptedTaxYear.StartDate && a.TaxYear <= lastAcceptedTaxYear.EndDate) &&
                (a.CreatedByUserID != 0 && a.CreatedByUserID != 1)).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();
            if (obRTL != null)
            {
                RTLItem.Delete(db, lockInfo, rtlHeaderID: obRTL.RTLOBHeaderID);

                RTLOBHeader.Delete(db, lockInfo, rtlHeaderID: obRTL.RTLOBHeaderID);
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from RTLLogic.AddItemAndMapping.cs
        public static async Task AddItem(IRenveFenDbContext db, int taxPeriodID, string name, LockInfo lockInfo)
        {
            TaxPeriod taxPeriod = await db.TaxPeriod.FindAsync(taxPeriodID);
            // Items are added to the newest header in the period's date range; with no header,
            // nothing is added but the save still runs.
            RTLOBHeader obRTL = await db.RTLOBHeader.Where(a =>
                ((a.TaxPeriodID == taxPeriodID && a.TaxYear >= taxPeriod.StartDate && a.TaxYear <= taxPeriod.EndDate) ||
                (a.TaxPeriodID == taxPeriodID && a.TaxYear <= taxPeriod.StartDate && a.TaxYear >= taxPeriod.EndDate))).
                OrderByDescending(a => a.TaxYear).FirstOrDefaultAsync();
            if (obRTL != null)
            {
                RTLItem rtlItem = new RTLItem();
                rtlItem.RTLOBHeaderID = obRTL.RTLOBHeaderID;
                rtlItem.RTLSectionID = 19; // Added item fixed sectionID 19
                rtlItem.CalculationGroupID = Convert.ToInt32(CalculationGroupID.item);
                rtlItem.Name = name;
                InitHelper.KeepPendingSave(lockInfo, db, rtlItem);
            }
            await db.SaveChangesAsync();
        }
#endif
        #endregion
    }
}
