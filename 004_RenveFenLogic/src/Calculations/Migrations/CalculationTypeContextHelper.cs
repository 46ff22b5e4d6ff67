/*
 * Inserts new calculation groups into stored calculation templates and into the default template,
 * and renames default template groups and items, working on entities the migration context tracks
 * without saving them. The constructor fixes a cutoff date taken from version 142, from the
 * Version table or else from the schema-versions table. Only tax periods created after that date
 * get the per-period items built by the derived class. Derived classes supply the template name,
 * the tax-period includes, the factories for the per-period items and the accessors for the
 * collections those items join. Both insert paths share the same rule for choosing a sequence and
 * shifting existing groups.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Utilities;
using Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using Template = RenveFen.Framework.Model.Entities.Template;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;
using static MoreLinq.Extensions.ForEachExtension;

namespace RenveFen.Logic.Calculations.Migrations
{
	public abstract class CalculationTypeContextHelper<T> : CalculationContextHelperBase
		where T : class, ICalcItemTemplateInfo
	{
		/// <summary>
		/// Cutoff date: only tax periods created after it receive new items; it stays
		/// DateTime.MinValue when no date can be found, so then every period counts.
		/// </summary>
		private readonly DateTime _update142AppliedDate;

		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationTypeContextHelper<T>));

		protected CalculationTypeContextHelper(MigrationHelper migrationHelper) : base(migrationHelper)
		{
			// SingleOrDefault throws if more than one Version row has number 142.
			DateTime? update142AppliedTime = this.DbContext.Version.SingleOrDefault(x => x.VersionNumber == 142)?.DateCreated;
			if (!update142AppliedTime.HasValue)
			{
				DateTime update142AppliedDate = default(DateTime);
				// With no "Default" connection string the cutoff stays DateTime.MinValue and the
				// database is not queried.
				string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Default"]?.ConnectionString ?? "";
				if (string.IsNullOrWhiteSpace(connectionString)) { _update142AppliedDate = update142AppliedDate; return; }

				using (var conn = new SqlConnection(connectionString))
				{
					conn.Open();
					var command = conn.CreateCommand();
					command.CommandText = "SELECT Applied FROM [dbo].[_SchemaVersions] WHERE ScriptName = '0141-0150\\01420.sql'";
					var result = command.ExecuteScalar();
					// A null or non-DateTime result leaves the cutoff at DateTime.MinValue.
					if (result is DateTime update142AppliedTimeFromDb) update142AppliedDate = update142AppliedTimeFromDb;
					update142AppliedTime = update142AppliedDate;
					conn.Close();
				}
			}
			_update142AppliedDate = update142AppliedTime.Value;

		}

		/// <summary>
		/// Overrides the base reload hook with no action.
		/// </summary>
		protected override void ForceDataReload()
		{
		}

		protected string ShortCalculationTemplateName
		{
			get
			{
				// Removes every "and" and "on" substring, even inside words and case-sensitively,
				// then takes the first letter of each remaining word. Example: "Deferred Tax
				// Calculation" becomes "Deferred Tax Calculati", giving "DTC"; a word such as
				// "one" would contribute "e".
				return new string(CalculationTemplateName.Replace("and", string.Empty).Replace("on", string.Empty).Split(' ').Select(x => x.Trim()).Where(x => x.Length > 0).Select(x => x[0]).ToArray()).ToUpper();
			}
		}

		protected abstract string CalculationTemplateName { get; }
		protected abstract IQueryable<TaxPeriod> GetCalcTargetInclude(IQueryable<TaxPeriod> queryable);

		/// <summary>
		/// Returns the collection on a new group that receives the per-period items built for it.
		/// </summary>
		protected abstract Func<CalculationGroup, ICollection<T>> CalculationGroupItemsAccessor { get; }
		/// <summary>
		/// Returns the collection on a new item that receives its per-period items; those items are
		/// also added to the group's collection.
		/// </summary>
		protected abstract Func<CalculationItem, ICollection<T>> CalculationItemItemsAccessor { get; }

		public async Task RenameCalculationGroupForDefaultTemplates(TemplateGroup group, string newDisplayText)
		{
			// Passes the group's code to the code-based overload.
			await this.RenameCalculationGroupForDefaultTemplates(group.GroupCode, newDisplayText);
		}

		public async Task RenameCalculationGroupItemForDefaultTemplates(string groupCode, string oldDisplayText,
			string newDisplayText, bool failOnExistingItemNotFound = true)
		{
			// Only the first match is renamed if several items share the group code and text; the
			// change stays on the tracked entity, and nothing here saves it.
			var templateItem = await this.DbContext.TemplateItem.FirstOrDefaultAsync(x => x.TemplateGroup.GroupCode == groupCode && x.DisplayText == oldDisplayText);
			if (templateItem == default(TemplateItem))
			{
				// With failOnExistingItemNotFound false, a missing item is skipped silently.
				if (failOnExistingItemNotFound) throw new ObjectNotFoundException($"Cannot find existing item for {groupCode} in {oldDisplayText}");
				return;
			}

			templateItem.DisplayText = newDisplayText;
		}

		public async Task RenameCalculationGroupItemForDefaultTemplates(string groupCode, int sequence,
			string newDisplayText, bool failOnExistingItemNotFound = true)
		{
			// Matches by position within the group instead of by current display text.
			var templateItem =
				await this.DbContext.TemplateItem.FirstOrDefaultAsync(x => x.TemplateGroup.GroupCode == groupCode && x.Sequence == sequence);
			if (templateItem == default(TemplateItem))
			{
				if (failOnExistingItemNotFound)
					throw new ObjectNotFoundException($"Cannot find existing item for {groupCode} at sequence {sequence}");
				return;
			}

			templateItem.DisplayText = newDisplayText;
		}

		public async Task RenameCalculationGroupForDefaultTemplates(string groupCode, string newDisplayText)
		{
			// FirstAsync throws when no group has the code, unlike the item renames, which can
			// skip a missing item.
			var templateGroup =
				await this.DbContext.TemplateGroup.FirstAsync(x => x.GroupCode == groupCode);

			templateGroup.DisplayText = newDisplayText;
		}

		/// <summary>
		/// Copies a new group and its items into every stored template with this template name, for
		/// companies that have tax periods newer than the cutoff. Returns false, or throws when
		/// throwExceptions is true, if any entity already has an Id or the group code is already in
		/// a template.
		/// </summary>
		public async Task<bool> AddCalculationGroupsToCurrentAndFutureCalculations(CalculationGroup templateCalculationGroup, string insertionPositionGroupCode, InsertionPosition insertionPosition = InsertionPosition.AfterTargetEntity, bool throwExceptions = true)
		{
			var referenceData = await this.MigrationHelper.GetReferenceData();

			// Basics are fixed before the Id check, so the check sees the entities as adjusted.
			MigrationHelper.FixEntityBasics(templateCalculationGroup);
			MigrationHelper.FixEntityBasics(templateCalculationGroup.CalculationItem);

			// Only entities with Id 0 or less count as new.
			if (templateCalculationGroup.Id > 0 || templateCalculationGroup.CalculationItem.Any(x => x.Id > 0))
			{
				if (throwExceptions)
					throw new Exception("Only new calculation groups and items can be added");
				return false;
			}

			var taxPeriods = await this.MigrationHelper.GetLastTaxPeriodsForEachCompany(this.GetCalcTargetInclude);

			// Every last tax period whose CTC calculation state is not active is flagged for
			// recalculation. This runs before any company filter or check below. First throws if a
			// period has no CTC header.
			taxPeriods.Where(x => !referenceData.ActiveCalculationStateIds.Contains(x.CalcHeader.First(y => y.CalculationTypeId == (int)RenveFen.Framework.Model.CalculationTypes.CTC).CalculationStateId)).ForEach(x => x.ForceRecalculate = true);

			// Loads templates for all companies with their groups, items and company, so that
			// sequences can be shifted and names logged in memory.
			var calculationTemplates =
				await this.DbContext.CalculationTemplate
				.Include(x => x.CalculationGroup.Select(y => y.CalculationItem))
				.Include(x => x.Company)
				.Where(x => x.TemplateName == this.CalculationTemplateName).ToListAsync();

			// Progress counter for the log; both branches increment it, so it counts every
			// template.
			int entityItemCount = 1;

			foreach (var calculationTemplate in calculationTemplates)
			{
				var existingGroups = calculationTemplate.CalculationGroupsForTemplate;

				// Take recently added entities only
				var taxPeriodsForCompany = taxPeriods.Where(x => (x.TaxYear.CompanyID == calculationTemplate.CompanyID) && x.DateCreated > _update142AppliedDate).ToList();
				// Templates whose company has no recent tax periods are logged and left unchanged.
				if (!taxPeriodsForCompany.Any())
				{
					Serilog.Log.Debug(
						"Not inserting item(s) [{displayText}] in {shortCalculationTemplateName} Calculation(s) for entity {company} ... {itemCount} of {totalCount}",
						templateCalculationGroup.DisplayText, this.ShortCalculationTemplateName,
						calculationTemplate.Company.CompanyName, entityItemCount++, calculationTemplates.Count);
					continue;
				}

				string taxPeriodDescriptions = string.Join(",", taxPeriodsForCompany.Select(x => x.Description));
				Serilog.Log.Debug(
					"Inserting item(s) [{displayText}] in {shortCalculationTemplateName} Calculation(s) for tax periods {taxPeriods} for entity {company} ... {itemCount} of {totalCount}",
					templateCalculationGroup.DisplayText, this.ShortCalculationTemplateName, taxPeriodDescriptions, calculationTemplate.Company.CompanyName, entityItemCount++,
					calculationTemplates.Count);

				// A duplicate found here ends the loop, and templates handled earlier keep the
				// group already inserted into them.
				if (existingGroups.Any(x => x.GroupCode == templateCalculationGroup.GroupCode))
				{
					if (throwExceptions)
						throw new Exception("Calculation group code already exists in template");
					return false;
				}

				// Shifts the existing groups' sequences on the tracked entities before the new
				// group takes the freed slot.
				var sequence =
					GetSequenceNumberToInsertAtAndMoveExisting(insertionPosition,
						insertionPositionGroupCode,
						existingGroups);

				// Copies descriptive fields only; Id, sequence and template are set separately
				// below.
				CalculationGroup newCalculationGroup = new CalculationGroup
				{
					Active = templateCalculationGroup.Active,
					AllowChildren = templateCalculationGroup.AllowChildren,
					AllowDTCMap = templateCalculationGroup.AllowDTCMap,
					AllowEdit = templateCalculationGroup.AllowEdit,
					AllowSpecialIncome = templateCalculationGroup.AllowSpecialIncome,
					CreatedByUserID = templateCalculationGroup.CreatedByUserID,
					DateCreated = templateCalculationGroup.DateCreated,
					DateModified = templateCalculationGroup.DateModified,
					DisplayText = templateCalculationGroup.DisplayText,
					EnforceSign = templateCalculationGroup.EnforceSign,
					GroupCode = templateCalculationGroup.GroupCode,
					Hidden = templateCalculationGroup.Hidden,
					LinkedItems = templateCalculationGroup.LinkedItems,
					ModifiedByUserID = templateCalculationGroup.ModifiedByUserID,
					NegativeNumbers = templateCalculationGroup.NegativeNumbers
				};
				newCalculationGroup.Sequence = sequence;
				newCalculationGroup.CalculationTemplate = calculationTemplate;
				newCalculationGroup.ForTemplate = true;

				// Must run before the loops below read newCalculationGroup.Id into each item's
				// foreign key.
				MigrationHelper.AssignNewTemporaryId(newCalculationGroup);

				// Group-level items for each recent period link to the group only.
				foreach (var item in this.CreateNewCalculationGroupItemsPerTaxPeriod(taxPeriodsForCompany))
				{
					item.CalculationGroup = newCalculationGroup;
					item.CalculationGroupID = newCalculationGroup.Id;
					this.CalculationGroupItemsAccessor(newCalculationGroup).Add(item);
				}

				foreach (var calculationItem in templateCalculationGroup.CalculationItem)
				{
					CalculationItem newCalculationItem = new CalculationItem
					{
						Active = calculationItem.Active,
						CreatedByUserID = calculationItem.CreatedByUserID,
						DateCreated = calculationItem.DateCreated,
						DateModified = calculationItem.DateModified,
						DisplayText = calculationItem.DisplayText,
						ModifiedByUserID = calculationItem.ModifiedByUserID
					};
					newCalculationItem.CalculationGroup = newCalculationGroup;
					newCalculationItem.Sequence = calculationItem.Sequence;
					newCalculationItem.ForTemplate = true;
					newCalculationGroup.CalculationItem.Add(newCalculationItem);
					// Assigned before the inner loop copies newCalculationItem.Id into
					// CalculationItemID.
					MigrationHelper.AssignNewTemporaryId(newCalculationItem);

					// Item-level entries belong to both the new group and the new item, so each is
					// added to both collections.
					foreach (var item in this.CreateNewCalculationItemItemsPerTaxPeriod(taxPeriodsForCompany))
					{
						item.CalculationGroup = newCalculationGroup;
						item.CalculationGroupID = newCalculationGroup.Id;
						this.CalculationGroupItemsAccessor(newCalculationGroup).Add(item);

						item.CalculationItem = newCalculationItem;
						item.CalculationItemID = newCalculationItem.Id;
						this.CalculationItemItemsAccessor(newCalculationItem).Add(item);
					}
				}

				calculationTemplate.CalculationGroup.Add(newCalculationGroup);
			}

			return true;
		}

		protected abstract IEnumerable<T> CreateNewCalculationGroupItemsPerTaxPeriod(
			IEnumerable<TaxPeriod> taxPeriods);

		protected abstract IEnumerable<T> CreateNewCalculationItemItemsPerTaxPeriod(
			IEnumerable<TaxPeriod> taxPeriods);

		/// <summary>
		/// Single throws if the anchor group code is missing or appears more than once. Positions
		/// other than after and before keep the offset of 1.
		/// </summary>
		private static int GetSequenceNumberToInsertAtAndMoveExisting(InsertionPosition insertionPosition,
			string insertionPositionGroupCode, IEnumerable<CalculationGroup> calculationGroupsForTemplate)
		{
			var preInsertionSequence = calculationGroupsForTemplate
				.Single(x => x.GroupCode == insertionPositionGroupCode).Sequence;

			int sequenceOffset = 1;

			switch (insertionPosition)
			{
				case InsertionPosition.AfterTargetEntity:
					sequenceOffset = 1;
					break;
				case InsertionPosition.BeforeTargetEntity:
					sequenceOffset = 0;
					break;
			}

			// Groups at or after the insertion point shift up by one; earlier groups stay put.
			// Example: anchor at 3, groups at 4 and 5 become 5 and 6, and the new group takes 4
			// for after. For before the anchor also moves to 4 and the new group takes 3.
			calculationGroupsForTemplate.GroupBy(x => x.Sequence < preInsertionSequence + sequenceOffset)
				.SingleOrDefault(x => x.Key == false)
				?.ForEach(x => { x.Sequence += 1; });

			// After the shift this slot is free, because every group at or above it has moved up.
			return preInsertionSequence + sequenceOffset;
		}

		/// <summary>
		/// Applies the same sequence rule to a template's groups instead of a stored calculation
		/// template's groups.
		/// </summary>
		private static int GetSequenceNumberToInsertAtAndMoveExisting(InsertionPosition insertionPosition,
			string insertionPositionGroupCode, Template template)
		{
			var preInsertionSequence = template.TemplateGroup
				.Single(x => x.GroupCode == insertionPositionGroupCode).Sequence;

			int sequenceOffset = 1;

			switch (insertionPosition)
			{
				case InsertionPosition.AfterTargetEntity:
					sequenceOffset = 1;
					break;
				case InsertionPosition.BeforeTargetEntity:
					sequenceOffset = 0;
					break;
			}

			template.TemplateGroup.GroupBy(x => x.Sequence < preInsertionSequence + sequenceOffset)
				.SingleOrDefault(x => x.Key == false)
				?.ForEach(x => { x.Sequence += 1; });

			return preInsertionSequence + sequenceOffset;
		}

		/// <summary>
		/// Adds a copy of a new group and its items to the default template held in the reference
		/// data. Stored calculation templates and tax periods are not touched. It returns false, or
		/// throws when throwExceptions is true, when the group or items already have Ids or the
		/// code already exists.
		/// </summary>
		public async Task<bool> AddCalculationGroupToDefaultTemplate(
			CalculationGroup calculationGroup, string insertionPositionGroupCode,
			InsertionPosition insertionPosition = InsertionPosition.AfterTargetEntity, bool throwExceptions = true)
		{
			var referenceData = await this.MigrationHelper.GetReferenceData();

			MigrationHelper.FixEntityBasics(calculationGroup);
			MigrationHelper.FixEntityBasics(calculationGroup.CalculationItem);

			if (calculationGroup.Id > 0 || calculationGroup.CalculationItem.Any(x => x.Id > 0))
			{
				if (throwExceptions)
					throw new Exception("Only new calculation groups and items can be added");
				return false;
			}

			Serilog.Log.Debug("Adding [{newGroupDisplayText}] group to default {shortCalculationTemplateName} calculation template...", calculationGroup.DisplayText, ShortCalculationTemplateName);

			// Single throws unless exactly one default template has this name.
			var defaultTemplate =
				referenceData.DefaultTemplates.Single(x => x.TemplateName == this.CalculationTemplateName);

			if (defaultTemplate.TemplateGroup.Any(x => x.GroupCode == calculationGroup.GroupCode))
			{
				if (throwExceptions)
					throw new Exception("Group code already exists in template");
				return false;
			}

			// The existing default template groups are shifted before the new group is attached.
			int sequence =
				GetSequenceNumberToInsertAtAndMoveExisting(insertionPosition, insertionPositionGroupCode,
					defaultTemplate);

			TemplateGroup templateGroup = new TemplateGroup
			{
				Active = calculationGroup.Active,
				AllowChildren = calculationGroup.AllowChildren,
				AllowDTCMap = calculationGroup.AllowDTCMap,
				AllowEdit = calculationGroup.AllowEdit,
				AllowSpecialIncome = calculationGroup.AllowSpecialIncome,
				CreatedByUserID = calculationGroup.CreatedByUserID,
				DateCreated = calculationGroup.DateCreated,
				DateModified = calculationGroup.DateModified,
				DisplayText = calculationGroup.DisplayText,
				EnforceSign = calculationGroup.EnforceSign,
				GroupCode = calculationGroup.GroupCode,
				Hidden = calculationGroup.Hidden,
				LinkedItems = calculationGroup.LinkedItems,
				ModifiedByUserID = calculationGroup.ModifiedByUserID,
				NegativeNumbers = calculationGroup.NegativeNumbers
			};

			templateGroup.Sequence = sequence;
			templateGroup.Template = defaultTemplate;

			// Template items take the source's sequence and text but, unlike the stored-template
			// path, get no temporary Id.
			foreach (var calculationItem in calculationGroup.CalculationItem)
			{
				TemplateItem newCalculationItem = new TemplateItem
				{
					Active = calculationItem.Active,
					CreatedByUserID = calculationItem.CreatedByUserID,
					DateCreated = calculationItem.DateCreated,
					DateModified = calculationItem.DateModified,
					DisplayText = calculationItem.DisplayText,
					ModifiedByUserID = calculationItem.ModifiedByUserID
				};
				newCalculationItem.TemplateGroup = templateGroup;
				newCalculationItem.Sequence = calculationItem.Sequence;
				templateGroup.TemplateItem.Add(newCalculationItem);
			}

			// The group is attached to the default template entity only; no save is made here.
			defaultTemplate.TemplateGroup.Add(templateGroup);

			return true;
		}
	}
}
