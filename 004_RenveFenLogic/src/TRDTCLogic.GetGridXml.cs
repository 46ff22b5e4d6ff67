using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic {
    public static partial class TRDTCLogic {

        [DecorateMethod]
		public static async Task<string> GetDTXML(IRenveFenDbContext db, int trYearID, bool showFC, LockInfo lockInfo, params string[] roles) {
			var (control, data) = await CreateDTXML(db, trYearID, showFC, lockInfo, roles);

			// Control and data are wrapped in one "u" root and serialised without formatting; the
			// same pattern is used by the rate-change, split and status-change views.
			return new XmlList("u") {
				control,
				data
			}.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

        [DecorateMethod]
		public static async Task<string> GetLinkXML(IRenveFenDbContext db, int trYearID, int calculationGroupID) {
			var (calculationGroupsDTC, calculationItemsDTC) = (FetchHelper.SelectCalculationGroupsDTCByTaxReturn(db, trYearID), FetchHelper.SelectCalculationItemsDTCByTaxReturn(db, trYearID));
			var calculationGroup = calculationGroupsDTC.FilterItem(calculationGroupID);

			var trDTItems = await db.SelectTRDTCItems(trYearID);

			XmlList dtil = new("dtil");

			string parentGroupCode = string.Empty;

			// Only groups DTC_B and DTC_D have a parent group; for any other code the list is
			// returned empty as a bare "dtil" element.
			if (calculationGroup.GroupCode == "DTC_B")
				parentGroupCode = "DTC_A";
			else if (calculationGroup.GroupCode == "DTC_D")
				parentGroupCode = "DTC_C";

			if (!string.IsNullOrEmpty(parentGroupCode)) {
				var items = trDTItems.FilterAllItemsInGroup(calculationGroup.CalculationGroupID);

				var parentCalculationGroup = calculationGroupsDTC.FilterByCode(parentGroupCode);

				var linkedItems = trDTItems.FilterAllItemsInGroup(parentCalculationGroup.CalculationGroupID);

				// Collects the parent items that some item of this group already points to through
				// LinkedTRDTCItemID; the break stops at the first match per item.
				List<TRDTCItem> items2 = [];
				foreach (var item in items)
					foreach (var linkedItem in linkedItems)
						if (item.LinkedTRDTCItemID.HasValue && item.LinkedTRDTCItemID.Value == linkedItem.TRDTCItemID) {
							items2.Add(linkedItem);
							break;
						}

				// Removal happens after the scan so that linkedItems is not changed while it is
				// being enumerated above.
				foreach (var item2 in items2)
					linkedItems.Remove(item2);

				// Whatever remains after the removal is offered as a link target, so a parent item
				// already linked from this group never appears twice.
				for (int i = 0; i < linkedItems.Count; i++) {
					var linkedItem = linkedItems[i];

					DTCInfo info = new() {
						ID = linkedItem.TRDTCItemID,
						Name = calculationItemsDTC.FilterItem(linkedItem.CalculationItemID.Value).DisplayText
					};

					dtil.Add(info);
				}
			}

			return dtil.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

        [DecorateMethod]
		public static async Task<string> GetRateChangeXML(IRenveFenDbContext db, int trYearID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, params string[] roles) {
			var (control, data) = await CreateRateChangeXML(db, trYearID, itemID, currentYear, rate, lockInfo, roles);

			return new XmlList("u") {
				control,
				data
			}.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

        [DecorateMethod]
		public static async Task<string> GetSplitXML(IRenveFenDbContext db, int trYearID, long itemID, DTCInfo[] items, DTCInfo[] linkedItems, LockInfo lockInfo, params string[] roles) {
			var (control, data) = await CreateSplitXML(db, trYearID, itemID, items, linkedItems, lockInfo, roles);

			return new XmlList("u") {
				control,
				data
			}.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}

        [DecorateMethod]
		public static async Task<string> GetStatusChangeXML(IRenveFenDbContext db, int trYearID, long itemID, decimal openingCA, decimal openingTB, decimal rate, LockInfo lockInfo, params string[] roles) {
			var (control, data) = await CreateStatusChangeXML(db, trYearID, itemID, openingCA, openingTB, rate, lockInfo, roles);

			return new XmlList("u") {
				control,
				data
			}.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}


#if NOT_YET_COMPILING // another model: db.IsTransferPricedTRDTCItem/TaxAdjMapItemTR/TaxAdjMapKeyItemValue/SaveTRMTItem/FixedCAMapKeyItemValue/FutureFRSMapItemValue/FutureTRSMapKeyValue, TransactionHelper, SimpleMessageException exist nowhere
        [DecorateMethod]
		public static Task<string> SetDTIsTransferPriced(IRenveFenDbContext db, int trYearID, long trDTItemID) {
			// The body is a local async function, so an exception thrown in it surfaces through
			// the returned task rather than at the call.
			return Set();

			async Task<string> Set() {
				await db.IsTransferPricedTRDTCItem(trYearID, trDTItemID);

				TransactionHelper.IsTransferPricedMT03(db, trYearID, trDTItemID);

				return "1";
			}
		}

        [DecorateMethod]
		public static async Task SetDTMapKeyItemValue(IRenveFenDbContext db, string focKey, int trYearID, List<MapInfo> trCTItems, long trDTItemID, string mapType, string keyType, string keyValue, string itemTypeField, long? adjTypeTagID, decimal? itemValue, LockInfo lockInfo) {
			// Any mapType not listed, like "ACC", falls through without writing anything.
			switch (mapType) {
				case "ACC":
					break;

				case "(+)":
				case "(-)":
					// The second character of "(+)" or "(-)" selects the operation: true for add,
					// false for subtract.
					char opType = mapType[1];

					await db.TaxAdjMapItemTR(trYearID, trDTItemID, int.Parse(keyValue), opType == '+');

					break;

				case "TA":
					await db.TaxAdjMapKeyItemValue(trYearID, trDTItemID, long.Parse(keyValue), itemTypeField, adjTypeTagID, itemValue);

					break;

				case "MT":
					await db.SaveTRMTItem(trYearID, trDTItemID, long.Parse(keyValue), null);

					break;

				case "CTA": {
						// These values come from the current HTTP request rather than the
						// parameters, so this case only works inside a web request; a missing
						// value makes Parse throw.
						var focAtrYearID = System.Web.HttpContext.Current.Request.Params.Get("focAtrYearID");
						var focTrDTItemID = System.Web.HttpContext.Current.Request.Params.Get("focTrDTItemID");
						var focTrDTItemValue = System.Web.HttpContext.Current.Request.Params.Get("focTrDTItemValue");

						await db.FixedCAMapKeyItemValue(int.Parse(focAtrYearID), trYearID, int.Parse(focTrDTItemID), decimal.Parse(focTrDTItemValue), long.Parse(keyValue), itemTypeField, adjTypeTagID, itemValue, trCTItems);

						break;
					}

				case "FRS":
					await db.FutureFRSMapItemValue(trDTItemID, trYearID, itemValue);

					break;

				case "FRST": {
						var focTrYearID = System.Web.HttpContext.Current.Request.Params.Get("focTrYearID");
						var focKeyType = System.Web.HttpContext.Current.Request.Params.Get("focKeyType");

						// Validation runs before the write, so a key type other than
						// "TaxAdjustment" stops the mapping with a message for the user.
						Check();

						await db.FutureTRSMapKeyValue(trDTItemID, trYearID, itemValue, int.Parse(focTrYearID), focKeyType);

						void Check() {
							if (keyType != "TaxAdjustment") {
								SimpleMessageException exception = new("The preselected Keying Item must be of type Tax Adjustment!");

								// Data.Add rejects a null value, so the key type is attached only
								// when present.
								if(keyType != null)
									exception.Data.Add("Key_Type", keyType);

								throw exception;
							}
						}

						break;
					}
			}
		}
#endif
    }
}
