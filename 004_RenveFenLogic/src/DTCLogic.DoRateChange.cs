using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Data;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    /// <summary>Methods for preparation of Deferred Tax Calculation Register workspace data.</summary>
    public static partial class DTCLogic
    {
        /// <summary>
        /// Applies a rate change to one deferred tax item and to the item linked to it, if any.
        /// Calculations created on or after the new journal method record history entries. Older
        /// calculations post journals instead. Once the changes are saved, the item journal, the
        /// deferred tax calculation, all deferred tax journals and the period journal are
        /// recalculated.
        /// </summary>
        public async static Task DoRateChange(IRenveFenDbContext db, int calcHeaderID, long itemID, decimal rate, string trJournalName, string trDRJournal, string trCRJournal, string dtJournalName, string dtDRJournal, string dtCRJournal, bool afterCurrentYear, LockInfo lockInfo)
        {
            // Not wrapping in a transaction here because of LogChanges():
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                int decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
                int percentDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

                CalcHeader header = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
                TaxJournalHeader journalHeader = DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, calcHeaderID);
                DTCItem item = DatabaseSelector.TrackDTCItem(db, itemID);
                List<DTCItem> dtcItems = await DatabaseSelector.SelectDTCItems(db, calcHeaderID);
                CalculationGroup group = DatabaseSelector.SelectCalculationGroup(db, item.CalculationGroupID);
                // The calculation header's creation date decides which branch runs: history
                // records or adjustment journals.
                bool newJnlMethod = await ManagerLogic.IsNewJnlMethodValid(db, header.DateCreated);

                // The rate is rounded once, up front, so the history entries, the item and the
                // linked item all carry the same rounded value.
                rate = Math.Round(rate, percentDecimalPlaces);

                if (newJnlMethod == true)
                {
                    // Find the linked item (if there is one), to be updated with the same rate (only applies when PPE has been revalued)
                    DTCItem linkedItem = null;
                    foreach (DTCItem i in dtcItems)
                    {
                        // A linked item is one whose LinkedDTCItemID points back at this item.
                        // Only the first match is taken here.
                        if (i.LinkedDTCItemID != null && i.LinkedDTCItemID == item.DTCItemID)
                        {
                            linkedItem = i;
                            break;
                        }
                    }

                    // After the current year, the history entry is typed "CTA" and moves from the
                    // closing rate. Otherwise it is typed "CTD", moves from the opening rate and
                    // also carries the opening total deferred tax.
                    if (afterCurrentYear == true)
                    {
                        // DTC History Record for item
                        int operationSequenceID = DatabaseSelector.SelectDTCHistoryByDTCItem(db, item.DTCItemID).Count + 1;
                        AddOperation(db,
                                     item.DTCItemID,
                                     operationSequenceID,
                                     "CTA",
                                     trCRJournal,
                                     null,
                                     null,
                                     item.ClosingRate,
                                     rate,
                                     lockInfo);

                        // DTC History Record for linked item (if it exists)
                        if (linkedItem != null)
                        {
                            // The linked item keeps its own history sequence, counted separately
                            // from the main item's.
                            operationSequenceID = DatabaseSelector.SelectDTCHistoryByDTCItem(db, linkedItem.DTCItemID).Count + 1;
                            AddOperation(db,
                                         linkedItem.DTCItemID,
                                         operationSequenceID,
                                         "CTA",
                                         trCRJournal,
                                         null,
                                         null,
                                         linkedItem.ClosingRate,
                                         rate,
                                         lockInfo);
                        }
                    }
                    else
                    {
                        // DTC History Record for item
                        int operationSequenceID = DatabaseSelector.SelectDTCHistoryByDTCItem(db, item.DTCItemID).Count + 1;
                        // The total is taken from the opening balances, because this entry records
                        // the change against the opening position.
                        decimal totalDeferredTax = GetTD(item.OpeningCA, item.OpeningTB);
                        AddOperation(db,
                                     item.DTCItemID,
                                     operationSequenceID,
                                     "CTD",
                                     trCRJournal,
                                     null,
                                     totalDeferredTax,
                                     item.OpeningRate,
                                     rate,
                                     lockInfo);

                        // DTC History Record for linked item (if it exists)
                        if (linkedItem != null)
                        {
                            operationSequenceID = DatabaseSelector.SelectDTCHistoryByDTCItem(db, linkedItem.DTCItemID).Count + 1;
                            totalDeferredTax = GetTD(linkedItem.OpeningCA, linkedItem.OpeningTB);
                            AddOperation(db,
                                         linkedItem.DTCItemID,
                                         operationSequenceID,
                                         "CTD",
                                         trCRJournal,
                                         null,
                                         totalDeferredTax,
                                         linkedItem.OpeningRate,
                                         rate,
                                         lockInfo);
                        }
                    }

                    // Update this (and possibly linked) item with new rate, which triggers cascading calculation
                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i => { i.ClosingRate = rate; });
                    // This branch posts no journals. The recalculations after the save take care
                    // of the follow-on values.
                    if (linkedItem != null)
                    {
                        // The linked item takes the new rate on its tracked row, as the item
                        // above (the other program recalculated a clone through
                        // DTCRateChangeBusinessRunner/CloneChildren, which exist nowhere);
                        // CalculateDTC after the save recalculates both. Nothing else writes the
                        // rate onto the linked item in this branch.
                        InitHelper.ProxyWithCopyBack(linkedItem, i => DatabaseSelector.TrackDTCItem(db, i.DTCItemID), i => { i.ClosingRate = rate; });
                    }
                }
                else
                {
                    // Calculate linear deferred tax movement:
                    decimal DT = GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate);
                    // The old movement has to be taken before ClosingRate is changed below.
                    // Afterwards the item no longer holds the old rate.
                    decimal prevDT = GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate);
                    decimal dtOldMovement = DT - prevDT;

                    // Update this item:
                    LogLogic.LogChange(db.TransactionID, item.DTCItemID, lockInfo.UserID, item, i => { i.ClosingRate = rate; if (afterCurrentYear == false) { i.OpeningRate = rate; } });
                    // This is recomputed from the updated item, so it reflects the new closing
                    // rate.
                    decimal DT_new = GetDT(item.ClosingCA, item.ClosingTB, item.ClosingRate);
                    // The opening balance is recomputed from the item after the change. Its
                    // difference from prevDT becomes the balance movement used further down.
                    decimal newPrevDT = GetDT(item.OpeningCA, item.OpeningTB, item.OpeningRate);
                    // For example, an old movement of 100 and a new movement of 130 give
                    // dtNewValue 130 and a dtMovement of 30 below.
                    decimal dtNewValue = DT_new - newPrevDT;

                    // If there is a linked item:
                    decimal linkedPrevDT = 0, linkedNewDT = 0;
                    decimal linkedDTOldMovement = 0;
                    decimal linkedDTNewValue = 0;
                    // This stays null when no item links to this one. The linked journals below
                    // are then skipped, and the linked amounts stay 0.
                    DTCItem savedLinkedItem = null;

                    foreach (DTCItem i in dtcItems)
                    {
                        if (i.LinkedDTCItemID != null && i.LinkedDTCItemID == item.DTCItemID)
                        {
                            savedLinkedItem = i;

                            // Calculate deferred tax movement and balance:
                            decimal linkedDT = GetDT(i.ClosingCA, i.ClosingTB, i.ClosingRate);
                            linkedPrevDT = GetDT(i.OpeningCA, i.OpeningTB, i.OpeningRate);
                            linkedDTOldMovement = linkedDT - linkedPrevDT;

                            // Update linked item with the new rate:
                            InitHelper.ProxyWithCopyBack(i, linked => DatabaseSelector.TrackDTCItem(db, linked.DTCItemID), linked => { linked.ClosingRate = rate; if (afterCurrentYear == false) { linked.OpeningRate = rate; } });

                            // New totals:
                            decimal linkedDT_new = GetDT(i.ClosingCA, i.ClosingTB, i.ClosingRate);
                            // These are read back after the copy-back, so they hold the
                            // recalculated values.
                            linkedNewDT = GetDT(i.OpeningCA, i.OpeningTB, i.OpeningRate);
                            linkedDTNewValue = linkedDT_new - linkedNewDT;
                        }
                    }

#if NOT_YET_COMPILING // the old-method journal posting (taken for calculations created before the "New Journalling Method Valid From" date) is written for another model: CompanyJournal.CalculationID/TaxPeriodID/JournalCode/JournalType/JournalDate, TaxJournalItem.AcctServiceJournalHeaderID/CalcItemType/CalculationID/LinkedCalculationItemID/JournalCode/JournalName/JournalDate/JournalType/Value/DebitGLCode/CreditGLCode/Description/Reason/ReviewStatus/..., TaxJournalHeader.AcctServiceJournalHeaderID, CalcHeader.CalculationID, FlagUtils, JournalType, JournalReason, CalcItemTypes, ReviewStatus, HeadCompanyJnlStatus, CCYTEntityCode exist nowhere; the 005 CompanyJournal is a journal definition and no built code of this model posts a per-edit DTC journal (as in UpdateItemPassthrough, DTCLogic.ItemOperations.cs). Until then such calculations take only the new rates
                    // Create the Journals:
                    decimal journalValue = 0;
                    decimal linkedJournalValue = 0;
                    decimal dtBalanceMovement = 0, linkedDTBalanceMovement = 0;
                    // Within the current year, the adjustment journal posts the change in the
                    // opening balance. For example, an opening DT of 500 before and 520 after
                    // gives 20.
                    dtBalanceMovement = newPrevDT - prevDT;
                    linkedDTBalanceMovement = linkedNewDT - linkedPrevDT;

                    decimal dtMovement = dtNewValue - dtOldMovement;
                    decimal linkedDTMovement = linkedDTNewValue - linkedDTOldMovement;

                    journalValue = dtBalanceMovement;
                    linkedJournalValue = linkedDTBalanceMovement;

                    // After the current year, the adjustment posts the difference in movement
                    // instead. For example, a new movement of 130 against an old one of 100 gives
                    // 30.
                    if (afterCurrentYear == true)
                    {
                        journalValue = dtMovement;
                        linkedJournalValue = linkedDTMovement;
                    }

                    // No journal is created for a zero value.
                    if (journalValue != 0)
                    {
                        string journalCode =
                            CalculationLogic.CreateDTCJournalCode("JN_04", group.GroupCode, item.CalculationItemID.Value);

                        if (afterCurrentYear == true)
                        {
                            // The timestamp is to the second and makes repeated rate changes
                            // produce distinct codes. The "-ACY" suffix marks after-current-year
                            // adjustments.
                            journalCode = String.Format("{0}-{1}-ACY", journalCode, System.DateTime.Now.ToString("yyMMddHHmmss"));
                        }
                        else
                        {
                            journalCode = String.Format("{0}-{1}", journalCode, System.DateTime.Now.ToString("yyMMddHHmmss"));
                        }

                        // The company journal is filled in first, because the tax journal item
                        // below takes its CompanyJournalID.
                        CompanyJournal JN_Group = db.CompanyJournal.Create();

                        LogLogic.LogChange(
                           db.TransactionID,
                           JN_Group.CompanyJournalID,
                           lockInfo.UserID,
                           JN_Group,
                           grp =>
                           {
                               grp.CalculationID = header.CalculationID;
                               grp.TaxPeriodID = header.TaxPeriodId;
                               grp.JournalCode = journalCode;
                               // Both the journal header and the item are flagged as single
                               // deferred tax journals.
                               grp.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                               grp.JournalDate = System.DateTime.Now;
                           }
                        );

                        TaxJournalItem jnl = db.TaxJournalItem.Create();

                        LogLogic.LogChange(
                           db.TransactionID,
                           jnl.TaxJournalItemID,
                           lockInfo.UserID,
                           jnl,
                           journal =>
                           {
                               journal.AcctServiceJournalHeaderID = journalHeader.AcctServiceJournalHeaderID;
                               journal.CalculationGroupID = group.CalculationGroupID;
                               journal.CalcItemType = (short)CalcItemTypes.DTC;
                               journal.CalculationID = header.CalculationID;
                               journal.CalculationItemID = item.CalculationItemID;
                               journal.TaxPeriodID = header.TaxPeriodId;
                               // The item links to itself, because the journal belongs to this
                               // calculation item alone.
                               journal.LinkedCalculationItemID = item.CalculationItemID; /* Self */

                               journal.CompanyJournalID = JN_Group.CompanyJournalID;
                               journal.JournalCode = journalCode;
                               journal.JournalName = "";
                               journal.JournalDate = System.DateTime.Now;
                               journal.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                               // The adjustment journal uses the tr debit and credit codes. The
                               // P&L journal further down uses the dt codes.
                               journal.Value = journalValue;
                               journal.DebitGLCode = trDRJournal;
                               journal.CreditGLCode = trCRJournal;

                               journal.Description = "";
                               journal.Reason = "";
                               journal.ReviewStatus = (short)ReviewStatus.Not_Reviewed;
                               journal.AmendmentCounter = 0;
                               journal.IsHeadCompanyJnl = false;
                               journal.HeadCompanyJnlStatus = (short)HeadCompanyJnlStatus.N_A;
                               journal.AppliedToEntity = (short)CCYTEntityCode.Cur_Period;
                               journal.ClientGroupCode = group.GroupCode;
                           }
                        );
                    }

                    // Create linked item journal:
                    if (savedLinkedItem != null && linkedJournalValue != 0)
                    {
                        string journalCode =
                           CalculationLogic.CreateDTCJournalCode("JN_04", group.GroupCode, savedLinkedItem.CalculationItemID.Value);

                        if (afterCurrentYear == true)
                        {
                            journalCode = String.Format("{0}-{1}-ACY", journalCode, System.DateTime.Now.ToString("yyMMddHHmmss"));
                        }
                        else
                        {
                            journalCode = String.Format("{0}-{1}", journalCode, System.DateTime.Now.ToString("yyMMddHHmmss"));
                        }

                        CompanyJournal JN_Group = db.CompanyJournal.Create();

                        LogLogic.LogChange(
                           db.TransactionID,
                           JN_Group.CompanyJournalID,
                           lockInfo.UserID,
                           JN_Group,
                           grp =>
                           {
                               grp.CalculationID = header.CalculationID;
                               grp.TaxPeriodID = header.TaxPeriodId;
                               grp.JournalCode = journalCode;
                               grp.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                               grp.JournalDate = System.DateTime.Now;
                           }
                        );

                        TaxJournalItem jnl = db.TaxJournalItem.Create();

                        LogLogic.LogChange(
                           db.TransactionID,
                           jnl.TaxJournalItemID,
                           lockInfo.UserID,
                           jnl,
                           journal =>
                           {
                               journal.AcctServiceJournalHeaderID = journalHeader.AcctServiceJournalHeaderID;
                               journal.CalculationGroupID = group.CalculationGroupID;
                               journal.CalcItemType = (short)CalcItemTypes.DTC;
                               journal.CalculationID = header.CalculationID;
                               journal.CalculationItemID = savedLinkedItem.CalculationItemID;
                               journal.TaxPeriodID = header.TaxPeriodId;
                               journal.LinkedCalculationItemID = savedLinkedItem.CalculationItemID; /* Self */

                               journal.CompanyJournalID = JN_Group.CompanyJournalID;
                               journal.JournalCode = journalCode;
                               journal.JournalName = "";
                               journal.JournalDate = System.DateTime.Now;
                               journal.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                               journal.Value = linkedJournalValue;
                               journal.DebitGLCode = trDRJournal;
                               journal.CreditGLCode = trCRJournal;

                               journal.Description = "";
                               journal.Reason = "";
                               journal.ReviewStatus = (short)ReviewStatus.Not_Reviewed;
                               journal.AmendmentCounter = 0;
                               journal.IsHeadCompanyJnl = false;
                               journal.HeadCompanyJnlStatus = (short)HeadCompanyJnlStatus.N_A;
                               journal.AppliedToEntity = (short)CCYTEntityCode.Cur_Period;
                               journal.ClientGroupCode = group.GroupCode;
                           }
                        );
                    }

                    // Create the deferred tax Asset/liability movement journal:
                    if (afterCurrentYear == false)
                    {
                        // For example, a movement of 100 before and 130 after posts 30.
                        if (dtMovement != 0)
                        {
                            // Create P&L journal:
                            string journalCode =
                                CalculationLogic.CreateDTCJournalCode("JN_02", group.GroupCode, item.CalculationItemID.Value);

                            CompanyJournal JN_Group = db.CompanyJournal.Create();

                            LogLogic.LogChange(
                               db.TransactionID,
                               JN_Group.CompanyJournalID,
                               lockInfo.UserID,
                               JN_Group,
                               grp =>
                               {
                                   grp.CalculationID = header.CalculationID;
                                   grp.TaxPeriodID = header.TaxPeriodId;
                                   grp.JournalCode = journalCode;
                                   grp.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                                   grp.JournalDate = System.DateTime.Now;
                               }
                            );

                            TaxJournalItem jnl = db.TaxJournalItem.Create();

                            LogLogic.LogChange(
                               db.TransactionID,
                               jnl.TaxJournalItemID,
                               lockInfo.UserID,
                               jnl,
                               journal =>
                               {
                                   journal.AcctServiceJournalHeaderID = journalHeader.AcctServiceJournalHeaderID;
                                   journal.CalculationGroupID = group.CalculationGroupID;
                                   journal.CalcItemType = (short)CalcItemTypes.DTC;
                                   journal.CalculationID = header.CalculationID;
                                   journal.CalculationItemID = item.CalculationItemID;
                                   journal.TaxPeriodID = header.TaxPeriodId;
                                   journal.LinkedCalculationItemID = item.CalculationItemID; /* Self */

                                   journal.CompanyJournalID = JN_Group.CompanyJournalID;
                                   journal.JournalCode = journalCode;
                                   journal.JournalName = "";
                                   journal.JournalDate = System.DateTime.Now;
                                   journal.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                                   journal.Value = dtMovement;
                                   journal.DebitGLCode = dtDRJournal;
                                   journal.CreditGLCode = dtCRJournal;

                                   journal.Description = "";
                                   journal.Reason = "";
                                   journal.ReviewStatus = (short)ReviewStatus.Not_Reviewed;
                                   journal.AmendmentCounter = 0;
                                   journal.IsHeadCompanyJnl = false;
                                   journal.HeadCompanyJnlStatus = (short)HeadCompanyJnlStatus.N_A;
                                   journal.AppliedToEntity = (short)CCYTEntityCode.Cur_Period;
                                   journal.ClientGroupCode = group.GroupCode;
                               }
                            );
                        }

                        // Create linked Journal:
                        if (savedLinkedItem != null && linkedDTMovement != 0)
                        {
                            string journalCode =
                                CalculationLogic.CreateDTCJournalCode("JN_02", group.GroupCode, savedLinkedItem.CalculationItemID.Value);

                            CompanyJournal JN_Group = db.CompanyJournal.Create();

                            LogLogic.LogChange(
                               db.TransactionID,
                               JN_Group.CompanyJournalID,
                               lockInfo.UserID,
                               JN_Group,
                               grp =>
                               {
                                   grp.CalculationID = header.CalculationID;
                                   grp.TaxPeriodID = header.TaxPeriodId;
                                   grp.JournalCode = journalCode;
                                   grp.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                                   grp.JournalDate = System.DateTime.Now;
                               }
                            );

                            TaxJournalItem jnl = db.TaxJournalItem.Create();

                            LogLogic.LogChange(
                               db.TransactionID,
                               jnl.TaxJournalItemID,
                               lockInfo.UserID,
                               jnl,
                               journal =>
                               {
                                   journal.AcctServiceJournalHeaderID = journalHeader.AcctServiceJournalHeaderID;
                                   journal.CalculationGroupID = group.CalculationGroupID;
                                   journal.CalcItemType = (short)CalcItemTypes.DTC;
                                   journal.CalculationID = header.CalculationID;
                                   journal.CalculationItemID = savedLinkedItem.CalculationItemID;
                                   journal.TaxPeriodID = header.TaxPeriodId;
                                   journal.LinkedCalculationItemID = savedLinkedItem.CalculationItemID; /* Self */

                                   journal.CompanyJournalID = JN_Group.CompanyJournalID;
                                   journal.JournalCode = journalCode;
                                   journal.JournalName = "";
                                   journal.JournalDate = System.DateTime.Now;
                                   journal.JournalType = FlagUtils.SetFlag((int)JournalType.Single, JournalReason.DefTaxJournal);
                                   journal.Value = linkedDTMovement;
                                   journal.DebitGLCode = dtDRJournal;
                                   journal.CreditGLCode = dtCRJournal;

                                   journal.Description = "";
                                   journal.Reason = "";
                                   journal.ReviewStatus = (short)ReviewStatus.Not_Reviewed;
                                   journal.AmendmentCounter = 0;
                                   journal.IsHeadCompanyJnl = false;
                                   journal.HeadCompanyJnlStatus = (short)HeadCompanyJnlStatus.N_A;
                                   journal.AppliedToEntity = (short)CCYTEntityCode.Cur_Period;
                                   journal.ClientGroupCode = group.GroupCode;
                               }
                            );
                        }
                    }
#endif
                }

                // Changes are saved before the recalculations run. The calls that follow use the
                // persisted rate and journals.
                await db.SaveChangesAsync();

                // The order is item journal first, then the whole deferred tax calculation, then
                // all deferred tax journals, and finally the tax period journal, which builds on
                // them.
                await CalculationLogic.CalculateDTCJournal(db, itemID, lockInfo);

                await CalculationLogic.CalculateDTC(db, calcHeaderID, lockInfo);

                await CalculationLogic.CalculateAllDTCJournals(db, calcHeaderID, lockInfo);

                await CalculationLogic.CalculateJournal(db, header.TaxPeriodId, lockInfo);
            }
            finally
            {
                // A once-off screen lock is released whether the work succeeded or threw. Other
                // locks are left in place.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
    }
}
