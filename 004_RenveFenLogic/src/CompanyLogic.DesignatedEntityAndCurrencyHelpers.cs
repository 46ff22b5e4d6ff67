using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;

namespace RenveFen.Logic
{
    public static partial class CompanyLogic
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CompanyLogic));

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyCurrencyAndListXml.cs
        public static async Task<string> GetCompanyCurrencyXML(IRenveFenDbContext db, int companyID)
        {
            // For a zero or negative id, no query runs and null is passed on to the table builder.
            List<CompanyCurrency> companyCurrencies = null;
            if (companyID > 0)
                companyCurrencies = await GetSelectableCompanyCurrenciesAsync(db, companyID);
            var DS = new DataSet("contents");
            DataTable DT = ToDataTable.ToDT("system", companyCurrencies);
            DS.Tables.Add(DT);
            string retVal = DS.GetXml();
            // The XML was already captured as a string, so clearing the data set does not change
            // the returned value.
            DS.Clear();
            return retVal;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.GetCompanyListXML.cs
        public static async Task<string> GetCompanyListXML(IRenveFenDbContext db, int currentUserID, int toMatchLocalCompanyId = 0)
        {
            // The synchronous EF query runs on a thread-pool thread. Include loads each group's
            // companies in the same query.
            var groups = await Task.Run(() => db.Group
                .Include(x => x.Companies)
                .Where(x => x.UserGroups.Any(y => y.EmployeeID == currentUserID) && x.Status == "A")
                .ToList());

            var groupIds = groups.Select(x => x.GroupID).ToList();
            // groupIds is a local list, which EF turns into an IN clause. Only companies in the
            // user's active ("A") groups are returned.
            var companies = await Task.Run(() => db.Company
                .Where(x => x.CompanyGroups.Any(y => groupIds.Contains(y.GroupID)))
                .ToList());
            var DS = new DataSet("contents");
            DataTable DT = ToDataTable.ToDT("company", companies);
            DS.Tables.Add(DT);
            return DS.GetXml();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.GetCompanyListWithOutXML.cs
        public static async Task<List<RenveFen.Data.Company>> GetCompanyListWithOutXML(IRenveFenDbContext db, int currentUserID, int toMatchLocalCompanyId = 0)
        {
            // This is the same user and active-status filter as GetCompanyListXML, but only the
            // ids are fetched.
            var groupIds = await Task.Run(() => db.Group
                .Where(x => x.UserGroups.Any(y => y.EmployeeID == currentUserID) && x.Status == "A")
                .Select(x => x.GroupID)
                .ToList());

            var companies = await Task.Run(() => db.Company
                .Where(x => x.CompanyGroups.Any(y => groupIds.Contains(y.GroupID)))
                .ToList());

            // AutoMapper converts the EF entities to the RenveFen.Data.Company type returned to
            // callers.
            return Mapper.Map<List<RenveFen.Data.Company>>(companies);
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyXmlGetters.cs
        public static async Task<string> GetGroupCompanyListXML(IRenveFenDbContext db, int groupID, int currentUserID)
        {
            return await Task.Run(() =>
            {
                var DS = new DataSet("contents");
                var userGroups = db.UserGroup.Where(x => x.EmployeeID == currentUserID).ToList();
                var iGroups = new List<int>();

                iGroups.Add(groupID);
                // The requested group is only added if the user belongs to it. Otherwise this
                // table starts empty.
                DataTable DT = ToDataTable.ToDT("Groups", userGroups.Select(x => x.Group).Where(x => x.GroupID == groupID).ToList());
                // The table is named "Groups" here because the Merge below looks it up with
                // DS.Tables["Groups"].
                DT.TableName = "Groups";
                DS.Tables.Add(DT);
                foreach (var item in userGroups)
                {
                    // Child groups are found through UserGroup.ParentGroupID. Only children the
                    // user belongs to are added. Their ids are collected so their company links
                    // are included below.
                    if (item.ParentGroupID == groupID)
                    {
                        iGroups.Add(item.GroupID);
                        DT = ToDataTable.ToDT("Groups", userGroups.Select(x => x.Group).Where(x => x.GroupID == item.GroupID).ToList());
                        DT.TableName = "Groups";
                        DS.Tables["Groups"].Merge(DT);
                    }
                }
                // This table holds the links for the requested group and every child added above.
                DT = ToDataTable.ToDT("companies", db.CompanyGroup.Where(x => iGroups.Contains(x.GroupID)).ToList());
                DT.TableName = "CompanyGroup";
                DS.Tables.Add(DT);
                return DS.GetXml();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyXmlGetters.cs
        public static async Task<CompanyTaxPeriodSelectionData> GetCompanyTaxPeriodSelectionData(IRenveFenDbContext db,
            int currentUserID)
        {
            return await Task.Run(() =>
            {
                CompanyTaxPeriodSelectionData retVal = new CompanyTaxPeriodSelectionData();

                var userGroups = db.UserGroup.Where(x => x.EmployeeID == currentUserID).ToList();

                // Top-level groups with ParentGroupID 0 are left out, so their company links are
                // not returned either.
                foreach (var item in userGroups.Select(x => x.Group).Where(x => x.ParentGroupID != 0))
                    retVal.GroupList.Add(new CompanyTaxPeriodSelectionData.Group
                    {
                        GroupId = item.GroupID,
                        GroupName = item.GroupName,
                        ParentGroupId = item.ParentGroupID
                    });


                var userCompanyGroups = db.CompanyGroup.Where(x => retVal.GroupList.Select(y => y.GroupId).ToList().Contains(x.GroupID))
                    .ToList();

                foreach (var item in userCompanyGroups)
                    retVal.CompanyGroupList.Add(new CompanyTaxPeriodSelectionData.CompanyGroup
                    {
                        GroupId = item.GroupID,
                        CompanyId = item.CompanyID
                    });

                // This query filters only on status code "F", not on the user's companies or
                // groups.
                var taxPeriods = db.TaxPeriod
                    .Where(x => x.TaxPeriodStatus.Code == "F").ToList();

                foreach (var item in taxPeriods)
                    retVal.TaxPeriodList.Add(new CompanyTaxPeriodSelectionData.TaxPeriod
                    {
                        TaxPeriodId = item.TaxPeriodID,
                        CompanyId = item.CompanyID,
                        TaxYearId = item.TaxYearID,
                        StartDate = item.StartDate,
                        EndDate = item.EndDate,
                        PeriodNumber = item.PeriodNumber
                    });

                return retVal;
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyCurrencyAndListXml.cs
        public static async Task<List<RenveFen.Framework.Model.Entities.Company>> GetCompanyListAvailableToUser(IRenveFenDbContext db, int UserID)
        {
            return await Task.Run(() =>
            {
                // This method matches on Employee.UserID, while the other methods here match on
                // EmployeeID.
                var retVal = db.Company
                        .Where(x => x.CompanyGroups.Any(y => y.Group.UserGroups.Any(z => z.Employee.UserID == UserID)))
                        .ToList();
                return retVal;

            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyCurrencyAndListXml.cs
        public static async Task<string> GetCompanyLastTaxPeriodXML(IRenveFenDbContext db, int companyID)
        {
            return await Task.Run(() =>
            {
                var DS = new DataSet("contents");

                var q = db.TaxPeriod
                    .Where(x => x.CompanyID == companyID &&
                        x.TaxPeriodStatus.Code == TaxPeriodStatus.ClosedCode)
                    .ToList();

                if (q != null)
                {
                    // If there are no closed periods, no table is added and the XML holds only the
                    // empty "contents" data set.
                    if (q.Count > 0)
                    {
                        DataTable DT = ToDataTable.ToDT("system", q);
                        DT.TableName = "TaxYear";
                        DS.Tables.Add(DT);
                    }
                }

                return DS.GetXml();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.DeleteCurrencyAndApprovedList.cs
        public static async Task<string> GetApprovedCompanyListXML(IRenveFenDbContext db, int currentUserID)
        {
            return await Task.Run(() =>
            {
                var groups = db.Group
                    .Include(x => x.Companies)
                    .Where(x => x.UserGroups.Any(y => y.EmployeeID == currentUserID) && x.Status == "A")
                    .ToList();

                // A company that belongs to several of the user's active groups appears once for
                // each of those groups.
                var companies = groups.SelectMany(y => y.Companies).ToList();

                var DS = new DataSet("contents");
                DataTable DT = ToDataTable.ToDT("company", companies);
                DS.Tables.Add(DT);

                DT = ToDataTable.ToDT("group", groups);
                DT.TableName = "groups";
                DS.Tables.Add(DT);

                return DS.GetXml();
            });
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CreateCompanyXML.cs
        internal static async Task<GridResult> CreateCompanyXML(IRenveFenDbContext db, int currentUserID)
        {
            // Create the admin companies data table


            var userGroups = await db.UserGroup
                .Where(x => x.EmployeeID == currentUserID)
                .Select(x => x.Group)
                .ToListAsync();

            // All unlocked company groups are loaded, then matched against the user's groups in
            // memory.
            IEnumerable<CompanyGroup> queryResults = await db.CompanyGroup
                .Where(x => x.Locked == false)
                .ToListAsync();

            // A company linked to several of the user's groups appears once per link.
            var admin = queryResults.Where(companyGroup => userGroups.Select(group => group.GroupID).Contains(companyGroup.GroupID))
                .Select(x => x.Company)
                .OrderBy(x => x.CompanyName)
                .ToList();

            var DS = new DataSet("contents");
            DataTable DT = ToDataTable.ToDT("company", admin);
            DT.TableName = "admin";
            DS.Tables.Add(DT);

            // Create the client companies data table
            IEnumerable<UserGroup> userQuery = await db.UserGroup
                .Where(x => x.Locked == false)
                .ToListAsync();

            var client = userQuery.Where(x =>
                    x.EmployeeID == currentUserID &&
                    (x.ClientID == null || admin.Select(y => y.CompanyID).Contains((int)x.ClientID)) &&
                    x.GroupID != null)
                .Select(x => new
                {
                    Group = x.Group,
                    Company = x.Client
                })
                .ToList();

            var gs = client.Select(x => new CompanyListGroup()
            {
                groupID = x.Group.GroupID,
                companyID = x.Company?.CompanyID,
                groupName = x.Group.GroupName,
                companyName = x.Company?.CompanyName
            }).ToList();

            // The parent group is joined with a left join, so groups without a parent are still
            // returned. For those groups, pg is empty.
            var userGrps = await (from up in db.UserGroup
                join gp in db.Group on up.GroupID equals gp.GroupID
                join pg in db.Group on gp.ParentGroupID equals (int?)pg.GroupID into parentGroup
                from pg in parentGroup.DefaultIfEmpty()
                where up.EmployeeID == currentUserID
                select new
                {
                    gp.GroupID,
                    gp.GroupName,
                    GroupParentGroupID = gp.ParentGroupID,
                    gp.ParentGroup,
                    gp.BusinessType,
                    pg.PartnershipEdocs,
                    gp.ReferenceFormat,
                    gp.DesignatedEntityCompanyID
                }).ToListAsync();

            var gs2 = userGrps.Select(x => new CompanyListGroup()
            {
                groupID = x.GroupID,
                groupName = x.GroupName,
                companyID = null,
                companyName = null,
                businessType = x.BusinessType,
                parentGroupId = x.GroupParentGroupID?? 0,
                partnershipEdocs = x.PartnershipEdocs,
                referenceFormat = x.ReferenceFormat,
                designatedEntityCompanyId = x.DesignatedEntityCompanyID?? 0
            }).ToList();

            gs.AddRange(gs2);

            // This query is deferred, so each Select and Where below runs it again over gs.
            var groupsWhereUserIsDirectlyLinkedToClientCompany = gs.Where(x =>
                x.MatchOnCompanyId == null);

            // A row with no company (every gs2 row) is logged as company id 0.
            var listOfCompanyIds = groupsWhereUserIsDirectlyLinkedToClientCompany.Select(x => x.companyID ?? 0).ToList();

            log.Debug("listOfCompanyIds: " + SerializationHelper.SerializeArg(listOfCompanyIds));

            var parentGroupIds = groupsWhereUserIsDirectlyLinkedToClientCompany.Select(x => x.parentGroupId ?? 0).ToList();

            log.Debug("parentGroupIds: " + SerializationHelper.SerializeArg(parentGroupIds));

            // Only rows that already passed the MatchOnCompanyId == null filter above reach
            // CheckXgroupValidGroupByIds.
            var validXgroups = groupsWhereUserIsDirectlyLinkedToClientCompany
                .Where(CheckXgroupValidGroupByIds).ToList();

            DT = ToDataTable.ToDT("client", validXgroups);
            DT.TableName = "client";
            DS.Tables.Add(DT);

            return new GridResult(DS.GetXml());
        }
#endif

#if OTHER_VERSION // called only by the other copy of CreateCompanyXML (this file); CreateCompanyXML is built from CompanyLogic.CreateCompanyXML.cs
        /// <summary>
        /// A row passes if it has no parent group id or has a MatchOnCompanyId. Rows built in gs
        /// never set parentGroupId, so they pass on the first test. Rows built in gs2 always get 0
        /// or a parent id, so they depend on the second test.
        /// </summary>
        private static bool CheckXgroupValidGroupByIds(CompanyListGroup xGroup)
        {
            return xGroup.parentGroupId == null ||
                   xGroup.MatchOnCompanyId != null;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyXmlGetters.cs
        public static async Task<string> GetCompanyXML(IRenveFenDbContext db, int currentUserID)
        {
            GridResult result = await CreateCompanyXML(db, currentUserID);
            return result.xml;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from CompanyLogic.CompanyXmlGetters.cs
        public static async Task<string> GetLinkCompanyXML(IRenveFenDbContext db, int userGroupID)
        {
            return await Task.Run(() =>
            {
                // Rows are keyed by a group id, although the parameter is named userGroupID. Each
                // row carries the group, its business type and the linked client, which may be
                // null.
                var query = db.UserGroup
                    .Where(x => x.GroupID == userGroupID)
                    .Select(x => new
                    {
                        x.GroupID,
                        x.Group,
                        x.Group.BusinessType,
                        x.ClientID,
                        x.Client
                    }).ToList();

                var DS = new DataSet("contents");
                DataTable DT = ToDataTable.ToDT("company", query);
                DT.TableName = "link";
                DS.Tables.Add(DT);

                return DS.GetXml();
            });
        }
#endif

        public static bool IsADesignatedEntity(IRenveFenDbContext db, int companyId)
        {
            // Returns true if one or more groups name this company as their designated entity.
            return db.Group.Any(x => x.DesignatedEntityCompanyID == companyId);
        }


        #region Private Methods

        private static async Task<List<CompanyCurrency>> GetSelectableCompanyCurrenciesAsync(IRenveFenDbContext db,
            int CompanyID)
        {
            // Get a list of company currency linked to this company, excluding base currency
            var selectedCompanyCurrencies = await db.CompanyCurrency
                .Where(x => x.CompanyID == CompanyID &&
                            x.ChangeLC == true &&
                            x.ChangeFC == false)
                .ToListAsync();

            return selectedCompanyCurrencies;
        }

        public static Dictionary<int, bool> GetAllDesignatedEntityForCompanyIds(IRenveFenDbContext db, List<int> companyIds)
        {
            // Every requested id starts as false, so callers can index any id they passed. A
            // duplicate id in companyIds makes ToDictionary throw.
            var retVal = companyIds.ToDictionary(x => x, _ => false);

            // The ids come from the database only where they are in companyIds, so the indexer
            // below only updates existing keys. Distinct keeps a company that designates several
            // groups to one update.
            foreach (var companyId in db.Group.Where(x => x.DesignatedEntityCompanyID != null && companyIds.Contains(x.DesignatedEntityCompanyID.Value)).Select(x => x.DesignatedEntityCompanyID.Value).Distinct().ToList())
            {
                retVal[companyId] = true;
            }

            return retVal;
        }

        #endregion Private Methods
    }
}
