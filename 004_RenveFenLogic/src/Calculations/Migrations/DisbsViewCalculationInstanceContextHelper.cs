/*
 * Adapts the generic calculation instance context helper to DISBS items, with the DISBS view id as
 * the calculation identifier. The overrides say where those items are queried and stored, which
 * items belong to one view, how the view's company and tax period are read, and when renaming a
 * calculation item would clash.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations;
using RenveFen.Tracer.Serilog.Attributes;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class DisbsViewCalculationInstanceContextHelper : CalculationInstanceContextHelper<DISBSItem>
    {
        #region Constructor

        public DisbsViewCalculationInstanceContextHelper(MigrationHelper migrationHelper, int disbsViewId) : base(migrationHelper, disbsViewId) { }

        #endregion

        #region Method Implementations

        protected override IQueryable<DISBSItem> GetAllValueItemsQuery() { return this.DbContext.DISBSItem; }

        protected override ICollection<DISBSItem> GroupValueItemsCollection(CalculationGroup calculationGroup) { return calculationGroup.DISBSItem; }
        protected override ICollection<DISBSItem> GroupItemValueItemsCollection(CalculationItem calculationGroupItem) { return calculationGroupItem.DISBSItem; }

        protected override async Task<TaxPeriodInfo> LoadTaxPeriodInfo()
        {
            // SingleAsync throws if no view, or more than one, has this id; Include eagerly loads
            // the header, tax period, year and company chain that the next line walks.
            var disbsView = await this.DbContext.DISBSView.Include(x => x.DISBSHeader.TaxPeriod.TaxYear.Company).SingleAsync(x => x.DISBSViewID == this.CalculationIdentifier);
            return new TaxPeriodInfo(disbsView.DISBSHeader.TaxPeriod.TaxYear.Company.CompanyName, disbsView.DISBSHeader.TaxPeriodID, disbsView.DISBSHeader.TaxPeriod.Description);
        }

        /// <summary>
        /// An expression tree, not a delegate, so a LINQ provider can translate the filter.
        /// </summary>
        protected override Expression<Func<DISBSItem, bool>> GetNativeCalculationIdentifierPredicate() { return item => item.DISBSViewID == this.CalculationIdentifier; }

        /// <summary>
        /// Items in group "DISBS_E" never count as clashes: with "Fees" in groups "DISBS_E" and
        /// "X", renaming to "Fees" clashes only because of "X".
        /// </summary>
        protected override Func<IEnumerable<CalculationItem>, bool> GetCalculationItemRenameClashPredicate(string newDisplayText) { return items => items.Any(x => x.DisplayText == newDisplayText && x.CalculationGroup.GroupCode != "DISBS_E"); }

        #endregion
    }
}
