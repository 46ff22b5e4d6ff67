using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        /// <summary>
        /// Looks up one reference code by exact match and returns its value.
        /// </summary>
        public static async Task<string> GetReferenceCodeValue(IRenveFenDbContext db, string referenceCode)
        {
            // SingleOrDefaultAsync throws if more than one row has this code, so codes are
            // expected to be unique; no match yields null.
            var code = await db.ReferenceCode.SingleOrDefaultAsync(x => x.Code == referenceCode);

            // A missing code or a null value both come back as an empty string, so callers cannot
            // tell "absent" from "blank".
            return code?.Value ?? string.Empty;
        }

        #region GetReferenceCodeXML_XML Methods

        public static async Task<string> GetReferenceCodeXML(IRenveFenDbContext db)
        {
            var (referenceCodeL, referenceCodeG) = await CreateReferenceCodeXML(db);

            // Wraps both lists under a single "u" root so the caller receives one document; the
            // order of the children follows the order of the tuple.
            var u = new XmlList("u")
            {
                referenceCodeL,
                referenceCodeG
            };

            // DisableFormatting keeps the XML on one line with no indentation whitespace, keeping
            // the payload compact.
            return u.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetReferenceTypeListXML(IRenveFenDbContext db)
        {
            var referenceTypeList = await DatabaseSelector.SelectAllReferenceTypes(db);
            // An empty type list still yields an empty "rtl" element rather than nothing.
            var rtl = new XmlList("rtl");
            foreach (var referenceType in referenceTypeList)
            {
                // Each row is copied into a new ReferenceType with only ID, Code and Description
                // set, so only those fields reach the XML.
                var rt = new RenveFen.Data.ReferenceType { ID = referenceType.ReferenceTypeID, Code = referenceType.Code, Description = referenceType.Description };
                
                rtl.Add(rt);
            }

            return rtl.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<string> GetReferenceTypeXML(IRenveFenDbContext db)
        {
            var (referenceTypeL, referenceTypeG) = await CreateReferenceTypeXML(db);
            var u = new XmlList("u")
            {
                referenceTypeL,
                referenceTypeG
            };

            return u.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        public static async Task<RenveFen.Framework.Model.Entities.Version> GetSpecificVersion(IRenveFenDbContext db, int databaseVersionNumber)
        {
            return await VersionHelper.GetSpecificVersion(db, databaseVersionNumber);
        }

        public static async Task<string> GetTRYearListXML(IRenveFenDbContext db, int currentUserID)
        {
            var (taxReturnYearList, companyList) = await CreateTRYearListXML(db, currentUserID);

            var u = new XmlList("u")
            {
                taxReturnYearList,
                companyList
            };

            return u.ToXML().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// ForcePrevious is passed through unchanged to CreateTRYearXML.
        /// </summary>
        public static async Task<string> GetTRYearXML(IRenveFenDbContext db, int companyID, TRYear trYear, bool ForcePrevious)
        {
            var (taxReturnYear, company) = await CreateTRYearXML(db, companyID, trYear, ForcePrevious);

            var u = new XmlList("u")
            {
                taxReturnYear,
                company
            };

            return u.ToXML().ToString(SaveOptions.DisableFormatting);
        }

#if NOT_YET_COMPILING // another version: CreateUserLicense_CompanyListXML (licences and companies per user) stands nowhere, and no client code calls Manager/GetUserLicense_CompanyListXML
        public static async Task<string> GetUserLicense_CompanyListXML(IRenveFenDbContext db, int currentUserID)
        {
            // Licences and companies for the given user are built together and returned as one "u"
            // document.
            var (userLicenseList, companyList) = await CreateUserLicense_CompanyListXML(db, currentUserID);

            var u = new XmlList("u")
            {
                userLicenseList,
                companyList
            };

            var xml = u.ToXML();

            return xml.ToString(SaveOptions.DisableFormatting);
        }
#endif

        #endregion
    }
}
