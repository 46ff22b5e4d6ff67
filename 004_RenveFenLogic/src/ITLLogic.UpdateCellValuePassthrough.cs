/*
 * Applies an edited value to an ITL item and, when the opening balance header is accepted, carries
 * the change into a tax journal line or an opening balance item. The edit is logged onto the item
 * first. The difference between the item's value before and after that logged change becomes the
 * journal delta. Depending on the value year and the item's calculation group, either the new
 * value is written to the opening balance item, or the delta is added to a journal line chosen by
 * group code, or neither happens. The journal line is created when missing, and for one group a
 * whole new company journal is created. Staged changes, including removal of any Excel metadata
 * row, are written by a single SaveChanges, after which value-change comments are checked for the
 * tax period.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlTypes;
using System.IO;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Comments;
using System.IO.IsolatedStorage;
using System.Dynamic;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class ITLLogic
    {
        #region DirectSaving
        /// <summary>
        /// Works only on objects the caller has already loaded and passes in. db, itlItem, lockInfo
        /// and obITL are dereferenced on every call. The years, calculation group and item, opening
        /// balance item, journal header, journal items and company journals are dereferenced only
        /// on the paths that use them. SaveChanges is called once, after all staging steps.
        /// </summary>
        public static void UpdateCellValuePassthrough(IRenveFenDbContext db, ITLItem itlItem, ExcelMeta meta, int currentTaxPeriodID, decimal value, string journalName, string drJournal, string crJournal, ITLOBHeader obITL, ITLItem obItem, CalculationGroup itemCalcGroup, CalculationItem itemCalcItem, TaxYear currentYear, TaxYear valueYear, TaxYear lastAcceptedYear, TaxJournalHeader journalHeader, IEnumerable<TaxJournalItem> journalItems, IEnumerable<CompanyJournal> companyJournals, int decimalPlaces, LockInfo lockInfo)
        {
            // Captured before the logged change so the delta below can be measured against the
            // value held before the edit.
            var currentValue = itlItem.Value;
            // Records the edit through the audit log, with a lambda that sets the new value on the
            // record it receives. The delta computed next reads itlItem.Value after this call, so
            // it reflects whatever value this call leaves on the item.
            LogLogic.LogChange(db.TransactionID, itlItem.ITLItemID, lockInfo.UserID, itlItem, auditRecord => { auditRecord.Value = value; });

            // Journal lines and opening balance items are touched only for an accepted opening
            // balance header. Otherwise the method goes straight to metadata removal and saving.
            if (obITL.IsAccepted)
            {
                // Example: a stored 100 edited to 150 gives a delta of 50, and an edit to 80 gives
                // -20. The same delta is later added to every debit and credit total of the chosen
                // line.
                var journalValue = itlItem.Value - currentValue;

                // True sends the delta to a journal line. False leaves the journal alone and
                // instead offers the raw value to the opening balance item.
                bool saveITLValue = false;

                // Applies when the value year ends strictly before the last accepted year starts.
                // A value year ending on that start date or later takes the else branch.
                if (valueYear.EndDate < lastAcceptedYear.StartDate)
                {
                    // Within such an earlier year, only an ITL_C calculation item with a nonzero
                    // creator whose display text equals the current year's description still posts
                    // to a journal. Every other group posts nothing there.
                    if (itemCalcGroup.GroupCode == "ITL_C" && itemCalcItem.CreatedByUserID != 0 && itemCalcItem.DisplayText == currentYear.Description)
                    {
                        saveITLValue = true;
                    }
                }
                else
                {
                    // Value years that do not end before the last accepted year always post,
                    // subject only to the group code switch below.
                    saveITLValue = true;
                }

                // A CreatedByUserID of zero marks a record no user has created. An opening balance
                // item with zero here is not updated, so in that case this edit reaches neither a
                // journal nor the opening balance item.
                if (!saveITLValue && obItem.CreatedByUserID != 0)
                {
                    // Sets the new value through both callbacks given to the helper: on the proxy
                    // it supplies, and directly on obItem.
                    InitHelper.ProxyWithCopyBack(
                        obItem,
                        proxy =>
                        {
                            proxy.Value = value;
                            return proxy;
                        },
                        proxy =>
                        {
                            obItem.Value = value;
                        });
                }

                if (saveITLValue)
                {
                    // nonZero starts true and is cleared only when the posting would leave a line
                    // entirely zero. newJournal marks a line that must be created rather than
                    // updated.
                    bool newJournal = false, nonZero = true;
                    decimal newDRValue = 0, newCRValue = 0, newYTDDRValue = 0, newYTDCRValue = 0;

                    // Only the variable for the case actually taken is assigned. JN_Group is used
                    // only by ITL_K.
                    CompanyJournal JN_05_Group, JN_06_Group, JN_08_Group, JN_07_Group, JN_09_Group, JN_10_Group, JN_12_Group, JN_13_Group, JN_Group;
                    TaxJournalItem journalItem;

                    // ITL_C to ITL_J each map to a fixed company journal code and update or create
                    // that journal's line under journalHeader. ITL_K creates a new company journal
                    // per posting. Any other group code posts nothing, and the method still saves.
                    switch (itemCalcGroup.GroupCode)
                    {
                        case "ITL_C":
                            // ITL_C posts to the JN_05 company journal. The result of FilterItem
                            // is dereferenced at once, so that code must be found among
                            // companyJournals.
                            JN_05_Group = companyJournals.FilterItem("JN_05");
                            // The result's CreatedByUserID decides whether it is treated as an
                            // existing line or replaced by a new one.
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_05_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            // The fresh entity replaces the lookup result but is not yet in the
                            // context; only LogNewJournalItem adds it.
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            // The same delta goes to debit, credit and both year-to-date totals.
                            // Example: a line with DR 200, CR 200, YTD DR 300 and YTD CR 300 and a
                            // delta of 50 becomes 250, 250, 350 and 350.
                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            // Skipped only when all four results are zero and IsZero also holds
                            // for the line as it currently stands. A zero result alone does not
                            // skip the write.
                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                // A new line is added, linked to JN_05 and the header, and given
                                // its totals and flags in one logged change.
                                LogNewJournalItem(db, journalItem, journalHeader, JN_05_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            // An existing line is rewritten only when JournalItemChange reports
                            // that the new totals differ. The four trailing nulls are passed the
                            // same way in every case.
                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                // Writes the four totals through the proxy the helper supplies and
                                // also directly onto journalItem, matching the opening balance
                                // item update above.
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_D":
                            // ITL_D repeats the ITL_C steps against the JN_06 company journal.
                            JN_06_Group = companyJournals.FilterItem("JN_06");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_06_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            // Same arithmetic as ITL_C. Example: totals of 50 each with a delta of
                            // -50 all become 0, and the zero test below then decides whether
                            // anything is written.
                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            // When all four are zero and IsZero holds, neither the create nor the
                            // update runs for JN_06.
                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_06_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            // An unchanged existing JN_06 line is not rewritten, so no proxy
                            // update is made for it.
                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_E":
                            // ITL_E posts to JN_08 while ITL_F below posts to JN_07, so group
                            // order and journal code order do not run in step here.
                            JN_08_Group = companyJournals.FilterItem("JN_08");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_08_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                // New JN_08 lines are stamped with the current user as creator,
                                // like every line created by this method.
                                LogNewJournalItem(db, journalItem, journalHeader, JN_08_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_F":
                            // ITL_F uses the JN_07 company journal with the same find,
                            // create-or-update and zero rules.
                            JN_07_Group = companyJournals.FilterItem("JN_07");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_07_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_07_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            // Existing JN_07 lines are compared first and written only on a
                            // reported change.
                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_G":
                            // ITL_G uses the JN_09 company journal.
                            JN_09_Group = companyJournals.FilterItem("JN_09");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_09_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            // As in the other cases, a zero total on an existing line is still
                            // written unless IsZero holds for it.
                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_09_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_H":
                            // ITL_H uses the JN_10 company journal.
                            JN_10_Group = companyJournals.FilterItem("JN_10");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_10_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_10_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_I":
                            // ITL_I uses the JN_12 company journal. No group in this switch maps
                            // to JN_11.
                            JN_12_Group = companyJournals.FilterItem("JN_12");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_12_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_12_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_J":
                            // ITL_J uses JN_13, the last of the fixed journal codes handled here.
                            JN_13_Group = companyJournals.FilterItem("JN_13");
                            journalItem = journalItems.FilterByHeaderAndCompanyJournal(journalHeader.TaxJournalHeaderID, JN_13_Group.CompanyJournalID);
                            newJournal = journalItem.CreatedByUserID == 0;
                            if (newJournal) journalItem = db.TaxJournalItem.Create();

                            newDRValue = journalItem.DRValue + journalValue;
                            newCRValue = journalItem.CRValue + journalValue;
                            newYTDDRValue = journalItem.YearToDateDRValue + journalValue;
                            newYTDCRValue = journalItem.YearToDateCRValue + journalValue;

                            if (newDRValue == 0 && newCRValue == 0 && newYTDDRValue == 0 && newYTDCRValue == 0 && journalItem.IsZero())
                            {
                                nonZero = false;
                            }

                            if (nonZero && newJournal)
                            {
                                LogNewJournalItem(db, journalItem, journalHeader, JN_13_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }

                            if (nonZero && !newJournal &&
                                CalculationLogic.JournalItemChange(journalItem, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue, null, null, null, null))
                            {
                                InitHelper.ProxyWithCopyBack(
                                    journalItem,
                                    proxy =>
                                    {
                                        proxy.DRValue = newDRValue;
                                        proxy.CRValue = newCRValue;
                                        proxy.YearToDateDRValue = newYTDDRValue;
                                        proxy.YearToDateCRValue = newYTDCRValue;
                                        return proxy;
                                    },
                                    proxy =>
                                    {
                                        journalItem.DRValue = newDRValue;
                                        journalItem.CRValue = newCRValue;
                                        journalItem.YearToDateDRValue = newYTDDRValue;
                                        journalItem.YearToDateCRValue = newYTDCRValue;
                                    });
                            }
                            break;
                        case "ITL_K":
                            // ITL_K has no existing line to add to, so each total is the delta
                            // itself. Example: a delta of 50 gives 50 for all four, and a delta of
                            // -20 gives -20.
                            newDRValue = journalValue;
                            newCRValue = journalValue;
                            newYTDDRValue = journalValue;
                            newYTDCRValue = journalValue;

                            // A zero delta, such as re-entering the stored value, creates neither
                            // a company journal nor a line.
                            if (journalValue == 0)
                            {
                                nonZero = false;
                            }

                            if (nonZero)
                            {
                                // The code is JN_14 followed by local time as two-digit year,
                                // month, day, hour, minute and second, so the generated code
                                // changes only from one second to the next.
                                var journalCode = string.Format("JN_14-{0}", DateTime.Now.ToString("yyMMddHHmmss"));
                                // The new company journal is created and added to the context
                                // before its name and code are set through the logged change.
                                JN_Group = db.CompanyJournal.Create();
                                db.CompanyJournal.Add(JN_Group);
                                LogLogic.LogChange(db.TransactionID, JN_Group.CompanyJournalID, lockInfo.UserID, JN_Group, item =>
                                {
                                    // Only the name, taken from drJournal, and the generated code
                                    // are set on the new company journal.
                                    item.JournalName = drJournal;
                                    item.JournalCode = journalCode;
                                });

                                // The line is always new here and is linked by LogNewJournalItem
                                // to the company journal just created.
                                journalItem = db.TaxJournalItem.Create();
                                LogNewJournalItem(db, journalItem, journalHeader, JN_Group, obITL, itlItem, lockInfo, newDRValue, newCRValue, newYTDDRValue, newYTDCRValue);
                            }
                            break;
                    }
                }
            }
            // Removes the Excel metadata row passed in, if any, so its removal is saved in the
            // same call as the value change.
            if (meta != null)
            {
                db.ExcelMeta.Remove(meta);
            }

            // Writes everything staged above in one call: the item change, any opening balance
            // item, journal line or company journal, and the metadata removal.
            db.SaveChanges();
            // Runs only after SaveChanges returns, so if saving throws, the comment check for the
            // period is not reached.
            CommentsLogic.CheckValueChange(db, currentTaxPeriodID, "ITL");
        }

        // The new line is stamped as created by the current user and not yet modified. Its flags
        // are copied from the opening balance header and the edited item.
        private static void LogNewJournalItem(IRenveFenDbContext db, TaxJournalItem journalItem, TaxJournalHeader journalHeader, CompanyJournal companyJournal, ITLOBHeader obITL, ITLItem itlItem, LockInfo lockInfo, decimal drValue, decimal crValue, decimal ytdDRValue, decimal ytdCRValue)
        {
            // Adds the entity to the context first, then sets all its fields inside one logged
            // change so the new line's values go through the audit log.
            db.TaxJournalItem.Add(journalItem);
            LogLogic.LogChange(db.TransactionID, journalItem.TaxJournalItemID, lockInfo.UserID, journalItem, item =>
            {
                // Links the line to the header from the caller and to the company journal chosen
                // for the group, or to the one just created for ITL_K.
                item.TaxJournalHeaderID = journalHeader.TaxJournalHeaderID;
                item.CompanyJournalID = companyJournal.CompanyJournalID;
                item.DRValue = drValue;
                item.CRValue = crValue;
                item.YearToDateDRValue = ytdDRValue;
                item.YearToDateCRValue = ytdCRValue;
                item.ModifiedByUserID = 0;
                // When lockInfo.UserID is nonzero, a saved line passes the caller's
                // CreatedByUserID test as existing on later edits, so later deltas update it
                // instead of creating another.
                item.CreatedByUserID = lockInfo.UserID;
                item.DateCreated = DateTime.Now;
                item.DateModified = DateTime.Now;
                item.IsExternal = obITL.IsExternal;
                item.IsRollup = itlItem.IsRollup;
                item.IsCalculated = itlItem.IsCalculated;
                item.IsReadOnly = itlItem.IsReadOnly;
            });
        }
        #endregion
    }
}
