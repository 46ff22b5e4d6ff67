/*
 * Turns the server's XML reply for one company into a list of TaxPeriod objects, ordered by end
 * date with the latest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using RenveFen.Client.Helpers;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.General
{
    /// <summary>
    /// Reads the tax periods of a company that can be rolled back: its closed (approved) periods, as
    /// Company/GetCompanyLastTaxPeriodXML returns them (table "TaxYear" in data set "contents"), latest first.
    /// </summary>
    public class RollbackPeriodSelector
    {
        public int CurrentCompanyID { get; set; }

        public List<TaxPeriod> GetTaxPeriodDetails(int companyId)
        {
            var xml = Utils.ServerPostCall<string>("Company/GetCompanyLastTaxPeriodXML", new Dictionary<string, object> { { "CompanyID", companyId } });
            // A null or empty reply gives an empty list without any parsing.
            if (string.IsNullOrEmpty(xml))
                return new List<TaxPeriod>();

            var navigator = new XPathDocument(new StringReader(xml)).CreateNavigator();
            // The path is read from the document root, so each TaxYear row must sit directly under
            // a root element named contents. A missing or non-numeric ID becomes 0, and a missing
            // date becomes DateTime.MinValue, which sorts such rows last. OrderByDescending is
            // stable, so rows with equal end dates keep the server's order.
            return navigator.Select("contents/TaxYear").Cast<XPathNavigator>()
                            .Select(row => new TaxPeriod
                            {
                                ID = int.TryParse(row.SelectSingleNode("ID")?.Value, out var id) ? id : 0,
                                TaxYearID = int.TryParse(row.SelectSingleNode("TaxYearID")?.Value, out var taxYearId) ? taxYearId : 0,
                                Description = row.SelectSingleNode("Description")?.Value,
                                StartDate = row.SelectSingleNode("StartDate")?.ValueAsDateTime ?? default,
                                EndDate = row.SelectSingleNode("EndDate")?.ValueAsDateTime ?? default
                            })
                            .OrderByDescending(p => p.EndDate)
                            .ToList();
        }
    }
}
