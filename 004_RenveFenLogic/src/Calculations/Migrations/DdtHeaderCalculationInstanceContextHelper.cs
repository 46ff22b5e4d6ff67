namespace RenveFen.Logic.Calculations.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using RenveFen.Framework.Model.Entities;

    /// <summary>
    /// An instance context helper for DDTItem calculations
    /// </summary>
    public class DdtHeaderCalculationInstanceContextHelper : CalculationInstanceContextHelper<DDTItem>
    {
        #region Constructors & Destructor
        /// <summary>
        /// Initializes a new instance of the DdtHeaderCalculationInstanceContextHelper class
        /// </summary>
        /// <param name="migrationHelper">Migration helper instance</param>
        /// <param name="calculationIdentifier">Calculation identifier</param>
        public DdtHeaderCalculationInstanceContextHelper(MigrationHelper migrationHelper, int calculationIdentifier) : base(migrationHelper, calculationIdentifier)
        {
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Gets all the items for this calculation and this calculation instance
        /// </summary>
        /// <returns>Query to get all value items for this calculation and this calculation instance</returns>
        protected override IQueryable<DDTItem> GetAllValueItemsQuery()
        {
            // This is every item in the table; the base class is expected to narrow it with the
            // identifier predicate.
            return DbContext.DDTItem;
        }

        /// <summary>
        /// Gets the value items for the provided calculation group and this calculation instance
        /// </summary>
        /// <param name="calculationGroup">Calculation group</param>
        /// <returns>Value items for the provided calculation group and this calculation instance</returns>
        protected override ICollection<DDTItem> GroupValueItemsCollection(CalculationGroup calculationGroup)
        {
            // Returns the group's navigation collection itself, so changes to it affect the group.
            return calculationGroup.DDTItem;
        }

        /// <summary>
        /// Gets the value items for the provided calculation item and this calculation instance
        /// </summary>
        /// <param name="calculationGroupItem">Calculation group item</param>
        /// <returns>Value items for the provided calculation item and this calculation instance</returns>
        protected override ICollection<DDTItem> GroupItemValueItemsCollection(CalculationItem calculationGroupItem)
        {
            // Returns the item's navigation collection itself, so changes to it affect the item.
            return calculationGroupItem.DDTItem;
        }

        /// <summary>
        /// Loads the tax period info by fetching from the DB
        /// </summary>
        /// <returns>Task object to await for this async process</returns>
        protected override async Task<TaxPeriodInfo> LoadTaxPeriodInfo()
        {
            // SingleAsync throws if no header or more than one header has this identifier, so a
            // missing calculation fails the load instead of giving an empty period. The Include
            // path pulls tax period, tax year and company in one query, so the company name can be
            // read below.
            var tax = await DbContext.DDTHeader.Include(x => x.TaxPeriod.TaxYear.Company).SingleAsync(x => x.DDTHeaderID == CalculationIdentifier);

            return new TaxPeriodInfo(tax.TaxPeriod.TaxYear.Company.CompanyName, tax.TaxPeriodID, tax.TaxPeriod.Description);
        }

        /// <summary>
        /// Gets the predicate used to find header items in this calculation and this calculation instance
        /// </summary>
        /// <returns>The predicate used to find header items in this calculation and this calculation instance</returns>
        protected override Expression<Func<DDTItem, bool>> GetNativeCalculationIdentifierPredicate()
        {
            // Items are matched through their view's header rather than a header key on the item
            // itself, so an item belongs to this instance only through its view.
            return item => item.DDTView.DDTHeaderID == CalculationIdentifier;
        }

        /// <summary>
        /// Gets predicate for calculation item rename clash check
        /// </summary>
        /// <param name="newDisplayText">Display text to check for clash</param>
        /// <returns>Calculation item rename clash predicate</returns>
        protected override Func<IEnumerable<CalculationItem>, bool> GetCalculationItemRenameClashPredicate(string newDisplayText)
        {
            // The comparison is an ordinal, case-sensitive match on the display text, so names
            // that differ only in case do not count as a clash. An empty sequence never clashes.
            return items => items.Any(x => x.DisplayText == newDisplayText);
        }
        #endregion
    }
}
