/*
 * Specializes the generic calculation-instance helper for CTLItem rows. It points the base at the
 * CTLItem table and at the CTLItem collections on groups and items. One CTLHeader, chosen by the
 * calculation identifier, supplies both the tax period info and the item filter.
 */
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using DevExpress.Spreadsheet;

using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class CtlCalculationInstanceContextHelper : CalculationInstanceContextHelper<CTLItem>
    {
        #region Public Constructors

        public CtlCalculationInstanceContextHelper(MigrationHelper migrationHelper, int calculationIdentifier) : base(migrationHelper, calculationIdentifier) {}

        #endregion
        #region Protected Methods

        protected override IQueryable<CTLItem> GetAllValueItemsQuery() => DbContext.CTLItem;

        protected override System.Collections.Generic.ICollection<CTLItem> GroupValueItemsCollection(CalculationGroup calculationGroup)
            => calculationGroup.CTLItem;

        protected override System.Collections.Generic.ICollection<CTLItem> GroupItemValueItemsCollection(CalculationItem calculationGroupItem)
            => calculationGroupItem.CTLItem;

        protected override async Task<TaxPeriodInfo> LoadTaxPeriodInfo()
        {
            // SingleAsync throws when zero or several headers match. The Include chain eager-loads
            // period, year and company, so the next line can read the company name.
            var x = await DbContext.CTLHeader.Include(e => e.TaxPeriod.TaxYear.Company).SingleAsync(e => e.CTLHeaderID == CalculationIdentifier);
            return new TaxPeriodInfo(x.TaxPeriod.TaxYear.Company.CompanyName, x.TaxPeriodID, x.TaxPeriod.Description);
        }

        /// <summary>
        /// This is an expression rather than a delegate, so a LINQ provider can translate the
        /// header filter into SQL.
        /// </summary>
        protected override Expression<System.Func<CTLItem, bool>> GetNativeCalculationIdentifierPredicate() => item => item.CTLHeaderID == CalculationIdentifier;
        #endregion
    }
}
