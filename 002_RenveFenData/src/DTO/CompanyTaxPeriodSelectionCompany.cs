/*
 * Holds one Company together with the financial years chosen for it. It is the middle level of a
 * selection tree: the root keeps a list of these entries, and each year entry keeps its own tax
 * periods. The constructor sets FinancialYears to an empty list, not null.
 */
using System.Collections.Generic;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO
{
    public class CompanyTaxPeriodSelectionCompany
    {
        #region Initialisation

        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(CompanyTaxPeriodSelectionCompany));

        public CompanyTaxPeriodSelectionCompany()
        {
            _financialYears = new List<CompanyTaxPeriodSelectionTaxYear>();
        }

        #endregion

        #region object overrides

        /// <summary>
        /// Yields the company's Name, or an empty string when Company or its Name is null, so the
        /// result is never null.
        /// </summary>
        public override string ToString()
        {
            return this.Company?.Name ?? string.Empty;
        }

        #endregion


        #region Eigenschappen

        private Company _company;
        public Company Company
        {
            get
            {
                return _company;
            }
            set
            {
                _company = value;
            }
        }

        private List<CompanyTaxPeriodSelectionTaxYear> _financialYears;
        public List<CompanyTaxPeriodSelectionTaxYear> FinancialYears
        {
            get
            {
                return _financialYears;
            }
            // Replaces the whole list reference; assigning null undoes the empty list set by the
            // constructor.
            set
            {
                _financialYears = value;
            }
        }

        #endregion
    }
}
