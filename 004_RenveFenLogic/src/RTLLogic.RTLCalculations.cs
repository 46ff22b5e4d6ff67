/*
 * Maintains tax calculation records through the database context and records changes through
 * LogLogic.LogChange, using the context's transaction ID and the user from LockInfo.
 * RTLCalculations rolls the debit, credit and year-to-date totals of four source journal groups
 * into four summary journal items, creating any that are missing. The GenerateTemplate overloads
 * save a template copy of a calculation group or item and move the related RTL items, tax journal
 * items and review comments onto it. The group overloads call the item overload for each item and
 * the child-group overload for each direct child group. The remaining methods rename items and
 * groups from pasted grid cells, move a group's contents into a fresh copy, zero the Value of
 * RTLOBItem records and align a tax year's end with the next year's start. Methods that create
 * records call SaveChanges before anything is pointed at the new records, so the new database keys
 * exist first.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class RTLLogic
    {

        /// <summary>
        /// Each of the four blocks below follows the same pattern. It takes the first item of
        /// journal.journalItems in the target group, or a new unsaved item with ID -1 when there is
        /// none. It then sets that item's four amounts to the sums over a source group, rounded to
        /// journal.decimalPlaces. The pairs are JN_3 into JN_25, JN_4 into JN_24, JN_6 into JN_26
        /// and JN_7 into JN_27. Only the first matching target item is updated; any further items
        /// of that group keep their values.
        /// </summary>
        public static void RTLCalculations(IRenveFenDbContext db, int taxPeriodID, int? revisionNumber, LockInfo lockInfo, RTLJournal journal)
        {
            // Tells the LogChange lambda whether to fill creation fields and add the item to the
            // context. It is set to false again before each later block because all four lambdas
            // read this one variable.
            bool newJournal = false;
            decimal newDRValue;
            decimal newCRValue;
            decimal newYTDDRValue;
            decimal newYTDCRValue;

            // Looked up once up front. A journal's CompanyJournalID is read only when its target
            // item has to be created.
            CompanyJournal JN_25_Group = RenveFen.Data.JournalLogic.GetJournalForValue(CompanyJournalValue.JN_25_Group);
            CompanyJournal JN_24_Group = RenveFen.Data.JournalLogic.GetJournalForValue(CompanyJournalValue.JN_24_Group);
            CompanyJournal JN_26_Group = RenveFen.Data.JournalLogic.GetJournalForValue(CompanyJournalValue.JN_26_Group);
            CompanyJournal JN_27_Group = RenveFen.Data.JournalLogic.GetJournalForValue(CompanyJournalValue.JN_27_Group);

            //JN-25 Group
            var CurJournal = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_25_Group).ToList().FirstOrDefault();
            // No target item yet: a placeholder with TaxJournalItemID -1 is passed to LogChange,
            // and the lambda below attaches it to the context as a new record.
            if (CurJournal == null)
            {
                newJournal = true;
                CurJournal = new TaxJournalItem { TaxJournalItemID = -1 };
            }
            // Sum returns 0 over an empty group, so a missing source group writes zeros into the
            // target. Example: two JN_3 items with DRValue 100.456 and 50.1 give 150.556.
            newDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_3_Group).Sum(i => i.DRValue);
            newCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_3_Group).Sum(i => i.CRValue);
            newYTDDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_3_Group).Sum(i => i.YearToDateDRValue);
            newYTDCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_3_Group).Sum(i => i.YearToDateCRValue);

            // The lambda reads newJournal and the four sums through the closure, so they must hold
            // this block's values when LogChange invokes it.
            LogLogic.LogChange<TaxJournalItem>(
            db.TransactionID, CurJournal.TaxJournalItemID, lockInfo.UserID,
            CurJournal,
            x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                // Only new items get creation audit fields, the company journal and header links,
                // the calculation group and the tax period. An existing item keeps the links it
                // had.
                if (newJournal)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    // Copied from DateModified so a new item's created and modified times are
                    // identical.
                    x.DateCreated = x.DateModified;

                    x.CompanyJournalID = JN_25_Group.CompanyJournalID;
                    x.TaxJournalHeaderID = journal.journalHeader.TaxJournalHeaderID;
                    x.CalculationGroupID = journal.itemCalcGroup.CalculationGroupID;
                    x.TaxPeriodID = taxPeriodID;

                    db.TaxJournalItem.Add(x);
                }

                // Math.Round defaults to banker's rounding: 150.556 at 2 places gives 150.56,
                // while an exact midpoint such as 2.345 gives 2.34. An existing item's amounts are
                // overwritten, not added to.
                x.DRValue = Math.Round(newDRValue, journal.decimalPlaces);
                x.CRValue = Math.Round(newCRValue, journal.decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, journal.decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDCRValue, journal.decimalPlaces);
            });
            
            //Journal 24 # Charitable & Social donations disallowed under Section 24(a)(b)and(c)
            newJournal = false;
            // Same steps as the JN_25 block, now targeting JN_24 with totals from JN_4.
            CurJournal = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_24_Group).ToList().FirstOrDefault();
            if (CurJournal == null)
            {
                newJournal = true;
                CurJournal = new TaxJournalItem { TaxJournalItemID = -1 };
            }
            // Source for JN_24. As above, an empty JN_4 group yields zero in all four amounts.
            newDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_4_Group).Sum(i => i.DRValue);
            newCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_4_Group).Sum(i => i.CRValue);
            newYTDDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_4_Group).Sum(i => i.YearToDateDRValue);
            newYTDCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_4_Group).Sum(i => i.YearToDateCRValue);

            LogLogic.LogChange<TaxJournalItem>(
            db.TransactionID, CurJournal.TaxJournalItemID, lockInfo.UserID,
            CurJournal,
            x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newJournal)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;

                    // JN_24_Group is dereferenced only here, when the JN_24 item is new.
                    x.CompanyJournalID = JN_24_Group.CompanyJournalID;
                    x.TaxJournalHeaderID = journal.journalHeader.TaxJournalHeaderID;
                    x.CalculationGroupID = journal.itemCalcGroup.CalculationGroupID;
                    x.TaxPeriodID = taxPeriodID;

                    db.TaxJournalItem.Add(x);
                }

                x.DRValue = Math.Round(newDRValue, journal.decimalPlaces);
                x.CRValue = Math.Round(newCRValue, journal.decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, journal.decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDCRValue, journal.decimalPlaces);
            });

            //Journal 26 Profit / (Loss) on Disposa9 of Assets in Terms of Section 8(n)
            newJournal = false;
            // Same steps again: JN_26 receives the JN_6 totals.
            CurJournal = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_26_Group).ToList().FirstOrDefault();
            if (CurJournal == null)
            {
                newJournal = true;
                CurJournal = new TaxJournalItem { TaxJournalItemID = -1 };
            }
            newDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_6_Group).Sum(i => i.DRValue);
            newCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_6_Group).Sum(i => i.CRValue);
            newYTDDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_6_Group).Sum(i => i.YearToDateDRValue);
            newYTDCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_6_Group).Sum(i => i.YearToDateCRValue);

            LogLogic.LogChange<TaxJournalItem>(
            db.TransactionID, CurJournal.TaxJournalItemID, lockInfo.UserID,
            CurJournal,
            x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newJournal)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;

                    x.CompanyJournalID = JN_26_Group.CompanyJournalID;
                    x.TaxJournalHeaderID = journal.journalHeader.TaxJournalHeaderID;
                    x.CalculationGroupID = journal.itemCalcGroup.CalculationGroupID;
                    x.TaxPeriodID = taxPeriodID;

                    db.TaxJournalItem.Add(x);
                }

                x.DRValue = Math.Round(newDRValue, journal.decimalPlaces);
                x.CRValue = Math.Round(newCRValue, journal.decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, journal.decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDCRValue, journal.decimalPlaces);
            });

            //Journal 27: Excess of Unutilised Wear and Tear, Initial Allowance or Interest Expenses carried forward
            newJournal = false;
            // Last block: JN_27 receives the JN_7 totals.
            CurJournal = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_27_Group).ToList().FirstOrDefault();
            if (CurJournal == null)
            {
                newJournal = true;
                CurJournal = new TaxJournalItem { TaxJournalItemID = -1 };
            }
            newDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_7_Group).Sum(i => i.DRValue);
            newCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_7_Group).Sum(i => i.CRValue);
            newYTDDRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_7_Group).Sum(i => i.YearToDateDRValue);
            newYTDCRValue = journal.journalItems.Where(i => i.CompanyJournal.Group == CompanyJournalValue.JN_7_Group).Sum(i => i.YearToDateCRValue);

            LogLogic.LogChange<TaxJournalItem>(
            db.TransactionID, CurJournal.TaxJournalItemID, lockInfo.UserID,
            CurJournal,
            x =>
            {
                x.ModifiedByUserID = lockInfo.UserID;
                x.DateModified = DateTime.Now;

                if (newJournal)
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = x.DateModified;

                    x.CompanyJournalID = JN_27_Group.CompanyJournalID;
                    x.TaxJournalHeaderID = journal.journalHeader.TaxJournalHeaderID;
                    x.CalculationGroupID = journal.itemCalcGroup.CalculationGroupID;
                    x.TaxPeriodID = taxPeriodID;

                    db.TaxJournalItem.Add(x);
                }

                x.DRValue = Math.Round(newDRValue, journal.decimalPlaces);
                x.CRValue = Math.Round(newCRValue, journal.decimalPlaces);
                x.YearToDateDRValue = Math.Round(newYTDDRValue, journal.decimalPlaces);
                x.YearToDateCRValue = Math.Round(newYTDCRValue, journal.decimalPlaces);
            });
        }

        /// <summary>
        /// Turns a root calculation group into a template tree. The source is marked ForTemplate =
        /// false and a copy marked ForTemplate = true is saved. Each item then gets a template copy
        /// in the new group, and the group's RTL items, tax journal items and review comments are
        /// moved to it. Each direct child group is copied under it by the four-argument overload.
        /// Items stay in the source group; only their RTL items and comments move.
        /// </summary>
        public static void GenerateTemplate(CalculationGroup so, IRenveFenDbContext db, LockInfo lockInfo)
        {
            // Done before the copy is added. After the next save only the copy is flagged as a
            // template.
            LogLogic.LogChange<CalculationGroup>(
                db.TransactionID, so.CalculationGroupID, lockInfo.UserID,
                DatabaseSelector.TrackCalculationGroup(db, so.CalculationGroupID),
                x =>
                {
                    x.ForTemplate = false;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            // Copies the group's settings and CalculationTemplateID. The copy gets no parent link
            // here, unlike the child overload, which adds its copy to a parent's
            // ICalculationGroup.
            var templateCalcGroup = db.CalculationGroup.Add(new CalculationGroup
            {
                Sequence = so.Sequence,
                GroupCode = so.GroupCode,
                Hidden = so.Hidden,
                DisplayText = so.DisplayText,
                AllowChildren = so.AllowChildren,
                AllowEdit = so.AllowEdit,
                AllowSpecialIncome = so.AllowSpecialIncome,
                AllowDTCMap = so.AllowDTCMap,
                LinkedItems = so.LinkedItems,
                NegativeNumbers = so.NegativeNumbers,
                EnforceSign = so.EnforceSign,
                CalculationTemplateID = so.CalculationTemplateID,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            });
            // The item overload copies this group's CalculationGroupID into each new item, and the
            // loops below assign it to moved records. The key must therefore come from the
            // database first; before the save it is not yet assigned.
            db.SaveChanges(); //Save to populate the id

            // ToList gives a fixed list, so the loop is not enumerating the live collection while
            // the called overload adds records and saves.
            foreach(var ci in so.CalculationItem.ToList())
            {
                // Each item gets its own template copy. That copy is placed in the new group, and
                // the item's RTL items and review comments move to it.
                GenerateTemplate(ci, db, templateCalcGroup, lockInfo);
            }

            // Moves rather than copies: each RTL item attached to the source group is re-pointed
            // to the template group and stamped with the user and time.
            foreach (var ri in so.RTLItem)
            {
                LogLogic.LogChange<RTLItem>(
                db.TransactionID, ri.RTLItemID, lockInfo.UserID,
                DatabaseSelector.TrackRTLItem(db, ri.RTLItemID),
                x => {
                    x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    });
            }

            // Tax journal items of the group are moved the same way.
            foreach(var tj in so.TaxJournalItem)
            {
                LogLogic.LogChange<TaxJournalItem>(
                    db.TransactionID, tj.TaxJournalItemID, lockInfo.UserID,
                    DatabaseSelector.TrackTaxJournalItem(db, tj.TaxJournalItemID),
                    x => {
                        x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }

            // Review comments on the group move as well, each loaded by its Id.
            foreach(var rc in so.CalcReviewComment)
            {
                LogLogic.LogChange<CalcReviewComment>(
                db.TransactionID, rc.Id, lockInfo.UserID,
                DatabaseSelector.TrackCalcReviewComment(db, rc.Id),
                x => {
                    x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
            
            // Clears the template flag on every direct child group before it is copied. Unlike the
            // other updates here, this lambda leaves ModifiedByUserID and DateModified unchanged.
            foreach (var calcGroup in so.ICalculationGroup)
            {
                LogLogic.LogChange<CalculationGroup>(
                    db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID,
                    DatabaseSelector.TrackCalculationGroup(db, calcGroup.CalculationGroupID),
                    x => { x.ForTemplate = false; });
            }

            // A second pass over a fixed copy of the child list. Each call makes a template copy
            // under templateCalcGroup and moves that child's records onto it.
            var calcGroups = so.ICalculationGroup.ToList();
            foreach (var calcGroup in calcGroups)
            {
                GenerateTemplate(calcGroup, db, templateCalcGroup, lockInfo);
            }
        }


        /// <summary>
        /// Copies one child group and moves its items, RTL items, tax journal items and comments
        /// onto the copy, which is placed under calcGroup. Unlike the root overload, this one does
        /// not go into the group's own child groups.
        /// </summary>
        public static void GenerateTemplate(CalculationGroup so, IRenveFenDbContext db, CalculationGroup calcGroup, LockInfo lockInfo)
        {
            // Copies the same settings as the root overload. The source group's own ForTemplate
            // flag is not touched here; the root overload clears it beforehand.
            var templateCalcGroup = db.CalculationGroup.Add(new CalculationGroup
            {
                Sequence = so.Sequence,
                GroupCode = so.GroupCode,
                Hidden = so.Hidden,
                DisplayText = so.DisplayText,
                AllowChildren = so.AllowChildren,
                AllowEdit = so.AllowEdit,
                AllowSpecialIncome = so.AllowSpecialIncome,
                AllowDTCMap = so.AllowDTCMap,
                LinkedItems = so.LinkedItems,
                NegativeNumbers = so.NegativeNumbers,
                EnforceSign = so.EnforceSign,
                CalculationTemplateID = so.CalculationTemplateID,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            });
            // Adding the copy to the parent's ICalculationGroup before the save means the save
            // that follows stores it as a child of calcGroup.
            calcGroup.ICalculationGroup.Add(templateCalcGroup);
            db.SaveChanges(); //Save to populate the id

            // Item copies take the new child group's key, which is why the save comes first.
            foreach (var ci in so.CalculationItem.ToList())
            {
                GenerateTemplate(ci, db, templateCalcGroup, lockInfo);
            }

            foreach (var ri in so.RTLItem)
            {
                LogLogic.LogChange<RTLItem>(
                db.TransactionID, ri.RTLItemID, lockInfo.UserID,
                DatabaseSelector.TrackRTLItem(db, ri.RTLItemID),
                x => {
                    x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }

            foreach (var tj in so.TaxJournalItem)
            {
                LogLogic.LogChange<TaxJournalItem>(
                    db.TransactionID, tj.TaxJournalItemID, lockInfo.UserID,
                    DatabaseSelector.TrackTaxJournalItem(db, tj.TaxJournalItemID),
                    x => {
                        x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }

            foreach (var rc in so.CalcReviewComment)
            {
                LogLogic.LogChange<CalcReviewComment>(
                db.TransactionID, rc.Id, lockInfo.UserID,
                DatabaseSelector.TrackCalcReviewComment(db, rc.Id),
                x => {
                    x.CalculationGroupID = templateCalcGroup.CalculationGroupID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }

        /// <summary>
        /// Copies one item into calcGroup, which must already be saved because its
        /// CalculationGroupID is read for the new item. The source item's ForTemplate flag and
        /// group stay as they are; its RTL items and review comments move to the copy.
        /// </summary>
        public static void GenerateTemplate(CalculationItem ci, IRenveFenDbContext db, CalculationGroup calcGroup, LockInfo lockInfo)
        {
            var templateCalcItem = db.CalculationItem.Add(new CalculationItem
            {
                CalculationGroupID = calcGroup.CalculationGroupID,
                DisplayText = ci.DisplayText,
                LinkedCalculationItemID = ci.LinkedCalculationItemID,
                Sequence = ci.Sequence,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            });

            // Saved at once so templateCalcItem.CalculationItemID has a database key before the
            // RTL items and comments are pointed at it.
            db.SaveChanges();

            // RTL items are found by querying the context for the item's CalculationItemID, not
            // through a navigation property. The results are materialised with ToList before any
            // of them is changed.
            foreach(var ri in db.RTLItem.Where(i => i.CalculationItemID == ci.CalculationItemID).ToList())
            {
                LogLogic.LogChange<RTLItem>(
                db.TransactionID, ri.RTLItemID, lockInfo.UserID,
                DatabaseSelector.TrackRTLItem(db, ri.RTLItemID),
                x => {
                    x.CalculationItemID = templateCalcItem.CalculationItemID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }

            // Review comments are taken from the item's own collection and re-pointed by Id.
            foreach (var rc in ci.CalcReviewComment)
            {
                LogLogic.LogChange<CalcReviewComment>(
                db.TransactionID, rc.Id, lockInfo.UserID,
                DatabaseSelector.TrackCalcReviewComment(db, rc.Id),
                x => {
                    x.CalculationItemID = templateCalcItem.CalculationItemID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }

        /// <summary>
        /// Makes a template copy of a single item in the same group as the source. The source is
        /// flagged ForTemplate = false, the copy ForTemplate = true, and the source's RTL items and
        /// review comments move to the copy. The group itself is not copied.
        /// </summary>
        public static void GenerateTemplate(CalculationItem so, IRenveFenDbContext db, LockInfo lockInfo)
        {
            LogLogic.LogChange<CalculationItem>(
                db.TransactionID, so.CalculationItemID, lockInfo.UserID,
                DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID),
                x =>
                {
                    x.ForTemplate = false;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });

            // CalculationGroupID comes from the source item, so the copy sits beside it rather
            // than in a new group.
            var templateCalcItem = db.CalculationItem.Add(new CalculationItem {
                CalculationGroupID = so.CalculationGroupID,
                DisplayText = so.DisplayText,
                LinkedCalculationItemID = so.LinkedCalculationItemID,
                Sequence = so.Sequence,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            });

            // The copy's key is needed by the two loops below.
            db.SaveChanges();

            // Materialised before the loop, so the query has finished before any RTL item is
            // modified.
            var relatedRTLItems = db.RTLItem.Where(i => i.CalculationItemID == so.CalculationItemID).ToList();
            foreach (var ri in relatedRTLItems)
            {        
                LogLogic.LogChange<RTLItem>(
                db.TransactionID, ri.RTLItemID, lockInfo.UserID,
                DatabaseSelector.TrackRTLItem(db, ri.RTLItemID),
                x => {
                    x.CalculationItemID = templateCalcItem.CalculationItemID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                    });                
            }

            foreach(var rc in so.CalcReviewComment)
            {
                LogLogic.LogChange<CalcReviewComment>(
                db.TransactionID, rc.Id, lockInfo.UserID,
                DatabaseSelector.TrackCalcReviewComment(db, rc.Id),
                x => {
                    x.CalculationItemID = templateCalcItem.CalculationItemID;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
            }
        }

        /// <summary>
        /// Applies a pasted cell's text as the display text of the calculation item whose ID is
        /// cell.CalcControlID. Apart from the audit fields, nothing else on the item changes.
        /// </summary>
        public static void GenerateCalculationItem(XmlDataGridMultiplePaste cell, IRenveFenDbContext db, LockInfo lockInfo)
        {
            LogLogic.LogChange<CalculationItem>(
                db.TransactionID, cell.CalcControlID, lockInfo.UserID,
                DatabaseSelector.TrackCalculationItem(db, cell.CalcControlID),
                x =>
                {
                    x.DisplayText = cell.CellDisplaytext;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                });
        }

        /// <summary>
        /// Renames a group from a pasted cell by reaching it through RTL items. The query keeps RTL
        /// items whose CalculationGroupID equals cell.GroupCalculationID and collects each one's
        /// CalculationGroup. The group appears once per such RTL item, so with three RTL items it
        /// is renamed three times with the same text; with none, nothing is renamed.
        /// </summary>
        public static void GenerateCalculationGroup(XmlDataGridMultiplePaste cell, IRenveFenDbContext db, LockInfo lockInfo)
        {
            // ToList runs the query before Select, so CalculationGroup is read from the loaded
            // RTLItem objects rather than inside the database query.
            var calcGroups = db.RTLItem.Where(i => i.CalculationGroupID == (int)cell.GroupCalculationID)
                .ToList()
                .Select(i => i.CalculationGroup).ToList();

            foreach (var calcGroup in calcGroups)
            {
                LogLogic.LogChange<CalculationGroup>(
                    db.TransactionID, calcGroup.CalculationGroupID, lockInfo.UserID,
                    DatabaseSelector.TrackCalculationGroup(db, calcGroup.CalculationGroupID),
                    x =>
                    {
                        x.DisplayText = cell.CellDisplaytext;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
        }

        /// <summary>
        /// Moves a group's contents into a fresh copy. The new group takes the source's settings
        /// and ForTemplate = true and is saved for its key. Every calculation item, RTL item, tax
        /// journal item and review comment of the source is then re-pointed to it. Unlike
        /// GenerateTemplate, the items themselves are moved, not copied. The source's ForTemplate
        /// flag is left alone and child groups are not touched.
        /// </summary>
        public static void GenerateCalculationGroup(CalculationGroup calcGroup, IRenveFenDbContext db, LockInfo lockInfo)
        {
            var newCalcGroup = new CalculationGroup();
            newCalcGroup.Sequence = calcGroup.Sequence;
            newCalcGroup.GroupCode = calcGroup.GroupCode;
            newCalcGroup.Hidden = calcGroup.Hidden;
            newCalcGroup.DisplayText = calcGroup.DisplayText;
            newCalcGroup.AllowChildren = calcGroup.AllowChildren;
            newCalcGroup.AllowEdit = calcGroup.AllowEdit;
            newCalcGroup.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
            newCalcGroup.AllowDTCMap = calcGroup.AllowDTCMap;
            newCalcGroup.LinkedItems = calcGroup.LinkedItems;
            newCalcGroup.NegativeNumbers = calcGroup.NegativeNumbers;
            newCalcGroup.EnforceSign = calcGroup.EnforceSign;
            newCalcGroup.CalculationTemplateID = calcGroup.CalculationTemplateID;

            newCalcGroup.ForTemplate = true;
            newCalcGroup.CreatedByUserID = lockInfo.UserID;
            newCalcGroup.DateCreated = DateTime.Now;
            newCalcGroup.ModifiedByUserID = lockInfo.UserID;
            // Reuses DateCreated rather than a second DateTime.Now, so both fields match exactly.
            newCalcGroup.DateModified = newCalcGroup.DateCreated;
            db.CalculationGroup.Add(newCalcGroup);

            // Saved before the loops because each lambda assigns newCalcGroup.CalculationGroupID.
            db.SaveChanges();

            // Items are re-pointed wholesale, so once saved the source group has no calculation
            // items of its own.
            foreach (var ci in calcGroup.CalculationItem)
            {
                LogLogic.LogChange<CalculationItem>(
                    db.TransactionID, ci.CalculationItemID, lockInfo.UserID,
                    DatabaseSelector.TrackCalculationItem(db, ci.CalculationItemID),
                    x =>
                    {
                        x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }

            foreach (var ri in calcGroup.RTLItem)
            {
                LogLogic.LogChange<RTLItem>(
                   db.TransactionID, ri.RTLItemID, lockInfo.UserID,
                   DatabaseSelector.TrackRTLItem(db, ri.RTLItemID),
                   x =>
                   {
                       x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                       x.ModifiedByUserID = lockInfo.UserID;
                       x.DateModified = DateTime.Now;
                   });
            }

            foreach (var tj in calcGroup.TaxJournalItem)
            {
                LogLogic.LogChange<TaxJournalItem>(
                    db.TransactionID, tj.TaxJournalItemID, lockInfo.UserID,
                    DatabaseSelector.TrackTaxJournalItem(db, tj.TaxJournalItemID),
                    x =>
                    {
                        x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }

            foreach (var rc in calcGroup.CalcReviewComment)
            {
                LogLogic.LogChange<CalcReviewComment>(
                    db.TransactionID, rc.Id, lockInfo.UserID,
                    DatabaseSelector.TrackCalcReviewComment(db, rc.Id),
                    x =>
                    {
                        x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
        }

        /// <summary>
        /// Sets Value to 0 on each listed RTLOBItem; an empty list changes nothing. Each entry is
        /// reloaded by RTLOBItemID, and that tracked entity, not the list entry, is what LogChange
        /// records and changes.
        /// </summary>
        public static void ClearOB(List<RTLOBItem> l, IRenveFenDbContext db, LockInfo lockInfo)
        {
            foreach (var i in l)
            {
                var ri = DatabaseSelector.TrackRTLOBItem(db, i.RTLOBItemID);

                LogLogic.LogChange<RTLOBItem>(
                    db.TransactionID, ri.RTLOBItemID, lockInfo.UserID,
                    ri,
                    x =>
                    {
                        x.Value = 0;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
            }
        }

        /// <summary>
        /// Finds the tax year whose Description equals endDate's year as text and closes any gap
        /// after it. If a later tax year exists, this year's EndDate moves to the day before the
        /// earliest such year starts. SingleOrDefault throws if more than one year matches.
        /// </summary>
        public static TaxYear FitIntoYear(DateTime endDate, IRenveFenDbContext db)
        {
            // make sure Description (e.g. "2017") is the lower bound for EndDate otherwise it creates an overlap
            var newYear = db.TaxYear.SingleOrDefault(ty => ty.Description == endDate.Year.ToString());

            // With no match the method returns null and nothing is saved.
            if (newYear == null)
            {
                //There is no TaxYear in the system for this date
                return null;
            }
            else
            {
                // Only years starting strictly after the current EndDate qualify, so EndDate can
                // only move later. Example: if this year ends on day D and the earliest later year
                // starts on D + 10, EndDate becomes D + 9. If that year starts on D + 1, EndDate
                // stays D.
                var lastTaxYear = db.TaxYear.Where(ty => ty.StartDate > newYear.EndDate).OrderBy(ty => ty.StartDate).FirstOrDefault();
                if (lastTaxYear != null)
                {
                    newYear.EndDate = lastTaxYear.StartDate.AddDays(-1);
                }
                // Saves whether or not EndDate changed; with no later year nothing is altered.
                db.SaveChanges();
            }
            // The returned entity carries any adjusted EndDate.
            return newYear;
        }
    }
}
