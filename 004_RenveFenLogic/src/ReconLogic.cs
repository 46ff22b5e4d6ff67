using System;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.IdentityModel.Tokens;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Logic.Services;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    /// <summary>
    /// Logic class to build Recon Form grid.
    /// </summary>
    public static partial class ReconLogic
    {
        /// <summary>
        /// Gets the Recon grids as XML.
        /// </summary>
        /// <param name="db">The database context.</param>
        /// <param name="serverVersionInfoService">The server version information service.</param>
        /// <param name="companyID">The company identifier.</param>
        /// <param name="taxPeriodID">The tax period identifier.</param>
        /// <param name="showFC">If true, show the foreign currency columns.</param>
        /// <param name="lockInfo">The lock information.</param>
        /// <param name="roles">The roles of the current user.</param>
        /// <returns>The XML string.</returns>
        public static async Task<string> GetReconXML(
            IRenveFenDbContext db,
            IServerVersionInfoService serverVersionInfoService,
            int companyID,
            int taxPeriodID,
            bool showFC,
            LockInfo lockInfo,
            string[] roles)
        {
            // Create Recon.xml & TaxMemoAdjustments.xml grid tables
            var (reconGenerator, taxMemoAdjGenerator) =
                await CreateReconXML(db, serverVersionInfoService, companyID, taxPeriodID, showFC, lockInfo, roles);

            // Both grids go into one XmlList so the client receives a single document, with the
            // Recon grid ahead of the tax memo adjustments grid in the order they are added; "u"
            // is passed to XmlList as it stands.
            XmlList list = new XmlList("u") { reconGenerator, taxMemoAdjGenerator };
            // Formatting is disabled so the XML is written without indentation or line breaks,
            // keeping the payload compact; a client parsing the string must not rely on whitespace
            // between elements.
            return list.ToXML().ToString(SaveOptions.DisableFormatting);
        }
    } // end ReconLogic class
} // end namespace RenveFen.Logic
