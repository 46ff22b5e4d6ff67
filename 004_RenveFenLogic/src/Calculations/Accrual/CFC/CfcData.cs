/*
 * Loads CTC items for one controlled foreign company, matching on the template's company id, the
 * group code and the calculation header. One method returns a single matching item and the other
 * returns every match.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
	public static partial class CfcData
	{
		#region Fetch

		private static CTCItem GetCTCItem(IRenveFenDbContext db, int cfcId, string groupCode, int calcHeaderId)
		{
			// Reaches the template through the item's group with joins. First throws when nothing
			// matches, and with no ordering it is undefined which of several matches comes back.
			var ctcItem = db.CTCItem
				.Join(db.CalculationGroup, item => item.CalculationGroupID, group => group.CalculationGroupID, (item, group) => new { item, group })
				.Join(db.CalculationTemplate, x => x.group.CalculationTemplateID, template => template.CalculationTemplateID, (x, template) => new
				{
					Item = x.item,
					Group = x.group,
					Template = template
				})
				.Where(x => x.Template.ControlledForeignCompanyId == cfcId
				&& x.Group.GroupCode == groupCode
				&& x.Item.CalcHeaderID == calcHeaderId)
				.Select(x => x.Item)
				.First();
			return ctcItem;
}

		private static List<CTCItem> GetCTCItems(IRenveFenDbContext db, int cfcId, string groupCode, int calcHeaderId)
		{
			// The Include calls load the group, its template and the calculation item with the
			// query, so callers can read them from the list. The list is empty when nothing
			// matches.
			var ctcItems = db.CTCItem
				.Include(x => x.CalculationGroup)
				.Include(x => x.CalculationGroup.CalculationTemplate)
				.Include(x => x.CalculationItem)
				.Where(x => x.CalculationGroup.CalculationTemplate.ControlledForeignCompanyId == cfcId
				&& x.CalculationGroup.GroupCode == groupCode
				&& x.CalcHeaderID == calcHeaderId
			)
				.ToList();
			return ctcItems;
		}

        #endregion Fetch
    }
}
