/*
 * Root of the selection tree: a list of company entries, each carrying its chosen financial years
 * and their tax periods. The constructor sets the list to empty, not null.
 */
using System.Collections.Generic;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO
{
    public class CompanyTaxPeriodSelectionData
    {
        #region Initialisation

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CompanyTaxPeriodSelectionData));

        public CompanyTaxPeriodSelectionData()
        {
            _companies = new List<CompanyTaxPeriodSelectionCompany>();
        }

        #endregion




        #region Eigenschappen

        private List<CompanyTaxPeriodSelectionCompany> _companies;

        public List <CompanyTaxPeriodSelectionCompany> Companies
        {
            get
            {
                return _companies;
            }
            // Swaps the entire list; Companies returns null afterwards if null was assigned.
            set
            {
                _companies = value;
            }
        }



        #endregion


    }
}
