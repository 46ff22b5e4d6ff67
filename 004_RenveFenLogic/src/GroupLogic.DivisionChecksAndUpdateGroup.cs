using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        static LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(GroupLogic));

        /// <summary>
        /// Lists the group's companies that are divisions as of now, with the flags used when
        /// choosing the designated entity.
        /// </summary>
#if NOT_YET_COMPILING // another program: TaxRecLogic, TaxRecExtraFetch, CommonName, CompanyForDesignatedEntity.CompanyID/TaxRecOpen/IsTaxPayer/IsFormerTaxPayer/NormalGoldMiningRate, Company.IsTaxPayer/IsFormerTaxPayer exist nowhere (GroupLogic.GroupListsAndDesignatedEntityOtherVersion.cs copy: another program too)
        public static async Task<List<CompanyForDesignatedEntity>> GroupGetDivisionsEligibleForDesignatedEntity(IRenveFenDbContext db, int groupId)
        {
            using (tracer.TraceMethodEnterLeave(new Tuple<string, string>("traceLevel", "1")))
            {
                // Companies and their income categories are loaded with the group, so the filters
                // below work on memory. SingleOrDefault throws if more than one group has this ID.
                var targetGroup = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company)
                                                                      .Select(z => z.CompanyIncomeCategory))
                                          .SingleOrDefault(x => x.GroupID == groupId);

                // A group that has not been saved has no companies to choose from, so the caller
                // gets a message telling the user to save first.
                if (targetGroup == null)
                    throw new System.InvalidOperationException("You cannot select a designated entity yet because the group doesn't yet exist.  Please save the group first, add entities, and then select the designated entity.");

                var goldMiningTaxRates = new Dictionary<CompanyIncomeCategory, decimal>();

                // The same division check at the current time is applied here and in the candidate
                // query, so both lists cover the same companies.
                var allIncomeCategoriesInGroup = targetGroup.CompanyGroup
                                                                .Where(x => x.Company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                                                                .SelectMany(x => x.Company.CompanyIncomeCategory)
                                                                .ToList();

                foreach (var incomeCategory in allIncomeCategoriesInGroup.Where(y => y.IncomeCategory.CommonName.Equals(CommonName.GOLD_MINING, StringComparison.OrdinalIgnoreCase) && y.TaxRate.HasValue))
                    goldMiningTaxRates[incomeCategory] = incomeCategory.TaxRate.Value;

                decimal majorityGoldMiningTaxRate = goldMiningTaxRates.Any()
                    ? goldMiningTaxRates.Select(x => x.Value)
                                        .GroupBy(x => x)
                                        .OrderByDescending(x => x.Count())
                                        .First()
                                        .First()
                    : 0m;

                // A tax record counts as open only when its status is one of these values.
                List<int> calculationOpenStatuses = new List<int>() { 1, 2, 3, 7, 8 };

                // SelectAwait awaits each company in turn, so the shared context never runs two
                // queries at once.
                var candidates = await targetGroup.CompanyGroup.Where(x => x.Company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                                                               .ToAsyncEnumerable()
                                                               .SelectAwait(async x =>
                                                                {
                                                                    var cfde = new CompanyForDesignatedEntity();
                                                                    cfde.CompanyID = x.Company.CompanyID;
                                                                    cfde.Name = x.Company.CompanyName;
                                                                    // TaxRecOpen is true when the company has a tax
                                                                    // record for the current calendar year in one of the
                                                                    // open statuses.
                                                                    cfde.TaxRecOpen = (await TaxRecLogic.TaxRecGet(db, x.Company.CompanyID, DateTime.Now.Year, TaxRecExtraFetch.Basic, false, calculationOpenStatuses)) != null;

                                                                    cfde.IsTaxPayer = x.Company.IsTaxPayer;
                                                                    cfde.IsFormerTaxPayer = x.Company.IsFormerTaxPayer;

                                                                    // A company with no gold mining category, or one
                                                                    // with a null rate, gets a rate of 0.
                                                                    var companyGoldMiningTaxRate = allIncomeCategoriesInGroup.Where(y => y.Company.Equals(x.Company) && y.IncomeCategory.CommonName.Equals(CommonName.GOLD_MINING, StringComparison.OrdinalIgnoreCase))
                                                                                                                                 .Select(y => y.TaxRate ?? 0m)
                                                                                                                                 .FirstOrDefault();

                                                                    cfde.NormalGoldMiningRate = majorityGoldMiningTaxRate > 0 && companyGoldMiningTaxRate.Equals(majorityGoldMiningTaxRate);

                                                                    return cfde;
                                                                })
                                                               .ToListAsync();

                return candidates;
            }
        }
#endif

        /// <summary>
        /// Checks the tax payer group rules for the group's companies: only divisions may be
        /// linked to a tax payer group, and a company may be linked to one tax payer group only.
        /// </summary>
        public static void TaxPayerGroupCompanyDivisionChecks(IRenveFenDbContext db, int groupId, bool groupIsTaxPayer)
        {
            // When the group is not a tax payer, no membership rule is checked and the method
            // returns at once.
            if (groupIsTaxPayer)
            {
                // One query loads this group's links together with every link to any tax payer
                // group, so both checks below can run in memory without more round trips.
                var allCompanies = db.CompanyGroup.Include(cg => cg.Company).Include(cg => cg.Group).Where(cg => cg.Group.IsTaxPayer || cg.GroupID == groupId).ToList();
                var allCompanyIDsLinkedToThisGroup = allCompanies.Where(cg => cg.GroupID == groupId).Select(cg => cg.CompanyID).ToList();
                // Every link of this group counts here. A company that is not a division then
                // fails the check, and the message names each such company.
                var divisionsLinkedWithToATaxpayerGroup = allCompanies.Where(cg => cg.GroupID == groupId && !cg.Company.IsDivision).ToList();
                if (divisionsLinkedWithToATaxpayerGroup.Any())
                {
                    throw new ValidationException($"Only divisions can be linked to a group marked as a Tax Payer, the following companies are linked to this group: " + string.Join(",", divisionsLinkedWithToATaxpayerGroup.Select(cg => cg.Company.CompanyName)));
                }
                // A company linked to this group and also to a different tax payer group breaks
                // the single tax payer group rule. For example, company 7 in this group 3 and in
                // tax payer group 5 causes a throw that names company 7.
                var groupHasAnotherTaxPayerGroup = allCompanies.Where(cg => cg.Group.IsTaxPayer && cg.GroupID != groupId && allCompanyIDsLinkedToThisGroup.Contains(cg.CompanyID));
                if (groupHasAnotherTaxPayerGroup.Any())
                {
                    throw new ValidationException($"Companies are only allowed to be linked to a single group marked as a Tax Payer, the following companies are already linked to a Tax Payer group: {string.Join(",", groupHasAnotherTaxPayerGroup.Select(c => c.Company.CompanyName))}");
                }
            }
        }

        /// <summary>
        /// Saves the group's settings under a screen lock.
        /// </summary>
        public static async Task UpdateGroup(IRenveFenDbContext db, RenveFen.Data.Group group, LockInfo lockInfo)
        {
            using (tracer.TraceMethodEnterLeave(new Tuple<string, string>("traceLevel", "1")))
            {
                // The lock is taken before the try block. If this call throws, the finally block
                // never runs and no lock is removed.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    //ASIC 3519 - CbCReportField - Only one group may be marked with CBC. Velidation added here.
                    if (group.IsCBCGroup == true)
                    {
                        // The group being saved is left out of the count, so saving the current
                        // CbC group again passes. Clearing the flag is never blocked.
                        var count = DatabaseSelector.SelectAllGroups(db).Where(x => x.IsCBCGroup == true && x.GroupID != group.ID).ToList().Count;
                        if (count > 0)
                        {
                            throw new ValidationException("Only one group may be marked as used for CbC reporting.");
                        }
                    }

                    var serverGroup = DatabaseSelector.TrackGroup(db, group.ID);

                    // These checks run before any change is recorded, so a failure here leaves the
                    // tracked group unchanged.
                    TaxPayerGroupCompanyDivisionChecks(db, group.ID, group.IsTaxPayer);

                    // Each assignment goes through LogChange so that the change is recorded
                    // against this transaction and user.
                    LogLogic.LogChange(db.TransactionID, serverGroup.GroupID, lockInfo.UserID, serverGroup, r =>
                    {
                        r.GroupName = group.Name;
                        r.ShowForeignTax = group.ForeignCompanyTax;
                        r.StartingRate = group.StartingRate;
                        r.ExcludeFromAllCompaniesList = group.ExcludeFromAllCompaniesList;
                        r.SortMode = (byte)group.SortMode;
                        r.IsTaxPayer = group.IsTaxPayer;
                        r.IsCBCGroup = group.IsCBCGroup;
                    });

                    {
                        await db.SaveChangesAsync();
                    }
                }
                finally
                {
                    // A once-off lock is released whether the save succeeds or throws.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }

        internal enum TRPart
        {
            Tax_Return, Accrual, Difference
        }

        /// <summary>
        /// The dictionary maps display sequence to company ID. Accessible companies that are not in
        /// it are placed after the highest given sequence.
        /// </summary>
        public static async Task SetSortOrder(IRenveFenDbContext db, int groupID, Dictionary<int, int> companySortOrder, LockInfo lockInfo)
        {
            using (tracer.TraceMethodEnterLeave(new Tuple<string, string>("traceLevel", "1")))
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    var companies = await FetchHelper.SelectCompaniesAccessibleByGroupAndUser(db, groupID, lockInfo.UserID);

                    // The existing rows for the group are removed first, so the new set fully
                    // replaces them within the same save.
                    foreach (var rec in DatabaseSelector.TrackGroupCompanyOrdersByGroup(db, groupID))
                    {
                        db.GroupCompanyOrder.Remove(rec);
                    }

                    int lastSequence = 0;

                    foreach (var rec in companySortOrder)
                    {
                        var groupCompanyOrder = db.GroupCompanyOrder.Create();
                        db.GroupCompanyOrder.Add(groupCompanyOrder);

                        LogLogic.LogChange(db.TransactionID, groupCompanyOrder.GroupID, lockInfo.UserID, groupCompanyOrder, o =>
                        {
                            o.GroupID = groupID;
                            o.CompanyID = rec.Value;
                            o.Sequence = rec.Key;
                        });

                        // Tracks the highest sequence supplied, whatever order the entries come
                        // in. For example, keys 1 and 3 give 3.
                        if (rec.Key > lastSequence)
                            lastSequence = rec.Key;

                        // Companies that were given a sequence are dropped here, leaving only the
                        // ones still to be appended.
                        companies.RemoveAll(x => x.CompanyID == rec.Value);
                    }

                    foreach (var company in companies)
                    {
                        // Following the example, with a highest key of 3, two unlisted companies
                        // get 4 and 5. With an empty dictionary they get 1, 2 and so on, in the
                        // order they were fetched.
                        lastSequence++;

                        var groupCompanyOrder = db.GroupCompanyOrder.Create();
                        db.GroupCompanyOrder.Add(groupCompanyOrder);

                        LogLogic.LogChange(db.TransactionID, groupCompanyOrder.GroupID, lockInfo.UserID, groupCompanyOrder, o =>
                        {
                            o.GroupID = groupID;
                            o.CompanyID = company.CompanyID;
                            o.Sequence = lastSequence;
                        });
                    }

                    {
                        await db.SaveChangesAsync();
                    }
                }
                finally
                {
                    // As in UpdateGroup, a once-off lock is removed even when the save fails.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
        }
    }
}
