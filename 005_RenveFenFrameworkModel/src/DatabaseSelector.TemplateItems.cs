/*
 * Extension methods on IRenveFenDbContext read template items: two run raw SQL held in constants,
 * and one narrows the DISBS E template items to those that calculation items for one DISBS view
 * refer to.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using Tracer = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;
namespace RenveFen.Framework.Model;

public static partial class DatabaseSelector
{
    public static List<TemplateItem> SelectAllTemplateItems(this IRenveFenDbContext db)
    {
        return db.Database.SqlQuery<TemplateItem>(TEMPLATEITEMS_SELECT_ALL).ToList();
    }

    public static List<TemplateItem> SelectTemplateItemsByGroup(this IRenveFenDbContext db, int templateGroupID)
    {
        return db.Database.SqlQuery<TemplateItem>(TEMPLATEITEMS_SELECT_BY_TEMPLATEGROUP, templateGroupID).ToList();
    }

    /// <summary>
    /// Gets all DISBS E template items, drops the one shown as "Section 6quat rebate", then keeps
    /// those whose TemplateItemCode matches a calculation item in group "DISBS_E" for the given
    /// view.
    /// </summary>
    public static IReadOnlyList<TemplateItem> SelectDISBSETemplateItemsUsedInCalc(this IRenveFenDbContext db, int disbsViewId)
    {
        var allDisbsETIs = db.SelectDISBSETemplateItems();
        // SingleOrDefault throws if several items carry this text; if none does, null goes to
        // Except, which then removes nothing.
        var excludedDisbsETIs = allDisbsETIs.SingleOrDefault(x => x.DisplayText == "Section 6quat rebate");
        // Except also drops duplicate items from the result.
        var filteredDisbsETIs = allDisbsETIs
            .Except(new[] { excludedDisbsETIs })
            .ToList()
            .AsReadOnly();

        List<CalculationItem> disbsCalculationItemsInCalc = db.DISBSItem.AsNoTracking()
                .Join(db.CalculationItem, d => d.CalculationItemID, c => c.CalculationItemID,
                    (disbsItem, calculationItem) => new { disbsItem, calculationItem })
                .Join(db.CalculationGroup, res => res.disbsItem.CalculationGroupID, c => c.CalculationGroupID, (res, calculationGroup) => new { res.disbsItem, res.calculationItem, calculationGroup })
                .Where(x => 
                    x.calculationGroup.GroupCode == "DISBS_E" && 
                    x.disbsItem.DISBSViewID == disbsViewId)
                .Select(x => x.calculationItem)
                .OrderByDescending(x => x.CalculationItemID)
                .ToList();

        // Matching is by TemplateItemCode alone, so an item is kept if any calculation item for
        // the view shares its code.
        var keepETIs = filteredDisbsETIs
            .Where(x => disbsCalculationItemsInCalc.Select(z => z.TemplateItemCode).Contains(x.TemplateItemCode))
            .ToList()
            .AsReadOnly();

        return keepETIs;
    }

}
