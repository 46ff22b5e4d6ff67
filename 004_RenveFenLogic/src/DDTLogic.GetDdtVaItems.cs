using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic {
	public static partial class DDTLogic {

#if NOT_YET_COMPILING // another model: DDTView.BaseCalcID exists nowhere; its other copy DDTLogic.PrevYearValuesAndApproval.cs is another model too
		public static async Task<List<DDTItem>> GetDDT_VA_Items(IRenveFenDbContext db, int taxPeriodId) {
			var thisCalcHeader = await db.SelectCalcHeaderByTaxPeriod(taxPeriodId);
			var thisDTCItemList = await db.SelectDTCItems(thisCalcHeader.Id);
			var thisDDT = db.SelectDDTHeaderByCompanyTaxPeriod(thisCalcHeader.CompanyId, taxPeriodId);
			var thisDDTViews = db.DDTView.Where(x => x.DDTHeaderID == thisDDT.DDTHeaderID).ToList();
			// Single throws unless exactly one view of this declaration is based on this
			// calculation, so zero or duplicate views fail here.
			var thisDDTView = thisDDTViews.Single(u => u.BaseCalcID == thisCalcHeader.Id);
			var thisDDTItems = db.DDTItem.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();
			var thisDDTMappings = db.DDTMapping.Where(x => x.DDTViewID == thisDDTView.DDTViewID).ToList();
			var returnList = new List<DDTItem>();
			foreach (var thisDTCItem in thisDTCItemList) {
				if (thisDTCItem.LinkedDTCItemID != null) {
					foreach (var thisDDTMapping in thisDDTMappings) {
						// Only the first mapping for a linked item is used; break skips any later
						// mapping to the same item.
						if (thisDDTMapping.DTCItemID == thisDTCItem.LinkedDTCItemID) {
							returnList.Add(thisDDTItems.FilterItem(thisDDTMapping.DDTItemID));
							break;
						}
					}
				}
			}
			// Distinct here compares by reference, so items returned twice from thisDDTItems
			// collapse to one.
			returnList = new List<DDTItem>(returnList.Distinct());
			return returnList;
		}
#endif

	}
}
