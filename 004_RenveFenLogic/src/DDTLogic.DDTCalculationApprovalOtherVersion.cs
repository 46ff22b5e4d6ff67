/*
 * Checks whether the DDT mappings for a tax period's company cover every DTC item, both in that
 * period and in the last period of the previous tax year. For each view row of the period's DDT
 * header, it loads the row's mappings and crosses off one fetched item per matching mapping ID.
 * Any item left over marks the row as needing mapping. The result carries one flag for the whole
 * period plus the names of the rows with leftovers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Attributes;
using CalculationApprovalDto = RenveFen.Data.CalculationApprovalDto;

namespace RenveFen.Logic
{
    public static partial class DDTLogic
    {
        [TraceFunction]
        public static async Task<CalculationApprovalDto> DDTCalculationApproval(IRenveFenDbContext db, int taxPeriodID)
        {
            TaxPeriod currTaxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            TaxYear currTaxYear = DatabaseSelector.SelectTaxYear(db, currTaxPeriod.TaxYearID);

            CalcHeader ddthdr = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);

            DDTHeader thisDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, ddthdr.CompanyId, taxPeriodID);

            var ddtList = db.DDTView.Where(x => x.DDTHeaderID == thisDDT.DDTHeaderID).ToList();

            // The previous tax year's last period supplies the items that are checked against each
            // mapping's PreviousDTCItemID.
            TaxYear fromTaxYear = DatabaseSelector.SelectTaxYearPreviousByTaxYear(db, currTaxYear.TaxYearID);
            TaxPeriod fromTaxPeriod = DatabaseSelector.SelectTaxPeriodLastForTaxYear(db, fromTaxYear.TaxYearID);

            var model = new CalculationApprovalDto
            {
                ControlNames = new List<string>(),
            };

            foreach (var viewitem in ddtList)
            {
                var ddtMapping = db.DDTMapping.Where(x => x.DDTViewID == viewitem.DDTViewID).ToList();

                // A row with no mappings sets the flag, but its name is never added to
                // ControlNames.
                if (ddtMapping.Count == 0)
                {
                    model.IsDDTmappingRequired = true;
                    continue;
                }

                bool issuePresent = false;
                bool isToIssuePresent = false;

                // The list is fetched again for each view row, so items removed for one row still
                // count for the next.
                var ddtItems = FetchHelper.FetchDTDDTItemsToMap(db, thisDDT.TaxPeriodID);

                foreach (DDTMapping ddtMap in ddtMapping)
                {
                    foreach (DTCItem ddt in ddtItems)
                    {
                        if (ddtMap.DTCItemID == ddt.DTCItemID)
                        {
                            // The break right after Remove ends the loop before it goes on over
                            // the changed list, so each mapping removes at most one item.
                            ddtItems.Remove(ddt);
                            break;
                        }
                    }
                }

                // For example, with three fetched items and mappings matching two of them, one
                // item is left and the row is reported.
                if (ddtItems.Count > 0)
                {
                    issuePresent = true;
                }

                var ddtItemsTo = FetchHelper.FetchDTDDTItemsToMap(db, fromTaxPeriod.TaxPeriodID);

                foreach (DDTMapping ddtMap in ddtMapping)
                {
                    foreach (DTCItem ddt in ddtItemsTo)
                    {
                        // The same cross-off is done here, matching PreviousDTCItemID against the
                        // previous period's items.
                        if (ddtMap.PreviousDTCItemID == ddt.DTCItemID)
                        {
                            ddtItemsTo.Remove(ddt);
                            break;
                        }
                    }
                }

                if (ddtItemsTo.Count > 0)
                {
                    isToIssuePresent = true;
                }

                if (issuePresent || isToIssuePresent)
                {
                    model.IsDDTmappingRequired = true;
                    model.ControlNames.Add(viewitem.Name);
                }
            }

            return model;
        }
    }
}
