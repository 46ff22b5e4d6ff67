/*
 * Builds XML strings for manager screens: the users who can still be linked to a user group,
 * income categories, provisional tax years and single reference codes, plus two settings dates.
 * Each XML method loads data through the context or a helper, wraps the pieces in an XmlList root
 * and serialises it unformatted. The methods share no state and can be called in any order. The
 * two date getters pass a fixed reference-code text to GetDateForSystemRefCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Xml.Linq;

using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using User = RenveFen.Framework.Model.Entities.User;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using UserResult = System.Tuple<RenveFen.Data.User, string>;
using GridResult = System.Tuple<RenveFen.Utilities.XmlList, RenveFen.Data.Grid.Grid>;
using ReportResult = System.Tuple<string, object>;
using RenveFen.Utilities.Extensions;
using Microsoft.AspNet.SignalR;
using System.Web;
using RenveFen.Tracer;




using RenveFen.Utilities;
using UserUserGroup = RenveFen.Framework.Model.Entities.UserUserGroup;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {

        /// <summary>
        /// Returns the users not yet in the group as an unformatted "ul" list. Example: users Ann,
        /// Bob and Cy with Bob already linked give Ann then Cy.
        /// </summary>
        public static async Task<string> GetLinkUserXML(IRenveFenDbContext db, int userGroupID)
        {
            // Sorting happens before removal; RemoveAll keeps the order of the remaining items, so
            // the output stays sorted by first and then last name.
            List<User> users = (await DatabaseSelector.SelectAllUsers(db)).OrderBy(u => u.FirstName).ThenBy(u => u.LastName).ToList();

            foreach (UserUserGroup linkedUser in DatabaseSelector.SelectUserUserGroupsByUserGroup(db, userGroupID))
            {
                users.RemoveAll(u => u.UserID == linkedUser.UserID); // the UserUserGroup rows come from a raw SqlQuery, so their User_UserID navigation is never loaded; matched by ID
            }

            XmlList xml = new XmlList("ul");
            for (int i = 0; i < users.Count; i++)
            {
                User user = users[i];
                // The XML is built from Data.User objects filled by CopyFrom, not from the
                // entities themselves.
                Data.User retUser = new Data.User().CopyFrom(user);
                xml.Add(retUser);
            }

            // DisableFormatting gives one line with no indentation whitespace; every XML method
            // here serialises the same way.
            string ret = xml.ToXML().ToString(SaveOptions.DisableFormatting);

            return ret;
        }

        public static async Task<List<string>> GetGroupsAccessByUser(IRenveFenDbContext db, int UserID)
        {
            // ToList turns the helper result into a concrete list.
            var groups = (await FetchHelper.SelectGroupsByUserInUserGroup(db, UserID)).ToList();
            return groups;
        }

        public static async Task<DateTime> GetFCValidDate(IRenveFenDbContext db)
        {
            // The text is a lookup key, so it has to match the stored reference-code text exactly.
            DateTime date = await GetDateForSystemRefCode(db, "Foreign Currencies Valid From");

            return date;
        }

        public static async Task<DateTime> GetNewJnlMethodDate(IRenveFenDbContext db)
        {
            DateTime date = await GetDateForSystemRefCode(db, "New Journalling Method Valid From");

            return date;
        }

        public static async Task<string> GetIncomeCategoryXML(IRenveFenDbContext db, int companyID)
        {
            (XmlList incomeCategoryXML, Grid incomeCategoryGrid) = await CreateIncomeCategoryXML(db, companyID);

            // The root holds the helper's list first and then its grid, in that order; the two
            // provisional tax year methods below use the same layout.
            XmlList xml = new XmlList("u");
            xml.Add(incomeCategoryXML);
            xml.Add(incomeCategoryGrid);

            string ret = xml.ToXML().ToString(SaveOptions.DisableFormatting);

            return ret;
        }

        public static async Task<string> GetProvTaxYearXML(IRenveFenDbContext db, int companyID, Data.ProvTaxYear pTaxYear, Data.ProvTaxPeriod[] pTaxPeriods)
        {
            (XmlList provTaxYearXML, Grid provTaxYearGrid) = await CreateProvTaxYearXML(db, companyID, pTaxYear, pTaxPeriods);

            XmlList xml = new XmlList("u");
            xml.Add(provTaxYearXML);
            xml.Add(provTaxYearGrid);

            string ret = xml.ToXML().ToString(SaveOptions.DisableFormatting);

            return ret;
        }

        public static async Task<string> GetProvTaxYearListXML(IRenveFenDbContext db, int currentUserID)
        {
            (XmlList provTaxYearXML, Grid provTaxYearGrid) = await CreateProvTaxYearListXML(db, currentUserID);

            XmlList xml = new XmlList("u");
            xml.Add(provTaxYearXML);
            xml.Add(provTaxYearGrid);

            string ret = xml.ToXML().ToString(SaveOptions.DisableFormatting);

            return ret;
        }

        public static async Task<string> ProvLoadReferenceCode(string referenceCode, IRenveFenDbContext db)
        {
            // Only the first row with a matching Code is used. With no ordering, any duplicate
            // codes give no fixed choice of row.
            ReferenceCode code = await db.ReferenceCode
                .Where(r => r.Code == referenceCode)
                .FirstOrDefaultAsync();

            if (code == null)
            {
                // An unknown code still returns an "x" root, only empty, so the caller always gets
                // the same root element.
                return new XmlList("x").ToXML().ToString(SaveOptions.DisableFormatting);
            }

            // Only the ID, code and description are copied into the XML object.
            Data.ReferenceCode referenceCodeXML = new Data.ReferenceCode
            {
                ID = code.ReferenceCodeID,
                Code = code.Code,
                Description = code.Description
            };

            XmlList xml = new XmlList("x");
            xml.Add(referenceCodeXML);

            string ret = xml.ToXML().ToString(SaveOptions.DisableFormatting);

            return ret;
        }
    }
}
