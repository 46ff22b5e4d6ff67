using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using System.Threading.Tasks;
using RenveFen.Data.Extensions;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using UserGroup = RenveFen.Framework.Model.Entities.UserGroup;

namespace RenveFen.Logic
{
	public static partial class ManagerLogic
	{
		private static readonly IAuthenticationService _authenticationService = new AuthenticationService();
		public const string UserJsonSchemaDataReferenceCode = "UserJsonSchemaData";
		public const string JournalJsonSchemaDataCreditReferenceCode = "JournalJsonSchemaDataCredit";
		public const string JournalJsonSchemaDataDebitReferenceCode = "JournalJsonSchemaDataDebit";
		public const string AccountJsonSchemaDataReferenceCode = "AccountJsonSchemaData";
		
		
		/// <summary>
		/// Swaps the currencies of an opening-rate item. The neighbouring rows are found by this
		/// item's start date and then by that row's end date. Those rows are swapped as a pair only
		/// when the item's opening and closing rates differ. All four entities are logged before a
		/// single save.
		/// </summary>
#if NOT_YET_COMPILING // another model: DatabaseSelector.SelectERItem(db, header, date) and ManagerLogic.SwapCurrencies(item, item) exist nowhere, SwapCurrencies(item, header.ExchangeRateSource) swaps the whole item by a rate source the 005 ERHeader lacks (the built SwapCurrencies(item) turns all three rates, this route one); the other copy ManagerLogic.SwapCurrencies.cs is of another model too (ERHeader.IsProcessed/BaseCurrencyRateSetID, ERItem.FillFrom). Unlike the built SwapAverageCurrencies (ManagerLogic.AuditSearchAndCurrencySwap.cs: toggles the item's SwapAverage flag and recalculates), both copies also turn neighbouring rows that share this rate (same start/end date, the day before/after), and they pick and turn them differently, so the 005 swap-flag form cannot be read off them
		public static async Task SwapOpeningCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, erItemID);

			ERHeader header = DatabaseSelector.TrackERHeader(db, item.ERHeaderID);

			ERItem oldItem = DatabaseSelector.SelectERItem(db, header, item.StartDate);
			ERItem newItem = DatabaseSelector.SelectERItem(db, header, oldItem.EndDate);

			if (item.ClosingRate != item.OpeningRate)
				ManagerLogic.SwapCurrencies(oldItem, newItem);

			SwapCurrencies(item, header.ExchangeRateSource);

			LogLogic.LogChange(db.TransactionID, header.ERHeaderID, lockInfo.UserID, header);
			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item);
			LogLogic.LogChange(db.TransactionID, oldItem.ERItemID, lockInfo.UserID, oldItem);
			LogLogic.LogChange(db.TransactionID, newItem.ERItemID, lockInfo.UserID, newItem);

			await db.SaveChangesAsync();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AuditSearchAndCurrencySwap.cs (this one needs ManagerLogic.SwapCurrencies(item, source) and ERHeader.ExchangeRateSource of another model)
		public static async Task SwapAverageCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, erItemID);
			
			ERHeader header = DatabaseSelector.TrackERHeader(db, item.ERHeaderID);

			SwapCurrencies(item, header.ExchangeRateSource);

			
			LogLogic.LogChange(db.TransactionID, header.ERHeaderID, lockInfo.UserID, header);
			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item);

			await db.SaveChangesAsync();
		}
#endif

		/// <summary>
		/// Same as SwapOpeningCurrencies, except the lookup starts from the item's end date and
		/// then uses that row's start date.
		/// </summary>
#if NOT_YET_COMPILING // another model: DatabaseSelector.SelectERItem(db, header, date) and ManagerLogic.SwapCurrencies(item, item) exist nowhere, SwapCurrencies(item, header.ExchangeRateSource) swaps the whole item by a rate source the 005 ERHeader lacks (the built SwapCurrencies(item) turns all three rates, this route one); the other copy ManagerLogic.SwapCurrencies.cs is of another model too (ERHeader.IsProcessed/BaseCurrencyRateSetID, ERItem.FillFrom). Unlike the built SwapAverageCurrencies (ManagerLogic.AuditSearchAndCurrencySwap.cs: toggles the item's SwapAverage flag and recalculates), both copies also turn neighbouring rows that share this rate (same start/end date, the day before/after), and they pick and turn them differently, so the 005 swap-flag form cannot be read off them
		public static async Task SwapClosingCurrencies(IRenveFenDbContext db, long erItemID, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, erItemID);
			
			ERHeader header = DatabaseSelector.TrackERHeader(db, item.ERHeaderID);

			ERItem oldItem = DatabaseSelector.SelectERItem(db, header, item.EndDate);
			ERItem newItem = DatabaseSelector.SelectERItem(db, header, oldItem.StartDate);

			if (item.ClosingRate != item.OpeningRate)
				ManagerLogic.SwapCurrencies(oldItem, newItem);

			SwapCurrencies(item, header.ExchangeRateSource);

			
			LogLogic.LogChange(db.TransactionID, header.ERHeaderID, lockInfo.UserID, header);
			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item);
			LogLogic.LogChange(db.TransactionID, oldItem.ERItemID, lockInfo.UserID, oldItem);
			LogLogic.LogChange(db.TransactionID, newItem.ERItemID, lockInfo.UserID, newItem);

			await db.SaveChangesAsync();
		}
#endif

		/// <summary>
		/// Swaps the header's from and to currencies first, then swaps every item under the header.
		/// Only the header is logged here.
		/// </summary>
		public static async Task SwapBaseCurrencies(IRenveFenDbContext db, int erHeaderID, LockInfo lockInfo)
		{
			ERHeader header = await DatabaseSelector.TrackERHeader(db, erHeaderID);

			var tempCurrency = header.OriginCurrencyID;
			header.OriginCurrencyID = header.DestinationCurrencyID;
			header.DestinationCurrencyID = tempCurrency;

			var erItems = DatabaseSelector.SelectERItems(db, header.ERHeaderID);

			foreach (var item in erItems)
			{
				SwapCurrencies(item);
			}

			LogLogic.LogChange(db.TransactionID, header.ERHeaderID, lockInfo.UserID, header);

			await db.SaveChangesAsync();
		}

		/// <summary>
		/// Turns the direction of every rate the item holds, so that after its header's currencies
		/// are swapped each rate still converts the same way (as ManagerLogic.SynchronousEdits.cs's
		/// SwitchERHeaderCurrencies does). A rate of zero is left unswapped. The 005 model keeps the
		/// direction per rate in the item's swap flags and has no exchange-rate source, so the
		/// source the other-model callers pass is not taken.
		/// </summary>
		private static void SwapCurrencies(ERItem item)
		{
			if (item.OpeningRate != 0) item.SwapOpening = !item.SwapOpening;
			if (item.AverageRate != 0) item.SwapAverage = !item.SwapAverage;
			if (item.ClosingRate != 0) item.SwapClosing = !item.SwapClosing;
		}

		/// <summary>
		/// Sets the opening rate of an item and carries the change to neighbouring periods. Every
		/// row of the header that starts on the same day gets the new opening rate, and every row
		/// ending the day before gets it as its closing rate. For a period starting on day D, the
		/// rows ending on D-1 are updated. Neighbours are touched only when the value actually
		/// differs. The edited item itself is always logged and returned, so Recalculate also sees
		/// unchanged items.
		/// </summary>
		private static List<ERItem> UpdateOER(IRenveFenDbContext db, Int64 itemID, decimal value, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, itemID);
			List<ERItem> erItems = DatabaseSelector.SelectERItems(db, item.ERHeaderID);
			List<ERItem> returnItems = new List<ERItem>();

			if (item.OpeningRate != value)
			{
				// A closing rate that ends on the previous day is the same rate as this opening
				// rate, so the two must stay equal.
				var prevEndDate = item.StartDate.AddDays(-1);
				foreach (var erItem in erItems)
				{
					if (erItem.StartDate == item.StartDate)
					{
						ERItem dbItem = null;
						InitHelper.ProxyWithCopyBack(erItem, proxy =>
						{
							proxy.OpeningRate = value;
							return dbItem = proxy;
						}, changed => LogLogic.LogChange(db.TransactionID, changed.ERItemID, lockInfo.UserID, changed));
						returnItems.Add(dbItem);
					}
					if (erItem.EndDate == prevEndDate)
					{
						ERItem dbItem = null;
						InitHelper.ProxyWithCopyBack(erItem, proxy =>
						{
							proxy.ClosingRate = value;
							return dbItem = proxy;
						}, changed => LogLogic.LogChange(db.TransactionID, changed.ERItemID, lockInfo.UserID, changed));
						returnItems.Add(dbItem);
					}
				}
			}
			
			// The item's own assignment runs inside LogChange, so the change is logged with the
			// new value.
			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item, x=> x.OpeningRate = value);
			returnItems.Add(item);

			db.SaveChanges();

			return returnItems;
		}

		private static List<ERItem> UpdateAER(IRenveFenDbContext db, Int64 itemID, decimal value, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, itemID);

			var returnItems = new List<ERItem>();

			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item, x => x.AverageRate = value);
			returnItems.Add(item);

			db.SaveChanges();

			return returnItems;
		}

		/// <summary>
		/// Mirror of UpdateOER for the closing rate. Rows ending on the same day get the new
		/// closing rate, and rows starting the next day get it as their opening rate.
		/// </summary>
		private static List<ERItem> UpdateCER(IRenveFenDbContext db, Int64 itemID, decimal value, LockInfo lockInfo)
		{
			ERItem item = DatabaseSelector.TrackERItem(db, itemID);
			List<ERItem> erItems = DatabaseSelector.SelectERItems(db, item.ERHeaderID);
			List<ERItem> returnItems = new List<ERItem>();

			if (item.ClosingRate != value)
			{
				var nextStart = item.EndDate.AddDays(1);
				foreach (var erItem in erItems)
				{
					if (erItem.EndDate == item.EndDate)
					{
						ERItem dbItem = null;
						InitHelper.ProxyWithCopyBack(erItem, proxy =>
						{
							proxy.ClosingRate = value;
							return dbItem = proxy;
						}, changed => LogLogic.LogChange(db.TransactionID, changed.ERItemID, lockInfo.UserID, changed));
						returnItems.Add(dbItem);
					}
					if (erItem.StartDate == nextStart)
					{
						ERItem dbItem = null;
						InitHelper.ProxyWithCopyBack(erItem, proxy =>
						{
							proxy.OpeningRate = value;
							return dbItem = proxy;
						}, changed => LogLogic.LogChange(db.TransactionID, changed.ERItemID, lockInfo.UserID, changed));
						returnItems.Add(dbItem);
					}
				}
			}

			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item, x=> x.ClosingRate = value);
			returnItems.Add(item);

			db.SaveChanges();

			return returnItems;
		}

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.Recalculate.cs
		/// <summary>
		/// Refreshes deferred tax and reapplies justifications for every balance touched by the
		/// changed items. Opening and closing changes go through ocList, and average changes go
		/// through aveList.
		/// </summary>
		private static async Task Recalculate(IRenveFenDbContext db, List<ERItem> ocList, List<ERItem> aveList, LockInfo lockInfo)
		{
			ERHeader dbHeader = new ERHeader();
			// Headers are loaded once per header id and reused across both loops.
			var headers = new Dictionary<int, ERHeader>();
			var reapply = DatabaseSelector.SelectReapplyJustificationHeaders(db);
			
			foreach (var item in ocList)
			{
				/// cache the current header
				if (dbHeader == null || dbHeader.ERHeaderID != item.ERHeaderID)
				{
					if(!headers.ContainsKey(item.ERHeaderID))
						headers.Add(item.ERHeaderID, DatabaseSelector.TrackERHeader(db, item.ERHeaderID));

					dbHeader = headers[item.ERHeaderID];
				}


				var balanceJustifications = DatabaseSelector.SelectBalanceJustificationsByERItem(db, item, dbHeader);
				decimal oValue = item.OpeningRate;
				decimal aValue = DatabaseSelector.SelectERItem(db, dbHeader, item.StartDate)?.AverageRate ?? item.AverageRate;
				decimal cValue = item.ClosingRate;
				// Accounts of the OpeningAndClosing nature form one group, and all other accounts
				// form the second group.
				var groups = balanceJustifications.GroupBy(x => x.Account.Nature.NatureTypeID == NatureType.OpeningAndClosing.NatureTypeID);
				
				foreach (var balances in groups)
				{
					foreach (var balanceJustification in balances)
					{
						foreach (var deferredTax in balanceJustification.DeferredTaxJustifications)
						{
							TaxLogic.RefreshDeferredTax(db, deferredTax);
						}

						// Both transaction headers are cleared on every justification, whether or
						// not it is reapplied.
						balanceJustification.OpeningTransactionHeader = null;
						balanceJustification.ClosingTransactionHeader = null;
						
						if(reapply.Contains(balanceJustification.ReapplyJustificationHeaderMapId))
							TaxLogic.ReApplyEvent(db, balanceJustification, lockInfo);
					}
					
					// Only the OpeningAndClosing group gets a header log, written once for the
					// justification with the highest SortKey. Balances of average-rate items are
					// logged one by one further down.
					if(balances.Key)
						LogLogic.DoHeaderLog(db, balances.OrderByDescending(x=>x.AccountJustification.SortKey).First().AccountJustification, lockInfo);
				}
			}

			foreach (var item in aveList)
			{
				/// cache the current header
				if (dbHeader == null || dbHeader.ERHeaderID != item.ERHeaderID)
				{
					if (!headers.ContainsKey(item.ERHeaderID))
						headers.Add(item.ERHeaderID, DatabaseSelector.TrackERHeader(db, item.ERHeaderID));

					dbHeader = headers[item.ERHeaderID];
				}


				List<BalanceJustification> balanceJustifications = DatabaseSelector.SelectBalanceJustificationsByERItem(db, item, dbHeader);
				decimal oValue = DatabaseSelector.SelectERItem(db, dbHeader, item.StartDate)?.OpeningRate ?? item.OpeningRate;
				decimal aValue = item.AverageRate;
				decimal cValue = DatabaseSelector.SelectERItem(db, dbHeader, item.EndDate)?.ClosingRate ?? item.ClosingRate;
				
				foreach (var balanceJustification in balanceJustifications)
				{
					foreach (var deferredTax in balanceJustification.DeferredTaxJustifications)
					{
						TaxLogic.RefreshDeferredTax(db, deferredTax);
					}

					balanceJustification.OpeningTransactionHeader = null;
					balanceJustification.ClosingTransactionHeader = null;
					
					if (reapply.Contains(balanceJustification.ReapplyJustificationHeaderMapId))
						TaxLogic.ReApplyEvent(db, balanceJustification, lockInfo);

					LogLogic.DoHeaderLog(db, balanceJustification.AccountJustification, lockInfo);
				}
			}
			
		}
#endif

		/// <summary>
		/// Each entry has the form METHOD_id=value. For example, "CER_42=1.25" sets the closing
		/// rate of item 42 to 1.25. Matching on the method is case-insensitive, and unknown methods
		/// are ignored. An entry that fails to parse or update is published and skipped, so the
		/// other entries still apply. Recalculation runs once, after all entries are applied.
		/// </summary>
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateRatesAndReferenceType.cs (the client sends rates as C|id|value, which that copy parses; this one reads METHOD_id=value and needs DecimalUtility/ExceptionManager, declared nowhere)
		public static async Task UpdateRates(IRenveFenDbContext db, List<string> rates, LockInfo lockInfo)
		{
			var ocList = new List<ERItem>();
			var aveList = new List<ERItem>();

			foreach(var rate in rates)
			{
				var method = string.Empty;

				try
				{
					// The method is the text before the first underscore, and the id is the text
					// after the last underscore of the part before the first equals sign.
					method = rate.Split('_').First();
					long itemId = long.Parse(rate.Split('=').First().Split('_').Last());
					var value = DecimalUtility.ConvertStringToDecimal(rate.Split('=').Last());

					switch (method.ToUpper())
					{
						case "OER":
							ocList.AddRange(UpdateOER(db, itemId, value, lockInfo));
							break;
						
						case "AER":
							aveList.AddRange(UpdateAER(db, itemId, value, lockInfo));
							break;
						
						case "CER":
							ocList.AddRange(UpdateCER(db, itemId, value, lockInfo));
							break;
					}
				}
				catch (Exception ex)
				{
					ExceptionManager.Publish(ex);
				}
			}

			await Recalculate(db, ocList, aveList, lockInfo);
		}
#endif
		
		public static async Task UpdateERItem(IRenveFenDbContext db, long erItemID, decimal oValue, decimal aValue, decimal cValue, LockInfo lockInfo)
		{
			var item = DatabaseSelector.TrackERItem(db, erItemID);				

			item.OpeningRate = oValue;
			item.AverageRate = aValue;
			item.ClosingRate = cValue;

			LogLogic.LogChange(db.TransactionID, item.ERItemID, lockInfo.UserID, item);

			db.SaveChanges();
		}
		#region Currency

		/// <summary>
		/// Adding a currency clones the most recently created header of the same closing year. This
		/// happens only when that header's from currency is not the new currency. The clone's from
		/// currency is the lock's default currency unless that currency is already on either side
		/// of the header. Otherwise it is the first other currency found in the header's exchange
		/// rates.
		/// </summary>
#if OTHER_VERSION // the copy built is ManagerLogic.CompanyIncomeCategoryEdits.cs (this one is of another model: db.ERHeaders, Currency.ClosingDate, LockInfo.DefaultCurrencyID, ERHeader.Clone, DatabaseSelector.SelectERHeaderCurrenciesFromDistinctExchangeRates exist nowhere)
		public static async Task AddCurrency(IRenveFenDbContext db, Currency currency, LockInfo lockInfo)
		{
			ERHeader erHeader = db.ERHeaders.Where(x => x.ReportPeriod.ClosingDate.Year == currency.ClosingDate.Year && x != null).OrderByDescending(o => o.CreatedOn).FirstOrDefault();

			if (erHeader != null)
			{
				if (erHeader.FromCurrencyID != currency.ID)
				{
					ERHeader newErHeader = erHeader.Clone();

					Currency oldFrCurrency = DatabaseSelector.SelectCurrency(erHeader.FromCurrencyID);
					Currency oldToCurrency = DatabaseSelector.SelectCurrency(erHeader.ToCurrencyID);
					Currency newFrCurrency;

					if (lockInfo.DefaultCurrencyID != erHeader.FromCurrencyID && lockInfo.DefaultCurrencyID != erHeader.ToCurrencyID)
						newFrCurrency = DatabaseSelector.SelectCurrency(lockInfo.DefaultCurrencyID);
					else
						newFrCurrency = DatabaseSelector.SelectERHeaderCurrenciesFromDistinctExchangeRates(erHeader).Where(w => w.Key > 0 && w.Key != currency.ID && w.Key != erHeader.ToCurrencyID).Select(s => DatabaseSelector.SelectCurrency(s.Key)).FirstOrDefault();

					newErHeader.FromCurrencyID = newFrCurrency.ID;
					newErHeader.FromCurrencyName = string.Format("{0} - {1}", newFrCurrency.ID, newFrCurrency.Name);
					newErHeader.CreatedBy = lockInfo.UserID;
					newErHeader.CreatedOn = DateTime.Now;
					newErHeader.ModifiedBy = null;
					newErHeader.ModifiedOn = new DateTime();

					foreach (ERItem erItem in newErHeader.ERItems)
					{
						decimal newRate;

						// The clone's rates come from the average rate of a header converting the
						// new currency into the old from currency. That header must match on
						// company, period and rate source. When no such header or item exists, the
						// cloned item keeps its copied rates.
						ERHeader fromHeader = db.ERHeaders.Where(x => x.FromCurrencyID == currency.ID
																				&&
																				x.ToCurrencyID == oldFrCurrency.ID
																				&&
																				x.CompanyID == erHeader.CompanyID
																				&&
																				x.ReportPeriod.YearsAndMonths == erHeader.ReportPeriod.YearsAndMonths
																				&&
																				x.ReportPeriod.Fiscal == erHeader.ReportPeriod.Fiscal
																				&&
																				x.ExchangeRateSource.Name == erHeader.ExchangeRateSource.Name).FirstOrDefault();

						if (fromHeader != null)
						{
							ERItem fromItem = db.ERItems.Where(x => x.ERHeaderID == fromHeader.ERHeaderID && x.StartDate == erItem.StartDate).FirstOrDefault();
							if (fromItem != null)
								newRate = fromItem.AverageRate;
							else
								continue;
						}
						else
							continue;

						// The one average rate is used as the opening, average and closing rate.
						erItem.OpeningRate = newRate;
						erItem.AverageRate = newRate;
						erItem.ClosingRate = newRate;
						erItem.CreatedBy = lockInfo.UserID;
						erItem.CreatedOn = DateTime.Now;
						erItem.ModifiedBy = null;
						// new DateTime() is DateTime.MinValue, which marks the clone as not yet
						// modified.
						erItem.ModifiedOn = new DateTime();
					}

					erHeader.WasStarred = false;

					LogLogic.LogChange(db.TransactionID, erHeader.ERHeaderID, lockInfo.UserID, erHeader);
					db.ERHeaders.Add(newErHeader);
				}
			}

			currency.WasStarred = false;

			// A finish date in the past means a new row is added. Otherwise the existing row is
			// only marked as changed. The same rule applies to user groups.
			if (currency.FinishDate < DateTime.Now)
			{
				LogLogic.LogChange(db.TransactionID, currency.CurrencyID, lockInfo.UserID, currency);
				db.Currencies.Add(currency);
			}
			else
				IGATManager.markAsChanged(db, currency.GetType().Name, currency.GetPrimaryKey());

			await db.SaveChangesAsync();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateCurrencyCategoryEmail.cs
		public static async Task UpdateCurrency(IRenveFenDbContext db, Currency currency, LockInfo lockInfo)
		{
			currency.WasStarred = false;

			if (currency.FinishDate < DateTime.Now)
			{
				LogLogic.LogChange(db.TransactionID, currency.CurrencyID, lockInfo.UserID, currency);
				db.Currencies.Add(currency);
			}
			else
				IGATManager.markAsChanged(db, currency.GetType().Name, currency.GetPrimaryKey());

			await db.SaveChangesAsync();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
		public static async Task DeleteCurrency(IRenveFenDbContext db, int currencyID, LockInfo lockInfo)
		{
			IGATManager.markAsDeleted(db, "Currency", currencyID);

			await db.SaveChangesAsync();
		}
#endif
		#endregion

		#region Security
		#region UserGroup
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.AddTaxYearAndUserGroup.cs
		public static async Task AddUserGroup(IRenveFenDbContext db, UserGroup ug, LockInfo lockInfo)
		{
			ug.WasStarred = false;
			
			if (ug.FinishDate < DateTime.Now)
				db.UserGroups.Add(ug);
			else
				IGATManager.markAsChanged(db, ug.GetType().Name, ug.GetPrimaryKey());
			
			await db.SaveChangesAsync();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.UpdateTaxYearAndUser.cs
		public static async Task UpdateUserGroup(IRenveFenDbContext db, UserGroup ug, LockInfo lockInfo)
		{
			ug.WasStarred = false;

			UserGroup startHeader = db.UserGroups.Where(x => x.UserGroupID == ug.UserGroupID && x.FinishDate < DateTime.Now.Next()).OrderByDescending(x => x.FinishDate).First();
			
			List<Permission> permissionList = DatabaseSelector.SelectUserGroupPermissions(db, ug.UserGroupID);

			// The group's permissions are replaced as a whole: the existing ones are marked
			// deleted and the submitted list is added.
			foreach (Permission permission in permissionList)
				permission.MarkAsDeleted();

			foreach (Permission p in ug.PermissionList)
				db.Permissions.Add(p);

			if (ug.FinishDate < DateTime.Now)
				db.UserGroups.Add(ug);
			else
				IGATManager.markAsChanged(db, ug.GetType().Name, ug.GetPrimaryKey());

			await db.SaveChangesAsync();
		}
#endif

#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
		public static async Task DeleteUserGroup(IRenveFenDbContext db, int userGroupID, LockInfo lockInfo)
		{
			// Permissions are marked deleted before the group. Only the group row with the latest
			// finish date is deleted. First throws if the group does not exist.
			foreach (Permission permission in db.Permissions.Where(x => x.UserGroupID == userGroupID).ToList())
				permission.MarkAsDeleted();

			UserGroup userGroup = db.UserGroups.Where(x => x.UserGroupID == userGroupID).OrderByDescending(x => x.FinishDate).First();
			userGroup.MarkAsDeleted();

			await db.SaveChangesAsync();
		}
#endif
		#endregion

		#region CompanyUserGroup
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
		public static async Task DeleteCompanyUserGroup(IRenveFenDbContext db, int companyUserGroupID, LockInfo lockInfo)
		{
			CompanyUserGroup cug = DatabaseSelector.SelectCompanyUserGroup(db, companyUserGroupID);

			// The before-state is captured before the delete and the after-state only after the
			// save, so the log records both states.
			DatabaseHelper.LogBefore(db, lockInfo.UserID,
									 new HashSet<object>()
										 {
											cug
										 });

			cug.MarkAsDeleted();

			await db.SaveChangesAsync();

			DatabaseHelper.LogAfter(db);
		}
#endif
		#endregion

		#region UserUserGroup
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteUsersAndGroups.cs
		public static async Task DeleteUserUserGroup(IRenveFenDbContext db, int userUserGroupID, LockInfo lockInfo)
		{
			UserUserGroup uug = DatabaseSelector.SelectUserUserGroup(db, userUserGroupID);

			DatabaseHelper.LogBefore(db, lockInfo.UserID,
									 new HashSet<object>()
										 {
											uug
										 });

			uug.MarkAsDeleted();

			await db.SaveChangesAsync();

			DatabaseHelper.LogAfter(db);
		}
#endif
		#endregion
		#endregion
	}
}
