using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Data.Extensions;
using Version = RenveFen.Framework.Model.Entities.Version;
using System.Data.Entity;
using System.Web;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        #region Income Category
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.WinForm.cs
        /// <summary>
        /// Builds grid rows for one company's income categories, read without change tracking since
        /// the rows are only serialized. Errors are logged through the context and then rethrown,
        /// with the stack trace kept.
        /// </summary>
        internal static async Task<GridResult> CreateIncomeCategoryXML(IRenveFenDbContext db, int companyID)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams, companyID);

                // Only categories whose CompanyId equals companyID are included; an unknown
                // company gives a grid with no rows.
                foreach (IncomeCategory incomeCategory in
                    await db.IncomeCategory.AsNoTracking().Where(c => c.CompanyId == companyID).ToListAsync())
                {
                    result.rows.Add(new GridResultRow(incomeCategory.IncomeCategoryId, incomeCategory.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
        public static async Task<string> GetIncomeCategoryXML(IRenveFenDbContext db, int companyID)
        {
            return (await CreateIncomeCategoryXML(db, companyID)).XML.ToString();
        }
#endif
        #endregion
        #region Reference Type
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateReferenceTypeXML.cs
        internal static async Task<GridResult> CreateReferenceTypeXML(IRenveFenDbContext db)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams);

                // Limited to reference types of the ApplicationIdBasis application.
                foreach (var refType in
                    await db.RefType.AsNoTracking().Where(c => c.ApplicationId == SystemConstants.ApplicationIdBasis)
                        .ToListAsync())
                {
                    result.rows.Add(new GridResultRow(refType.RefTypeId, refType.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
        public static async Task<string> GetReferenceTypeXML(IRenveFenDbContext db)
        {
            return (await CreateReferenceTypeXML(db)).XML.ToString();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
        public static async Task<string> GetReferenceTypeListXML(IRenveFenDbContext db)
        {
            try
            {
                // This query has no AsNoTracking, unlike the grid builders, so the loaded codes
                // stay tracked by the context.
                return (await db.RefType.Where(c => c.ApplicationId == SystemConstants.ApplicationIdBasis)
                    .Select(c => c.ReferenceCode).ToListAsync()).AsXml(new XElement("rl")).SaveOptions(SaveOptions.DisableFormatting).ToString();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

        #endregion
        #region Reference Code

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateReferenceCodeXML.cs
        internal static async Task<GridResult> CreateReferenceCodeXML(IRenveFenDbContext db)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams);

                foreach (ReferenceCode referenceCode in
                         await db.ReferenceCode.AsNoTracking().ToListAsync())
                {
                    result.rows.Add(new GridResultRow(referenceCode.RefCodeId, referenceCode.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
        public static async Task<string> GetReferenceCodeXML(IRenveFenDbContext db)
        {
            return (await CreateReferenceCodeXML(db)).XML.ToString();
        }
#endif

        #endregion
        #region Tax Year
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserGroupXml.cs
        internal static async Task<GridResult> CreateTaxYearXML(IRenveFenDbContext db, int currentUserID)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams, currentUserID);

                // SingleOrError is applied to the lookup of the current user; the chosen
                // IQueryable is only run by ToListAsync below, so the report-rights check decides
                // which years are fetched.
                IQueryable<TaxYear> taxyears = (await db.Get<User>(v => v.UserId == currentUserID))
                    .SingleOrError().RenveFen.UserGroup.UserCanRunReports()
                        ? db.TaxYear // Users that can run reports can view all years
                        : db.TaxYear.Where(t => t.Title != "00000"); // Others cannot view 00000

                foreach (var taxYear in await taxyears.ToListAsync())
                {
                    result.rows.Add(new GridResultRow(taxYear.TaxYearId, taxYear.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        public static async Task<string> GetTaxYearXML(IRenveFenDbContext db, int currentUserID)
        {
            return (await CreateTaxYearXML(db, currentUserID)).XML.ToString();
        }
#endif
        #endregion
        #region User Group
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserGroupXml.cs
        internal static async Task<GridResult> CreateUserGroupXML(IRenveFenDbContext db)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams);

                // Only user groups of the ApplicationIdTaxWizPlus application are listed.
                foreach (UserGroup userGroup in
                    await db.UserGroup.Where(c => c.ApplicationId == SystemConstants.ApplicationIdTaxWizPlus)
                        .ToListAsync())
                {
                    result.rows.Add(new GridResultRow(userGroup.UserGroupId, userGroup.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        public static async Task<string> GetUserGroupXML(IRenveFenDbContext db)
        {
            return (await CreateUserGroupXML(db)).XML.ToString();
        }
#endif
        #endregion
        #region Role & User

        /// <summary>
        /// Reads role names from the configured ASP.NET role provider rather than from db, and has
        /// no error logging, so provider failures reach the caller unlogged.
        /// </summary>
        public static string GetRoleListXML()
        {
            string[] roles = System.Web.Security.Roles.GetAllRoles();
            RenveFen.Utilities.XmlList rl = new RenveFen.Utilities.XmlList("rl");

            foreach (string role in roles)
            {
                Role r = new Role { Value = role };
                rl.Add(r);
            }

            return rl.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserXmlAndCategoryDeletion.cs
        internal static async Task<GridResult> CreateUserXML(IRenveFenDbContext db, int requestingUserID)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams, requestingUserID);

                // A null key list means no key filter and all users are loaded; a non-null list,
                // even an empty one, limits the result to those IDs, so an empty list yields no
                // rows.
                List<int> userIdsToGet = _gridParams.KeyValues();

                IEnumerable<User> users;
                // Sorting happens in memory after ToListAsync, by first name and then last name.
                if (userIdsToGet == null)
                    users = (await db.User.AsNoTracking().ToListAsync()).OrderBy(c => c.FirstName).ThenBy(c => c.LastName);
                else
                    users = (await db.User.AsNoTracking().Where(c => userIdsToGet.Contains(c.UserID)).ToListAsync())
                        .OrderBy(c => c.FirstName).ThenBy(c => c.LastName);

                foreach (User user in users)
                {
                    result.rows.Add(new GridResultRow(user.UserID, user.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        public static async Task<string> GetUserXML(IRenveFenDbContext db, int requestingUserID)
        {
            return (await CreateUserXML(db, requestingUserID)).XML.ToString();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UserAndProvTaxYearQueries.cs
        public static async Task<string> GetLinkUserXML(IRenveFenDbContext db, int userGroupID)
        {
            try
            {
                // Returns the IDs of users linked to the group through ApUser; an unknown group ID
                // gives an empty "rl" element.
                return (await db.ApUser
                        .Where(c => c.UserGroupId == userGroupID)
                        .Select(c => c.UserId).ToListAsync()).AsXml(new XElement("rl")).SaveOptions(SaveOptions.DisableFormatting)
                    .ToString();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.TaxYearAndUserQueries.cs
        public static async Task<IEnumerable<User>> GetUsers(IRenveFenDbContext db)
        {
            // Loads every user with change tracking and no filter or ordering.
            return await db.User.ToListAsync();
        }
#endif
        #endregion

        #region Audit Log
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
        public static async Task<IEnumerable<string>> GetAuditEntityList(IRenveFenDbContext db)
        {
            // DISTINCT returns each entity type once, with no ORDER BY, so the order is whatever
            // the database returns.
            return await db.Database.SqlQuery<string>("SELECT DISTINCT(EntityType) FROM AuditLog").ToListAsync();
        }
#endif
        #endregion

        #region Version Utilities

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.ReferenceAndTRYearXml.cs
        public static async Task<Version> GetSpecificVersion(IRenveFenDbContext db, int databaseVersionNumber)
        {
            try
            {
                // Returns null when no row has this version number; if several share it,
                // FirstOrDefault picks one with no defined order.
                return await db.Version.AsNoTracking().Where(v => v.DatabaseVersionNumber == databaseVersionNumber)
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif
        #endregion

        #region Audit Log Search

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AuditSearchAndCurrencySwap.cs
        public static async Task<IEnumerable<AuditLogEntry>> SearchAuditLogEntries(IRenveFenDbContext db, AuditLogSearchParameters searchParameters)
        {
            try
            {
                var queryParameters = new List<SqlParameter>();
                var whereClauses = new List<string>();

                // A null argument means no filters, so the query returns the whole audit log
                // ordered by date.
                if (searchParameters == null)
                    searchParameters = new AuditLogSearchParameters();

                if (searchParameters.StartDate.HasValue)
                {
                    // Both date bounds are inclusive; with only one of StartDate or EndDate set,
                    // the range is open on the other side.
                    whereClauses.Add("AuditLog.AuditDate >= @startDate");
                    queryParameters.Add(new SqlParameter("startDate", searchParameters.StartDate));
                }

                if (searchParameters.EndDate.HasValue)
                {
                    whereClauses.Add("AuditLog.AuditDate <= @endDate");
                    queryParameters.Add(new SqlParameter("endDate", searchParameters.EndDate));
                }

                if (searchParameters.IncludeEntities.Any())
                {
                    var entities = searchParameters.IncludeEntities.ToList();
                    // Entity names are never spliced into the SQL text; only placeholder names
                    // are, for example two entities give "IN (@entity0, @entity1)" with the values
                    // bound as parameters. A null entity is bound as an empty string, so it
                    // matches only rows whose EntityType is empty.
                    whereClauses.Add($"AuditLog.EntityType IN ({string.Join(", ", entities.Select((x, index) => "@entity" + index))})");
                    for (int index = 0; index < entities.Count; index++)
                        queryParameters.Add(new SqlParameter("entity" + index, entities[index] ?? string.Empty));
                }

                if (searchParameters.IncludeUsers.Any())
                {
                    var users = searchParameters.IncludeUsers.ToList();
                    // Users are bound one parameter each, for example three users give "IN
                    // (@user0, @user1, @user2)". A null user becomes DBNull, which an IN
                    // comparison never matches.
                    whereClauses.Add($"AuditLog.UserData IN ({string.Join(", ", users.Select((x, index) => "@user" + index))})");
                    for (int index = 0; index < users.Count; index++)
                        queryParameters.Add(new SqlParameter("user" + index, (object)users[index] ?? DBNull.Value));
                }

                if (searchParameters.PrimaryKeyValues.Any())
                {
                    // All keys go into one "TablePK IN (@primaryKeyValueN, ...)" clause, so a row
                    // matching any of them is returned.
                    int keyIndex = 0;
                    foreach (var keyValue in searchParameters.PrimaryKeyValues)
                    {
                        queryParameters.Add(new SqlParameter("primaryKeyValue" + keyIndex, keyValue.Value));
                        keyIndex++;
                    }
                    whereClauses.Add($"AuditLog.TablePK IN ({string.Join(", ", Enumerable.Range(0, keyIndex).Select(index => "@primaryKeyValue" + index))})");
                }

                // Clauses are joined with AND, so every supplied filter must hold at once; when
                // none are given the WHERE keyword is left out entirely, since an empty WHERE is
                // invalid SQL.
                var sql = $@"
                    SELECT * 
                    FROM AuditLog
                    {(whereClauses.Any() ? $"WHERE {string.Join("\nAND ", whereClauses)}" : "")}
                    ORDER BY AuditLog.AuditDate";

                var countSql = $@"SELECT Count(*) FROM AuditLog {(whereClauses.Any() ? $"\nWHERE \n{string.Join("\nAND ", whereClauses)}" : "")}";
                // The count query takes copies of queryParameters and the select query below takes
                // queryParameters itself; rowCount
                // is computed here but not returned or otherwise used by this method.
                int rowCount = db.Database.SqlQuery<int>(countSql, queryParameters.Select(p => ((ICloneable)p).Clone()).ToArray()).FirstOrDefault();

                return db.Database.SqlQuery<AuditLogQueryResult>(sql, queryParameters.Cast<object>().ToArray()).Select(
                    x => new AuditLogEntry(x.AuditId, x.TransactionId, x.EntityType, x.AuditData, x.AuditDate, x.TablePK, x.UserData)).ToList();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

        public static IEnumerable<AuditLogEntry> SearchAuditLogHeadEntries(IRenveFenDbContext db, AuditLogSearchParameters searchParameters)
        {
            // With no parameters every filter is skipped and the full log is read, ordered by
            // AuditDate.
            if (searchParameters == null)
                searchParameters = new AuditLogSearchParameters(null, null, null, null, null);

            var whereClauses = new List<string>();

            // TransactionId is wrapped in ISNULL so a NULL column still maps to a string;
            // ResolvedUserData comes from the left join and is NULL when UserData has no matching
            // tbl_User row, since concatenating with NULL yields NULL.
            var selectSql = "SELECT AuditLog.AuditId , AuditLog.Description\r\n" +
                            ",AuditLog.EntityType\r\n" +
                            ",AuditLog.AuditData\r\n" +
                            ",AuditLog.AuditDate\r\n" +
                            ",AuditLog.UserData\r\n" +
                            ",AuditLog.TablePK\r\n" +
                            ",ISNULL(AuditLog.TransactionId, '') as TransactionId\r\n" +
                            ",UserDataUser.FirstName + ' ' + UserDataUser.LastName as ResolvedUserData\r\n" +
                            "\r\n";

            // LEFT OUTER JOIN keeps audit rows whose UserData matches no user, so the result count
            // is not reduced by missing users.
            var fromSql = "\r\nFROM AuditLog\r\n" +
                          "LEFT OUTER JOIN tbl_User UserDataUser ON AuditLog.UserData = UserDataUser.UserID\r\n";

            var queryParameters = new List<SqlParameter>();
            // A SqlParameter can belong to only one command's parameter collection, so the count
            // query gets its own copies built from the same values instead of reusing
            // queryParameters.
            var countParameters = new List<SqlParameter>();

            var auditLogs = db.Set<AuditLog>();

            if (searchParameters.StartDate.HasValue)
            {
                whereClauses.Add("AuditLog.AuditDate >= @startDate");
                queryParameters.Add(new SqlParameter("startDate", searchParameters.StartDate));
                countParameters.Add(new SqlParameter("startDate", searchParameters.StartDate));
            }

            if (searchParameters.EndDate.HasValue)
            {
                whereClauses.Add("AuditLog.AuditDate <= @endDate");
                queryParameters.Add(new SqlParameter("endDate", searchParameters.EndDate));
                countParameters.Add(new SqlParameter("endDate", searchParameters.EndDate));
            }

            if (searchParameters.IncludeEntities.Any())
            {
                var entities = searchParameters.IncludeEntities.ToList();
                whereClauses.Add(
                    $"AuditLog.EntityType IN ({string.Join(", ", entities.Select((x, index) => "@entity" + index))})");
                for (int index = 0; index < entities.Count; index++)
                {
                    queryParameters.Add(new SqlParameter("entity" + index, entities[index] ?? string.Empty));
                    countParameters.Add(new SqlParameter("entity" + index, entities[index] ?? string.Empty));
                }
            }

            if (searchParameters.IncludeUsers.Any())
            {
                var users = searchParameters.IncludeUsers.ToList();
                whereClauses.Add(
                    $"AuditLog.UserData IN ({string.Join(", ", users.Select((x, index) => "@user" + index))})");
                for (int index = 0; index < users.Count; index++)
                {
                    queryParameters.Add(new SqlParameter("user" + index, (object)users[index] ?? DBNull.Value));
                    countParameters.Add(new SqlParameter("user" + index, (object)users[index] ?? DBNull.Value));
                }
            }

            if (searchParameters.PrimaryKeyValues.Any())
            {
                int keyIndex = 0;
                foreach (var keyValue in searchParameters.PrimaryKeyValues)
                {
                    // As in SearchAuditLogEntries, every key becomes a separate AND condition on
                    // the same TablePK column, so more than one distinct key returns no rows.
                    whereClauses.Add("AuditLog.TablePK = @primaryKeyValue" + keyIndex);
                    queryParameters.Add(new SqlParameter("primaryKeyValue" + keyIndex, keyValue.Value));
                    countParameters.Add(new SqlParameter("primaryKeyValue" + keyIndex, keyValue.Value));
                    keyIndex++;
                }
            }

            var countSql = "SELECT Count(*) FROM AuditLog";
            var selectSqlFinal = selectSql + fromSql;
            // The WHERE text is appended only when there is at least one clause, and the same
            // clause list goes to both queries so the count and the rows are filtered alike.
            if (whereClauses.Any())
            {
                countSql += $"\r\nWHERE \r\n{string.Join("\r\nAND ", whereClauses)}";
                selectSqlFinal += $"\r\nWHERE \r\n{string.Join("\r\nAND ", whereClauses)}";
            }
            selectSqlFinal += "\r\nORDER BY AuditLog.AuditDate";

            // rowCount is computed from the same filters but is not part of the returned entries.
            var rowCount = db.Database.SqlQuery<int>(countSql, countParameters.Cast<object>().ToArray()).FirstOrDefault();

            return db.Database.SqlQuery<AuditLogQueryResult>(selectSqlFinal, queryParameters.Cast<object>().ToArray()).Select(
                    x => new AuditLogEntry(x.AuditId, x.TransactionId, x.EntityType, x.AuditData, x.AuditDate, x.TablePK, x.UserData, new Dictionary<string, string>{{"UserName", x.ResolvedUserData} }, x.Description)).ToList();
        }
        #endregion

        #region Currency
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddTaxYearAndUserGroup.cs
        internal static async Task<GridResult> CreateCurrencyXML(IRenveFenDbContext db)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams);

                foreach (Currency currency in
                    await db.Currency.AsNoTracking().ToListAsync())
                {
                    result.rows.Add(new GridResultRow(currency.CurrencyId, currency.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs (this one reads GridResult.XML, which GridResult lacks)
        public static async Task<string> GetCurrencyXML(IRenveFenDbContext db)
        {
            return (await CreateCurrencyXML(db)).XML.ToString();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs
        public static async Task<string> GetCurrencyListXML(IRenveFenDbContext db, bool onlyReportingCurrencies = false)
        {
            try
            {
                IQueryable<Currency> currency = db.Currency;
                // IsReport is nullable; null counts as not a reporting currency, so such rows are
                // excluded when onlyReportingCurrencies is true.
                if (onlyReportingCurrencies)
                    currency = currency.Where(c => c.IsReport.HasValue && (bool)c.IsReport);

                return (await currency.Select(c => c.Extract).ToListAsync()).AsXml(new XElement("rl")).SaveOptions(SaveOptions.DisableFormatting)
                    .ToString();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif


        #endregion
        #region Exchange Rate
        /// <summary>
        /// Includes only rates belonging to the given exchange-rate header; erHeaderID is also
        /// passed to GridResult.
        /// </summary>
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CreateExchangeRateXML.cs
        internal static async Task<GridResult> CreateExchangeRateXML(IRenveFenDbContext db, int erHeaderID)
        {
            try
            {
                IGridParameters _gridParams = db.GetGridParameters();
                GridResult result = new GridResult(db, _gridParams, erHeaderID);

                foreach (var exchangeRate in
                    await db.ExchangeRate.AsNoTracking().Where(c => c.ErHeaderId == erHeaderID).ToListAsync())
                {
                    result.rows.Add(new GridResultRow(exchangeRate.ErId, exchangeRate.ToCategoryIn().ToXML()));
                }

                return result;
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs (this one reads GridResult.XML, which GridResult lacks)
        public static async Task<string> GetExchangeRateXML(IRenveFenDbContext db, int erHeaderID)
        {
            return (await CreateExchangeRateXML(db, erHeaderID)).XML.ToString();
        }
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.CurrencyAndExchangeRateXml.cs
        public static async Task<string> GetERListXML(IRenveFenDbContext db)
        {
            try
            {
                // Lists the titles of every exchange-rate header, in no specified order.
                return (await db.ExchangeRateHeader.Select(c => c.ErTitle).ToListAsync())
                    .AsXml(new XElement("rl")).SaveOptions(SaveOptions.DisableFormatting).ToString();
            }
            catch (Exception ex)
            {
                await db.LogErrorAsync(ex);
                throw;
            }
        }
#endif
        #endregion
    }
}
