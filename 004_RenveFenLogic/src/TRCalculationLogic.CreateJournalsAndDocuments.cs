/*
 * Creates and updates the journal entries, supporting documents and review comments for a
 * tax-return year through the Entity Framework context passed in. Most journal methods follow one
 * path: find a CompanyJournal for the company whose code starts with a prefix, ends with "-" and
 * the calculation item ID and contains a journal number. They create it if it is missing, or apply
 * the change through LogLogic.LogChange if it exists. They then find or create the TRJournalItem
 * for that year, journal and item and set its debit and credit values to the same rounded amount.
 * The document and review-comment methods call SaveChanges themselves, as do some journal steps;
 * the remaining journal changes stay pending in the context until a caller saves it. Every method
 * stamps the user ID from lockInfo on its audit fields. The JN_04, JN_11 and JN_12/13/14 methods
 * catch any exception and show its details in a DevExpress message box instead of rethrowing it.
 */
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;
using DevExpress.XtraEditors;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Z.EntityFramework.Extensions;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;


namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        //JN_21
        public static void CreateJN_21Journal(LockInfo lockInfo, IRenveFenDbContext db, int trYearID, decimal Current_Unrefined_DR, int decimalPlaces)
        {
            // The company is read from the TRYear row through a subquery, and the first journal
            // whose code starts with CalculationLogic.CDPREFIX is used. If several journals share
            // that prefix, whichever FirstOrDefault returns is the one updated.
            var cj_JN_21 = (from x in db.CompanyJournal
                            where x.Code.StartsWith(CalculationLogic.CDPREFIX) 
                            && x.CompanyID == (from y in db.TRYear where y.TRYearID == trYearID select y.CompanyID).FirstOrDefault()
                            select x).FirstOrDefault();

            // Without such a journal nothing is written and the caller gets no signal, because the
            // method returns void.
            if (cj_JN_21 == null)
            {
                return;
            }

            // There is at most one item per year and journal here, because the lookup does not
            // filter on a calculation item.
            var trji = db.TRJournalItem.Where(x => x.TRYearID == trYearID && x.CompanyJournalID == cj_JN_21.CompanyJournalID).FirstOrDefault();

            var newItem = false;
            if (trji == null)
            { 
                trji = new TRJournalItem();
                newItem = true;
            }

            // Debit and credit, current and year-to-date, all take the same unrounded amount. For
            // example, passing 1234.567 stores 1234.567 in all four fields, and the old values are
            // overwritten rather than added to.
            trji.YearToDateDRValue = Current_Unrefined_DR;
            trji.YearToDateCRValue = trji.YearToDateDRValue;
            trji.DRValue = Current_Unrefined_DR;
            trji.CRValue = trji.DRValue;
            trji.ModifiedByUserID = lockInfo.UserID;
            trji.DateModified = DateTime.Now;

            // The keys and creation stamps are set only for a new item, so an existing item keeps
            // its original creator and creation date.
            if (newItem)
            {
                trji.TRYearID = trYearID;
                trji.CompanyJournalID = cj_JN_21.CompanyJournalID;
                trji.CreatedByUserID = lockInfo.UserID;
                trji.DateCreated = trji.DateModified;

                // The item is only added to the context here, and this method does not save it, so
                // it is persisted by the caller's later SaveChanges.
                db.TRJournalItem.Add(trji);
            }


            //Foreign FX
            var aecgCurrency = db.FxCurrency.Where(x => x.Code == AECG_FXCURRENCY).FirstOrDefault();
            // Math.Round on a decimal rounds half to even by default. With 2 decimal places, a
            // converted 10.125 becomes 10.12 and 10.135 becomes 10.14.
            var aecgFCValue = Math.Round(ConvertToForeignCurrencyValue(lockInfo, db, decimalPlaces, aecgCurrency, Current_Unrefined_DR), decimalPlaces);

            // Like the local values above, the foreign-currency values replace what the item
            // already holds. For example, an existing FCDRValue of 100 and a converted 40 gives
            // 40 on every run.
            if (aecgCurrency != null)
            {
                trji.FCYearToDateDRValue = aecgFCValue;
                trji.FCYearToDateCRValue = trji.FCYearToDateDRValue;
                trji.FCDRValue = aecgFCValue;
                trji.FCCRValue = trji.FCDRValue;
                trji.ModifiedByUserID = lockInfo.UserID;
                trji.DateModified = DateTime.Now;
            }
        }

        //TRDocument
        public static void CreateTRDocument(LockInfo lockInfo, IRenveFenDbContext db, int trYearID, string fileName, byte[] doc)
        {
            // The first calculation type flagged IsDefaultOption is used, and its ID is stamped on
            // the document.
            var calcType = db.CalculationType.Where(x => x.IsDefaultOption).FirstOrDefault();

            if (calcType == null)
            {
                // Without a default calculation type the document bytes are not stored, and the
                // caller is not told.
                return;
            }

            var newDocument = new TRDocument
            {
                TRYearID = trYearID,
                CalculationTypeID = calcType.CalculationTypeID,
                FileName = fileName,
                SupportingDocument = doc,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            };

            db.TRDocument.Add(newDocument);
            // SaveChanges writes this document together with every other change pending in the
            // same context.
            db.SaveChanges();

        }
        public static void CreateTRDocumentItem(LockInfo lockInfo, IRenveFenDbContext db, int trYearID, string fileName, byte[] doc, int calculationGroupID, long? calculationItemID)
        {
            // The default-type lookup and the early return are the same as in CreateTRDocument.
            var calcType = db.CalculationType.Where(x => x.IsDefaultOption).FirstOrDefault();

            if (calcType == null)
            {
                return;
            }

            var newDocument = new TRDocument
            {
                TRYearID = trYearID,
                CalculationTypeID = calcType.CalculationTypeID,
                FileName = fileName,
                SupportingDocument = doc,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            };

            db.TRDocument.Add(newDocument);
            // Saving here makes the generated TRDocumentID available to the document item built
            // below.
            db.SaveChanges();

            var i = 0;
            // After AsEnumerable, the year filter and the ordering run in memory over all
            // TRDocumentItem rows. The last item in Sequence order gives the highest sequence for
            // the whole year, across every group and item.
            var lc = db.TRDocumentItem.AsEnumerable().Where(x => x.TRYearID == trYearID).OrderBy(x => x.Sequence).LastOrDefault();

            if (lc != null)
            {
                i = lc.Sequence;
            }

            // Sequence is the year's highest value plus one. For example, a last Sequence of 4
            // gives 5, and a year with no items gives 1 because i starts at 0.
            var newDocumentItem = new TRDocumentItem
            {
                TRYearID = trYearID,
                CalculationTypeID = calcType.CalculationTypeID,
                TRDocumentID = newDocument.TRDocumentID,
                CalculationGroupID = calculationGroupID,
                CalculationItemID = calculationItemID,
                Sequence = ++i,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now

            };

            db.TRDocumentItem.Add(newDocumentItem);
            // A second save stores the item, so a failure here leaves the document already saved
            // without its item.
            db.SaveChanges();
        }

        //TRReviewComment
        public static void CreateTRReviewCommentAndItem(LockInfo lockInfo, IRenveFenDbContext db, int trYearID, string comment, int calculationGroupID, long? calculationItemID)
        {
            // A review comment is only created when a default calculation type exists, and
            // otherwise the comment text is dropped.
            var calcType = db.CalculationType.Where(x => x.IsDefaultOption).FirstOrDefault();

            if (calcType == null)
            {
                return;
            }

            // The parent row ties the comment to the year, calculation group and optional item,
            // and it starts open. The text itself goes on the child item.
            var newReviewComment = new TRReviewComment()
            {
                TRYearID = trYearID,
                CalculationTypeID = calcType.CalculationTypeID,
                CalculationGroupID = calculationGroupID,
                CalculationItemID = calculationItemID,
                IsClosed = false,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            };

            db.TRReviewComment.Add(newReviewComment);
            // The save assigns TRReviewCommentID, which the sequence query and the child item both
            // need.
            db.SaveChanges();

            var i = 0;
            // Only items under this comment are counted, so numbering restarts for each comment.
            // With no items, i stays 0 and the first item gets Sequence 1; a last Sequence of 3
            // would give 4.
            var lc = db.TRReviewCommentItem.AsEnumerable().Where(x => x.TRReviewCommentID == newReviewComment.TRReviewCommentID).OrderBy(x => x.Sequence).LastOrDefault();

            if (lc != null)
            {
                i = lc.Sequence;
            }

            var newReviewCommentItem = new TRReviewCommentItem()
            {
                TRReviewCommentID = newReviewComment.TRReviewCommentID,
                Sequence = ++i,
                Comment = comment,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            };

            db.TRReviewCommentItem.Add(newReviewCommentItem);
            // This save is separate from the parent's, so the parent comment can exist without an
            // item if this save fails.
            db.SaveChanges();
        }
        public static void EditTRReviewCommentItem(LockInfo lockInfo, IRenveFenDbContext db, string comment, int trYearID, int calculationGroupID, int? calculationItemID)
        {
            // Every item row is joined to its comment and filtered to the year, group and item.
            // The newest comment (highest ID) wins, then its highest-sequence item. For example,
            // with comments 7 and 9, where 9 has items with sequences 1 and 2, the item with
            // sequence 2 under comment 9 is edited.
            var tr = db.TRReviewComment.Join(db.TRReviewCommentItem,
                trrc => trrc.TRReviewCommentID,
                trrci => trrci.TRReviewCommentID,
                (trrc, trrci) => new { trrc, trrci }).Where(y => y.trrc.TRYearID == trYearID
                    && y.trrc.CalculationGroupID == calculationGroupID
                    && y.trrc.CalculationItemID == calculationItemID)
                .OrderByDescending(y => y.trrc.TRReviewCommentID).ThenByDescending(y => y.trrci.Sequence).FirstOrDefault();

            // When no comment matches, nothing is created or changed.
            if (tr != null)
            {
                // Only the entity in the context is changed here, and it reaches the database only
                // when the caller saves the context.
                tr.trrci.Comment = comment;
                tr.trrci.ModifiedByUserID = lockInfo.UserID;
                tr.trrci.DateModified = DateTime.Now;
            }

        }

        public static void CreateJN_01_BalanceJournal(LockInfo lockInfo, IRenveFenDbContext db, TRYear trYear, TRDTCItem trDTItem, CalculationGroup calcGroup, CalculationItem calcItem, decimal newDRValue, decimal newYTDDRValue, bool newItem, int decimalPlaces)
        {
            // A journal belongs to one calculation item because its code ends with "-" and the
            // item ID. The lookup also filters on the journal number, so only the JN_01 journal
            // for this item can match.
            var cj_JN_01 = (from x in db.CompanyJournal
                            where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                            && x.CompanyID == trYear.CompanyID
                            && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                            && x.Code.Contains("_01")
                            select x).FirstOrDefault();

            // When no matching journal exists, a new one is built for this company with fixed
            // debit text.
            if (cj_JN_01 == null)
            {
                cj_JN_01 = new CompanyJournal();
                cj_JN_01.CompanyID = trYear.CompanyID;
                cj_JN_01.CreatedByUserID = lockInfo.UserID;
                cj_JN_01.DateCreated = DateTime.Now;
                cj_JN_01.ModifiedByUserID = cj_JN_01.CreatedByUserID;
                cj_JN_01.DateModified = cj_JN_01.DateCreated;
                cj_JN_01.Description = "Deferred tax on balance sheet";
                cj_JN_01.DRDisplayText = "Deferred tax balance sheet";
                // The credit text comes from the item's default journal, and it falls back to a
                // fixed income-statement label when that is null or empty.
                cj_JN_01.CRDisplayText = trDTItem.DefaultJournal;
                if (String.IsNullOrEmpty(cj_JN_01.CRDisplayText))
                {
                    cj_JN_01.CRDisplayText = "Deferred tax income statement";
                }
                // Later runs find this journal through the lookup above only if the generated code
                // starts with DTLHISTORYPREFIX, ends with "-" and the item ID, and contains "_01".
                cj_JN_01.Code = CalculationLogic.CreateDTCJournalCode("JN_01", calcGroup.GroupCode, calcItem.CalculationItemID);

                db.CompanyJournal.Add(cj_JN_01);
            }
            else
            {
                // The found journal is replaced by the instance that
                // DatabaseSelector.TrackCompanyJournal returns for its ID. The edit then goes
                // through LogLogic.LogChange with the transaction ID, the user and an action that
                // sets the fields.
                cj_JN_01 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_01.CompanyJournalID);

                LogLogic.LogChange(db.TransactionID, cj_JN_01.CompanyJournalID, lockInfo.UserID, cj_JN_01, (x) =>
                {
                    // On this update path the item's DefaultJournal is written as it is, without
                    // the fallback text used on creation.
                    x.CRDisplayText = trDTItem.DefaultJournal;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }

            // A journal item is identified by year, journal and calculation item, so each item has
            // its own row under the shared journal.
            var jd_JN_01 = (from x in db.TRJournalItem
                            where x.TRYearID == trYear.TRYearID && x.CompanyJournalID == cj_JN_01.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                            select x).FirstOrDefault();

            if (jd_JN_01 == null)
            {
                jd_JN_01 = new TRJournalItem();
            }

            jd_JN_01.CompanyJournalID = cj_JN_01.CompanyJournalID;
            jd_JN_01.CalculationItemID = trDTItem.CalculationItemID;
            // The current values and the year-to-date values are each rounded and mirrored into DR
            // and CR. For example, a newDRValue of 50.005 at 2 places gives 50.00 on both sides,
            // because of half-to-even rounding.
            jd_JN_01.DRValue = Math.Round(newDRValue, decimalPlaces);
            jd_JN_01.CRValue = Math.Round(newDRValue, decimalPlaces);
            jd_JN_01.YearToDateDRValue = Math.Round(newYTDDRValue, decimalPlaces);
            jd_JN_01.YearToDateCRValue = Math.Round(newYTDDRValue, decimalPlaces);
            jd_JN_01.TRYearID = trDTItem.TRYearID;
            jd_JN_01.ModifiedByUserID = lockInfo.UserID;
            jd_JN_01.DateModified = DateTime.Now;

            // Whether the item is added to the context depends on the caller's newItem argument,
            // not on whether the lookup found a row.
            if (newItem)
            {
                jd_JN_01.CreatedByUserID = lockInfo.UserID;
                jd_JN_01.DateCreated = jd_JN_01.DateModified;

                db.TRJournalItem.Add(jd_JN_01);
            }

        }

        //JN_02, JN_05
        public static void CreateJN_02_05_StandingJournals(LockInfo lockInfo, IRenveFenDbContext db, TRYear trYear, TRYear pTRYear, TRDTCItem trDTItem, CalculationGroup calcGroup, CalculationItem calcItem, decimal? ctdAmount, decimal? prAmount, int decimalPlaces)
        {

            // When ctdAmount is null, neither the JN_02 journal nor the JN_05 journal is touched.
            if (ctdAmount.HasValue)
            {

                // This lookup filters on the journal number, so it returns only the JN_02
                // journal for the same item.
                var cj_JN_02 = (from x in db.CompanyJournal
                                where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                && x.CompanyID == trYear.CompanyID
                                && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                && x.Code.Contains("_02")
                                select x).FirstOrDefault();

                Dictionary<string, bool> firstItem = new Dictionary<string, bool>();
                firstItem.Add("JN_02", false);
                firstItem.Add("JN_05", false);

                // Creation follows the JN_01 pattern but with the standing-journal description and
                // a "JN_02" code.
                if (cj_JN_02 == null)
                {
                    firstItem["JN_02"] = true;

                    cj_JN_02 = new CompanyJournal();
                    cj_JN_02.CompanyID = trYear.CompanyID;
                    cj_JN_02.CreatedByUserID = lockInfo.UserID;
                    cj_JN_02.DateCreated = DateTime.Now;
                    cj_JN_02.ModifiedByUserID = cj_JN_02.CreatedByUserID;
                    cj_JN_02.DateModified = cj_JN_02.DateCreated;
                    cj_JN_02.Description = "Deferred tax - standing journal";
                    cj_JN_02.DRDisplayText = "Deferred tax balance sheet";
                    cj_JN_02.CRDisplayText = trDTItem.DefaultJournal;
                    if (String.IsNullOrEmpty(cj_JN_02.CRDisplayText))
                    {
                        cj_JN_02.CRDisplayText = "Deferred tax income statement";
                    }
                    cj_JN_02.Code = CalculationLogic.CreateDTCJournalCode("JN_02", calcGroup.GroupCode, calcItem.CalculationItemID);

                    db.CompanyJournal.Add(cj_JN_02);
                }
                else
                {
                    // As in JN_01, an existing journal's credit text is overwritten with
                    // DefaultJournal through the change log, without a fallback.
                    cj_JN_02 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_02.CompanyJournalID);

                    LogLogic.LogChange(db.TransactionID, cj_JN_02.CompanyJournalID, lockInfo.UserID, cj_JN_02, (x) =>
                    {
                        x.CRDisplayText = trDTItem.DefaultJournal;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }




                // Here the item is looked up by trYear's ID but stamped with trDTItem's year ID,
                // so the two are expected to match.
                var jd_JN_02 = (from x in db.TRJournalItem
                                where x.TRYearID == trYear.TRYearID && x.CompanyJournalID == cj_JN_02.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                select x).FirstOrDefault();

                var newItem02 = false;
                if (jd_JN_02 == null)
                {
                    jd_JN_02 = new TRJournalItem();
                    newItem02 = true;
                }

                jd_JN_02.CompanyJournalID = cj_JN_02.CompanyJournalID;
                jd_JN_02.CalculationItemID = trDTItem.CalculationItemID;
                // The value is set to the negated current amount, so a re-run gives the same
                // result. For example, a ctdAmount of 200 gives -200 on every run.
                jd_JN_02.DRValue = -Math.Round((ctdAmount ?? 0), decimalPlaces);
                jd_JN_02.CRValue = -Math.Round((ctdAmount ?? 0), decimalPlaces);
                // The year-to-date side of JN_02 is always zeroed, so only the current-period
                // values carry the amount.
                jd_JN_02.YearToDateDRValue = 0;
                jd_JN_02.YearToDateCRValue = 0;
                jd_JN_02.TRYearID = trDTItem.TRYearID;
                jd_JN_02.ModifiedByUserID = lockInfo.UserID;
                jd_JN_02.DateModified = DateTime.Now;

                if (newItem02)
                {
                    jd_JN_02.CreatedByUserID = lockInfo.UserID;
                    jd_JN_02.DateCreated = jd_JN_02.DateModified;

                    db.TRJournalItem.Add(jd_JN_02);
                }


                // JN_05 is written when there is no prior year, or when prAmount has a value that
                // is not zero. For example, with a prior year present, a prAmount of 0 or null
                // skips it, and a prAmount of -15 runs it.
                if (pTRYear == null || (prAmount.HasValue && !((prAmount ?? 0) <= 0 && (prAmount ?? 0) >= 0)))
                {
                    //Exted Deferred JN_05 journal
                    var cj_JN_05 = (from x in db.CompanyJournal
                                    where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                    && x.CompanyID == trYear.CompanyID
                                    && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                    && x.Code.Contains("_05")
                                    select x).FirstOrDefault();

                    if (cj_JN_05 == null)
                    {
                        firstItem["JN_05"] = true;

                        cj_JN_05 = new CompanyJournal();
                        cj_JN_05.CompanyID = trYear.CompanyID;
                        cj_JN_05.CreatedByUserID = lockInfo.UserID;
                        cj_JN_05.DateCreated = DateTime.Now;
                        cj_JN_05.ModifiedByUserID = cj_JN_05.CreatedByUserID;
                        cj_JN_05.DateModified = cj_JN_05.DateCreated;
                        cj_JN_05.Description = "Extend prior year balance sheet deferred tax balance";
                        cj_JN_05.DRDisplayText = "Deferred tax balance sheet";
                        cj_JN_05.CRDisplayText = trDTItem.DefaultJournal;
                        if (String.IsNullOrEmpty(cj_JN_05.CRDisplayText))
                        {
                            cj_JN_05.CRDisplayText = "Deferred tax income statement";
                        }
                        cj_JN_05.Code = CalculationLogic.CreateDTCJournalCode("JN_05", calcGroup.GroupCode, calcItem.CalculationItemID);

                        db.CompanyJournal.Add(cj_JN_05);

                    }
                    else
                    {
                        cj_JN_05 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_05.CompanyJournalID);

                        LogLogic.LogChange(db.TransactionID, cj_JN_05.CompanyJournalID, lockInfo.UserID, cj_JN_05, (x) =>
                        {
                            x.CRDisplayText = trDTItem.DefaultJournal;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }


                    // This item lookup uses trDTItem.TRYearID, while the JN_02 lookup uses
                    // trYear.TRYearID.
                    var jd_JN_05 = (from x in db.TRJournalItem
                                    where x.TRYearID == trDTItem.TRYearID && x.CompanyJournalID == cj_JN_05.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                    select x).FirstOrDefault();

                    var newItem05 = false;
                    if (jd_JN_05 == null)
                    {
                        jd_JN_05 = new TRJournalItem();
                        newItem05 = true;
                    }

                    jd_JN_05.CompanyJournalID = cj_JN_05.CompanyJournalID;
                    jd_JN_05.CalculationItemID = trDTItem.CalculationItemID;
                    // JN_05 takes the positive current amount on both current and year-to-date. A
                    // ctdAmount of 200 gives JN_02 -200 current with year-to-date 0, and JN_05 200
                    // current with year-to-date 200.
                    jd_JN_05.DRValue = Math.Round((ctdAmount ?? 0), decimalPlaces);
                    jd_JN_05.CRValue = Math.Round((ctdAmount ?? 0), decimalPlaces);
                    jd_JN_05.YearToDateDRValue = Math.Round((ctdAmount ?? 0), decimalPlaces);
                    jd_JN_05.YearToDateCRValue = Math.Round((ctdAmount ?? 0), decimalPlaces);
                    jd_JN_05.TRYearID = trDTItem.TRYearID;
                    jd_JN_05.ModifiedByUserID = lockInfo.UserID;
                    jd_JN_05.DateModified = DateTime.Now;

                    if (newItem05)
                    {
                        jd_JN_05.CreatedByUserID = lockInfo.UserID;
                        jd_JN_05.DateCreated = jd_JN_05.DateModified;

                        db.TRJournalItem.Add(jd_JN_05);
                    }
                }
            }
        }

        //JN_04
        public static void CreateJN_04_ChangeInTaxRate(LockInfo lockInfo, IRenveFenDbContext db, TRYear trYear, TRDTCItem trDTItem, CalculationGroup calcGroup, CalculationItem calcItem, TRDTCHistory historyItem, int decimalPlaces)
        {

            // Any exception in this method is caught below and shown to the user, so the caller
            // continues as if the method had succeeded.
            try
            {

                // A JN_04 entry is written only when balance A moved during the year. For example,
                // an opening of 500 and a closing of 420 gives a difference of 80; equal balances
                // skip the whole method.
                if (historyItem.Opening_Balance_A - historyItem.Closing_Balance_A != 0)
                {
                    // Because of the EndsWith on "-" and the item ID, this lookup cannot match the
                    // "-ACY" variant created further down.
                    var cj_JN_04 = (from x in db.CompanyJournal
                                    where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                    && x.CompanyID == trYear.CompanyID
                                    && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                    && x.Code.Contains("_04")
                                    select x).FirstOrDefault();

                    if (cj_JN_04 == null)
                    {

                        cj_JN_04 = new CompanyJournal();
                        cj_JN_04.CompanyID = trYear.CompanyID;
                        cj_JN_04.CreatedByUserID = lockInfo.UserID;
                        cj_JN_04.DateCreated = DateTime.Now;
                        cj_JN_04.ModifiedByUserID = cj_JN_04.CreatedByUserID;
                        cj_JN_04.DateModified = cj_JN_04.DateCreated;
                        cj_JN_04.Description = "Change in tax rate - During current year";
                        cj_JN_04.DRDisplayText = "Deferred tax balance sheet";
                        // The credit text comes from the history row's Journal, with the fixed
                        // income-statement label as fallback.
                        cj_JN_04.CRDisplayText = historyItem.Journal;
                        if (String.IsNullOrEmpty(cj_JN_04.CRDisplayText))
                        {
                            cj_JN_04.CRDisplayText = "Deferred tax income statement";
                        }
                        cj_JN_04.Code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID);

                        db.CompanyJournal.Add(cj_JN_04);
                        // Saving right away gives the new journal its CompanyJournalID before the
                        // journal item below copies it. It also commits anything else pending in
                        // the context.
                        db.SaveChanges();
                    }
                    else
                    {
                        cj_JN_04 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_04.CompanyJournalID);

                        LogLogic.LogChange(db.TransactionID, cj_JN_04.CompanyJournalID, lockInfo.UserID, cj_JN_04, (x) =>
                        {
                            x.CRDisplayText = historyItem.Journal;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    bool newJournalItem = false;
                    var jd_JN_04 = (from x in db.TRJournalItem
                                    where x.TRYearID == trDTItem.TRYearID && x.CompanyJournalID == cj_JN_04.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                    select x).FirstOrDefault();

                    if (jd_JN_04 == null)
                    {
                        jd_JN_04 = new TRJournalItem();
                        newJournalItem = true;
                    }


                    jd_JN_04.CompanyJournalID = cj_JN_04.CompanyJournalID;
                    jd_JN_04.CalculationItemID = trDTItem.CalculationItemID;
                    // The rounded difference Opening_Balance_A minus Closing_Balance_A goes into
                    // all four value fields, so 500 and 420 store 80 everywhere.
                    jd_JN_04.DRValue = Math.Round(historyItem.Opening_Balance_A - historyItem.Closing_Balance_A, decimalPlaces);
                    jd_JN_04.CRValue = Math.Round(historyItem.Opening_Balance_A - historyItem.Closing_Balance_A, decimalPlaces);
                    jd_JN_04.YearToDateDRValue = Math.Round(historyItem.Opening_Balance_A - historyItem.Closing_Balance_A, decimalPlaces);
                    jd_JN_04.YearToDateCRValue = Math.Round(historyItem.Opening_Balance_A - historyItem.Closing_Balance_A, decimalPlaces);
                    jd_JN_04.TRYearID = trDTItem.TRYearID;
                    jd_JN_04.ModifiedByUserID = lockInfo.UserID;
                    jd_JN_04.DateModified = DateTime.Now;

                    if (newJournalItem == true)
                    {
                        jd_JN_04.CreatedByUserID = lockInfo.UserID;
                        jd_JN_04.DateCreated = jd_JN_04.DateModified;

                        db.TRJournalItem.Add(jd_JN_04);
                    }




                    // The after-current-year journal is written only for a positive gap between
                    // closing balances A and B. For example, 420 and 400 gives 20, while 400 and
                    // 420, or equal balances, write nothing.
                    if (historyItem.Closing_Balance_A - historyItem.Closing_Balance_B > 0)
                    {
                        // This lookup needs the code to end with the item ID followed by "-ACY",
                        // which keeps this journal apart from the plain JN_04 journal of the same
                        // item.
                        var cj_JN_04a = (from x in db.CompanyJournal
                                         where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                         && x.CompanyID == trYear.CompanyID
                                         && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString() + "-ACY")
                                         && x.Code.Contains("_04")
                                         select x).FirstOrDefault();

                        if (cj_JN_04a == null)
                        {

                            cj_JN_04a = new CompanyJournal();
                            cj_JN_04a.CompanyID = trYear.CompanyID;
                            cj_JN_04a.CreatedByUserID = lockInfo.UserID;
                            cj_JN_04a.DateCreated = DateTime.Now;
                            cj_JN_04a.ModifiedByUserID = cj_JN_04a.CreatedByUserID;
                            cj_JN_04a.DateModified = cj_JN_04a.DateCreated;
                            cj_JN_04a.Description = "Change in tax rate - After current year";
                            cj_JN_04a.DRDisplayText = "Deferred tax balance sheet";
                            cj_JN_04a.CRDisplayText = historyItem.Journal;
                            if (String.IsNullOrEmpty(cj_JN_04a.CRDisplayText))
                            {
                                cj_JN_04a.CRDisplayText = "Deferred tax income statement";
                            }
                            cj_JN_04a.Code = CalculationLogic.CreateDTCJournalCode("JN_04", calcGroup.GroupCode, calcItem.CalculationItemID);
                            // The suffix is appended after the standard JN_04 code is built, so
                            // both journals share the base code and differ only by "-ACY".
                            cj_JN_04a.Code = cj_JN_04a.Code + "-ACY";

                            db.CompanyJournal.Add(cj_JN_04a);
                            db.SaveChanges();
                        }
                        else
                        {
                            cj_JN_04a = DatabaseSelector.TrackCompanyJournal(db, cj_JN_04a.CompanyJournalID);

                            LogLogic.LogChange(db.TransactionID, cj_JN_04a.CompanyJournalID, lockInfo.UserID, cj_JN_04a, (x) =>
                            {
                                x.CRDisplayText = historyItem.Journal;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                        var jd_JN_04a = (from x in db.TRJournalItem
                                         where x.TRYearID == trDTItem.TRYearID && x.CompanyJournalID == cj_JN_04a.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                         select x).FirstOrDefault();

                        if (jd_JN_04a == null)
                        {
                            jd_JN_04a = new TRJournalItem();
                            newJournalItem = true;
                        }


                        jd_JN_04a.CompanyJournalID = cj_JN_04a.CompanyJournalID;
                        jd_JN_04a.CalculationItemID = trDTItem.CalculationItemID;
                        // All four fields take the rounded gap between the two closing balances,
                        // for example 20 when 420 and 400 are passed.
                        jd_JN_04a.DRValue = Math.Round(historyItem.Closing_Balance_A - historyItem.Closing_Balance_B, decimalPlaces);
                        jd_JN_04a.CRValue = Math.Round(historyItem.Closing_Balance_A - historyItem.Closing_Balance_B, decimalPlaces);
                        jd_JN_04a.YearToDateDRValue = Math.Round(historyItem.Closing_Balance_A - historyItem.Closing_Balance_B, decimalPlaces);
                        jd_JN_04a.YearToDateCRValue = Math.Round(historyItem.Closing_Balance_A - historyItem.Closing_Balance_B, decimalPlaces);
                        jd_JN_04a.TRYearID = trDTItem.TRYearID;
                        jd_JN_04a.ModifiedByUserID = lockInfo.UserID;
                        jd_JN_04a.DateModified = DateTime.Now;

                        if (newJournalItem == true)
                        {
                            jd_JN_04a.CreatedByUserID = lockInfo.UserID;
                            jd_JN_04a.DateCreated = jd_JN_04a.DateModified;

                            db.TRJournalItem.Add(jd_JN_04a);
                        }
                    }

                }//End is there change to journal



            }
            catch (Exception ex)
            {
                // The report holds the exception type, message, Data entry count, inner exception
                // message (if any) and stack trace, one per line.
                var sw = new System.IO.StringWriter();
                sw.WriteLine(ex.GetType().Name);
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.Data.Count);
                sw.WriteLine(ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                sw.WriteLine(ex.StackTrace);
                sw.WriteLine();
                string errorDetail = sw.GetStringBuilder().ToString();
                // The exception is not rethrown. Entities already added to or changed in the
                // context stay there and are saved by the next SaveChanges.
                XtraMessageBox.Show(errorDetail);
            }
        }

        //JN_11
        public static void CreateJN_11_ChangeInTaxStatus(LockInfo lockInfo, IRenveFenDbContext db, TRYear trYear, TRDTCItem trDTItem, CalculationGroup calcGroup, CalculationItem calcItem, TRDTCHistory historyItem, int decimalPlaces)
        {
            try
            {

                // JN_11 applies only when balance B changed. For example, an opening of 300 and a
                // closing of 310 gives -10, and equal balances do nothing.
                if (historyItem.Opening_Balance_B - historyItem.Closing_Balance_B != 0)
                {
                    var cj_JN_11 = (from x in db.CompanyJournal
                                    where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                    && x.CompanyID == trYear.CompanyID
                                    && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                    && x.Code.Contains("_11")
                                    select x).FirstOrDefault();

                    if (cj_JN_11 == null)
                    {

                        cj_JN_11 = new CompanyJournal();
                        cj_JN_11.CompanyID = trYear.CompanyID;
                        cj_JN_11.CreatedByUserID = lockInfo.UserID;
                        cj_JN_11.DateCreated = DateTime.Now;
                        cj_JN_11.ModifiedByUserID = cj_JN_11.CreatedByUserID;
                        cj_JN_11.DateModified = cj_JN_11.DateCreated;
                        cj_JN_11.Description = "Change in tax status";
                        cj_JN_11.DRDisplayText = "Deferred tax balance sheet";
                        cj_JN_11.CRDisplayText = historyItem.Journal;
                        if (String.IsNullOrEmpty(cj_JN_11.CRDisplayText))
                        {
                            cj_JN_11.CRDisplayText = "Deferred tax income statement";
                        }
                        cj_JN_11.Code = CalculationLogic.CreateDTCJournalCode("JN_11", calcGroup.GroupCode, calcItem.CalculationItemID);

                        db.CompanyJournal.Add(cj_JN_11);
                        // As with JN_04, a new journal is saved right away so that its ID exists
                        // before the journal item refers to it.
                        db.SaveChanges();
                    }
                    else
                    {
                        cj_JN_11 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_11.CompanyJournalID);

                        LogLogic.LogChange(db.TransactionID, cj_JN_11.CompanyJournalID, lockInfo.UserID, cj_JN_11, (x) =>
                        {
                            x.CRDisplayText = historyItem.Journal;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                    }

                    var jd_JN_11 = (from x in db.TRJournalItem
                                    where x.TRYearID == trDTItem.TRYearID && x.CompanyJournalID == cj_JN_11.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                    select x).FirstOrDefault();

                    var newJournalItem = false;
                    if (jd_JN_11 == null)
                    {
                        jd_JN_11 = new TRJournalItem();
                        newJournalItem = true;
                    }

                    jd_JN_11.CompanyJournalID = cj_JN_11.CompanyJournalID;
                    jd_JN_11.CalculationItemID = trDTItem.CalculationItemID;
                    // The rounded Opening_Balance_B minus Closing_Balance_B goes into all four
                    // fields, so 300 and 310 store -10 everywhere.
                    jd_JN_11.DRValue = Math.Round(historyItem.Opening_Balance_B - historyItem.Closing_Balance_B, decimalPlaces);
                    jd_JN_11.CRValue = Math.Round(historyItem.Opening_Balance_B - historyItem.Closing_Balance_B, decimalPlaces);
                    jd_JN_11.YearToDateDRValue = Math.Round(historyItem.Opening_Balance_B - historyItem.Closing_Balance_B, decimalPlaces);
                    jd_JN_11.YearToDateCRValue = Math.Round(historyItem.Opening_Balance_B - historyItem.Closing_Balance_B, decimalPlaces);
                    jd_JN_11.TRYearID = trDTItem.TRYearID;
                    jd_JN_11.ModifiedByUserID = lockInfo.UserID;
                    jd_JN_11.DateModified = DateTime.Now;

                    if (newJournalItem)
                    {
                        jd_JN_11.CreatedByUserID = lockInfo.UserID;
                        jd_JN_11.DateCreated = jd_JN_11.DateModified;

                        db.TRJournalItem.Add(jd_JN_11);
                    }
                    // Unlike JN_04, this method saves its journal item itself before returning.
                    db.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                var sw = new System.IO.StringWriter();
                sw.WriteLine(ex.GetType().Name);
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.Data.Count);
                sw.WriteLine(ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                sw.WriteLine(ex.StackTrace);
                sw.WriteLine();
                string errorDetail = sw.GetStringBuilder().ToString();
                XtraMessageBox.Show(errorDetail);
            }
        }

        //JN_12, JN_13, JN_14
        public static void CreateJN_12_13_14_PYA_REV_ICO(LockInfo lockInfo, IRenveFenDbContext db, TRYear trYear, TRDTCItem trDTItem, CalculationGroup calcGroup, CalculationItem calcItem, TRDTCHistory historyItem, Dictionary<string, bool> firstItem, decimal prAmount, int decimalPlaces)
        {
            try
            {
                // The journal number is chosen by operation. PYA maps to JN_13 and REV maps to
                // JN_14, and every other operation, ICO included, stays JN_12.
                var journalOp = "JN_12";

                if (historyItem.Operation == "PYA")
                {
                    journalOp = "JN_13";
                }
                if (historyItem.Operation == "REV")
                {
                    journalOp = "JN_14";
                }


                // If the item has a journal whose code contains "_16_FX", the amount is booked in
                // that journal's foreign currency instead of locally.
                var cj_JN_16 = (from x in db.CompanyJournal
                                where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                 && x.CompanyID == trYear.CompanyID
                                 && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                 && x.Code.Contains("_16_FX")
                                select x).FirstOrDefault();

                decimal? aecgFCValue = null;

                if (cj_JN_16 != null)
                {
                    // The FX journal's description must hold the currency code after its first
                    // semicolon; for example, "text;EUR" yields "EUR". A description without a
                    // semicolon throws here, and the handler below catches it.
                    var currencyCode = cj_JN_16.Description.Split(';')[1];
                    var aecgCurrency = db.FxCurrency.Where(x => x.Code == currencyCode).FirstOrDefault();

                    // prAmount is converted into the FX journal's currency and rounded. A non-null
                    // value here selects the foreign-currency branch below.
                    aecgFCValue = Math.Round(ConvertToForeignCurrencyValue(lockInfo, db, decimalPlaces, aecgCurrency, prAmount), decimalPlaces);
                }


                CompanyJournal cj_JN_12 = null;

                if (aecgFCValue == null)
                {

                    cj_JN_12 = (from x in db.CompanyJournal
                                where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                && x.CompanyID == trYear.CompanyID
                                && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                && x.Code.Contains("_" + journalOp.Substring(journalOp.Length - 2))
                                select x).FirstOrDefault();

                    if (cj_JN_12 == null)
                    {
                        cj_JN_12 = new CompanyJournal();
                        cj_JN_12.CompanyID = trYear.CompanyID;
                        cj_JN_12.CreatedByUserID = lockInfo.UserID;
                        cj_JN_12.DateCreated = DateTime.Now;
                        cj_JN_12.ModifiedByUserID = cj_JN_12.CreatedByUserID;
                        cj_JN_12.DateModified = cj_JN_12.DateCreated;

                        // The description is set only for PYA, REV and ICO, so any other operation
                        // leaves a new journal without a description.
                        if (historyItem.Operation == "PYA")
                        {
                            cj_JN_12.Description = "Prior year adjustment";
                        }
                        else if (historyItem.Operation == "REV")
                        {
                            cj_JN_12.Description = "Revaluation";
                        }
                        else if (historyItem.Operation == "ICO")
                        {
                            cj_JN_12.Description = "Intercompany transfer of deferred tax";
                        }

                        cj_JN_12.DRDisplayText = "Deferred tax balance sheet";
                        cj_JN_12.CRDisplayText = historyItem.Journal;
                        if (String.IsNullOrEmpty(cj_JN_12.CRDisplayText))
                        {
                            // When the history row gives no journal text, ICO entries credit
                            // "Intercompany" and all other operations credit the income-statement
                            // label.
                            if (historyItem.Operation == "ICO")
                            {
                                cj_JN_12.CRDisplayText = "Intercompany";
                            }
                            else
                            {
                                cj_JN_12.CRDisplayText = "Deferred tax income statement";
                            }
                        }
                        cj_JN_12.Code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID);

                        db.CompanyJournal.Add(cj_JN_12);
                        db.SaveChanges();
                    }
                    else
                    {
                        // Unlike the JN_01 to JN_11 methods, an existing journal is not passed
                        // through LogChange, so its description and display texts are left
                        // unchanged.
                        cj_JN_12 = DatabaseSelector.TrackCompanyJournal(db, cj_JN_12.CompanyJournalID);
                    }

                    var jd_JN_12 = (from x in db.TRJournalItem
                                    where x.TRYearID == trYear.TRYearID && x.CompanyJournalID == cj_JN_12.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID
                                    select x).FirstOrDefault();

                    var newJItem = false;
                    if (jd_JN_12 == null)
                    {
                        jd_JN_12 = new TRJournalItem();
                        newJItem = true;
                    }

                    jd_JN_12.CompanyJournalID = cj_JN_12.CompanyJournalID;
                    jd_JN_12.CalculationItemID = trDTItem.CalculationItemID;

                    // The dictionary key is the operation code, and a missing key throws and is
                    // caught below. When the flag is true the amount replaces the value; otherwise
                    // it is added. For example, 30 with true gives 30, and a later 20 with false
                    // gives 50.
                    if (firstItem[historyItem.Operation])
                    {
                        jd_JN_12.DRValue = Math.Round(prAmount, decimalPlaces);
                        jd_JN_12.CRValue = Math.Round(prAmount, decimalPlaces);
                    }
                    else
                    {
                        jd_JN_12.DRValue += Math.Round(prAmount, decimalPlaces);
                        jd_JN_12.CRValue += Math.Round(prAmount, decimalPlaces);
                    }

                    // Year-to-date is copied from the current values after the replace or add, so
                    // both always match in this branch.
                    jd_JN_12.YearToDateDRValue = Math.Round(jd_JN_12.DRValue, decimalPlaces);
                    jd_JN_12.YearToDateCRValue = Math.Round(jd_JN_12.CRValue, decimalPlaces);
                    jd_JN_12.TRYearID = trDTItem.TRYearID;
                    jd_JN_12.ModifiedByUserID = lockInfo.UserID;
                    jd_JN_12.DateModified = DateTime.Now;

                    if (newJItem == true)
                    {
                        jd_JN_12.CreatedByUserID = lockInfo.UserID;
                        jd_JN_12.DateCreated = jd_JN_12.DateModified;

                        db.TRJournalItem.Add(jd_JN_12);
                    }
                }
                else
                {
                    // The FX branch finds or creates its journal with the same code pattern as the
                    // local branch, but takes its texts from the JN_16 journal.
                    var cj_JN_FX = (from x in db.CompanyJournal
                                    where x.Code.StartsWith(ProcDefQueries.DTLHISTORYPREFIX)
                                    && x.CompanyID == trYear.CompanyID
                                    && x.Code.EndsWith("-" + calcItem.CalculationItemID.ToString())
                                    && x.Code.Contains("_" + journalOp.Substring(journalOp.Length - 2))
                                    select x).FirstOrDefault();

                    if (cj_JN_FX == null)
                    {
                        cj_JN_FX = new CompanyJournal();
                        cj_JN_FX.CompanyID = trYear.CompanyID;
                        cj_JN_FX.CreatedByUserID = lockInfo.UserID;
                        cj_JN_FX.DateCreated = DateTime.Now;
                        cj_JN_FX.ModifiedByUserID = cj_JN_FX.CreatedByUserID;
                        cj_JN_FX.DateModified = cj_JN_FX.DateCreated;
                        // The new journal copies the FX journal's description, so the
                        // semicolon-separated currency code carries over to it too.
                        cj_JN_FX.Description = cj_JN_16.Description;
                        cj_JN_FX.DRDisplayText = cj_JN_16.DRDisplayText;
                        cj_JN_FX.CRDisplayText = cj_JN_16.CRDisplayText;
                        cj_JN_FX.Code = CalculationLogic.CreateDTCJournalCode(journalOp, calcGroup.GroupCode, calcItem.CalculationItemID);

                        db.CompanyJournal.Add(cj_JN_FX);
                        db.SaveChanges();
                    }
                    else
                    {
                        cj_JN_FX = DatabaseSelector.TrackCompanyJournal(db, cj_JN_FX.CompanyJournalID);
                    }

                    // Only journal items flagged IsForeignCurrency are matched here, so a local
                    // item under the same journal is not picked up.
                    var jd_JN_16 = (from x in db.TRJournalItem
                                    where x.TRYearID == trYear.TRYearID && x.CompanyJournalID == cj_JN_FX.CompanyJournalID && x.CalculationItemID == trDTItem.CalculationItemID && x.IsForeignCurrency == true
                                    select x).FirstOrDefault();

                    var newJItem = false;
                    if (jd_JN_16 == null)
                    {
                        jd_JN_16 = new TRJournalItem();
                        newJItem = true;
                    }

                    jd_JN_16.CompanyJournalID = cj_JN_FX.CompanyJournalID;
                    jd_JN_16.CalculationItemID = trDTItem.CalculationItemID;
                    jd_JN_16.IsForeignCurrency = true;

                    // This branch reads the "FPYA" flag for every operation, not the key for the
                    // history row's operation.
                    if (firstItem["FPYA"])
                    {
                        // The FX fields are filled with the converted aecgFCValue computed above.
                        jd_JN_16.FCDRValue = aecgFCValue.Value;
                        jd_JN_16.FCCRValue = aecgFCValue.Value;
                    }
                    else
                    {
                        // When not the first, the converted amount is added to the stored foreign
                        // values. For example, 12.50 already stored plus 7.25 gives 19.75.
                        jd_JN_16.FCDRValue += aecgFCValue.Value;
                        jd_JN_16.FCCRValue += aecgFCValue.Value;
                    }

                    // Only the foreign-currency fields are set in this branch, and the local DR
                    // and CR fields of the item are left as they are.
                    jd_JN_16.FCYearToDateDRValue = Math.Round(jd_JN_16.FCDRValue, decimalPlaces);
                    jd_JN_16.FCYearToDateCRValue = Math.Round(jd_JN_16.FCCRValue, decimalPlaces);
                    jd_JN_16.TRYearID = trDTItem.TRYearID;
                    jd_JN_16.ModifiedByUserID = lockInfo.UserID;
                    jd_JN_16.DateModified = DateTime.Now;

                    if (newJItem == true)
                    {
                        jd_JN_16.CreatedByUserID = lockInfo.UserID;
                        jd_JN_16.DateCreated = jd_JN_16.DateModified;

                        db.TRJournalItem.Add(jd_JN_16);
                    }
                }

            }
            catch (Exception ex)
            {
                // The handler has the same behavior as in the JN_04 method: details are shown in a
                // message box and the exception is not rethrown.
                var sw = new System.IO.StringWriter();
                sw.WriteLine(ex.GetType().Name);
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.Data.Count);
                sw.WriteLine(ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                sw.WriteLine(ex.StackTrace);
                sw.WriteLine();
                string errorDetail = sw.GetStringBuilder().ToString();
                XtraMessageBox.Show(errorDetail);
            }
        }
    }
}
