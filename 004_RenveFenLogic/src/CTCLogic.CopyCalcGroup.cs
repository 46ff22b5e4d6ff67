/*
 * Moves calculation data between calculation groups and keeps the template flag and line order of
 * calculation lines in step. Most public methods open their own database context from
 * Utils.GetLockInfoCalc. CloneCalculationItem works inside the caller's context, and
 * CreateTemplateLineItemInCalculationGroup opens one without lock info. Existing rows are changed
 * through LogLogic.LogChange, which gets the context's TransactionID, the row key, the user and an
 * update action. New rows are added directly with their creation and modification stamps.
 * AddTemplateLineItemToCalculationGroup clears the template flag across a group, clones a template
 * line via CloneCalculationItem and then repoints the source group's related rows to the clone.
 */
namespace RenveFen.Logic
{
    #region Using
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using RenveFen.Data;
    using RenveFen.Data.DTO;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
    using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
    using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
    using FixedRebate = RenveFen.Framework.Model.Entities.FixedRebate;
    #endregion

    /// <summary>
    /// CTCLogic
    /// </summary>
    public static partial class CTCLogic
    {
        #region Copy CF CTCItems to CF CTCItems in new CalcGroup
        /// <summary>
        /// Empties newCalcGroup of its CTCItems. Then the CTCItems, CalcComments,
        /// CalcDocumentItems, CalcReviewComments, provisional line modes and provisional CTC items
        /// of currentcalcGroup are pointed at newCalcGroup, so these rows leave the current group
        /// rather than being duplicated. The CalculationItems themselves are not touched. If both
        /// groups have the same ID, the delete removes that group's CTCItems and the later CTCItem
        /// loop finds none to move.
        /// </summary>
        public static void CopyCalcGroup(CalculationGroup newCalcGroup, CalculationGroup currentcalcGroup)
        {
            var lockInfo = Utils.GetLockInfoCalc();

            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                // The removal runs and is saved before any reassignment. In the other order this
                // query would also match the rows just moved into the new group and delete them.
                IQueryable<CTCItem> ctcItems = db.CTCItem.Where(ci => ci.CalculationGroupID == newCalcGroup.CalculationGroupID);

                foreach (CTCItem x in ctcItems)
                {
                    // TagValues is emptied before the item is removed, so both changes go out in
                    // the save that follows.
                    x.TagValues.Clear();
                    db.CTCItem.Remove(x);
                }
                db.SaveChanges();

                //add
                IQueryable<CTCItem> ctcItemscf = db.CTCItem.Where(ci => ci.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in ctcItemscf)
                {
                    // Each row is handed to LogLogic.LogChange with the context's TransactionID,
                    // its own key and the user. The update action points it at the new group and
                    // stamps the modifier and time, and the same pattern repeats for every table
                    // below.
                    LogLogic.LogChange(db.TransactionID, pr.CTCItemID, lockInfo.UserID, pr,
                        x => {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                }

                // Each table's changes are saved before the next query runs, giving one
                // SaveChanges per table.
                db.SaveChanges();

                //Add CalcComment
                var calccomments = db.CalcComment.Where(cac => cac.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in calccomments)
                {
                    LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                        x => {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                }

                db.SaveChanges();

                //Add CalcDocumentItem
                IQueryable<CalcDocumentItem> calcdocitems = db.CalcDocumentItem.Where(cac => cac.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in calcdocitems)
                {
                    LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                        x => {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                }
                db.SaveChanges();

                //Add CalcReviewComment
                IQueryable<CalcReviewComment> calcrevidcom = db.CalcReviewComment.Where(cac => cac.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in calcrevidcom)
                {
                    LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                        x => {
                                x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                }
                db.SaveChanges();

                //Also update LineModes
                //currently this is only used for provisional tax so with this method is not usable as no lines can be modified in the multi-yr statement
                var provLineModes = db.ProvCTCLineMode.Where(ci => ci.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in provLineModes)
                {
                    LogLogic.LogChange(db.TransactionID, pr.ProvCTCLineModeID, lockInfo.UserID, pr,
                    x =>
                    {
                        x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }

                db.SaveChanges();

                // Provisional CTC items are moved in their own pass after the line modes, with a
                // separate save.
                var provCTCItems = db.ProvCTCItem.Where(ci => ci.CalculationGroupID == currentcalcGroup.CalculationGroupID);
                foreach (var pr in provCTCItems)
                {
                    LogLogic.LogChange(db.TransactionID, pr.ProvCTCItemID, lockInfo.UserID, pr,
                    x =>
                    {
                        x.CalculationGroupID = newCalcGroup.CalculationGroupID;
                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = DateTime.Now;
                    });
                }

                db.SaveChanges();
            }
        }
        #endregion

        /// <summary>
        /// Sets ForTemplate on the lines of the group whose IDs appear in lineIdsToFlag. IDs that
        /// belong to another group or to no line are ignored, a duplicated ID still matches its
        /// line only once, and an empty list matches nothing. Lines not in the list keep their
        /// current flag.
        /// </summary>
        public static void FlagTemplateLines(int calculationGroupId, List<long> lineIdsToFlag)
        {
            var lockInfo = Utils.GetLockInfoCalc();

            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                // ToList loads the matching lines before the loop starts, so each update is handed
                // over for a line already in memory.
                var calcItems = db.CalculationItem.Where(ci => ci.CalculationGroupID == calculationGroupId && lineIdsToFlag.Contains(ci.CalculationItemID)).ToList();
                foreach (var pr in calcItems)
                {
                    LogLogic.LogChange(db.TransactionID, pr.CalculationItemID, lockInfo.UserID, pr,
                        x =>
                        {
                            // The listed lines have ForTemplate set.
                            x.ForTemplate = true;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
                }

                db.SaveChanges();
            }
        }
        /// <summary>
        ///     CTC Row cloned from Source Calc
        /// </summary>
        public static CalculationItem CloneCalculationItem(CalculationItem si, CalculationGroup targetCalcGroup, CalculationGroup sourceCalcGroup, IRenveFenDbContext db, LockInfo lockInfo)
        {
            // Builds the clone in the target group with the source line's text, linked line and
            // sequence, and marks it ForTemplate. The caller's context and lockInfo are used, and
            // the context is not disposed here.
            var newItem = new CalculationItem()
            {
                CalculationGroupID = targetCalcGroup.CalculationGroupID,
                DisplayText = si.DisplayText,
                LinkedCalculationItemID = si.LinkedCalculationItemID,
                Sequence = si.Sequence,
                ForTemplate = true,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
                DateModified = DateTime.Now
            };
            db.CalculationItem.Add(newItem);
            // Saved at once so newItem has the CalculationItemID that the new CTCItems below refer
            // to.
            db.SaveChanges();
            foreach (CTCItem i in si.CTCItem)
            {
                // Only the source line's CTCItems that belong to sourceCalcGroup are copied; those
                // in other groups are skipped. Each copy keeps the value and both category IDs but
                // is tied to the target group and the new line.
                if ((i.CalculationItemID == si.CalculationItemID) && (i.CalculationGroupID == sourceCalcGroup.CalculationGroupID))
                {
                    var newCTCItem = new CTCItem()
                    {
                        CalculationGroupID = targetCalcGroup.CalculationGroupID,
                        CalculationGroup = targetCalcGroup,
                        CalculationValue = i.CalculationValue,
                        CalculationItemID = newItem.CalculationItemID,
                        CalculationItem = newItem,
                        CompanyIncomeCategoryID = i.CompanyIncomeCategoryID,
                        TVIncomeCategoryID = i.TVIncomeCategoryID,
                        CreatedByUserID = lockInfo.UserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = lockInfo.UserID,
                        DateModified = DateTime.Now
                    };
                    db.CTCItem.Add(newCTCItem);
                    db.SaveChanges();
                    // Each copy is saved as it is added and is also attached to newItem's CTCItem
                    // collection, so the returned item carries its copied values.
                    newItem.CTCItem.Add(newCTCItem);
                }
            }

            //Clone Comments
            foreach (CalcComment pr in si.CalcComment)
            {
                // Unlike CTCItems, comments are not copied. The update points each existing
                // comment at the new line, so the source line loses them. CalcDocumentItems,
                // CalcReviewComments and fixed rebates below are handled the same way.
                LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                    x => {
                            x.CalculationItemID = newItem.CalculationItemID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
            }
            // A save is issued only when there was something to reassign, so an empty collection
            // costs no database call.
            if (si.CalcComment.Count > 0)
            {
                db.SaveChanges();
            }

            //Clone CalcDocumentItems
            foreach (CalcDocumentItem pr in si.CalcDocumentItem)
            {
                LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                    x => {
                            x.CalculationItemID = newItem.CalculationItemID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
            }
            if (si.CalcDocumentItem.Count > 0)
            {
                db.SaveChanges();
            }

            //Clone CalcReviewComments
            foreach (CalcReviewComment pr in si.CalcReviewComment)
            {
                LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                    x => {
                            x.CalculationItemID = newItem.CalculationItemID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
            }
            if (si.CalcReviewComment.Count > 0)
            {
                db.SaveChanges();
            }

            foreach (FixedRebate pr in si.FixedRebates)
            {
                LogLogic.LogChange(db.TransactionID, pr.FixedRebateID, lockInfo.UserID, pr,
                    x => {
                            x.CalculationItemID = newItem.CalculationItemID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });
            }

            if (si.FixedRebates.Count > 0)
            {
                db.SaveChanges();
            }

            // The returned item already has its database key and its copied CTCItems.
            return newItem;
        }

        #region CompanyIncomeCategories
        /// <summary>
        /// Clears ForTemplate on every line in calcItem's group and clones the template line from
        /// calcItem's group into calcGroup. It then repoints to the clone every CTCItem,
        /// CalcComment, CalcDocumentItem, CalcReviewComment and fixed rebate of calcItem's group
        /// that still names the template line. calcItem.CalculationGroup has to be loaded, since
        /// most group IDs here are read through that navigation property.
        /// </summary>
        public static void AddTemplateLineItemToCalculationGroup(CalculationItem currentCalculationItemFromTemplete, CalculationGroup calcGroup, CalculationItem calcItem)
        {
            var lockInfo = Utils.GetLockInfoCalc();

            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                // Every line in the group is cleared, including the template line being cloned.
                IQueryable<CalculationItem> calctemIt = db.CalculationItem.Where(ci => ci.CalculationGroupID == calcItem.CalculationGroupID);
                foreach (CalculationItem ci in calctemIt)
                {
                    LogLogic.LogChange(db.TransactionID, ci.CalculationItemID, lockInfo.UserID,
                      ci,
                      x =>
                      {
                          x.ForTemplate = false;
                          x.ModifiedByUserID = lockInfo.UserID;
                          x.DateModified = DateTime.Now;
                      });
                }
                // Clearing is saved before the clone is created, so the clone's ForTemplate stays
                // set even when calcGroup is calcItem's own group.
                db.SaveChanges();

                // The source group passed to the clone is calcItem's group, so only CTCItems of
                // that group are copied onto the new line.
                CalculationItem newItem = CloneCalculationItem(currentCalculationItemFromTemplete, calcGroup, calcItem.CalculationGroup, db, lockInfo);

                IEnumerable<CTCItem> ctcItems = DatabaseSelector.GetCTCItems(db, calcItem.CalculationGroup.CalculationGroupID);

                // Matching is done in memory on the template line's ID; CTCItems of other lines
                // are left alone. The CTCItems just created for newItem carry newItem's ID, so
                // they are not caught here.
                foreach (var pr in ctcItems)
                {
                    if (pr.CalculationItemID == currentCalculationItemFromTemplete.CalculationItemID)
                    {
                        LogLogic.LogChange(db.TransactionID, pr.CTCItemID, lockInfo.UserID, pr,
                            x => {
                                    x.CalculationItemID = newItem.CalculationItemID;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                    }
                }

                IEnumerable<CalcComment> comments = DatabaseSelector.GetCalcComments(db, calcItem.CalculationGroup.CalculationGroupID);

                foreach (var pr in comments)
                {
                    // CalculationItemID is nullable on CalcComments, CalcDocumentItems and
                    // CalcReviewComments, so rows without a line are skipped before the ID is
                    // compared.
                    if (pr.CalculationItemID != null)
                    {
                        if (pr.CalculationItemID.Value == currentCalculationItemFromTemplete.CalculationItemID)
                        {
                            LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                                x => {
                                        x.CalculationItemID = newItem.CalculationItemID;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                        }
                    }
                }

                IEnumerable<CalcDocumentItem> docs = DatabaseSelector.GetCalcDocumentItems(db, calcItem.CalculationGroup.CalculationGroupID);

                foreach (var pr in docs)
                {
                    if (pr.CalculationItemID != null)
                    {
                        if (pr.CalculationItemID.Value == currentCalculationItemFromTemplete.CalculationItemID)
                        {
                            LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                                x => {
                                        x.CalculationItemID = newItem.CalculationItemID;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                        }
                    }
                }

                IEnumerable<CalcReviewComment> reviewComments = DatabaseSelector.GetCalcReviewComments(db, calcItem.CalculationGroup.CalculationGroupID);

                foreach (var pr in reviewComments)
                {
                    if (pr.CalculationItemID != null)
                    {
                        if (pr.CalculationItemID.Value == currentCalculationItemFromTemplete.CalculationItemID)
                        {
                            LogLogic.LogChange(db.TransactionID, pr.Id, lockInfo.UserID, pr,
                                x => {
                                        x.CalculationItemID = newItem.CalculationItemID;
                                        x.ModifiedByUserID = lockInfo.UserID;
                                        x.DateModified = DateTime.Now;
                                    });
                        }
                    }
                }

                IEnumerable<FixedRebate> rebates = DatabaseSelector.GetFixedRebates(db, calcItem.CalculationGroup.CalculationGroupID, null);

                foreach (var pr in rebates)
                {
                    if (pr.CalculationItemID == currentCalculationItemFromTemplete.CalculationItemID)
                    {
                        LogLogic.LogChange(db.TransactionID, pr.FixedRebateID, lockInfo.UserID, pr,
                            x => {
                                    x.CalculationItemID = newItem.CalculationItemID;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                    }
                }
                // A single save at the end commits every reassignment made after the clone.
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Clears ForTemplate on every line of the group except calculationItemID, whose flag is
        /// left as it is rather than set. If that ID is not in the group, every line is cleared.
        /// </summary>
        public static void FlagNonTemplateLines(int calculationGroupID, long calculationItemID)
        {
            var lockInfo = Utils.GetLockInfoCalc();

            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                IQueryable<CalculationItem> calcItems = db.CalculationItem.Where(ci => ci.CalculationGroupID == calculationGroupID);
                foreach (CalculationItem ci in calcItems)
                {
                    if (ci.CalculationItemID != calculationItemID)
                    {
                        LogLogic.LogChange(db.TransactionID, ci.CalculationItemID, lockInfo.UserID,
                            ci,
                            x => {
                                    x.ForTemplate = false;
                                    x.ModifiedByUserID = lockInfo.UserID;
                                    x.DateModified = DateTime.Now;
                                });
                    }
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Adds a new template line named newName to the group and gives it one zero-valued CTCItem
        /// for each CompanyIncomeCategory of calcHeaderID. The context is created without lock
        /// info, and the user ID comes from lockInfoUserID. Rows are added directly rather than
        /// through LogLogic.
        /// </summary>
        public static void CreateTemplateLineItemInCalculationGroup(int calculationGroupID, int lockInfoUserID, int calcHeaderID, int i, string newName)
        {
            using (var db = RenveFenDbContext.CreateInstance())
            {
                // Sequence is offset by 100000, so for example i = 3 gives a Sequence of 100003.
                var newItem = new CalculationItem()
                {
                    CalculationGroupID = calculationGroupID,
                    DisplayText = newName,
                    Sequence = 100000 + i,
                    ForTemplate = true,
                    CreatedByUserID = lockInfoUserID,
                    DateCreated = DateTime.Now,
                    ModifiedByUserID = lockInfoUserID,
                    DateModified = DateTime.Now
                };
                db.CalculationItem.Add(newItem);
                // Saved first so newItem's CalculationItemID is available for the CTCItems.
                db.SaveChanges();
                // If the header has no categories, the line is created with no CTCItems. Each
                // CTCItem is saved as soon as it is added.
                foreach (CompanyIncomeCategory companyIncomeCategory in db.CompanyIncomeCategory.Where(s => s.CalcHeaderID == calcHeaderID))
                {
                    var newCTCItem = new CTCItem()
                    {
                        CalculationGroupID = calculationGroupID,
                        CalculationItemID = newItem.CalculationItemID,
                        CompanyIncomeCategoryID = companyIncomeCategory.CompanyIncomeCategoryID,
                        CalculationValue = 0M,
                        CreatedByUserID = lockInfoUserID,
                        DateCreated = DateTime.Now,
                        ModifiedByUserID = lockInfoUserID,
                        DateModified = DateTime.Now,
                        CalcHeaderID = calcHeaderID
                    };
                    db.CTCItem.Add(newCTCItem);
                    db.SaveChanges();
                }
            }
        }
        #endregion

        #region Move Lines
        public static void SetIncomeStatementDestination(int calcGroupID, long itemId, IncomeStatementDestination newIncomeStatementDestination)
        {
            //Uses the existing line item if present, otherwise creates it with this destination
            var lockInfo = Utils.GetLockInfoCalc();
            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                var sqlquery = db.CTCItem.Where(ci => ci.CalculationItemID == itemId && ci.CalculationGroupID == calcGroupID);

                // A new row carries only the group, line, destination and stamps; CalculationValue
                // and the category IDs are left at their defaults.
                if (!sqlquery.Any<CTCItem>())
                {
                    var ctcItem = new CTCItem
                    {
                        CalculationGroupID = calcGroupID,
                        CalculationItemID = itemId,
                        Destination = newIncomeStatementDestination
                    };
                    ctcItem.DateCreated = DateTime.Now;
                    ctcItem.CreatedByUserID = lockInfo.UserID;
                    ctcItem.DateModified = DateTime.Now;
                    ctcItem.ModifiedByUserID = lockInfo.UserID;
                    db.CTCItem.Add(ctcItem);
                    db.SaveChanges();
                }
                else
                {
                    // When several CTCItems match, only the first is updated. This update sets
                    // Destination alone and does not touch the modifier or date stamps.
                    LogLogic.LogChange(db.TransactionID, sqlquery.Select(a => a.CTCItemID).First(), lockInfo.UserID, sqlquery.FirstOrDefault(),
                      x =>
                      {
                          x.Destination = newIncomeStatementDestination;
                      });
                }

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Renumbers the group's lines. Positive-sequence lines listed in cloneLineIds get 1, 2, 3
        /// and so on in their current order, and then every negative-sequence line follows in
        /// ascending order. Lines with Sequence 0 and positive lines not in the list keep their
        /// value. Example: for positive lines A(5), B(9), C(12) with A and C listed, and negative
        /// lines D(-3) and E(-1), A becomes 1, C becomes 2, D 3 and E 4, while B stays at 9.
        /// cloneLineIds is passed by ref but is not changed here.
        /// </summary>
        public static void GroupCopyCalculationItemInClone(long calculationGroupId, ref List<long> cloneLineIds)
        {
            var lockInfo = Utils.GetLockInfoCalc();

            using (var db = RenveFenDbContext.CreateInstance(lockInfo))
            {
                // Ordering by Sequence makes the new numbering follow the existing order.
                IQueryable<CalculationItem> sqlquery = db.CalculationItem.Where(ci => (ci.CalculationGroupID == calculationGroupId)).Where(ci => ci.Sequence > 0).OrderBy(cii => cii.Sequence);
                int i = 0;
                foreach (CalculationItem q in sqlquery)
                {
                    if (!cloneLineIds.Contains(q.CalculationItemID))
                    {
                        continue;
                    }

                    // The lambda captures i itself, not a copy, so the value written is i + 1 at
                    // the moment LogChange runs the update. i is incremented only after the call.
                    LogLogic.LogChange(db.TransactionID, q.CalculationItemID, lockInfo.UserID, q,
                       x =>
                          {
                              x.Sequence = i + 1;
                              x.ModifiedByUserID = lockInfo.UserID;
                              x.DateModified = DateTime.Now;
                          });

                    i++;
                }

                // The renumbered positive lines are saved before the negative ones are read.
                db.SaveChanges();

                // i carries on from the count of listed lines, so negative lines take the numbers
                // after them. All negative lines are renumbered, whether listed or not.
                IQueryable<CalculationItem> nonSq = db.CalculationItem.Where(ci => (ci.CalculationGroupID == calculationGroupId)).Where(ci => ci.Sequence < 0).OrderBy(cii => cii.Sequence);
                foreach (CalculationItem n in nonSq)
                {
                    LogLogic.LogChange(db.TransactionID, n.CalculationItemID, lockInfo.UserID, n,
                       x =>
                          {
                              x.Sequence = i + 1;
                              x.ModifiedByUserID = lockInfo.UserID;
                              x.DateModified = DateTime.Now;
                          });
                    i++;
                }

                db.SaveChanges();
            }
        }
        #endregion
    }
}
