/*
 * Adapts the generic calculation-migration helper to CTC data. It points the base class at the
 * CTCItem table and at the CTCItem collections on calculation groups and items, and filters rows
 * by calculation header identifier. Tax period details come from the header's tax period, year and
 * company. Renaming an item in the group coded "CTC_M" reruns CalculationLogic.CalculateDisbs for
 * that tax period under the migration's lock.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic.Calculations.Migrations
{
    public class CtcCalculationInstanceContextHelper : CalculationInstanceContextHelper<CTCItem>
    {
        public CtcCalculationInstanceContextHelper(MigrationHelper migrationHelper, int calculationIdentifier) : base(migrationHelper, calculationIdentifier) { }

        protected override IQueryable<CTCItem> GetAllValueItemsQuery()
        {
            return DbContext.CTCItem;
        }

        protected override ICollection<CTCItem> GroupValueItemsCollection(CalculationGroup calculationGroup)
        {
            return calculationGroup.CTCItem;
        }

        protected override ICollection<CTCItem> GroupItemValueItemsCollection(CalculationItem calculationGroupItem)
        {
            return calculationGroupItem.CTCItem;
        }

        protected override async Task<TaxPeriodInfo> LoadTaxPeriodInfo()
        {
            // SingleAsync throws unless exactly one header matches, and Include loads the tax
            // period, year and company so the name is read without further queries.
            var calcHeader = await DbContext.CalcHeader.Include(x => x.TaxPeriod.TaxYear.Company)
                .SingleAsync(x => x.Id == CalculationIdentifier);
            return new TaxPeriodInfo(
                calcHeader.TaxPeriod.TaxYear.Company.CompanyName,
                calcHeader.TaxPeriodId,
                calcHeader.TaxPeriod.Description
            );
        }

        protected override System.Linq.Expressions.Expression<System.Func<CTCItem, bool>> GetNativeCalculationIdentifierPredicate()
        {
            // This is returned as an expression tree so Entity Framework can translate the filter
            // into SQL.
            return x => x.CalcHeaderID == CalculationIdentifier;
        }

        protected override async Task PostRenameCalculationItemAction(CalculationItem calculationItem)
        {
            var taxPeriodInfo = await GetTaxPeriodInfo();
            // Renames in any other group end here with no recalculation.
            if (calculationItem.CalculationGroup.GroupCode == "CTC_M")
            {
                await CalculationLogic.CalculateDisbs(DbContext, taxPeriodInfo.TaxPeriodId, MigrationHelper.LockInfo);
            }
        }
    }
}
