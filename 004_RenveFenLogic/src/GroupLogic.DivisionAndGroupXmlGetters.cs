using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        public static async Task<string> GetDISBSMissingGroupExchangeRateXML(IRenveFenDbContext db, int groupID,
            DateTime startDate, DateTime endDate, LockInfo lockInfo)
        {
            // Declared up front so the tuple result can be deconstructed into these typed locals.
            XmlList factsXml = null;
            Grid retGrid = null;
            (factsXml, retGrid) = await CreateCTLMissingGroupExchangeRateXML(db, groupID, startDate, endDate, lockInfo);

            // An empty string, not an empty "u" document, signals that there is nothing to report;
            // callers can test for it without parsing. A grid whose Rows is null counts as no
            // result too.
            if (factsXml is null || retGrid?.Rows is null)
            {
                return string.Empty;
            }

            // Root "u" holds the facts first and the grid second; the client reads the children in
            // this order.
            var xml = new XmlList("u")
            {
                factsXml,
                retGrid
            };
            // DisableFormatting keeps the payload compact with no indentation or line breaks.
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if NOT_YET_COMPILING // waits on GroupGetDivisionsEligibleForDesignatedEntity, whose only copy GroupLogic.DivisionChecksAndUpdateGroup.cs is of another program (TaxRecLogic, CompanyForDesignatedEntity.TaxRecOpen/IsTaxPayer, Company.IsTaxPayer)
        public static async Task<List<CompanyForDesignatedEntity>> GetDesignatedEntityList(IRenveFenDbContext db, int groupID)
        {
            var divisions = await GroupGetDivisionsEligibleForDesignatedEntity(db, groupID);
            // Distinct relies on CompanyForDesignatedEntity equality; with reference equality,
            // duplicates with the same values would survive.
            var results = divisions.Distinct().ToList();
            return results;
        }
#endif


        /// <summary>
        /// Lists only the groups that consist solely of divisions of the company as of the given
        /// date.
        /// </summary>
        public static async Task<string> GetDivisionGroupListXML(IRenveFenDbContext db, int companyID, DateTime date)
        {
            var groups = await FetchHelper.SelectGroupsWithOnlyDivisionsByCompany(db, companyID, date);
            var xml = new XmlList("gl");
            foreach (var group in groups)
            {
                // Copies each fetched group into a Data.Group so it can be serialised under the
                // "gl" root.
                var xmlGroup = new RenveFen.Data.Group().CopyFrom(group);
                xml.Add(xmlGroup);
            }

            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if NOT_YET_COMPILING // waits on CreateGroupCBCXML, whose copies (GroupLogic.CreateGroupCBCXML.cs, GroupLogicExtended.cs) are of another program version
        public static async Task<string> GetGroupCBCXML(IRenveFenDbContext db, int groupID,
            DateTime startDate, DateTime endDate,
            CBCType cbcType,
            int currentUserID, string[] roles)
        {
            // Unlike the DISBS reports, no empty check is made here, so the "u" document is always
            // returned, even when parts are null.
            var (groupXml, retGrid) = await CreateGroupCBCXML(db, groupID, startDate, endDate, cbcType, currentUserID, roles);

            var xml = new XmlList("u")
            {
                groupXml,
                retGrid
            };
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }
#endif

        public static async Task<string> GetGroupCTLXML(IRenveFenDbContext db, int groupID,
            DateTime startDate, DateTime endDate, int currentUserID, string[] roles)
        {
            var (groupXml, retGrid) = await CreateGroupCTLXML(db, groupID, startDate, endDate, currentUserID, roles);

            var xml = new XmlList("u")
            {
                groupXml,
                retGrid
            };
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if NOT_YET_COMPILING // CreateGroupDDTXML exists nowhere: GroupLogic.CreateStandardGroupDDTXML.cs's CreateStandardGroupDDTXML (built, but called by nothing) builds only the Movement/MoveBalance types, while the client asks for the ValuationAllowance*/Recon* types (nothing maps one set to the other, and no code builds the Recon per item views, whose analysis rows the client opens by a CompanyID|TaxPeriodID row tag), and CreateRotatedGroupDDTXML stands only in GroupLogicExtended.cs (another program: Create*Workbook)
        public static async Task<string> GetGroupDDTXML(IRenveFenDbContext db, int groupID,
            DateTime startDate, DateTime endDate, DDTType ddtType,
            int currentUserID, string[] roles)
        {
            var (groupXml, retGrid) = await CreateGroupDDTXML(db, groupID, startDate, endDate, ddtType, currentUserID, roles);

            var xml = new XmlList("u")
            {
                groupXml,
                retGrid
            };
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }
#endif

        public static async Task<string> GetGroupDISBSXML(IRenveFenDbContext db, int groupID,
            DateTime startDate, DateTime endDate, bool showSplit, bool showDetail,
            DISBSType disbsType,
            int currentUserID)
        {
            XmlList factsXml = null;
            Grid retGrid = null;
            (factsXml, retGrid) = await CreateGroupDISBSXML(db, groupID, startDate, endDate, showSplit, showDetail, disbsType, currentUserID);

            // Same empty-result rule as the missing exchange rate report: return an empty string
            // when either part is missing.
            if (factsXml is null || retGrid?.Rows is null)
            {
                return string.Empty;
            }

            var xml = new XmlList("u")
            {
                factsXml,
                retGrid
            };
            return xml.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    }
}
