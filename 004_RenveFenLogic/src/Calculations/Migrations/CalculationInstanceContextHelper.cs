/*
 * Renames the groups and items of one calculation, identified by the number given to the
 * constructor, working over value items of type T whose queries and collections a subclass
 * supplies. EnsureCalculationDataLoaded loads this calculation's values once, along with their
 * groups, template items and tax period, and each rename method calls it first. When a group or
 * item is also referenced by another calculation's values, it is detached before renaming.
 * Detaching creates a copy with a temporary ID, moves this calculation's values and linked rows
 * onto the copy, and marks the original as no longer for the template. Comment text is renamed
 * through actions queued on the context to run after saving.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MoreLinq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Logic.Comments;
using RenveFen.Utilities.Exceptions;
using Z.EntityFramework.Plus;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic.Calculations.Migrations
{
	/// <summary>
	/// Contains the functions and details about a calculation instance.
	/// </summary>
	public abstract class CalculationInstanceContextHelper<T> : CalculationContextHelperBase where T : class, ICalcItemTemplateInfo
	{
		/// <summary>
		/// The tax period for this calculation, cached once it has been loaded.
		/// </summary>
		private TaxPeriodInfo _taxPeriodInfo;

		/// <summary>
		/// Gets all value items, regardless of tax period.
		/// </summary>
		protected abstract IQueryable<T> GetAllValueItemsQuery();

		/// <summary>
		/// Selects the CalculationGroup's ValueItems.
		/// </summary>
		protected abstract ICollection<T> GroupValueItemsCollection(CalculationGroup calculationGroup);

		/// <summary>
		/// Selects the CalculationItem's ValueItems
		/// </summary>
		protected abstract ICollection<T> GroupItemValueItemsCollection(CalculationItem calculationGroupItem);

		/// <summary>
		///	Get's the tax period info for a calculation.
		/// </summary>
		protected abstract Task<TaxPeriodInfo> LoadTaxPeriodInfo();

		/// <summary>
		/// Must return a binary comparison such as x =&gt; x.CalcHeaderID == id, because
		/// InverseNativeCalculationIdentifierPredicate takes its body apart as a BinaryExpression.
		/// </summary>
		protected abstract Expression<Func<T, bool>> GetNativeCalculationIdentifierPredicate();

		/// <summary>
		/// Cache for InverseNativeCalculationIdentifierPredicate, built on first use.
		/// </summary>
		private Expression<Func<T, bool>> _inverseNativeCalculationIdentifierPredicate = null;

		/// <summary>
		/// Set once in the constructor and matched against value items, fixed rebates and
		/// CalculationIdentifierId to pick out this calculation's rows.
		/// </summary>
		private readonly int _calcIdentifier;

		protected CalculationInstanceContextHelper(MigrationHelper migrationHelper, int calculationIdentifier) : base(migrationHelper)
		{
			_calcIdentifier = calculationIdentifier;
		}

		#region Properties

		public int CalculationIdentifier
		{
			get
			{
				return _calcIdentifier;
			}
		}

		/// <summary>
		/// Null until EnsureCalculationDataLoaded runs, and set back to null by ForceDataReload; a
		/// null value is what triggers a reload.
		/// </summary>
		public IReadOnlyList<T> Values { get; private set; }

		/// <summary>
		/// One group per GroupCode, taken from the loaded values, so code lookups with Single
		/// cannot hit duplicates.
		/// </summary>
		public IReadOnlyList<CalculationGroup> CalculationGroups { get; private set; }

		/// <summary>
		/// Only items flagged ForTemplate within the loaded groups; the rename clash check searches
		/// this list.
		/// </summary>
		public IReadOnlyList<CalculationItem> CalculationItems { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// The tax period is loaded together with Values, so this returns the value cached by that
		/// load.
		/// </summary>
		public async Task<TaxPeriodInfo> GetTaxPeriodInfo()
		{
			// Ensure that we have loaded the tax period.
			await EnsureCalculationDataLoaded();

			return _taxPeriodInfo;
		}

		/// <summary>
		/// Matches by Sequence alone, so a template item and a non-template item with the same
		/// sequence would both match and make the lookup throw.
		/// </summary>
		public async Task<CalculationItem> RenameCalculationItem(CalcHeader calcHeader, string groupCode, int sequence, string newDisplayText, bool optional = false)
		{
			var result = await RenameCalculationItem(calcHeader, groupCode, x => x.Sequence == sequence, newDisplayText, optional);

			return result;
		}

		public async Task<IEnumerable<CalculationItem>> RenameCalculationItems(CalcHeader calcHeader, string groupCode, int sequence, string newDisplayText, bool optional = false)
		{
			var result = await RenameCalculationItems(calcHeader, groupCode, x => x.Sequence == sequence, newDisplayText, optional);

			return result;
		}

		/// <summary>
		/// Matches on the old text and also requires ForTemplate, so items already detached from
		/// the template are ignored.
		/// </summary>
		public async Task<CalculationItem> RenameCalculationItem(CalcHeader calcHeader, string groupCode, string oldDisplayText, string newDisplayText, bool optional = false)
		{
			var result = await RenameCalculationItem(calcHeader, groupCode, x => x.DisplayText == oldDisplayText && x.ForTemplate, newDisplayText, optional);

			return result;
		}

		public async Task<IEnumerable<CalculationItem>> RenameCalculationItems(CalcHeader calcHeader, string groupCode, string oldDisplayText, string newDisplayText, bool optional = false)
		{
			var result = await RenameCalculationItems(calcHeader, groupCode, x => x.DisplayText == oldDisplayText && x.ForTemplate, newDisplayText, optional);

			return result;
		}

		/// <summary>
		/// Updates the information to reflect the migration.
		/// </summary>
		private async Task<CalculationItem> RenameCalculationItem(CalcHeader calcHeader, string groupCode, Func<CalculationItem, bool> predicate, string newDisplayText, bool optional)
		{
			await EnsureCalculationDataLoaded();

			// SingleOrDefault returns null for an unknown group code, so with optional set a
			// missing group returns null just like a missing item.
			var calculationGroup = CalculationGroups.SingleOrDefault(x => x.GroupCode == groupCode);
			// Throws if more than one item in the group matches the predicate.
			var existingItem = calculationGroup?.CalculationItem.SingleOrDefault(predicate);
			if (existingItem == null)
			{
				if (optional)
					return null;

				throw new ValidationException("There is no existing item in this group.");
			}

			// Reuses the list-based rename, which performs the clash check and detaching, and then
			// takes its only result.
			var newItems = await RenameCalculationItems(calcHeader, new[] { existingItem }, newDisplayText);

			var result = newItems.FirstOrDefault();

			return result;
		}

		/// <summary>
		/// Updates the information to reflect the migration.
		/// </summary>
		private async Task<IEnumerable<CalculationItem>> RenameCalculationItems(CalcHeader calcHeader, string groupCode, Func<CalculationItem, bool> predicate, string newDisplayText, bool optional = false)
		{
			await EnsureCalculationDataLoaded();

			// Unlike the single-item version, Single throws here when the group code is unknown,
			// even if optional is set.
			var existingItems = CalculationGroups.Single(x => x.GroupCode == groupCode).CalculationItem.Where(predicate).ToList();

			// With optional set, an empty match returns null rather than an empty sequence, so
			// callers must check for null.
			if (!existingItems.Any())
			{
				if (optional)
					return null;

				throw new ValidationException("There is no existing item(s) in this group.");
			}

			var result = await RenameCalculationItems(calcHeader, existingItems, newDisplayText);

			return result;
		}

		/// <summary>
		/// Each item is checked for a name clash, detached if other calculations use it, renamed
		/// and stamped with the lock user; the comment rename is queued to run after saving.
		/// </summary>
		public async Task<IEnumerable<CalculationItem>> RenameCalculationItems(CalcHeader calcHeader, IEnumerable<CalculationItem> calculationItems, string newDisplayText)
		{
			await EnsureCalculationDataLoaded();

			var taxPeriodInfo = await GetTaxPeriodInfo();

			var newCalculationItems = new List<CalculationItem>();

			// Materialised once so the Contains check below compares against a fixed set of
			// instances.
			var itemsToRename = calculationItems.ToList();

			foreach (var calculationGroupItem in itemsToRename)
			{
				var predicate = GetCalculationItemRenameClashPredicate(newDisplayText);

				// Items that are being renamed in the same call are left out, so renaming A and B
				// both to "X" only clashes with some other item in the group already called "X".
				var calculationGroupItemsInGroup = CalculationItems.Where(x => x.CalculationGroup.GroupCode == calculationGroupItem.CalculationGroup.GroupCode && !itemsToRename.Contains(x)).ToList();

				//We don't need to worry about GroupValueItemsCollection being updated as the
				//calculationItem is added in at that point.
				if (predicate(calculationGroupItemsInGroup))
					throw new ValidationException("There is already an existing item in this group with the same description.");

				//The comment referencing the old item is renamed once the calculation elements have been saved.
				long oldCalculationItemId = calculationGroupItem.CalculationItemID;
				string oldDisplayText = calculationGroupItem.DisplayText;

				// Returns the same item when no other calculation references it, otherwise a new
				// item, which is the one that gets renamed.
				var updatedCalculationGroupItem = await DetachCalculationGroupItemIfRequired(calcHeader, calculationGroupItem);

				updatedCalculationGroupItem.DisplayText = newDisplayText;

				updatedCalculationGroupItem.ModifiedByUserID = MigrationHelper.LockInfo.UserID;
				updatedCalculationGroupItem.DateModified = DateTime.Now;

				// The lambda reads updatedCalculationGroupItem.CalculationItemID when the action
				// runs after saving, not now, so it sees the ID the item holds at that point.
				DbContext.AddPostSaveAction(() => CommentsLogic.RenameCommentItemName(DbContext, taxPeriodInfo.TaxPeriodId, oldCalculationItemId, updatedCalculationGroupItem.CalculationItemID, newDisplayText, updatedCalculationGroupItem.CalculationGroupID, oldDisplayText));
				newCalculationItems.Add(updatedCalculationGroupItem);
			}
			return newCalculationItems;
		}

		/// <summary>
		/// Single throws when no loaded group has this code.
		/// </summary>
		public async Task<CalculationGroup> RenameCalculationGroup(CalcHeader calcHeader, string groupCode, string newDisplayText)
		{
			await EnsureCalculationDataLoaded();

			var calculationGroup = CalculationGroups.Single(x => x.GroupCode == groupCode);

			var result = await RenameCalculationGroup(calcHeader, calculationGroup, newDisplayText);

			return result;
		}

		/// <summary>
		/// The group is detached first if other calculations use it, so the new text only reaches
		/// this calculation's copy.
		/// </summary>
		public async Task<CalculationGroup> RenameCalculationGroup(CalcHeader calcHeader, CalculationGroup calculationGroup, string newDisplayText)
		{
			await EnsureCalculationDataLoaded();

			var taxPeriodInfo = await GetTaxPeriodInfo();

			// Captured before detaching so the queued comment rename can map comments from the old
			// group ID to the new one.
			int oldCalculationGroupId = calculationGroup.CalculationGroupID;
			var updatedCalculationGroup = await DetachCalculationGroupIfRequired(calcHeader, calculationGroup);
			updatedCalculationGroup.DisplayText = newDisplayText;
			updatedCalculationGroup.ModifiedByUserID = MigrationHelper.LockInfo.UserID;
			updatedCalculationGroup.DateModified = DateTime.Now;
			// As with items, the new group ID is read when the post-save action runs.
			DbContext.AddPostSaveAction(() => CommentsLogic.RenameCommentItemGroup(DbContext, taxPeriodInfo.TaxPeriodId, oldCalculationGroupId, updatedCalculationGroup.CalculationGroupID, newDisplayText));

			return updatedCalculationGroup;
		}

		/// <summary>
		/// If the calculation group is also used by other calculations, it causes the calculation group to have a new reference. This change is cascaded throughout the calculation, updating elements that reference them.
		/// </summary>
		private async Task<CalculationGroup> DetachCalculationGroupIfRequired(CalcHeader calcHeader, CalculationGroup calculationGroup)
		{
			// Counts value items that point at this group but fail this calculation's predicate.
			// For example, if group 7 has values for calculations 5 and 9 and this helper is for
			// 5, the count is 1 and the group is detached; a count of 0 means only this
			// calculation uses it, so it is renamed in place.
			if (await GetAllValueItemsQuery().Where(x => x.CalculationGroupID == calculationGroup.CalculationGroupID).Where(InverseNativeCalculationIdentifierPredicate()).CountAsync() == 0)
				return calculationGroup;

			// The original stays with the other calculations and stops being the template group;
			// the copy below takes that role.
			calculationGroup.ForTemplate = false;

			var newGroup = new CalculationGroup()
			{
				Hidden = calculationGroup.Hidden,
				GroupCode = calculationGroup.GroupCode,
				AllowChildren = calculationGroup.AllowChildren,
				AllowEdit = calculationGroup.AllowEdit,
				AllowSpecialIncome = calculationGroup.AllowSpecialIncome,
				AllowDTCMap = calculationGroup.AllowDTCMap,
				LinkedItems = calculationGroup.LinkedItems,
				NegativeNumbers = calculationGroup.NegativeNumbers,
				EnforceSign = calculationGroup.EnforceSign,
				CalculationTemplateID = calculationGroup.CalculationTemplateID,
				DisplayText = calculationGroup.DisplayText,
				Sequence = calculationGroup.Sequence,
				ForTemplate = true,
				CreatedByUserID = MigrationHelper.LockInfo.UserID,
				DateCreated = DateTime.Now,
				ModifiedByUserID = MigrationHelper.LockInfo.UserID
			};
			// The copy needs an ID before its items and values are pointed at it below.
			MigrationHelper.AssignNewTemporaryId(newGroup);
			newGroup.DateModified = newGroup.DateCreated;

			//Items for this template
			var calculationItems = CalculationGroupItemsForThisCalculation(calculationGroup).ToList();

			//If the calculation is locked, we're only updating items for this template
			if (IsCalculationLocked(calcHeader))
				calculationItems = calculationItems.Where(x => x.ForTemplate).ToList();

			// Each item is detached into a new item, which then moves under the new group along
			// with its values and linked rows.
			foreach (var calculationGroupItem in calculationItems)
			{
				var newCalculationItem = await DetachCalculationGroupItem(calcHeader, calculationGroupItem);

				newGroup.CalculationItem.Add(newCalculationItem);
				newCalculationItem.CalculationGroupID = newGroup.CalculationGroupID;
				newCalculationItem.CalculationGroup = newGroup;

				// Values only carry the new item's ID if DetachCalculationGroupItem moved them,
				// which it does only for a mutable calculation; otherwise this list is empty.
				var calculationGroupItembefore = Values.Where(x => x.CalculationItemID == newCalculationItem.CalculationItemID).ToList();

				calculationGroupItembefore.ForEach(x =>
				{
					GroupValueItemsCollection(newGroup).Add(x);
					x.CalculationGroup = newGroup;
					x.CalculationGroupID = newGroup.CalculationGroupID;
				});
				// Removed in a second pass so that the old group's collection is not changed while
				// the first pass is still adding to the new one.
				calculationGroupItembefore.ForEach(x => GroupValueItemsCollection(calculationGroup).Remove(x));

				// Rows in the comment, document and line tables that point at the old group are
				// switched to the new group.
				await FixCalculationElementReferences(x => x.CalculationGroup.CalculationGroupID == calculationGroup.CalculationGroupID, item =>
				{
					item.CalculationGroup = newGroup;
					item.CalculationGroupID = newGroup.CalculationGroupID;
				});
			}

			// Keeps the new items listed only under the new group, not under the original.
			foreach (var calculationItem in newGroup.CalculationItem)
				calculationGroup.CalculationItem.Remove(calculationItem);

			// Added only after its items are attached, so the group and its items enter the
			// context together.
			DbContext.CalculationGroup.Add(newGroup);

			// Group-level values, those with no CalculationItemID, are moved only when the
			// calculation can still be changed.
			if (IsCalculationMutable(calcHeader))
			{
				var linkedGroupValueItems = Values.Where(x => x.CalculationGroupID == calculationGroup.CalculationGroupID && !x.CalculationItemID.HasValue).ToList();

				linkedGroupValueItems.ForEach(x =>
				{
					GroupValueItemsCollection(newGroup).Add(x);
					x.CalculationGroup = newGroup;
					x.CalculationGroupID = newGroup.CalculationGroupID;
				});
				linkedGroupValueItems.ForEach(x => GroupValueItemsCollection(calculationGroup).Remove(x));

				// Unlike the item loop, this assignment sets only the navigation property and
				// leaves CalculationGroupID as it is.
				await FixCalculationElementReferences(x => x.CalculationGroup.CalculationGroupID == calculationGroup.CalculationGroupID, item => item.CalculationGroup = newGroup);
			}

			return newGroup;
		}


		/// <summary>
		/// Detaches the CalculationGroupItem for the specific calculation, if required.
		/// </summary>
		protected async Task<CalculationItem> DetachCalculationGroupItemIfRequired(CalcHeader calcHeader, CalculationItem calculationItem)
		{
			// Same ownership test as for groups, but run with a synchronous Count.
			if (GetAllValueItemsQuery().Where(x => x.CalculationItemID == calculationItem.CalculationItemID).Where(InverseNativeCalculationIdentifierPredicate()).Count() == 0)
				return calculationItem;

			var updatedCalculationGroupItem = await DetachCalculationGroupItem(calcHeader, calculationItem);

			return updatedCalculationGroupItem;
		}

		/// <summary>
		/// Detaches the given CalculationItem into a new item for this calculation.
		/// </summary>
		protected async Task<CalculationItem> DetachCalculationGroupItem(CalcHeader calcHeader, CalculationItem calculationItem)
		{
			// The original item is kept for other calculations but is no longer the template item.
			calculationItem.ForTemplate = false;

			// Copies the item's settings but not its values; those are moved below only when the
			// calculation is mutable.
			var newItem = MigrationHelper.AssignNewTemporaryId(new CalculationItem()
			{
				CalculationGroupID = calculationItem.CalculationGroupID,
				DisplayText = calculationItem.DisplayText,
				LinkedCalculationItemID = calculationItem.LinkedCalculationItemID,
				Sequence = calculationItem.Sequence,
				ForTemplate = true,
				CreatedByUserID = MigrationHelper.LockInfo.UserID,
				DateCreated = DateTime.Now,
				ModifiedByUserID = MigrationHelper.LockInfo.UserID,
				AllowEdit = calculationItem.AllowEdit,
				TaxYearID = calculationItem.TaxYearID,
				Active = calculationItem.Active
			});
			newItem.DateModified = newItem.DateCreated;

			// Added to the context straight away, even for a locked calculation whose values are
			// not moved.
			DbContext.CalculationItem.Add(newItem);

			if (IsCalculationMutable(calcHeader))
			{
				// Only this calculation's loaded values are moved, so other calculations keep
				// pointing at the original item.
				var linkedItemValues = Values.Where(x => x.CalculationItemID == calculationItem.CalculationItemID).ToList();

				linkedItemValues.ForEach(x =>
				{
					GroupItemValueItemsCollection(newItem).Add(x);
					x.CalculationItem = newItem;
					x.CalculationItemID = newItem.CalculationItemID;
				});
				linkedItemValues.ForEach(x => GroupItemValueItemsCollection(calculationItem).Remove(x));

				await FixCalculationElementReferences(x => x.CalculationItem.CalculationItemID == calculationItem.CalculationItemID, item =>
				{
					item.CalculationItem = newItem;
					item.CalculationItemID = newItem.CalculationItemID;
				});

				// Future defers the query until the rebates are enumerated below; only rebates of
				// this calculation header are touched.
				var fixedRebates = DbContext.FixedRebate.Where(x => x.CalculationItemID == calculationItem.CalculationItemID && x.CalcHeaderID == CalculationIdentifier).Future();

				foreach (var fixedRebate in fixedRebates)
				{
					fixedRebate.CalculationItem = newItem;
					// The ID is cleared and the link is carried by the navigation property to the
					// new item, whose own ID is still temporary.
					fixedRebate.CalculationItemID = 0L;
				}
			}

			return newItem;
		}

		/// <summary>
		/// Returns all the CalculationItems for this CalculationGroup that are bound to this calculation
		/// </summary>
		public IEnumerable<CalculationItem> CalculationGroupItemsForThisCalculation(CalculationGroup calculationGroup)
		{
			// An item counts as bound to this calculation when the first value in its collection
			// belongs to it; items with no values give null, which never equals the identifier, so
			// they are left out.
			var result = (from x in calculationGroup.CalculationItem where GroupItemValueItemsCollection(x).FirstOrDefault()?.CalculationIdentifierId == CalculationIdentifier select x).ToList();

			return result;
		}

		/// <summary>
		/// Clearing Values makes the next EnsureCalculationDataLoaded reload the values, groups,
		/// items and tax period together.
		/// </summary>
		protected override void ForceDataReload()
		{
			Values = null;
		}

		/// <summary>
		/// Reference data is ensured on every call, and calculation data is loaded only while
		/// Values is null.
		/// </summary>
		public async Task EnsureCalculationDataLoaded()
		{
			await MigrationHelper.EnsureReferenceDataLoaded();

			// The tax period is loaded before the values so GetTaxPeriodInfo never returns a value
			// from an older load.
			if (Values == null)
			{
				_taxPeriodInfo = await LoadTaxPeriodInfo();
				Values = await GetAllValueItemsQuery()
					.Where(GetNativeCalculationIdentifierPredicate())
					.Include(x => x.CalculationGroup)
					.Include(x => x.CalculationItem)
					.ToListAsync();
				// Several values share a group, so groups are de-duplicated by GroupCode, keeping
				// the first one met.
				CalculationGroups = Values.Select(x => x.CalculationGroup).DistinctBy(x => x.GroupCode).ToList();
				// Items are taken from the groups' collections, so this includes template items of
				// these groups even if they have no value for this calculation.
				CalculationItems = CalculationGroups.SelectMany(x => x.CalculationItem).Where(x => x.ForTemplate).ToList();
			}
		}

		/// <summary>
		/// Builds the opposite of the native predicate by swapping its == for !=, for example x
		/// =&gt; x.CalcHeaderID == 5 becomes x =&gt; x.CalcHeaderID != 5, and reuses the same
		/// parameters so the result stays translatable to SQL.
		/// </summary>
		private Expression<Func<T, bool>> InverseNativeCalculationIdentifierPredicate()
		{
			if (_inverseNativeCalculationIdentifierPredicate == null)
			{
				var a = GetNativeCalculationIdentifierPredicate();
				// The as cast gives null for any body that is not a binary expression, so the next
				// line depends on the precondition stated for
				// GetNativeCalculationIdentifierPredicate.
				var equals = a.Body as BinaryExpression;
				var right = equals.Right;
				var notEquals = Expression.NotEqual(equals.Left, right);

				_inverseNativeCalculationIdentifierPredicate = Expression.Lambda<Func<T, bool>>(notEquals, a.Parameters);
			}

			var result = _inverseNativeCalculationIdentifierPredicate;

			return result;
		}

		/// <summary>
		/// Used to modify the calculation elements prior to setting the assignment at the end of migrations
		/// </summary>
		private async Task FixCalculationElementReferences(Expression<Func<ITemplateInfoProvider, bool>> where, Action<ITemplateInfoProvider> assignment)
		{
			var taxPeriodInfo = await GetTaxPeriodInfo();

			// All five queries are registered as Future queries and sent in one batch when the
			// first of them is enumerated; only the comment, document and review tables are
			// limited to this tax period.
			var fixedRebates = DbContext.ProvCTCLineMode.Where(where).Cast<ProvCTCLineMode>().Future();
			var fixedUplift = DbContext.ProvCTCItem.Where(where).Cast<ProvCTCItem>().Future();
			var calcComment = DbContext.CalcComment.Where(x => x.TaxPeriodId == taxPeriodInfo.TaxPeriodId).Where(where).Cast<CalcComment>().Future();
			var calcDocumentItem = DbContext.CalcDocumentItem.Where(x => x.TaxPeriodId == taxPeriodInfo.TaxPeriodId).Where(where).Cast<CalcDocumentItem>().Future();
			var calcReviewComment = DbContext.CalcReviewComment.Where(x => x.TaxPeriodId == taxPeriodInfo.TaxPeriodId).Where(where).Cast<CalcReviewComment>().Future();

			// The assignment runs on tracked entities, so the changes are written when the context
			// is saved.
			foreach (var item in fixedUplift)
				assignment(item);

			foreach (var item in calcComment)
				assignment(item);

			foreach (var item in calcDocumentItem)
				assignment(item);

			foreach (var item in fixedRebates)
				assignment(item);

			foreach (var item in calcReviewComment)
				assignment(item);

		}

		/// <summary>
		/// Gets the predicate that can be used to check if a rename will result in a duplicate calculation item within a group.
		/// </summary>
		protected virtual Func<IEnumerable<CalculationItem>, bool> GetCalculationItemRenameClashPredicate(string newDisplayText)
		{
			// An exact, case-sensitive string comparison; subclasses can override it to match
			// names another way.
			Func<IEnumerable<CalculationItem>, bool> result = items => items.Any(x => x.DisplayText == newDisplayText);

			return result;
		}

		/// <summary>
		/// Override to ensure any 'post save' actions are ran.
		/// </summary>
		protected virtual Task PostRenameCalculationItemAction(CalculationItem calculationItem)
		{
			// By default there is no extra work and an already completed task is returned.
			var result = Task.CompletedTask;

			return result;
		}

		#endregion
	}
}
