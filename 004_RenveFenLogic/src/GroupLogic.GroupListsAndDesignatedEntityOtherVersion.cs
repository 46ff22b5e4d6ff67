using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using RenveFen.Data;
using AutoMapper;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities;
using System.Data.Entity.Validation;
using Z.EntityFramework.Extensions;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using DevExpress.Data;
using Z.EntityFramework.Plus;
using Group = RenveFen.Framework.Model.Entities.Group;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
#nullable enable

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
#if OTHER_VERSION // the copy built is GroupLogic.DivisionChecksAndUpdateGroup.cs (there a company that is not a division is Company.IsDivision == false)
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
                // Every link of this group counts here. A legal entity that is not a head company
                // then fails the check, and
                // the message names each such company.
                var divisionsLinkedWithToATaxpayerGroup = allCompanies.Where(cg => cg.GroupID == groupId && cg.Company.CompanyType == CompanyTypeEnum.LegalEntity && !cg.Company.IsHead).ToList();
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
#endif

        public async static Task<List<CompanyForDesignatedEntity>> GroupGetDivisionsEligibleForDesignatedEntity(IRenveFenDbContext db, int groupId)
        {
            var companyGroupItems = db.CompanyForDesignatedEntity.Where(x => x.CompanyGroup.Any(y => y.GroupID == groupId));
            var companyGroupItemsLegalEntity = companyGroupItems.Where(x => x.CompanyType == CompanyTypeEnum.LegalEntity);
            // From here on the list is in memory, so the two filters below run in memory rather
            // than in SQL. A null IsSubsidiaryOfSelfAssessment counts as false.
            var companyGroupItemsTaxplannerManaged = await companyGroupItems.Where(x => x.CompanyType == CompanyTypeEnum.TaxPlannerManagedCompany).ToListAsync();
            var companyGroupItemsTaxplannerManagedLegalEntity = companyGroupItemsTaxplannerManaged.Where(x => x.IsCompanyMasterLegalEntityHoldingCompany && x.IsSubsidiaryOfSelfAssessment.GetValueOrDefault());
            var companyGroupItemsTaxplannerManagedTaxpayer = companyGroupItemsTaxplannerManaged.Where(x => x.IsTaxPayer && x.IsSubsidiaryOfSelfAssessment.GetValueOrDefault());

            // Concat keeps duplicates. A tax planner managed company that is both a master legal
            // entity holding company and a tax payer appears twice. The order of the result is
            // legal entities first, then holding companies, then tax payers.
            return companyGroupItemsLegalEntity
                .Concat(companyGroupItemsTaxplannerManagedLegalEntity)
                .Concat(companyGroupItemsTaxplannerManagedTaxpayer).ToList();
        }

        public static List<CompanyForDesignatedEntity> GroupGetDivisionsEligibleForDesignatedEntityCheckForSameGoldminingRate(IRenveFenDbContext db, int groupId)
        {
            // SingleOrDefault returns null for an unknown id. The null-forgiving operator below
            // only silences the warning, so a missing group ends in a NullReferenceException.
            var group = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company).Select(z => z.CompanyIncomeCategory)).SingleOrDefault(x => x.GroupID == groupId);
            Dictionary<CompanyIncomeCategory, decimal> goldMiningTaxRates = new Dictionary<CompanyIncomeCategory, decimal>();
            var allIncomeCategories = group!.CompanyGroup
                .Where(x => x.Company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                .SelectMany(y => y.Company.CompanyIncomeCategory)
                .ToList();

            // The result holds only companies that pass the division check at the current local
            // time. DateTime.Now is read again for each row.
            return group!.CompanyGroup
                .Where(x => x.Company.IsCompanyDivisionUsingDangerousDateCheck(DateTime.Now))
                .Select(z => new CompanyForDesignatedEntity(z.Company))
                .ToList();
        }
        #region Create

        public async static Task CreateStandardGoldminingIntrestRate(IRenveFenDbContext db,decimal GoldminingRate ,int groupID, LockInfo lockInfo)
        {
            // An unknown group id is ignored and nothing is saved.
            var group = await db.Group.Include(x=>x.CompanyGroup).SingleOrDefaultAsync(x => x.GroupID == groupID);
            if (group != null)
            {
                group.StandardGoldminingIntrestRate = GoldminingRate;
                group.UpdatedBy = lockInfo!.UserIdentity;
                group.UpdatedDate = lockInfo!.UpdatedDate;

                // This call runs before SaveChangesAsync, so anything it changes on the tracked
                // group is saved in the same call as the new rate.
                await RenveFen7During2024Conversions.PopulateBasisScheduleBeforeAfterNov2024(db, group);

                await db.SaveChangesAsync();
            }
        }

        public async static Task CreateIncomeCategoriesForDesignatedEntity(IRenveFenDbContext db, int groupId, int targetEntityId, LockInfo lockInfo)
        {
            using (var context = GetInMemoryDatabaseContext(typeof(Company), out int revisionNumber))
            {
                var GroupTaxPlannerManagedIncomeCategory = await context.GetGroupIncomeCategory(groupId, null);

                // This throws before anything is written, so a group without tax planner managed
                // income categories leaves the target entity unchanged.
                if (!GroupTaxPlannerManagedIncomeCategory.Any())
                {
                    throw new ValidationException("Cannot set this designated entity because the group does not have any Tax Planner managed income categories.");
                }

                var allRatesForTargetEntityNotDeleted = await context.GetIncomeCategories(targetEntityId);

                var newItems = GroupTaxPlannerManagedIncomeCategory.Select(diff => new CompanyIncomeCategory()
                {
                    CompanyID = targetEntityId,
                    IncomeCategoryID = diff.IncomeCategoryID,
                    CreatedBy = lockInfo!.UserIdentity,
                    CreatedDate = lockInfo!.UpdatedDate,
                    UpdatedBy = lockInfo!.UserIdentity,
                    UpdatedDate = lockInfo!.UpdatedDate,
                    Active = true
                }).ToList();

                // Revision values are set on both the existing rows and the new rows before either
                // set is inserted. The existing rows are inserted first, then the copies taken
                // from the group.
                context.HandleRevisionvalues(allRatesForTargetEntityNotDeleted, newItems, null, editToUpdateExisting: false);

                await context.BulkInsertAsync(allRatesForTargetEntityNotDeleted);
                await context.BulkInsertAsync(newItems);

                var auditActions = new List<AuditAction>();

                // The revision number of the target company is raised only after both inserts.
                // Audit actions collected during that step are then sent out as client feedback.
                await context.UpdateEntityRevisionNumberAsync(10, typeof(Company), targetEntityId, null, auditActions, typeof(GroupLogic), auditCoreReflection: false, createdBy: lockInfo!.UserIdentity);
                await AuditFieldCRUDAction.ProduceClientFeedback(auditActions);
            }
        }

        #endregion
        #region Delete

        public async static Task DeleteGroup(IRenveFenDbContext db, int groupID, LockInfo lockInfo)
        {
            Group? group = null;

            // ---------- 1.  DB part ------------------------------------------
            using (var context = GetInMemoryDatabaseContext(typeof(Group), out int revisionNumber))
            {
                group = await context.Group.SingleOrDefaultAsync(x => x.GroupID == groupID);
                if (group == null)
                {
                    // An unknown group id is a silent no-op and sends no notification.
                    return;
                }
                // The label is read before the delete because the client notification below still
                // needs it once the row is gone.
                string label = group.Label;
                // These batch deletes run straight against the database without loading rows. The
                // group row is removed before its notes.
                await context.Group.Where(x => x.GroupID == groupID).DeleteAsync();
                await context.GroupNote.Where(x => x.GroupId == groupID).DeleteAsync();
                var clientTableUpdates = new List<ClientTableUpdate>();
                clientTableUpdates.Add(new ClientTableUpdate(group.GroupID, label, "Group"));
                // Clients are told about the delete only after both batch deletes have run.
                await context.CreateNotificationCompanyCRUD(typeof(Group), null, group.GroupID, CRUDAction.Delete, clientTableUpdates, CompanyLinkInfo.Empty);
            }
        }

        #endregion
        #region Read

        /// <summary>
        ///     Gets a list of groups as an XML string.
        /// </summary>
        /// <param name="db">Database context to connect to.</param>
        /// <returns>List of groups in XML string form.</returns>
        public static async Task<string> GetGroupListXML(IRenveFenDbContext db)
        {
            var groups = RenveFen.Framework.Model.DatabaseSelector.SelectAllGroups(db);

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }

        public static List<RenveFen.Data.Group> GetGroupListObject(IRenveFenDbContext db)
        {
            var groups = RenveFen.Framework.Model.DatabaseSelector.SelectAllGroups(db);

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            return data;
        }

#if OTHER_VERSION // the copy built is GroupLogic.GroupListAndGroupXml.cs (this one lists Data.Group rows filtered on Group.IsReal, which exists nowhere; the client reads a "gl" list of CompanyGroups)
        /// <summary>
        ///     Gets a list of groups as an XML string.
        /// </summary>
        /// <param name="db">Database context to connect to.</param>
        /// <returns>List of group XML string form.</returns>
        public static async Task<string> GetRelatedGroupListObject(IRenveFenDbContext db)
        {
            // This returns real tax payer groups, plus real non tax payer groups whose name is
            // exactly "Head".
            var groups = await db.Group.Where(x => (x.IsReal && x.IsTaxPayer) || (x.IsReal && x.GroupName == "Head" && !x.IsTaxPayer)).ToListAsync();

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }
#endif

        /// <summary>
        /// Get list of designated companies
        /// </summary>
        public static async Task<List<CompanyForDesignatedEntity>> GetDesignatedEntityList(IRenveFenDbContext db, int groupID)
        {
            var company = await GroupGetDivisionsEligibleForDesignatedEntity(db, groupID);
            return company.ToList();
        }

        public static List<CompanyForDesignatedEntity> GetDesignatedEntityGoldMiningTaxRateCheck(IRenveFenDbContext db, int groupID)
        {
            // Distinct removes duplicates according to the equality that
            // CompanyForDesignatedEntity defines.
            var companys = GroupGetDivisionsEligibleForDesignatedEntityCheckForSameGoldminingRate(db, groupID).Distinct().ToList();
            return companys;
        }

        #endregion
        #region Update

        /// <summary>
        /// Besides setting the group rate, this pushes the same rate to every legal entity company
        /// in the group.
        /// </summary>
        public async static Task CreateStandardGoldminingIntrestRateForAllCompanies(IRenveFenDbContext db, decimal GoldminingRate, int groupID, LockInfo lockInfo)
        {
            var group = await db.Group.Include(x => x.CompanyGroup).SingleOrDefaultAsync(x => x.GroupID == groupID);
            if (group != null)
            {
                group.StandardGoldminingIntrestRate = GoldminingRate;
                group.UpdatedBy = lockInfo!.UserIdentity;
                group.UpdatedDate = lockInfo!.UpdatedDate;

                // Only legal entity companies are touched; other company types keep their rates.
                foreach (var item in group.CompanyGroup.Where(x=>x.Company.CompanyType == CompanyTypeEnum.LegalEntity))
                {
                    // When a company already has rate rows, only the first one is updated and any
                    // others keep their old values.
                    if(item.Company.GoldmingStandardInterestRates.Any())
                    {
                        item.Company.GoldmingStandardInterestRates.FirstOrDefault()!.DesignatedEntityGoldplanInterestRate = GoldminingRate;
                        item.Company.GoldmingStandardInterestRates.FirstOrDefault()!.UpdatedBy = lockInfo!.UserIdentity;
                        item.Company.GoldmingStandardInterestRates.FirstOrDefault()!.UpdatedDate = lockInfo!.UpdatedDate;
                    }
                    else
                    {
                        int revisionNumber = item.Company.GetRevisionNumberProperty();

                        var gold = new GoldmingStandardInterestRate();
                        gold.IsDesignatedEntityPaysGoldplanRate = true;
                        gold.DesignatedEntityGoldplanInterestRate = GoldminingRate;
                        gold.IsGoldmingFull = true;
                        // A revision number of -1 means no revision is known, so the start
                        // revision is stored as null. A value such as 12 is stored unchanged.
                        gold.StartDateRevision = revisionNumber != -1 ? revisionNumber : (int?)null;
                        // A null end revision leaves the new rate open-ended.
                        gold.EndDateRevision = null;
                        gold.CompanyID = item.Company.CompanyID;
                        gold.CreatedBy = lockInfo!.UserIdentity;
                        gold.CreatedDate = lockInfo!.UpdatedDate;
                        gold.UpdatedBy = lockInfo!.UserIdentity;
                        gold.UpdatedDate = lockInfo!.UpdatedDate;
                        item.Company.GoldmingStandardInterestRates.Add(gold);

                    }
                }
                // A single save commits the group change and every rate update or insert together.
                await db.SaveChangesAsync();
            }
        }

        #endregion

        #region CompanyGroup
        public async static Task<string> GetCompanyGroupListXML(IRenveFenDbContext db, int companyID)
        {
            var groups = RenveFen.Framework.Model.DatabaseSelector.SelectAllDivisionGroups(db, companyID);

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }
        public static async Task<string> GetDivisionGroupListXML(IRenveFenDbContext db, int companyID, DateTime date)
        {
            var groups = RenveFen.Framework.Model.DatabaseSelector.SelectAllDivisionGroups(db, companyID, date);

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }
        /// <summary>
        /// Get tax payer group associted with a division.
        /// </summary>
        /// <param name="db">Database context to connect to</param>
        /// <param name="companyID">Company ID to filter records</param>
        /// <returns>Groups in XML string form</returns>
        public static async Task<string> GetTaxPayerGroupListXML(IRenveFenDbContext db, int companyID)
        {
            var groups = RenveFen.Framework.Model.DatabaseSelector.SelectAllTaxpayerGroups(db, companyID);
            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }
        #endregion
#if OTHER_VERSION // the copy built is GroupLogic.CreateGroupXML.cs (this one needs DataGridBuilder, which exists nowhere)
        internal static async Task<GridResult> CreateGroupXML(IRenveFenDbContext db)
        {
            // Create the grid results
            var result = await DataGridBuilder.SelectGroups(db, db.Group.AsQueryable<Group>());

            return result;
        }
#endif

        #region xml export
#if OTHER_VERSION // the copy built is GroupLogic.GroupListAndGroupXml.cs (this one returns a plain group list, not the grid the client draws)
        public async static Task<string> GetGroupXML(IRenveFenDbContext db)
        {
            var groups = DatabaseSelector.SelectAllGroups(db);

            // Map EF entities to POCO data objects
            var data = new List<Data.Group>();
            foreach (var item in groups)
            {
                var d = new Data.Group().CopyFrom(item);
                data.Add(d);
            }

            // Now serialize the data into XML
            return await data.ToXMLAsync();
        }
#endif
        #endregion
    }
}
