/*
 * Specializes the generic calculation-type helper for the Current Tax Liability template.
 * Tax-period queries include their CTL headers, and group and item collections map to CTLItem.
 * Both new-item factories share one lazy generator, which makes one prepared CTLItem for each
 * header of each supplied period.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using DevExpress.Spreadsheet;

using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class CtlCalculationTypeContextHelper : CalculationTypeContextHelper<CTLItem>
    {
        #region Public Constructors

        public CtlCalculationTypeContextHelper(MigrationHelper migrationHelper) : base(migrationHelper) {}

        #endregion
        #region Protected Methods

        /// <summary>
        /// This eager-loads each period's CTLHeader collection, which the item generator below
        /// enumerates.
        /// </summary>
        protected override IQueryable<TaxPeriod> GetCalcTargetInclude(IQueryable<TaxPeriod> queryable) => queryable.Include(x => x.CTLHeader);
        #endregion
        #region Overrides
        protected override string CalculationTemplateName => "Current Tax Liability";

        protected override Func<CalculationGroup, ICollection<CTLItem>> CalculationGroupItemsAccessor
            => group => group.CTLItem;

        protected override Func<CalculationItem, ICollection<CTLItem>> CalculationItemItemsAccessor
            => item => item.CTLItem;

        protected override IEnumerable<CTLItem> CreateNewCalculationGroupItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
            => CreateNewItemsPerTaxPeriod(taxPeriods);

        protected override IEnumerable<CTLItem> CreateNewCalculationItemItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
            => CreateNewItemsPerTaxPeriod(taxPeriods);

        /// <summary>
        /// One new item per CTLHeader of each tax period, in that period's tax year.
        /// </summary>
        private IEnumerable<CTLItem> CreateNewItemsPerTaxPeriod(IEnumerable<TaxPeriod> taxPeriods)
        {
            // The iterator is lazy, so nothing runs until the caller enumerates it. ToList
            // snapshots the periods and then each header list before any item is yielded. For
            // example, periods with 1 and 3 headers give 4 items, and a period with no headers
            // adds none.
            foreach (var taxPeriod in taxPeriods.ToList())
            {
                foreach (var ctlHeader in taxPeriod.CTLHeader.ToList())
                {
                    // Both the navigation and the foreign key are set. TaxYearID comes from the
                    // period, not from the header.
                    var ctlItem = new CTLItem
                    {
                        CTLHeader = ctlHeader,
                        CTLHeaderID = ctlHeader.CTLHeaderID,
                        TaxYearID = taxPeriod.TaxYearID,
                    };
                    // Each item gets the MigrationHelper basics before it is yielded, so no caller
                    // sees an unprepared item.
                    MigrationHelper.FixEntityBasics(ctlItem);
                    yield return ctlItem;
                }
            }
        }

        #endregion
    }
}
