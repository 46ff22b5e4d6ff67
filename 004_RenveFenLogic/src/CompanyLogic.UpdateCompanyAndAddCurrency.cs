/*
 * Updates a company's settings and group memberships, and separately changes the currency and
 * start date of a stored company-currency record, each while holding a screen lock. UpdateCompany
 * turns the submitted country texts and template name into IDs and compares the requested group
 * names with the company's stored memberships to build add and delete lists. It checks the
 * designated-entity rules, then saves the additions and the deletions, enforces the taxpayer-group
 * rules and restores CBC membership. Forward recalculation runs only when consolidation, foreign
 * or division status differs. Every write goes through LogLogic with the transaction and user, and
 * both methods release the lock in finally only when it is once-off.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Exceptions;
using RenveFen.Logic.Global;
using LockLogic = RenveFen.Logic.Global.LockLogic;
using LockInfo = RenveFen.Data.LockInfo;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        /// <summary>
        /// The groups argument is a comma-separated list of group names that the company's
        /// memberships should match after the call.
        /// </summary>
        public static async Task UpdateCompany(IRenveFenDbContext db, RenveFen.Data.Company company, string groups, LockInfo lockInfo)
        {
            // The lock is taken before the try, so if taking it fails the finally block does not
            // run and no once-off lock is removed.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                RenveFen.Framework.Model.Entities.Company dbCompany = DatabaseSelector.TrackCompany(db, company.ID);

                int? taxJurisdictionID = dbCompany.TaxJurisdictionID;
                int assessableLossHistoryInputMethod = (int)dbCompany.AssessableLossBroughtForwardInputMethod;
                int royaltyCapexRingFencingMethod = (int)dbCompany.RoyaltyCapexRingFencingMethod;

                string taxJurisdiction = company.TaxJurisdiction;
                // A null or empty text leaves the new ID null, so writing it below clears that
                // field on the company.
                int? taxJurisdictionID_NEW = null;

                string incorporatedIn = company.IncorporatedIn;
                int? incorporatedInID_NEW = null;

                // Each text ends with its three-letter country code in parentheses, e.g. "Some Country (ABC)".
                if (!string.IsNullOrEmpty(taxJurisdiction))
                {
                    taxJurisdictionID_NEW = SelectCountryCodeIDByDisplayText(db, taxJurisdiction, "Un-recognised tax jurisdiction");
                }

                if (!string.IsNullOrEmpty(incorporatedIn))
                {
                    incorporatedInID_NEW = SelectCountryCodeIDByDisplayText(db, incorporatedIn, "Un-recognised country of incorporation");
                }

                string classifierTemplateName = company.ClassifierTemplate;
                ClassifierTemplate classifierTemplate = DatabaseSelector.SelectClassifierTemplateByName(db, classifierTemplateName);
                int? classifierTemplateID_NEW = null;

                // A template whose CreatedByUserID is 0 is stored as no template, so its ID stays
                // null.
                if(classifierTemplate.CreatedByUserID != 0)
                {
                    classifierTemplateID_NEW = classifierTemplate.ClassifierTemplateID;
                }

                List<string> groupNames = new List<string>();

                if (!string.IsNullOrEmpty(groups))
                {
                    // Names are split on commas without trimming and are compared to group names
                    // with exact, case-sensitive equality, so " A" does not match a group named
                    // "A".
                    groupNames = groups.Split(',').ToList();
                }

                List<Group> addList = new List<Group>();
                List<CompanyGroup> deleteList = new List<CompanyGroup>();

                List<CompanyGroup> allCompanyGroups = db.CompanyGroup.Include(x => x.Group).Where(x => x.CompanyID == company.ID).ToList();

                List<Group> allDesignatedEntityGroups = db.Group.Where(x => x.DesignatedEntityCompanyID != null).ToList();

                Group cbcGroup = DatabaseSelector.SelectGroupForCBC(db);

                CompanyGroup cbcCompanyGroup = allCompanyGroups.FirstOrDefault(x => x.GroupID == cbcGroup.GroupID);

                // With UseCBC off, an existing CBC membership is queued for deletion and taken out
                // of both working lists, so any CBC name in groups is ignored.
                if (!company.UseCBC && cbcCompanyGroup != null)
                {
                    deleteList.Add(cbcCompanyGroup);
                    allCompanyGroups.RemoveAll(x => x.GroupID == cbcGroup.GroupID);
                    groupNames.RemoveAll(x => x == cbcGroup.GroupName);
                }

                // With no names left, every remaining membership is deleted. For example, an empty
                // groups string with UseCBC on deletes the CBC membership, and the block after the
                // saves recreates it.
                if (groupNames.Count == 0)
                {
                    deleteList.AddRange(allCompanyGroups);
                }
                else
                {
                    List<CompanyGroup> unchangedCompanyGroups = new List<CompanyGroup>();

                    bool match = false;
                    // Each requested name is matched against the existing memberships, loading
                    // each membership's group by ID. Matches are kept unchanged, and names with no
                    // match are looked up by name and queued for adding.
                    foreach (string groupName in groupNames)
                    {
                        match = false;

                        foreach (CompanyGroup cg in allCompanyGroups)
                        {
                            if (DatabaseSelector.SelectGroup(db, cg.GroupID).GroupName == groupName)
                            {
                                unchangedCompanyGroups.Add(cg);
                                match = true;
                                break;
                            }
                        }

                        if (!match)
                        {
                            Group group = DatabaseSelector.SelectGroupByGroupName(db, groupName);
                            addList.Add(group);
                        }
                    }

                    // A plain reference comparison is enough here because unchangedCompanyGroups
                    // holds the same objects taken from allCompanyGroups.
                    foreach (CompanyGroup cg in allCompanyGroups)
                    {
                        match = unchangedCompanyGroups.Any(ucg => ucg == cg);

                        if (!match)
                        {
                            deleteList.Add(cg);
                        }
                    }
                }

                // Both designated-entity checks run before anything is logged or saved, so a
                // rejected request writes nothing.
                List<Group> deleteDesignatedEntities = allDesignatedEntityGroups.Where(x => deleteList.Any(dl => dl.GroupID == x.GroupID)).ToList();

                if (deleteDesignatedEntities.Any())
                {
                    throw new ValidationException($"You cannot remove this company from a group " +
                        $"({string.Join(",", deleteDesignatedEntities.Select(x => x.GroupName))})" +
                        $" that has a designated entity.  Please disable " +
                        $"the designated entity before making changes to its member companies.");
                }

                List<Group> addDesignatedEntities = allDesignatedEntityGroups.Where(x => addList.Any(dl => dl.GroupID == x.GroupID)).ToList();

                if (addDesignatedEntities.Any())
                {
                    throw new ValidationException($"You cannot add this company to a group " +
                        $"({string.Join(",", addDesignatedEntities.Select(x => x.GroupName))})" +
                        $" that has a designated entity.  Please disable " +
                        $"the designated entity before making changes to its member companies.");
                }

                // Status is compared before the logged change below, and division status is read
                // as of the current time.
                bool isCheckNeeded = dbCompany.IsForConsolidation != company.IsForConsolidation ||
                    dbCompany.IsForeign != company.IsForeign ||
                    dbCompany.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now) != company.IsDivision;

                LogLogic.LogChange(db.TransactionID, dbCompany.CompanyID, lockInfo.UserID, dbCompany,
                    x =>
                    {
                        // Fire change on these fields by signalling the tracked entity.
                        x.TaxJurisdictionID = taxJurisdictionID_NEW;
                        x.IncorporatedInID = incorporatedInID_NEW;
                        x.ClassifierTemplateID = classifierTemplateID_NEW;
                        x.AssessableLossBroughtForwardInputMethod = x.AssessableLossBroughtForwardInputMethod;
                        x.RoyaltyCapexRingFencingMethod = x.RoyaltyCapexRingFencingMethod;
                    });

                // A name listed twice adds the same group to addList twice; Distinct collapses
                // entries that compare equal so that one membership is created.
                addList = addList.Distinct().ToList();

                foreach (Group addGroup in addList)
                {
                    CompanyGroup newCompanyGroup_add = db.CompanyGroup.Create();
                    db.CompanyGroup.Add(newCompanyGroup_add);

                    LogLogic.LogChange(db.TransactionID, newCompanyGroup_add.CompanyGroupID, lockInfo.UserID, newCompanyGroup_add,
                       x =>
                       {
                           x.CompanyID = company.ID;
                           x.GroupID = addGroup.GroupID;
                       });
                }

                // Additions are saved before the deletions are applied, and the taxpayer check
                // further down reads the state after both saves.
                await db.SaveChangesAsync();

                deleteList = deleteList.Distinct().ToList();

                foreach (CompanyGroup cg in deleteList)
                {
                    // Each membership to delete is fetched again by ID as a tracked entity, then
                    // removed and logged as a delete.
                    CompanyGroup dbCompanyGroup = DatabaseSelector.TrackCompanyGroup(db, cg.CompanyGroupID);
                    db.CompanyGroup.Remove(dbCompanyGroup);

                    LogLogic.LogDelete(db.TransactionID, dbCompanyGroup, lockInfo.UserID);
                }

                await db.SaveChangesAsync();


                // Only the join to taxpayer groups runs in the database. The filter on company ID
                // runs in memory after the first ToList, so every taxpayer-group membership is
                // loaded.
                List<CompanyGroup> ccgroups = db.CompanyGroup.Include(cg => cg.Company).Include(cg => cg.Group).Where(cg => cg.Group.IsTaxPayer).ToList()
                                                    .Where(cg => cg.CompanyID == company.ID).ToList();

                // A non-division in any taxpayer group is rejected; the error message is chosen by
                // division status only.
                if (ccgroups.Count > 1 || (ccgroups.Count > 0 && !company.IsDivision))
                {
                    if (!company.IsDivision)
                    {
                        throw new ValidationException($"Only divisions are allowed to belong to groups that are marked as Tax Payers");
                    }
                    else
                    {
                        // For example, a division linked to two taxpayer groups, "X" and "Y", gets
                        // this message with "X,Y" appended.
                        throw new ValidationException($"Divisions are only allowed to be linked to a single group marked as a Tax Payer, this Division ({company.Name}) is linked to the following group which is a Tax Payer:" +
                            $"{string.Join(",", ccgroups.Select(c => c.Group.GroupName))}");
                    }
                }

                // For example, with UseCBC on, groups "A" and stored memberships A and CBC, the
                // CBC membership was deleted because its name was not requested, and it is created
                // again here.
                if (company.UseCBC && !db.CompanyGroup.Any(x => x.CompanyID == company.ID && x.GroupID == cbcGroup.GroupID))
                {
                    // The CBC membership is created when UseCBC is on and none exists after the
                    // changes above.
                    CompanyGroup newCompanyGroup = db.CompanyGroup.Create();
                    db.CompanyGroup.Add(newCompanyGroup);

                    LogLogic.LogChange(db.TransactionID, newCompanyGroup.CompanyGroupID, lockInfo.UserID, newCompanyGroup,
                       x =>
                       {
                           x.CompanyID = company.ID;
                           x.GroupID = cbcGroup.GroupID;
                       });

                    await db.SaveChangesAsync();
                }

                if (isCheckNeeded)
                {
                    // Recalculation starts from Company.MIN_DATE, so it covers the company's whole
                    // history.
                    await _recalculateForward(db, company.ID, RenveFen.Data.Company.MIN_DATE, lockInfo);
                }
            }
            finally
            {
                // This runs after validation exceptions as well, so a once-off lock is released
                // whether or not the update succeeds.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Despite its name, this changes an existing record found by companyCurrencyID rather than
        /// creating one, and effectiveDate may be null.
        /// </summary>
        public static async Task AddCompanyCurrency(IRenveFenDbContext db, DateTime? effectiveDate, LockInfo lockInfo, int currencyID, int companyCurrencyID)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // The record is fetched as a tracked entity so that the values set inside
                // LogChange are written by the save that follows.
                CompanyCurrency dbCompanyCurrency = DatabaseSelector.TrackCompanyCurrency(db, companyCurrencyID);

                LogLogic.LogChange(db.TransactionID, dbCompanyCurrency.CompanyCurrencyID, lockInfo.UserID, dbCompanyCurrency,
                    x =>
                    {
                        // Fire change on these fields by signalling the tracked entity.
                        x.CurrencyID = currencyID;
                        x.StartDate = effectiveDate;
                    });

                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }   
        }
    }
}
