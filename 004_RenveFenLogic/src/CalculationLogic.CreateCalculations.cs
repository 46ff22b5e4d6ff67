/*
 * Rolls a company's tax calculations forward from its previous tax period into a newly created one
 * and returns the new calculation header's ID. Everything for the company is loaded once, then the
 * new period and header are created, and each calculation type is rebuilt in a fixed order: CTC,
 * RTC, DTC, CTL, RTL, DDT, DISBS, GLR, tax journals, review comments, CBC, CFC and finally the
 * workbook with its worksheet mappings. Two dictionaries that map old to new calculation groups
 * and items, and a comment roll-forward helper, are filled as the stages run and are handed to
 * later stages, so the stage order matters. Inside one tax year most values are copied as they
 * were. Crossing into a new tax year zeroes most balances and instead rolls assessable losses and
 * deferred tax opening balances forward.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.WaitOperations;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic {
	public static partial class CalculationLogic {
		/// <summary>
		/// Returns the Id of the new calculation header. The taxPeriod argument supplies the new
		/// period's values, and its TaxRate is filled in when it arrives as zero. lockInfo.UserID
		/// must match exactly one user, because the user lookup below uses Single, which throws on
		/// zero or several matches. SaveChangesAsync is called many times part way through, so rows
		/// from earlier stages are already saved when later stages run their database queries.
		/// </summary>
		public static async Task<int> CreateCalculations(IRenveFenDbContext db, int companyId, int taxYearId, RenveFen.Data.TaxPeriod taxPeriod, LockInfo lockInfo) {
			// Read once and used only to round the CTC item-level values that are copied from the
			// previous calculation; with 2 places, a previous value of 1234.5678 is stored as
			// 1234.57.
			int DESIGNATED_ENTITY_DECIMAL_PLACES = await GlobalLogic.GetDecimalPlaces(db);

			CheckBaseTemplateExtraSection(db, lockInfo);

			var company = await DatabaseSelector.SelectCompany(db, companyId);

			var waitOpChannel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
			// The measured task is created with a scale of 100. progress starts at 0, is updated
			// by the period creation and the DISBS stages, and otherwise grows by 10 after each
			// stage's update message is sent, so each message shows the progress reached before
			// that stage starts.
			var waitOperation = WaitOperationUpdateChannel.CreateMeasuredTask("Create Tax Period Progress:", 100);

			int progress = 0;


			// The company's tax years, periods, templates, groups and items are loaded once here
			// and are then filtered in memory by every stage below, rather than queried again.
			var allTaxYears = DatabaseSelector.SelectTaxYearsByCompany(db, companyId);

			bool isDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, company.CompanyID);
			var currentTaxYear = allTaxYears.FilterItem(taxYearId);

			// Exchange rates are refreshed from the current tax year's start to the new period's
			// end before any stage reads them, including the opening-rate and closing-rate lookups
			// used for deferred tax opening balances in a new tax year.
			await CalculationLogic.UpdateExchangeRates(db, currentTaxYear.StartDate, taxPeriod.EndDate, lockInfo);

			var allTaxPeriods = FetchHelper.SelectTaxPeriodsByCompany(db, companyId);
			var allCalcTemplates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, companyId);
			var allCalcGroups = FetchHelper.SelectAllCalculationGroupsByCompany(db, companyId);
			var allCalcItems = FetchHelper.SelectCalculationItemsByCompany(db, companyId);

			// Returns an eight-value tuple, and the eighth value sits in Rest.Item1 because C#
			// tuples nest any elements after the seventh. Throughout this method an ID of zero or
			// a CreatedByUserID of zero is how the code recognises that there was no previous
			// calculation or no matching record; null is not used for that.
			var previousCalcData = await CalculationLogic.LoadPreviousCalculationDataAsync(db, allTaxPeriods, allCalcGroups, allCalcItems);


			TaxPeriod previousTaxPeriod = previousCalcData.Item1;
			CalcHeader previousCalculation = previousCalcData.Item2;
			int previousCalculationId = previousCalcData.Item3;
			List<CTCItem> previousCTCItems = previousCalcData.Item4;
			List<CalculationGroup> previousCTCCalcGroups = previousCalcData.Item5;

			List<CalculationItem> previousCTCCalcItems = previousCalcData.Item6;
			List<CalcReviewComment> previousReviewComments = previousCalcData.Item7;
			List<CalcReviewCommentItem> previousReviewCommentItems = previousCalcData.Rest.Item1;

			// A rate of zero means none was supplied. If a previous calculation exists, the
			// previous period's rate is reused; otherwise the tax year's rate is used. For
			// example, with a previous period at 0.28 and a supplied 0, the new period gets 0.28.
			if (taxPeriod.TaxRate == 0) {
				taxPeriod.TaxRate = previousCalculation.CreatedByUserID != 0 ? previousTaxPeriod.TaxRate : currentTaxYear.TaxRate;
			}

			List<CalculationItem> addedCalcItems = new List<CalculationItem>();

			var user = db.User.Single(x => x.UserID == lockInfo.UserID);

			CommentItemRollforwardHelper commentItemRollforwardHelper = new CommentItemRollforwardHelper();

			// True only when a previous period exists and belongs to a different tax year than
			// taxYearId, as when the first period of a year follows the last period of the year
			// before. This flag decides whether balances are zeroed and losses rolled forward all
			// through the method.
			bool inNewTaxYear = previousTaxPeriod.CreatedByUserID != 0 && previousTaxPeriod.TaxYearID != taxYearId;
			// Looked up by taxYearId. Only its EndDate is read, in the cut-off test before the
			// ghost loss items.
			TaxYear previousTaxYear = db.TaxYear.FirstOrDefault(x => x.TaxYearID == taxYearId);

			// Creates the new tax period and its calculation header, linked to
			// previousCalculationId. It returns both, together with the progress value that the
			// remaining stages continue from.
			var ctcResult = await CreateTaxPeriodAndHeaderAsync(db, taxYearId, taxPeriod, lockInfo,
				companyId, previousCalculationId, waitOpChannel, waitOperation, progress);

			TaxPeriod newTaxPeriod = ctcResult.Item1;
			CalcHeader newCalculation = ctcResult.Item2;
			progress = ctcResult.Item3;



			List<CompanyIncomeCategory> previousCicData = new List<CompanyIncomeCategory>();

			// Income categories are read only when a previous calculation exists. newCicIDs is
			// just their IDs, so the new calculation gets exactly the previous set of categories,
			// or an empty list when there was none.
			if (previousCalculation.CreatedByUserID != 0) {
				previousCicData = FetchHelper.SelectIncomeCategoriesByCalculation(db, previousCalculation.Id);
			}

			List<int> newCicIDs = previousCicData.Select(cic => cic.CompanyIncomeCategoryID).ToList();

			CalculationLogic.CopyCicRatesFromPreviousCalculation(db, previousCalculation, newTaxPeriod, newCicIDs, lockInfo);

			// The company's "Normal Income" category under the "CTC" code. Its ID marks the
			// category that receives the limited loss sum in CTC_I, and several special cases
			// below compare against it.
			var previousIncomeCategory0 = DatabaseSelector.SelectCompanyIncomeCategoryByCompanyCodeDescription(db, companyId, "CTC", "Normal Income");

			// Ghost items
			var previousCTC_I_Group = previousCTCCalcGroups.FilterByCode("CTC_I");
			var previousCTC_J_Group = previousCTCCalcGroups.FilterByCode("CTC_J");
			var previousCTC_S_CalcGroup = previousCTCCalcGroups.FilterByCode("CTC_S");
			var previousCTC_AssessableLossRecognised = previousCTCCalcGroups.FilterByCode("CTC_AssessableLossRecognised");
			// When the previous calculation already has a limitation row, no ghost loss items are
			// injected. The flag is also passed into every assessable-loss roll-forward call.
			bool limitationExists = AssessableLossGeneralUtils.ContainsLimitationRow(previousCTCCalcGroups, previousCTCCalcItems);
			// The previous CTC_J group-level total is read once, before any ghost cells are added.
			// A negative value marks a loss, and that decides how CTC_I group and category totals
			// are seeded below.
			var ctcJGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_J_Group.CalculationGroupID);

			var previousCTC = allCalcTemplates.FilterItem("Current Tax Calculation");
			// The template groups and items become the structure of the new CTC. Ghost groups and
			// items are appended to these lists so that the build loop below also creates rows for
			// them.
			var previousTemplateCalcGroups = allCalcGroups.FilterByTemplate(previousCTC.CalculationTemplateID);
			var previousTemplateCalcItems = FilterHelper.FilterCalculationItemsByTemplate(allCalcItems, previousCTC.CalculationTemplateID, previousTemplateCalcGroups);

			// Filled by the CTC, RTC, DTC and DDT stages and then passed to CTL, RTL and DISBS.
			// For CTC and RTC the key is the previous group ID and the value is the new group ID.
			// DTC and DDT reuse the same groups, so for them the key equals the value.
			var calcGroupMapping = new Dictionary<int, int>();
			// For CTC the key is the template item and the value is the matched previous item's
			// ID, stored only when a match exists. DTC and DDT map each item to itself. Indexer
			// writes overwrite any earlier entry with the same key.
			var calcItemMapping = new Dictionary<long, long?>();

			// Both start as the matching items from the previous calculation, or null. They are
			// replaced by the ghost items when the block below injects them, and they then steer
			// the CTC_I loss handling in the build loop.
			CalculationItem isLimited = previousCTCCalcItems.FirstOrDefault(IsLimited);
			CalculationItem firstAssessableLossItem = previousCTCCalcItems.FirstOrDefault(IsFirstAssessableLossItem);
			// Holds the cells created for the "Assessable loss brought forward" ghost item, but
			// only when that item is created in this run. Later the CTC_I first-loss row takes its
			// seed values from these cells instead of from the previous calculation.
			List<CTCItem> addedCTCItems = new List<CTCItem>();

			DateTime splitDate = new DateTime(2023, 3, 31);
			// Ghost loss rows are added only when the previous calculation has no limitation row
			// and the tax year ends on or after a fixed cut-off date.
			bool isAfterSplit = previousTaxYear.EndDate >= splitDate;

			if (!limitationExists && isAfterSplit) {
				int previousCTC_I_Group_CalculationGroupID = previousCTC_I_Group.CalculationGroupID;

				// An ID of zero means the previous calculation had no CTC_I group, so the
				// template's CTC_I group is used to hold the ghost items.
				if (previousCTC_I_Group_CalculationGroupID == 0) {
					previousCTC_I_Group_CalculationGroupID = previousTemplateCalcGroups.FirstOrDefault(x => x.GroupCode == "CTC_I").CalculationGroupID;
				}

				// The ghost item is created only if the template does not already contain it, so a
				// later roll forward reuses the same row instead of adding a second one.
				var assessableLossBroughtForwardGhostItem = previousTemplateCalcItems.FirstOrDefault(IsNewAssessableLossItem);

				if (assessableLossBroughtForwardGhostItem is null) {
					assessableLossBroughtForwardGhostItem =
						InitGhostItem(db, lockInfo, newTaxPeriod.TaxYearID, previousCTC_I_Group_CalculationGroupID,
							1, "Assessable loss brought forward");

					// Creates one cell per income category, sequence 1, for the new calculation.
					// The cells are appended to previousCTCItems so later lookups treat them as
					// previous data. MoveOldLossesToGhostLosses then receives the previous
					// group-total items picked out by IsTotalItemForGroup.
					var calcItemFCCells = AddGhostItemIncomeCategoryCells(newCalculation,
						assessableLossBroughtForwardGhostItem, newCicIDs, lockInfo);

					addedCalcItems.Add(assessableLossBroughtForwardGhostItem);
					previousTemplateCalcItems.Add(assessableLossBroughtForwardGhostItem);
					previousCTCItems.AddRange(calcItemFCCells);

					var ctcJTotalItems = previousCTCItems.Where(IsTotalItemForGroup).ToList();

					MoveOldLossesToGhostLosses(calcItemFCCells, ctcJTotalItems);

					addedCTCItems = calcItemFCCells;
				}

				// From here on, whether it was just created or already in the template, this ghost
				// item is the row the build loop treats as the first assessable-loss item, routing
				// its values through the roll-forward path.
				firstAssessableLossItem = assessableLossBroughtForwardGhostItem;

				var assessableLossLimitedGhostItem = previousTemplateCalcItems.FirstOrDefault(IsNewAssessableLossLimitedItem);

				// Same pattern for the "Assessable loss limited" ghost row at sequence 2. It
				// becomes isLimited, and its ID is passed as reassessedTotalID to every
				// assessable-loss roll-forward call below.
				if (assessableLossLimitedGhostItem is null) {
					assessableLossLimitedGhostItem =
						InitGhostItem(db, lockInfo, newTaxPeriod.TaxYearID, previousCTC_I_Group_CalculationGroupID,
							2, "Assessable loss limited");

					var calcItemFCCells = AddGhostItemIncomeCategoryCells(newCalculation,
						assessableLossLimitedGhostItem, newCicIDs, lockInfo);

					addedCalcItems.Add(assessableLossLimitedGhostItem);
					previousTemplateCalcItems.Add(assessableLossLimitedGhostItem);
					previousCTCItems.AddRange(calcItemFCCells);
				}

				isLimited = assessableLossLimitedGhostItem;
			}

			// The breakdown group is added to the template only when it is missing, so this block
			// runs once per template. It then also appears in previousCTCCalcGroups, and the build
			// loop creates its rows like any other group.
			var newCtcGroup = previousTemplateCalcGroups.FirstOrDefault(x => x.GroupCode == "CTC_Company_Assessable_Loss_Breakdown");

			if (newCtcGroup is null) {
				// ShiftGroupSequenceNumbers is called with 28 and 1 before the new group is
				// created with sequence 28. Its three ghost items take sequences 1, 2 and 3 in the
				// order they are created below.
				CalculationLogic.ShiftGroupSequenceNumbers(previousTemplateCalcGroups, 28, 1);

				newCtcGroup = InitGhostGroup(db, lockInfo, previousCTC.CalculationTemplateID, 28,
					"CTC_Company_Assessable_Loss_Breakdown", "Company Assessable Loss Breakdown");

				previousTemplateCalcGroups.Add(newCtcGroup);
				previousCTCCalcGroups.Add(newCtcGroup);

				var assessableLossAllowedGhostItem = InitGhostItem(db, lockInfo, newTaxPeriod.TaxYearID,
					newCtcGroup.CalculationGroupID, 1, "Assessable loss allowed");

				var divisionalAssessableLossCCBFGhostItem = InitGhostItem(db, lockInfo, newTaxPeriod.TaxYearID,
					newCtcGroup.CalculationGroupID, 2, "Divisonal assessable loss brought forward");

				var assessableLossLimitationGhostItem = InitGhostItem(db, lockInfo,
					newTaxPeriod.TaxYearID, newCtcGroup.CalculationGroupID, 3, "Assessable loss limitation");

				previousTemplateCalcItems.Add(assessableLossAllowedGhostItem);
				previousTemplateCalcItems.Add(divisionalAssessableLossCCBFGhostItem);
				previousTemplateCalcItems.Add(assessableLossLimitationGhostItem);

				var calcItemFCCellsAssessableLossAllowed = AddGhostItemIncomeCategoryCells(newCalculation,
					assessableLossAllowedGhostItem, newCicIDs, lockInfo);

				var calcItemFCCellsAssessableLossBroughtForward = AddGhostItemIncomeCategoryCells(newCalculation,
					divisionalAssessableLossCCBFGhostItem, newCicIDs, lockInfo);

				var calcItemFCCellsAssessableLossLimitation = AddGhostItemIncomeCategoryCells(newCalculation,
					assessableLossLimitationGhostItem, newCicIDs, lockInfo);

				var addedNewAssessLossGhostItems = new List<CalculationItem>();

				// The new cells are added to previousCTCItems so that the item-level lookups in
				// the build loop find them when the group's rows are created.
				previousCTCItems.AddRange(calcItemFCCellsAssessableLossAllowed);
				previousCTCItems.AddRange(calcItemFCCellsAssessableLossBroughtForward);
				previousCTCItems.AddRange(calcItemFCCellsAssessableLossLimitation);


				var oldAssessableLossBreakdown =
					previousTemplateCalcGroups.FirstOrDefault(x =>
						x.GroupCode == "CTC_Assessable_Loss_Adjustment_Breakdown");

				// Existing breakdown groups get a new item at sequence 2. Their current items are
				// passed to ShiftItemSequenceNumbers with 2 and 1 and saved first, so the changed
				// sequence numbers are committed before the new sequence-2 row is created.
				if (oldAssessableLossBreakdown is not null) {
					var prev_items_to_shift = previousTemplateCalcItems.Where(
						x => x.CalculationGroupID == oldAssessableLossBreakdown.CalculationGroupID).ToList();

					CalculationLogic.ShiftItemSequenceNumbers(db, prev_items_to_shift, 2, 1);

					await db.SaveChangesAsync();

					var companyAssessableItem = InitGhostItem(db, lockInfo,
						newTaxPeriod.TaxYearID, oldAssessableLossBreakdown.CalculationGroupID, 2,
						"Company assessable loss limitation");

					addedNewAssessLossGhostItems.Add(companyAssessableItem);

					var calcItemFCCellsCompanyAssessable = AddGhostItemIncomeCategoryCells(newCalculation,
						companyAssessableItem, newCicIDs, lockInfo);

					previousCTCItems.AddRange(calcItemFCCellsCompanyAssessable);

					await db.SaveChangesAsync();
				}

				var goldMiningTaxRatesBreakdown =
					previousTemplateCalcGroups.FirstOrDefault(x => x.GroupCode == "CTC_Gold_Mining_Tax_Rates_Breakdown");

				// Same insertion at sequence 2 for the gold mining rates breakdown group, and only
				// when that group exists in the template.
				if (goldMiningTaxRatesBreakdown is not null) {
					var prev_items_to_shift = previousTemplateCalcItems.Where(
						x => x.CalculationGroupID == goldMiningTaxRatesBreakdown.CalculationGroupID).ToList();

					CalculationLogic.ShiftItemSequenceNumbers(db, prev_items_to_shift, 2, 1);

					await db.SaveChangesAsync();

					var goldCompanyAssessableItem = InitGhostItem(db, lockInfo, newTaxPeriod.TaxYearID,
						goldMiningTaxRatesBreakdown.CalculationGroupID, 2,
						"Gold mine assessable loss limitation");

					addedNewAssessLossGhostItems.Add(goldCompanyAssessableItem);

					var goldCalcItemFCCellsCompanyAssessable = AddGhostItemIncomeCategoryCells(newCalculation,
						goldCompanyAssessableItem, newCicIDs, lockInfo);

					previousCTCItems.AddRange(goldCalcItemFCCellsCompanyAssessable);

					await db.SaveChangesAsync();
				}

				// The items added to the existing breakdown groups join the template item list
				// only after both inserts, so the build loop below creates their rows.
				previousTemplateCalcItems.AddRange(addedNewAssessLossGhostItems);

				await db.SaveChangesAsync();
			}

			//Build CTC Tables
			foreach (CalculationGroup ctcGroup in previousTemplateCalcGroups) {
				// Holds the most recent previous item ID found in this group, and AddBridgeMapping
				// links each new item to it. It is overwritten only when a previous item is found,
				// so a new item with no counterpart is bridged to the last earlier ID in the
				// group, or to null.
				long? previousCtcGroupTotalItemID = null;
				CalculationGroup prevCTCCalcGroup = previousCTCCalcGroups.FilterByCode(ctcGroup.GroupCode);


				//Create CTC Items
				calcGroupMapping[prevCTCCalcGroup.CalculationGroupID] = ctcGroup.CalculationGroupID;

				// Reset for each group. When set, the source values are negated as they are
				// copied, turning a recognised loss total of 500 into -500 on the new row.
				bool applyLimitationToIncomeCategoryItem = false;
				var ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(prevCTCCalcGroup.CalculationGroupID);
				if (ctcGroupTotalItem.CTCItemID != 0) {
					previousCtcGroupTotalItemID = ctcGroupTotalItem.CTCItemID;
				}

				// Chooses where the group total comes from. For CTC_I in a new tax year, a company
				// division starts at zero; otherwise the previous CTC_J total is used only if it
				// is negative, so a 1,000 profit gives zero and a -1,000 loss carries -1,000.
				// Within a year, CTC_I copies its own previous total.
				if (ctcGroup.GroupCode == "CTC_I") {
					if (inNewTaxYear) {
						if (company.IsCompanyDivision(newTaxPeriod)) {
							ctcGroupTotalItem = new CTCItem();
						} else {
							ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_J_Group.CalculationGroupID);

							if (ctcGroupTotalItem.CalculationValue >= 0) {
								ctcGroupTotalItem = new CTCItem();
							}
						}
					} else {
						ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_I_Group.CalculationGroupID);
					}
				} else {
					// Every group other than CTC_I starts at zero in a new tax year and copies its
					// previous group total within a year.
					ctcGroupTotalItem = inNewTaxYear ? new CTCItem() : 
						previousCTCItems.FilterGroupLevelTotalItem(prevCTCCalcGroup.CalculationGroupID);
				}

				if (previousCalculationId != 0 && ctcGroup.AllowSpecialIncome && previousCicData.Count > 0 && newCicIDs.Count == 0) {
					if (ctcGroup.GroupCode == "CTC_I") {
						if (inNewTaxYear) {
							if (company.IsCompanyDivision(newTaxPeriod)) {
								if (isDesignatedEntity) {
									ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_AssessableLossRecognised.CalculationGroupID);
									applyLimitationToIncomeCategoryItem = true;
								} else {
									ctcGroupTotalItem = new CTCItem();
								}
							}
						} else {
							ctcGroupTotalItem = previousCTCItems.FilterGroupLevelIncomeCategoryItem(previousCTC_I_Group.CalculationGroupID, previousIncomeCategory0.CompanyIncomeCategoryID);
						}

						if (ctcGroupTotalItem.CalculationValue >= 0) {
							ctcGroupTotalItem = new CTCItem();
						}
					} else {
						if (inNewTaxYear) {
							ctcGroupTotalItem = new CTCItem();
						} else {
							ctcGroupTotalItem =
							previousCTCItems.FilterGroupLevelIncomeCategoryItem(prevCTCCalcGroup.CalculationGroupID,
								previousIncomeCategory0.CompanyIncomeCategoryID);
						}
					}
				}

				// The total is copied only when the source record exists, meaning CreatedByUserID
				// is not zero, and is negated when the limitation flag is set. Otherwise the row
				// is created with zero. Destination is carried over from the source as it is.
				CTCItem newCtcGroupTotalItem = CreateHelper.CreateCTCItem(db,
				newCalculation.Id,
				ctcGroup.CalculationGroupID,
				null,
				null,
				ctcGroupTotalItem.CreatedByUserID != 0
					? (applyLimitationToIncomeCategoryItem ? -ctcGroupTotalItem.CalculationValue : ctcGroupTotalItem.CalculationValue)
					: 0,
				ctcGroupTotalItem.CreatedByUserID != 0
					? (applyLimitationToIncomeCategoryItem ? -ctcGroupTotalItem.FCCalculationValue : ctcGroupTotalItem.FCCalculationValue)
					: 0,
				ctcGroupTotalItem.Destination,
				lockInfo, false);


				// Links the previous group total to the new row under the "CTC" key, so the helper
				// can later carry comments over when the finalize step runs.
				commentItemRollforwardHelper.AddBridgeMapping("CTC", previousCtcGroupTotalItemID, newCtcGroupTotalItem);

				var calculatedIncomeCategoriesSum = 0.0m;

				// For CTC_I after a CTC_J loss, this sum is the loss amount just written to the
				// new group total row, for example -900. The income category rows below split or
				// override with this figure.
				if (ctcGroup.GroupCode == "CTC_I" && ctcJGroupTotalItem.CalculationValue < 0) {
					calculatedIncomeCategoriesSum = newCtcGroupTotalItem.CalculationValue;
				}

				if (ctcGroup.AllowSpecialIncome) {
					//Income Categories

					bool limitExists = ctcGroup.GroupCode == "CTC_I";
					decimal accumulatedIncomeCategoriesTotal = 0;

					if (ctcGroup.GroupCode == "CTC_I") {
						foreach (var companyIncomeCategory in newCicIDs) {
							var normalIncomeItemPerCategory = previousCTCItems.FilterGroupLevelIncomeCategoryItem(
								previousCTC_J_Group.CalculationGroupID, companyIncomeCategory);

							if (normalIncomeItemPerCategory.CreatedByUserID != 0) {
								limitExists = false;
							}

							// Adds up the negative CTC_J category values, and only when the CTC_J
							// total is itself a loss. For example, categories at -300, -100 and 50
							// give -400, which is the denominator of the proportional split below.
							if (ctcJGroupTotalItem.CalculationValue < 0 &&
							    normalIncomeItemPerCategory.CalculationValue < 0) {
								accumulatedIncomeCategoriesTotal += normalIncomeItemPerCategory.CalculationValue;
							}
						}

						// Without per-category CTC_J rows there is nothing to weight by, so the
						// group sum itself becomes the accumulated total.
						if (limitExists) {
							accumulatedIncomeCategoriesTotal = calculatedIncomeCategoriesSum;
						}
					}

					foreach (var companyIncomeCategory in newCicIDs) {
						ctcGroupTotalItem = previousCTCItems.FilterGroupLevelIncomeCategoryItem(prevCTCCalcGroup.CalculationGroupID,
							companyIncomeCategory);

						if (ctcGroupTotalItem.CTCItemID != 0) {
							previousCtcGroupTotalItemID = ctcGroupTotalItem.CTCItemID;
						}

						// Each category row starts from an empty item, which means zero. The
						// branches below pick a source only for CTC_I, or for other groups within
						// the same tax year.
						ctcGroupTotalItem = new CTCItem();
						if (ctcGroup.GroupCode == "CTC_I") {
							// determine how to get totals for I and loss rows in this case
							if (inNewTaxYear) {
								if (company.IsCompanyDivision(newTaxPeriod)) {
									if (isDesignatedEntity) {
										/*
										* Add CCBF_LOSS amount
										* Get the ccbf from company division loss
										*/
										ctcGroupTotalItem = previousCTCItems.FilterGroupLevelIncomeCategoryItem(previousCTC_AssessableLossRecognised.CalculationGroupID, companyIncomeCategory);
										applyLimitationToIncomeCategoryItem = true;
									} else {
										ctcGroupTotalItem = new CTCItem();
									}
								} else {
									//Get the normal income
									ctcGroupTotalItem = previousCTCItems.FilterGroupLevelIncomeCategoryItem(previousCTC_J_Group.CalculationGroupID, companyIncomeCategory);

									// A category that was in profit in CTC_J carries nothing. A
									// loss category takes its share of the group sum: with
									// accumulated -400 and sum -200, a category at -300 gets (-300
									// / -400) × -200 = -150 and one at -100 gets -50. If the CTC_J
									// total was not a loss, the category value is set to zero.
									if (ctcGroupTotalItem.CalculationValue >= 0) {
										ctcGroupTotalItem = new CTCItem();
									} else if (calculatedIncomeCategoriesSum <= 0 && ctcGroupTotalItem.CalculationValue < 0) {
										if (ctcJGroupTotalItem.CalculationValue >= 0) {
											ctcGroupTotalItem.CalculationValue = 0;
										} else {
											ctcGroupTotalItem.CalculationValue =
												(ctcGroupTotalItem.CalculationValue / accumulatedIncomeCategoriesTotal) * calculatedIncomeCategoriesSum;
										}
									}
								}
							} else {
								// Within a year, CTC_I categories copy their own previous category
								// values unchanged.
								ctcGroupTotalItem = previousCTCItems.FilterGroupLevelIncomeCategoryItem(previousCTC_I_Group.CalculationGroupID, companyIncomeCategory);
							}
						} else if (!inNewTaxYear) {
							ctcGroupTotalItem = previousCTCItems
								.FilterGroupLevelIncomeCategoryItem(prevCTCCalcGroup.CalculationGroupID,
									companyIncomeCategory);
						}

						if (previousCalculationId != 0 && previousCicData.Count == 0 &&
						    newCicIDs.Count > 0 && companyIncomeCategory == previousIncomeCategory0.CompanyIncomeCategoryID) {
							if (ctcGroup.GroupCode == "CTC_I") {
								// determine how to get totals for I and loss rows in this case
								if (inNewTaxYear) {
									if (company.IsCompanyDivision(newTaxPeriod)) {
										if (isDesignatedEntity) {
											/*
											* Add CCBF_LOSS amount
											* Get the ccbf from company division loss
											*/
											ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_AssessableLossRecognised.CalculationGroupID);
											applyLimitationToIncomeCategoryItem = true;
										} else {
											ctcGroupTotalItem = new CTCItem();
										}
									} else {
										//Get the normal income
										ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_J_Group.CalculationGroupID);

										if (ctcGroupTotalItem.CalculationValue >= 0) {
											ctcGroupTotalItem = new CTCItem();
										}
									}
								} else {
									ctcGroupTotalItem = previousCTCItems.FilterGroupLevelTotalItem(previousCTC_I_Group.CalculationGroupID);
								}
							} else {
								ctcGroupTotalItem = inNewTaxYear ? new CTCItem() :
									previousCTCItems.FilterGroupLevelTotalItem(prevCTCCalcGroup.CalculationGroupID);
							}
						}

						// Uses the same sign rule as the group total. Once the limitation flag has
						// been set for this group, every later category in the group is negated as
						// well.
						var ctcGroupAmount = applyLimitationToIncomeCategoryItem ? -ctcGroupTotalItem.CalculationValue : ctcGroupTotalItem.CalculationValue;
						var fcGhostItemCalculationValue = applyLimitationToIncomeCategoryItem ? -ctcGroupTotalItem.FCCalculationValue : ctcGroupTotalItem.FCCalculationValue;

						// With no per-category CTC_J data, the whole group sum goes to the Normal
						// Income category. For example, -900 lands there, while other categories
						// keep the values chosen above.
						if (limitExists && companyIncomeCategory == previousIncomeCategory0.CompanyIncomeCategoryID) {
							ctcGroupAmount = calculatedIncomeCategoriesSum;
						}

						CTCItem newCtcGroupIncomeCategoryItem = CreateHelper.CreateCTCItem(db,
						newCalculation.Id,
						ctcGroup.CalculationGroupID,
						null,
						companyIncomeCategory,
						ctcGroupAmount,
						fcGhostItemCalculationValue,
						0,
						lockInfo, false);

						commentItemRollforwardHelper.AddBridgeMapping("CTC", previousCtcGroupTotalItemID, newCtcGroupIncomeCategoryItem);
					}
				}

				// Template items in the group are matched to previous items by group and
				// TemplateItemCode. An unmatched item uses an empty CalculationItem, whose ID of
				// zero makes the total lookups find nothing, so its new rows start at zero.
				foreach (CalculationItem ctcCalcItem in previousTemplateCalcItems.FilterForTemplateByGroup(ctcGroup.CalculationGroupID)) {
					CalculationItem previousCtcCalculationItemToMap = previousCTCCalcItems.FirstOrDefault(x =>
						x.CalculationGroupID == prevCTCCalcGroup.CalculationGroupID &&
						x.TemplateItemCode == ctcCalcItem.TemplateItemCode) ?? new CalculationItem();

					if (previousCtcCalculationItemToMap.CreatedByUserID != 0) {
						calcItemMapping[ctcCalcItem.CalculationItemID] = previousCtcCalculationItemToMap.CalculationItemID;
					}

					ctcGroupTotalItem = previousCTCItems.FilterItemLevelTotalItem(prevCTCCalcGroup.CalculationGroupID,
						previousCtcCalculationItemToMap.CalculationItemID);

					if (previousCalculationId != 0 && ctcGroup.AllowSpecialIncome && previousCicData.Count > 0 && newCicIDs.Count == 0) {
						ctcGroupTotalItem = previousCTCItems.FilterDetailItem(previousCtcCalculationItemToMap.CalculationGroupID,
							previousCtcCalculationItemToMap.CalculationItemID, previousIncomeCategory0.CompanyIncomeCategoryID);
					}

					// In a new tax year every item-level source is cleared, so item rows start at
					// zero unless the assessable-loss roll forward below fills them.
					if (inNewTaxYear) {
						ctcGroupTotalItem = new CTCItem();
					}

					if (ctcGroupTotalItem.CTCItemID != 0) {
						previousCtcGroupTotalItemID = ctcGroupTotalItem.CTCItemID;
					}

					// True only for the CTC_I row that is the first assessable-loss item, either
					// the previous one or the ghost row that replaced it. That row is handled
					// differently from every other row.
					var ctcCalcGroupItemExists = ctcGroup.GroupCode == "CTC_I" &&
					                             ctcCalcItem.CalculationItemID ==
					                             firstAssessableLossItem.CalculationItemID;

					if (ctcCalcGroupItemExists) {
						if (inNewTaxYear) {
							// In a new tax year the loss row is created at zero, and
							// ProcessAssessableLossRollForward then works out its value from the
							// previous CTC_I, CTC_J, recognised-loss and CTC_S groups, using the
							// limited row's ID as reassessedTotalID when one exists.
							CTCItem ctcItem = CreateHelper.CreateCTCItem(db, newCalculation.Id, ctcGroup.CalculationGroupID,
								ctcCalcItem.CalculationItemID, null, 0, 0, 0, lockInfo, false);

							// The condition reduces to "designated entity, or not a company
							// division". A non-designated division therefore keeps the loss row at
							// zero, while a designated division and any non-division company get
							// the roll forward.
							if (isDesignatedEntity || (!isDesignatedEntity && !company.IsCompanyDivision(newTaxPeriod))) {
								long? reassessedTotalID = null;

								if (isLimited != null) {
									reassessedTotalID = isLimited.CalculationItemID;
								}

								AssessableLossGeneralUtils.ProcessAssessableLossRollForward(previousCTCItems, ctcItem, isDesignatedEntity,
									limitationExists, null,
									previousCTC_I_Group.CalculationGroupID,
									previousCTC_J_Group.CalculationGroupID,
									previousCTC_AssessableLossRecognised.CalculationGroupID,
									reassessedTotalID,
									previousCTC_S_CalcGroup.CalculationGroupID);
							}
						} else {
							// Within a year the previous value is copied. If a ghost
							// brought-forward item was created in this run, its cell without an
							// income category overrides that value, so the value moved by
							// MoveOldLossesToGhostLosses ends up on this row.
							var updatedCurrentCTCAmount = ctcGroupTotalItem.CreatedByUserID != 0 ? ctcGroupTotalItem.CalculationValue : 0;
							var updatedFCCurrentCTCAmount = ctcGroupTotalItem.CreatedByUserID != 0 ? ctcGroupTotalItem.FCCalculationValue : 0;

							if (addedCTCItems.Any()) {
								var updatedCurrentCTCNormalAmount = addedCTCItems.FirstOrDefault(x => x.CompanyIncomeCategoryID == null);

								if (updatedCurrentCTCNormalAmount != null) {
									updatedCurrentCTCAmount = updatedCurrentCTCNormalAmount.CalculationValue;
									updatedFCCurrentCTCAmount = updatedCurrentCTCNormalAmount.FCCalculationValue;
								}
							}

							CreateHelper.CreateCTCItem(db,
							newCalculation.Id,
							ctcGroup.CalculationGroupID,
							ctcCalcItem.CalculationItemID,
							null,
							updatedCurrentCTCAmount,
							updatedFCCurrentCTCAmount,
							0,
							lockInfo, false);
						}
					} else {
						// Every other row copies the previous item total rounded to the configured
						// decimal places. Math.Round on a decimal rounds midpoints to even by
						// default, so with 2 places 0.125 becomes 0.12 and 0.135 becomes 0.14.
						CTCItem newCtcCalcGroupItem = CreateHelper.CreateCTCItem(db,
						newCalculation.Id,
						ctcGroup.CalculationGroupID,
						ctcCalcItem.CalculationItemID,
						null,
						ctcGroupTotalItem.CreatedByUserID != 0 ? Math.Round(ctcGroupTotalItem.CalculationValue, DESIGNATED_ENTITY_DECIMAL_PLACES) : 0,
						ctcGroupTotalItem.CreatedByUserID != 0 ? Math.Round(ctcGroupTotalItem.FCCalculationValue, DESIGNATED_ENTITY_DECIMAL_PLACES) : 0,
						ctcGroupTotalItem.Destination,
						lockInfo, false);

						commentItemRollforwardHelper.AddBridgeMapping("CTC", previousCtcGroupTotalItemID, newCtcCalcGroupItem);
					}

					//Income categories
					if (ctcGroup.AllowSpecialIncome) {
						// Per-category rows for each item follow the same rules: the previous
						// detail value within a year, and zero in a new tax year, except for the
						// first assessable-loss row, which rolls forward per category.
						foreach (var companyIncomeCategoryID in newCicIDs) {
							ctcGroupTotalItem = previousCTCItems.FilterDetailItem(
								prevCTCCalcGroup.CalculationGroupID,
								previousCtcCalculationItemToMap.CalculationItemID,
								companyIncomeCategoryID);

							if (previousCalculationId != 0 &&
							    previousCicData.Count == 0 && newCicIDs.Count > 0 &&
							    companyIncomeCategoryID ==
							    previousIncomeCategory0.CompanyIncomeCategoryID) {
								ctcGroupTotalItem = previousCTCItems.FilterItemLevelTotalItem(
									prevCTCCalcGroup.CalculationGroupID,
									previousCtcCalculationItemToMap.CalculationItemID);
							}

							if (inNewTaxYear) {
								ctcGroupTotalItem = new CTCItem();
							}

							if (ctcGroupTotalItem.CTCItemID != 0) {
								previousCtcGroupTotalItemID = ctcGroupTotalItem.CTCItemID;
							}

							if (inNewTaxYear && ctcGroup.GroupCode == "CTC_I" &&
							    ctcCalcItem.CalculationItemID ==
							    firstAssessableLossItem.CalculationItemID) {
								// The category-level counterpart of the loss roll forward. It
								// passes the category ID so that the previous groups are read per
								// income category rather than at total level.
								CTCItem ctcFCItem = CreateHelper.CreateCTCItem(db, newCalculation.Id, ctcGroup.CalculationGroupID,
									ctcCalcItem.CalculationItemID,
									companyIncomeCategoryID, 0, 0, 0, lockInfo, false);

								if (isDesignatedEntity || (!isDesignatedEntity && !company.IsCompanyDivision(newTaxPeriod))) {
									long? reassessedTotalID = null;

									if (isLimited != null) {
										reassessedTotalID = isLimited.CalculationItemID;
									}

									AssessableLossGeneralUtils.ProcessAssessableLossRollForward(previousCTCItems, ctcFCItem, isDesignatedEntity,
										limitationExists,
										companyIncomeCategoryID,
										previousCTC_I_Group.CalculationGroupID,
										previousCTC_J_Group.CalculationGroupID,
										previousCTC_AssessableLossRecognised.CalculationGroupID,
										reassessedTotalID,
										previousCTC_S_CalcGroup.CalculationGroupID);
								}
							} else {
								var updatedNormalExcl = ctcGroupTotalItem.CreatedByUserID != 0 ? ctcGroupTotalItem.CalculationValue : 0;
								var fcUpdatedNormalExcl = ctcGroupTotalItem.CreatedByUserID != 0 ? ctcGroupTotalItem.FCCalculationValue : 0;


								// A ghost brought-forward cell for the same income category
								// replaces the copied value on the first assessable-loss row, in
								// the same way as the total row above.
								if (addedCTCItems.Any() && ctcGroup.GroupCode == "CTC_I" &&
								    ctcCalcItem.CalculationItemID ==
								    firstAssessableLossItem.CalculationItemID) {
									var addedAssessableLossItem =
										addedCTCItems.FirstOrDefault(
											x => x.CompanyIncomeCategoryID == companyIncomeCategoryID);

									if (addedAssessableLossItem != null) {
										updatedNormalExcl = addedAssessableLossItem.CalculationValue;
										fcUpdatedNormalExcl = addedAssessableLossItem.FCCalculationValue;
									}
								}

								CTCItem newCtcItemIncomeCategoryItem = CreateHelper.CreateCTCItem(db, newCalculation.Id,
									ctcGroup.CalculationGroupID,
									ctcCalcItem.CalculationItemID,
									companyIncomeCategoryID,
									updatedNormalExcl,
									fcUpdatedNormalExcl,
									0,
									lockInfo, false);

								commentItemRollforwardHelper.AddBridgeMapping("CTC", previousCtcGroupTotalItemID, newCtcItemIncomeCategoryItem);
							}
						}
					}
				}
			}

			// Fixed rebates of the previous calculation are copied with the same calculation item
			// and percentage. When previousCalculationId is zero the lookup is by ID zero.
			var fixedRebates = DatabaseSelector.SelectFixedRebatesByCalculation(db, previousCalculationId);

			foreach (var fixedRebate in fixedRebates) {
				CreateHelper.CreateFixedRebate(db, newCalculation.Id, fixedRebate.CalculationItemID,
					fixedRebate.Percentage, lockInfo, false);
			}

			// Commits all CTC rows before the RTC stage, and before the DTC mapping and DISBS
			// stages, which read CTC items back from the database.
			await db.SaveChangesAsync();

			// The RTC stage runs only for companies that use royalties; for all others the RTC
			// header and lists stay empty.
			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - RTC", progress));
			progress += 10;

			RTCHeader newRTCHeader = new RTCHeader();

			var previousRtcItems = new List<RTCItem>();
			var previousRTCCalcGroups = new List<CalculationGroup>();
			var previousRTCCalcItems = new List<CalculationItem>();

			if (company.UseRoyalty) {
				var rtc = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, companyId, "Royalty Current Tax Calculation");
				var templateCalcGroups = allCalcGroups.FilterByTemplate(rtc.CalculationTemplateID);
				var templateCalcItems =
					FilterHelper.FilterCalculationItemsByTemplate(allCalcItems, rtc.CalculationTemplateID,
						templateCalcGroups);

				var previousRTC = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, previousCalculation.Id);

				previousRtcItems = DatabaseSelector.SelectRTCItems(db, previousRTC.RTCHeaderID);
				previousRTCCalcGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, previousRTC.RTCHeaderID);
				previousRTCCalcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, previousRTC.RTCHeaderID);

				// The new RTC header copies every royalty percentage, transitional credit and
				// royalty amount from the previous header. The final true argument differs from
				// the false passed when items are created.
				newRTCHeader = CreateHelper.CreateRTCHeader(db, newCalculation.Id,
					previousRTC.RoyaltyPctExclMinRefined,
					previousRTC.RoyaltyPctExclMinUnrefined,
					previousRTC.RoyaltyPctRefined,
					previousRTC.RoyaltyPctUnrefined,
					previousRTC.TransitionalCreditRefined,
					previousRTC.TransitionalCreditUnrefined,
					previousRTC.RoyaltyRefined,
					previousRTC.RoyaltyUnrefined,
					lockInfo, true);

				// Only income categories with IsRefined set get RTC rows. If there are none, the
				// header is the only RTC record created and no save happens in this branch.
				var previousRtcNonNormalIncomeCategory =
					previousCicData.Where(cic => cic.IsRefined.HasValue).ToList();

				if (previousRtcNonNormalIncomeCategory.Count > 0) {
					foreach (var rtcCalcGroup in templateCalcGroups) {
						long? previousRtcItemID = null;

						var prevRTCCalcGroup =
							previousRTCCalcGroups.FilterByCode(rtcCalcGroup.GroupCode);

						// Records the previous RTC group against the template group. Indexer
						// assignment overwrites any entry left by the CTC stage under the same
						// key.
						calcGroupMapping[prevRTCCalcGroup.CalculationGroupID] = rtcCalcGroup.CalculationGroupID;

						RTCItem previousRtcItemToMap = null;
						foreach (var nonNormalIncomeCategory in previousRtcNonNormalIncomeCategory) {
							previousRtcItemToMap = previousRtcItems.FilterGroupLevelIncomeCategoryItem(
								prevRTCCalcGroup.CalculationGroupID, nonNormalIncomeCategory.CompanyIncomeCategoryID);

							if (previousRtcItemToMap.RTCItemID != 0) {
								previousRtcItemID = previousRtcItemToMap.RTCItemID;
							}

							// In a new tax year the source is replaced with an empty item, so
							// every RTC value starts at zero. The previous item's ID is still
							// captured first, so comments are bridged to the new row.
							if (inNewTaxYear) {
								previousRtcItemToMap = new RTCItem();
							}

							// The group-level category row is created only for groups that allow
							// special income. Detail rows for the template items are created
							// either way.
							if (rtcCalcGroup.AllowSpecialIncome) {
								var rtcGroupTotalItem = CreateHelper.CreateRTCItem(db,
									newRTCHeader.RTCHeaderID,
									rtcCalcGroup.CalculationGroupID,
									null,
									nonNormalIncomeCategory.CompanyIncomeCategoryID,
									previousRtcItemToMap.CalculationValue,
									lockInfo, false);

								commentItemRollforwardHelper.AddBridgeMapping("RTC", previousRtcItemID, rtcGroupTotalItem);
							}

							foreach (CalculationItem rtcCalcItem in
							         templateCalcItems.FilterForTemplateByGroup(rtcCalcGroup.CalculationGroupID)) {
								var previousRTCCalcItemToMap = previousRTCCalcItems.FirstOrDefault(x =>
									x.CalculationGroupID == prevRTCCalcGroup.CalculationGroupID &&
									x.TemplateItemCode == rtcCalcItem.TemplateItemCode) ?? new CalculationItem();

								if (previousRTCCalcItemToMap.CreatedByUserID != 0) {
									// Unlike the CTC stage, this records the matched previous RTC
									// item's ID as the key and the template item as the value, and
									// only when a match exists.
									calcItemMapping[previousRTCCalcItemToMap.CalculationItemID] = rtcCalcItem.CalculationItemID;
								}

								previousRtcItemToMap = previousRtcItems.FilterDetailItem(
									prevRTCCalcGroup.CalculationGroupID,
									previousRTCCalcItemToMap.CalculationItemID,
									nonNormalIncomeCategory.CompanyIncomeCategoryID);

								if (previousRtcItemToMap.RTCItemID != 0) {
									previousRtcItemID = previousRtcItemToMap.RTCItemID;
								}

								if (inNewTaxYear) {
									previousRtcItemToMap = new RTCItem();
								}

								var rtcGroupCalcItem = CreateHelper.CreateRTCItem(db,
									newRTCHeader.RTCHeaderID,
									rtcCalcGroup.CalculationGroupID,
									rtcCalcItem.CalculationItemID, nonNormalIncomeCategory.CompanyIncomeCategoryID,
									previousRtcItemToMap.CalculationValue, lockInfo, false);

								commentItemRollforwardHelper.AddBridgeMapping("RTC", previousRtcItemID, rtcGroupCalcItem);
							}
						}
					}

					await db.SaveChangesAsync();
				}
			}

			bool useDTCLastYearClosing =
				previousTaxPeriod.CreatedByUserID != 0 && previousTaxPeriod.TaxYearID != taxYearId;

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - DTC ", progress));
			progress += 10;

			// Previous DTC items decide the new DTC structure. With no previous calculation, the
			// full deferred tax template is used instead.
			var deferredTaxItems = await DatabaseSelector.SelectDTCItems(db, previousCalculationId);

			var previousDTCItems = deferredTaxItems;
			var previousDTCFCA = DatabaseSelector.SelectDTFCAByCalculation(db, previousCalculationId);

			var dtcCalculationItemIDToItemIDMapping = new Dictionary<long, long>();
			var dtcLinkToCalculationItemIDToItemIDMapping = new Dictionary<long, long>();
			var newDTCItems = new Dictionary<long, DTCItem>();
			var newDTCItemsToLink = new List<DTCItem>();
			var newDTCOpeningBalances = new List<DTCOpeningBalance>();

			bool newDtcOpeningBalancesEmpty = true;
			// When the tax year already has opening balances, no new ones are created, so each new
			// DTC item gets an opening balance only when the tax year has none yet.
			var dtcOpeningBalances = DatabaseSelector.SelectDTCOpeningBalancesByTaxYear(db, taxYearId);

			if (dtcOpeningBalances.Count > 0) {
				newDtcOpeningBalancesEmpty = false;
			}

			var deferredTaxTemplate = allCalcTemplates.FilterItem("Deferred Tax Calculation");

			List<CalculationGroup> deferredTaxCalcGroups = null;
			List<CalculationItem> deferredTaxCalcItems = null;

			// After a previous calculation, only the groups and items that the previous DTC
			// actually used are kept, ordered by GroupCode, and DTC_E is always appended to the
			// list.
			if (previousCalculationId != 0) {
				deferredTaxCalcGroups =
					FilterHelper.FilterCalculationGroupsDTCByDTCItems(allCalcGroups, deferredTaxItems)
						.OrderBy(cg => cg.GroupCode).ToList();

				deferredTaxCalcGroups.Add(
					allCalcGroups.FilterByCode("DTC_E"));

				deferredTaxCalcItems =
					FilterHelper.FilterCalculationItemsDTCByDTCItems(allCalcItems, deferredTaxItems);
			}
			else {
				deferredTaxCalcGroups = allCalcGroups.FilterByTemplate(deferredTaxTemplate.CalculationTemplateID);
				deferredTaxCalcItems = FilterHelper.FilterCalculationItemsByTemplate(allCalcItems, deferredTaxTemplate.CalculationTemplateID, deferredTaxCalcGroups);
			}

			foreach (CalculationGroup dtcCalculationGroup in deferredTaxCalcGroups) {
				calcGroupMapping[dtcCalculationGroup.CalculationGroupID] =
					dtcCalculationGroup.CalculationGroupID;
				// DTC_E produces a single DTFCA record instead of DTC items. Every other group
				// produces one DTC item per calculation item.
				if (dtcCalculationGroup.GroupCode == "DTC_E") {
					var newDTFCA = db.DTFCA.Create();
					LogLogic.LogChange(db.TransactionID, newDTFCA.DTFCAID, lockInfo.UserID, newDTFCA,
						dtfca => { });
				} else {
					var newDTCItem = db.DTCItem.Create();
					LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID, lockInfo.UserID, newDTCItem,
						dtcItem => { });

					// With previous items, the group's rows are the calculation items the previous
					// DTC used in that group. Otherwise they are all template items of the group.
					// Both lists are ordered by Sequence.
					var calculationItemIDs = previousDTCItems.Count > 0
						? EnumerableFilter
							.FilterCalculationIDsByGroup(previousDTCItems, dtcCalculationGroup.CalculationGroupID)
						: null;

					List<CalculationItem> orderedCalcItems = previousDTCItems.Count > 0
						? deferredTaxCalcItems
							.FilterByIDs(calculationItemIDs)
							.OrderBy(ci => ci.Sequence).ToList()
						: deferredTaxCalcItems
							.FilterByGroup(dtcCalculationGroup.CalculationGroupID)
							.OrderBy(ci => ci.Sequence)
							.ToList();

					foreach (var dtcGroupCalculationItem in orderedCalcItems) {
						calcItemMapping[dtcGroupCalculationItem.CalculationItemID] =
							dtcGroupCalculationItem.CalculationItemID;

						// SingleOrDefault throws if the previous calculation has two DTC items for
						// the same group and item, and returns null for a new item. In that case
						// no comment bridge is recorded.
						var previousDtcItem = previousDTCItems.SingleOrDefault(x =>
							x.CalculationGroupID == dtcCalculationGroup.CalculationGroupID &&
							x.CalculationItemID == dtcGroupCalculationItem.CalculationItemID);

						newDTCItem = db.DTCItem.Create();
						LogLogic.LogChange(db.TransactionID, newDTCItem.DTCItemID,
							lockInfo.UserID, newDTCItem, dtcItem => { });

						if (previousDtcItem != null) {
							commentItemRollforwardHelper.AddBridgeMapping("DTC", previousDtcItem.DTCItemID,
								newDTCItem);
						}

						// Items that point at another calculation item are collected, and the link
						// is resolved in a second pass, after all items of every group exist and
						// can be found through the two dictionaries.
						if (dtcGroupCalculationItem.LinkedCalculationItemID != null) {
							newDTCItemsToLink.Add(newDTCItem);
							dtcLinkToCalculationItemIDToItemIDMapping[newDTCItem.DTCItemID] =
								dtcGroupCalculationItem.LinkedCalculationItemID.Value;
						}

						newDTCItems[newDTCItem.DTCItemID] = newDTCItem;
						dtcCalculationItemIDToItemIDMapping[dtcGroupCalculationItem.CalculationItemID] =
							newDTCItem.DTCItemID;

						if (newDtcOpeningBalancesEmpty) {
							var newDTCOpeningBal =
								db.DTCOpeningBalance.Create();
							LogLogic.LogChange(db.TransactionID, newDTCOpeningBal.DTCOpeningBalanceID,
								lockInfo.UserID, newDTCOpeningBal,
								deferredTaxOpeningBalance => { });

							newDTCOpeningBalances.Add(newDTCOpeningBal);
						}
					}
				}
			}

			// Commits the DTC items and opening balances before the linking pass and before the
			// mapping queries below, which read the new calculation's items from the database.
			await db.SaveChangesAsync();

			foreach (var dtcItemToLink in newDTCItemsToLink) {
				// The linked calculation item must also have been given a DTC item in this run.
				// Dictionary indexer reads throw KeyNotFoundException when the key is absent.
				var linkedCalculationItemID = dtcLinkToCalculationItemIDToItemIDMapping[dtcItemToLink.DTCItemID];
				var linkedCalcItenID =
					dtcCalculationItemIDToItemIDMapping[linkedCalculationItemID];
				var linkedItem = newDTCItems[linkedCalcItenID];
				LogLogic.LogChange(db.TransactionID, dtcItemToLink.DTCItemID, lockInfo.UserID,
					dtcItemToLink, dtcItem => { });

				//this is to make sure the opening balance amounts are correct
				if (newDtcOpeningBalancesEmpty) {
					// When opening balances were created in this run, the balance belonging to the
					// linked item is logged too, so its amounts follow the link.
					var previousDTCOpeningBal = newDTCOpeningBalances.SingleOrDefault(
						x => x.DTCItemID == dtcItemToLink.DTCItemID);

					if (previousDTCOpeningBal != null) {
						LogLogic.LogChange(db.TransactionID,
							previousDTCOpeningBal.DTCOpeningBalanceID, lockInfo.UserID,
							previousDTCOpeningBal, deferredTaxOpeningBalance => { });
					}
				}
			}

			await db.SaveChangesAsync();

			// Recreates each previous DTC-to-CTC mapping by matching both ends on
			// CalculationItemID among the new calculation's items. A mapping is dropped when
			// either end has no counterpart.
			if (previousCalculationId != 0) {
				var newDTItemsToMap = FetchHelper.FetchDTItemsToMap(db, newCalculation.Id);
				var ctItemsToMap = FetchHelper.SelectCTCItemsForDTCMappingByCalcHeader(db, newCalculation.Id);

				var previousDTCMappings =
					DatabaseSelector.SelectDTCMappings(db, previousCalculationId);

				foreach (var previousDTCMapping in previousDTCMappings) {
					var previousDTCItem = previousDTCItems.FilterItem(previousDTCMapping.DTCItemID);
					var dtItemToMap = newDTItemsToMap.SingleOrDefault(x =>
						x.CalculationItemID == previousDTCItem.CalculationItemID);

					var previousCTCItem = previousCTCItems.FilterItem(previousDTCMapping.CTCItemID);
					var ctItemToMap = ctItemsToMap.SingleOrDefault(x =>
						x.CalculationItemID == previousCTCItem.CalculationItemID);

					if (dtItemToMap != null && ctItemToMap != null) {
						var newMappingDTC = db.DTCMapping.Create();
						LogLogic.LogChange(db.TransactionID, newMappingDTC.DTCMappingID,
							lockInfo.UserID, newMappingDTC, dtcMapping => { });
					}
				}

				await db.SaveChangesAsync();
			}

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - DTC", progress));
			progress += 10;

			// Only in a new tax year are the foreign currency opening amounts recomputed, from the
			// local and foreign currency in force at the new period's end date.
			if (inNewTaxYear) {
				var currentLC = FetchHelper.SelectLC(db, companyId, newTaxPeriod.EndDate);
				var currentFC = FetchHelper.SelectFC(db, companyId, newTaxPeriod.EndDate);

				bool useOpeningRateOverride = false;
				ERItem fcOpeningRate = FetchHelper.FetchExchangeRate(db, newTaxPeriod.TaxPeriodID,
					currentLC.CurrencyID, currentFC.CurrencyID, out useOpeningRateOverride);

				await CompanyLogic.IsFunctionalCurrencyHyperInflationary(db, companyId, newTaxPeriod.StartDate);

				var (isLocalCurrencyChange, currLC, prevLcCompanyCurrency) = await FetchHelper.IsLocalCurrencyChange(db,
					companyId, newTaxPeriod.TaxPeriodID, currentTaxYear.StartDate);

				bool useLcClosingOverride = false;

				ERItem erYearOverride = new ERItem();

				// If the local currency changed, the closing rate of the period FilterPrevious
				// returns, relative to the period ending the day before the current tax year
				// starts, is used in place of the new period's opening rate.
				if (isLocalCurrencyChange) {
					var prevPeriod = allTaxPeriods.FirstOrDefault(tp => tp.EndDate.AddDays(1) == currentTaxYear.StartDate);
					var filteredPrevPeriods = allTaxPeriods.FilterPrevious(prevPeriod);

					erYearOverride =
						FetchHelper.FetchExchangeRate(db, filteredPrevPeriods.TaxPeriodID,
							prevLcCompanyCurrency.CurrencyID, currentFC.CurrencyID, out useLcClosingOverride);
				}

				foreach (var dtcOpeningBalanceItem in newDTCOpeningBalances) {
					var fcOCAValue = dtcOpeningBalanceItem.FCOpeningCA;
					var fcOTBValue = 0m;

					// Non-monetary items are converted only when local and foreign currency are
					// the same, and otherwise keep their FCOpeningCA. Monetary items are always
					// converted. The TB amount is converted for both kinds.
					if (dtcOpeningBalanceItem.IsNonMonetary) {
						if (currentLC.CurrencyID == currentFC.CurrencyID) {
							fcOCAValue = (isLocalCurrencyChange ? erYearOverride.AtClosingRate(dtcOpeningBalanceItem.OpeningCA, useLcClosingOverride)
								: fcOpeningRate.AtOpeningRate(dtcOpeningBalanceItem.OpeningCA, useOpeningRateOverride));
						}
					} else {
						fcOCAValue = (isLocalCurrencyChange ? erYearOverride.AtClosingRate(dtcOpeningBalanceItem.OpeningCA, useLcClosingOverride)
							: fcOpeningRate.AtOpeningRate(dtcOpeningBalanceItem.OpeningCA, useOpeningRateOverride));
					}

					fcOTBValue = (isLocalCurrencyChange ? erYearOverride.AtClosingRate(dtcOpeningBalanceItem.OpeningTB, useLcClosingOverride)
							: fcOpeningRate.AtOpeningRate(dtcOpeningBalanceItem.OpeningTB, useOpeningRateOverride));

					// A change is logged only when at least one converted amount differs from the
					// stored one, so balances that already match are left untouched.
					if ((dtcOpeningBalanceItem.FCOpeningCA != fcOCAValue) ||
					    (dtcOpeningBalanceItem.FCOpeningTB != fcOTBValue)) {
						LogLogic.LogChange(db.TransactionID, dtcOpeningBalanceItem.DTCOpeningBalanceID,
							lockInfo.UserID, dtcOpeningBalanceItem, x =>
							{
								x.FCOpeningCA = fcOCAValue;
								x.FCOpeningTB = fcOTBValue;
							});
					}
				}

				await db.SaveChangesAsync();
			}

			// The CTL stage receives both mapping dictionaries and the comment helper. Its
			// returned PreviousCTLItems are used later to remap worksheet cells.
			var previousCTLCalculation = await CalculationLogic.CreateCTLCalculation(db,
				previousCalculationId, companyId, currentTaxYear, allCalcTemplates, allCalcGroups,
				allCalcItems, previousTaxPeriod, newTaxPeriod, calcGroupMapping,
				calcItemMapping, commentItemRollforwardHelper, lockInfo);

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - RTL ", progress));
			progress += 10;

			// The RTL stage works the same way. Its PreviousRTLItems feed the RTL worksheet
			// remapping near the end.
			var previousRTLCalculation =
				await CalculationLogic.CreateRtlCalculation(db, previousCalculationId,
					company, companyId, newTaxPeriod, allCalcTemplates, allCalcGroups,
					allCalcItems, calcGroupMapping,
					calcItemMapping, previousTaxPeriod, commentItemRollforwardHelper, lockInfo);

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations -  DDT", progress));
			progress += 10;

			var previousDDT = DatabaseSelector.SelectDDTHeaderByCompanyTaxPeriod(db, companyId, previousTaxPeriod.TaxPeriodID);

			// A previous DDT is copied view by view only when a previous calculation exists and it
			// had a DDT header. Otherwise a single fresh view is built from the "Disclosure on
			// Deferred Tax" template.
			if (previousCalculationId != 0 && previousDDT.CreatedByUserID != 0) {
				var newDDT = CreateHelper.CreateDDTHeader(db, companyId, newTaxPeriod.TaxPeriodID, lockInfo, true);

				var previousDdtViews = db.DDTView.Where(x => x.DDTHeaderID == previousDDT.DDTHeaderID).ToList();

				foreach (var previousDdtView in previousDdtViews) {
					var newDdtView = db.DDTView.Create();

					LogLogic.LogChange(db.TransactionID, newDdtView.DDTViewID,
						lockInfo.UserID, newDdtView,
						item =>
						{
							// Each new view copies the previous view's values and is then attached
							// to the new header, so the copy cannot keep pointing at the old
							// header.
							previousDdtView.CopyValues(item);
							item.DDTHeader = newDDT;
						});

					var previousDdtItems = db.DDTItem.Where(x => x.DDTViewID == previousDdtView.DDTViewID)
						.ToList();

					// Only the groups and items used by this view's previous DDT items are copied,
					// groups in Sequence order and items in Sequence order within each group.
					var filteredSortedPreviousCalcGroups = FilterHelper.FilterCalculationGroupsDDTByDDTItems(allCalcGroups, previousDdtItems)
						.OrderBy(cg => cg.Sequence);

					var filteredPreviousCalcItems = FilterHelper.FilterCalculationItemsDDTByDDTItems(allCalcItems, previousDdtItems);

					foreach (var previousDDTCalculationGroup in filteredSortedPreviousCalcGroups) {
						calcGroupMapping[previousDDTCalculationGroup.CalculationGroupID] =
							previousDDTCalculationGroup.CalculationGroupID;

						var previousDDTGroupCalculationItems = filteredPreviousCalcItems
							.FilterByGroup(previousDDTCalculationGroup.CalculationGroupID).OrderBy(ci => ci.Sequence);

						foreach (var previousDDTGroupCalculationItem in previousDDTGroupCalculationItems) {
							calcItemMapping[previousDDTGroupCalculationItem.CalculationItemID] =
								previousDDTGroupCalculationItem.CalculationItemID;

							var previousDDTItem = previousDdtItems.FilterByCalculationGroupAndItem(
								previousDDTCalculationGroup.CalculationGroupID,
								previousDDTGroupCalculationItem.CalculationItemID);

							var newDDTItem = db.DDTItem.Create();
							LogLogic.LogChange(db.TransactionID, newDDTItem.DDTItemID,
								lockInfo.UserID, newDDTItem,
								item =>
								{
									// Item values are copied from the previous DDT item with the
									// same group and item, and the row is then moved to the new
									// view.
									previousDDTItem.CopyItemLevelValues(item);
									item.DDTView = newDdtView;
								});

							commentItemRollforwardHelper.AddBridgeMapping("DDT", previousDDTItem.DDTItemID,
								newDDTItem);
						}
					}

					// Saved before the mapping queries, which read the new view's items and the
					// new period's DTC items back from the database.
					await db.SaveChangesAsync();

					var ddtItemsToMap = FetchHelper.FetchDDTItemsToMap(db, newDdtView.DDTViewID);
					var dtItemsToMap = FetchHelper.FetchDTDDTItemsToMap(db, newTaxPeriod.TaxPeriodID);
					var ddtMappings = db.DDTMapping.Where(x => x.DDTViewID == previousDdtView.DDTViewID).ToList();

					foreach (var ddtMapping in ddtMappings) {
						var oldDDTItem = previousDdtItems.FilterItem(ddtMapping.DDTItemID);

						var ddtItemToMap = ddtItemsToMap.SingleOrDefault(x =>
							x.CalculationItemID == oldDDTItem.CalculationItemID);

						// A mapping to a DTC item is re-pointed at the new period's DTC item with
						// the same CalculationItemID. In a new tax year a second mapping also
						// records the old DTC item as PreviousDTCItemID.
						if (ddtMapping.DTCItemID != null) {
							var previousDTCItem = previousDTCItems.FilterItem(ddtMapping.DTCItemID.Value);
							var dtItemToMap = dtItemsToMap.SingleOrDefault(x =>
								x.CalculationItemID == previousDTCItem.CalculationItemID);

							var newMappingDDT = db.DDTMapping.Create();
							newMappingDDT.DDTItemID = ddtItemToMap.DDTItemID;
							newMappingDDT.DTCItemID = dtItemToMap.DTCItemID;
							newMappingDDT.DDTView = newDdtView;

							db.DDTMapping.Add(newMappingDDT);

							if (inNewTaxYear) {
								var newPreviousMappingDDT = db.DDTMapping.Create();
								newPreviousMappingDDT.DDTItemID = ddtItemToMap.DDTItemID;
								newPreviousMappingDDT.PreviousDTCItemID = previousDTCItem.DTCItemID;
								newPreviousMappingDDT.DDTView = newDdtView;
								db.DDTMapping.Add(newPreviousMappingDDT);
							}
						} else if (!inNewTaxYear) {
							var newMappingDDT = db.DDTMapping.Create();
							newMappingDDT.DDTItemID = ddtItemToMap.DDTItemID;
							newMappingDDT.DDTView = newDdtView;
							newMappingDDT.PreviousDTCItemID = ddtMapping.PreviousDTCItemID.Value;

							db.DDTMapping.Add(newMappingDDT);
						}
					}

					await db.SaveChangesAsync();
				}
			} else {
				// Fresh DDT: one view, and one empty item per template group and item, with group,
				// item and view set on each.
				var newDDT = CreateHelper.CreateDDTHeader(db, companyId, newTaxPeriod.TaxPeriodID, lockInfo, true);

				var newDdtView = db.DDTView.Create();
				LogLogic.LogChange(db.TransactionID, newDdtView.DDTViewID, lockInfo.UserID, newDdtView,
					item => { item.DDTHeader = newDDT; });

				var ddtTemplate = allCalcTemplates.FilterItem("Disclosure on Deferred Tax");
				var ddtCalcGroups = allCalcGroups.FilterByTemplate(ddtTemplate.CalculationTemplateID);
				var ddtCalcItems = FilterHelper.FilterCalculationItemsByTemplate(allCalcItems, ddtTemplate.CalculationTemplateID, ddtCalcGroups);

				foreach (var ddtCalculationGroup in ddtCalcGroups) {
					calcGroupMapping[ddtCalculationGroup.CalculationGroupID] = ddtCalculationGroup.CalculationGroupID;

					foreach (var ddtGroupCalculationItem in ddtCalcItems.FilterForTemplateByGroup(ddtCalculationGroup.CalculationGroupID)) {
						calcItemMapping[ddtGroupCalculationItem.CalculationItemID] = ddtGroupCalculationItem.CalculationItemID;

						var newDDTItem = db.DDTItem.Create();
						LogLogic.LogChange(db.TransactionID, newDDTItem.DDTItemID, lockInfo.UserID, newDDTItem,
							item =>
							{
								item.CalculationGroupID = ddtCalculationGroup.CalculationGroupID;
								item.CalculationItemID = ddtGroupCalculationItem.CalculationItemID;
								item.DDTView = newDdtView;
							});
					}
				}

				await db.SaveChangesAsync();
			}

			// Receives inNewTaxYear and previousCTCItems along with the mappings. It returns the
			// progress reached and the previous DISBS header, which the GLR mappings below need.
			var disbsResult = await CalculationLogic.CreateDISBSCalculation(db, waitOpChannel,
				waitOperation, progress, companyId, newTaxPeriod,
				previousTaxPeriod, allCalcTemplates, allCalcGroups, allCalcItems,
				previousCalculationId,
				calcGroupMapping,
				calcItemMapping,
				inNewTaxYear,
				previousCTCItems,
				commentItemRollforwardHelper,
				lockInfo);
			progress = disbsResult.Item1;
			var previousDISBS = disbsResult.Item2;

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - GLR", progress));
			progress += 10;

			var previousGLRItems = new List<GLRItem>();

			var previousGLR = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, companyId, previousTaxPeriod.TaxPeriodID);
			// With no previous calculation or no previous GLR header, only an empty header is
			// created. Otherwise the header, its items, its journals and its mappings are copied.
			if (previousCalculationId == 0 || previousGLR.CreatedByUserID == 0) {
				var newGLRHeader = db.GLRHeader.Create();
				LogLogic.LogChange(db.TransactionID, newGLRHeader.GLRHeaderID, lockInfo.UserID, newGLRHeader,
					glrHeader => { });
			} else {
				var newGLR = db.GLRHeader.Create();
				LogLogic.LogChange(db.TransactionID, newGLR.GLRHeaderID, lockInfo.UserID, newGLR,
					glrHeader => { previousGLR.CopyValues(glrHeader); });

				previousGLRItems = DatabaseSelector.SelectGLRItems(db, previousGLR.GLRHeaderID);
				var newGLRItems = new List<GLRItem>();

				foreach (var previousGLRItem in previousGLRItems) {
					var newGLRItemForYear = db.GLRItem.Create();
					LogLogic.LogChange(db.TransactionID, newGLRItemForYear.GLRItemID,
						lockInfo.UserID, newGLRItemForYear,
						glrItem => { previousGLRItem.CopyValues(glrItem); });

					newGLRItems.Add(newGLRItemForYear);

					commentItemRollforwardHelper.AddBridgeMapping("GLR", previousGLRItem.GLRItemID, newGLRItemForYear);
				}

				var previousGLRJournal = DatabaseSelector.SelectGLRJournals(db, previousGLR.GLRHeaderID);
				foreach (var glrJournal in previousGLRJournal) {
					// Journals are re-pointed at the new debit and credit items by matching
					// ItemLongCode. SingleOrDefault throws if two new items share a code.
					var previousDRGLRItem = previousGLRItems.FilterItem(glrJournal.DRItemID);
					var newDRGLRItem = newGLRItems.SingleOrDefault(x => x.ItemLongCode == previousDRGLRItem.ItemLongCode);

					var previousCRGLRItem = previousGLRItems.FilterItem(glrJournal.CRItemID);
					var newCRGLRItem = newGLRItems.SingleOrDefault(x => x.ItemLongCode == previousCRGLRItem.ItemLongCode);

					var newGLRJournal = db.GLRJournal.Create();
					LogLogic.LogChange(db.TransactionID, newGLRJournal.GLRJournalID,
						lockInfo.UserID, newGLRJournal, item =>
						{
							glrJournal.CopyValues(item);
							item.GLRHeaderID = newGLR.GLRHeaderID;
							item.DRItemID = newDRGLRItem.GLRItemID;
							item.CRItemID = newCRGLRItem.GLRItemID;
						});
				}

				// Saved before the DISBS and DDT items are read back for mapping, so the new GLR
				// items and journals exist in the database.
				await db.SaveChangesAsync();

				var row = await FetchHelper.SelectDISBSGLRItemsToMap(db, newCalculation.Id, newGLR.SplitDeferredTaxMappings);

				// Single requires exactly one view flagged UseForJournals in both the previous
				// DISBS and the previous DDT, and throws otherwise.
				var disbsView = db.DISBSView.Include(x => x.DISBSItem)
					.Single(x => x.DISBSHeaderID == previousDISBS.DISBSHeaderID
					             && x.UseForJournals);

				var ddtView = db.DDTView.Include(x => x.DDTItem)
					.Single(x => x.DDTHeaderID == previousDDT.DDTHeaderID
					             && x.UseForJournals);

				var glrMappings = DatabaseSelector.SelectGLRMappings(db, previousGLR.GLRHeaderID);

				foreach (var newDisbsItem in row.Item1) {
					DISBSItem previousDISBSItemToMap = null;

					// DISBS_C items are matched to previous ones through
					// DeferredTaxCalculationItemID, and all other groups through
					// DDTCalculationItemID. Items without a calculation item never match.
					if (newDisbsItem.CalculationGroup.GroupCode != "DISBS_C") {
						previousDISBSItemToMap = disbsView.DISBSItem.SingleOrDefault(
							x => x.CalculationItem != null && newDisbsItem.CalculationItem != null && x.CalculationItem.DDTCalculationItemID == newDisbsItem.CalculationItem.DDTCalculationItemID);
					} else {
						previousDISBSItemToMap = disbsView.DISBSItem.SingleOrDefault(
							x => x.CalculationItem != null && newDisbsItem.CalculationItem != null && x.CalculationItem.DeferredTaxCalculationItemID ==
							     newDisbsItem.CalculationItem.DeferredTaxCalculationItemID);
					}

					var glrMap = previousDISBSItemToMap == null ? null : glrMappings.SingleOrDefault(
						x => x.DISBSItemID == previousDISBSItemToMap.DISBSItemID);

					// A previous GLR mapping is recreated against the new GLR item with the same
					// ItemLongCode as the old one.
					if (glrMap != null) {
						var oldGLRItem = previousGLRItems.FilterItem(glrMap.GLRItemID);
						var newGLRItem = newGLRItems.SingleOrDefault(x =>
							x.ItemLongCode == oldGLRItem.ItemLongCode);

						var newGLRMapping = db.GLRMapping.Create();
						LogLogic.LogChange(db.TransactionID, newGLRMapping.GLRMappingID,
							lockInfo.UserID, newGLRMapping, item =>
							{
								item.DISBSItemID = newDisbsItem.DISBSItemID;
								item.GLRItemID = newGLRItem.GLRItemID;
								item.GLRHeader = newGLR;
							});
					}
				}

				foreach (var newDDTItem in row.Item2) {
					var oldDDTItem = ddtView.DDTItem.SingleOrDefault(
						x => x.CalculationItem != null && newDDTItem.CalculationItem != null && x.CalculationItem.DDTCalculationItemID == newDDTItem.CalculationItem.DDTCalculationItemID);

					var glrMap = glrMappings.SingleOrDefault(
						x => x.DDTItemID == oldDDTItem.DDTItemID);

					if (glrMap != null) {
						var oldGLRItem = previousGLRItems.FilterItem(glrMap.GLRItemID);
						var newGLRItem = newGLRItems.SingleOrDefault(x =>
							x.ItemLongCode == oldGLRItem.ItemLongCode);

						var newGLRMapping = db.GLRMapping.Create();
						LogLogic.LogChange(db.TransactionID, newGLRMapping.GLRMappingID,
							lockInfo.UserID, newGLRMapping, item =>
							{
								item.DDTItemID = newDDTItem.DDTItemID;
								item.GLRItemID = newGLRItem.GLRItemID;
								item.GLRHeader = newGLR;
							});
					}
				}

				// The previous period's journal pushing definition, if there is one, is copied
				// with the new period ID, stamped with the current user's name and the local time.
				var previousJournalDefinition = db.JournalPushingDefinition.SingleOrDefault(x => x.TaxPeriodID == previousGLR.TaxPeriodID);

				if (previousJournalDefinition != null) {
					var newJournalDefinition = db.JournalPushingDefinition.Create();
					newJournalDefinition.Active = previousJournalDefinition.Active;
					newJournalDefinition.Settings = previousJournalDefinition.Settings;
					newJournalDefinition.TemplateType = previousJournalDefinition.TemplateType;
					newJournalDefinition.TaxPeriodID = newTaxPeriod.TaxPeriodID;
					newJournalDefinition.LastEditBy = user.UserName;
					newJournalDefinition.LastEditDate = DateTime.Now;

					db.JournalPushingDefinition.Add(newJournalDefinition);
				}

				await db.SaveChangesAsync();
			}

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - Journal", progress));
			progress += 10;

			// A tax journal header is always created. Its items and the review comments are copied
			// only within the same tax year.
			var newJournalHeader = db.TaxJournalHeader.Create();
			LogLogic.LogChange(db.TransactionID, newJournalHeader.TaxJournalHeaderID, lockInfo.UserID,
				newJournalHeader, x => { });

			if (!inNewTaxYear) {
				var isNewJnrMethodValid = await ManagerLogic.IsNewJnlMethodValid(db, newCalculation.DateCreated);

				var previousJournalHeader =
					DatabaseSelector.SelectTaxJournalHeaderByCalculation(db, previousCalculationId);

				var previousJournalItems =
					DatabaseSelector.SelectTaxJournalItems(db, previousJournalHeader.TaxJournalHeaderID);

				var companyJournals = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyId);

				foreach (var previousJournalItem in previousJournalItems) {
					// Journal items for which IsZero is true are not copied.
					if (previousJournalItem.IsZero()) {
						continue;
					}

					var companyJournal = companyJournals.FilterItem(previousJournalItem.CompanyJournalID);

					var newJournalItem = db.TaxJournalItem.Create();
					LogLogic.LogChange(db.TransactionID, newJournalItem.TaxJournalItemID, lockInfo.UserID,
						newJournalItem, item => { });
				}

				await db.SaveChangesAsync();

				var allCalcTypes = DatabaseSelector.SelectAllCalculationTypes(db);

				foreach (var calcType in allCalcTypes) {
					// Review comments are copied per calculation type, each with its items. Every
					// comment is saved before the next one is created.
					var previousCalcReviewComments = previousReviewComments.FilterByCalculationType(calcType.CalculationTypeID);

					if (previousCalcReviewComments.Count == 0) continue;

					foreach (var reviewComment in previousCalcReviewComments) {
						var newReviewComment = db.CalcReviewComment.Create();
						LogLogic.LogChange(db.TransactionID, newReviewComment.Id, lockInfo.UserID,
							newReviewComment, item => { });

						var previousReviewItems = previousReviewCommentItems.FilterByCalcReviewComment(reviewComment.Id);

						foreach (var reviewCommentItem in previousReviewItems) {
							var newReviewCommentItem = db.CalcReviewCommentItem.Create();
							LogLogic.LogChange(db.TransactionID, newReviewCommentItem.Id, lockInfo.UserID,
								newReviewCommentItem, item => { });
						}

						await db.SaveChangesAsync();
					}
				}
			}

			bool isCBCValid = await ManagerLogic.IsCBCValid(db, newCalculation.DateCreated);

			// The CBC stage runs only when IsCBCValid accepts the new calculation's creation date.
			// A note for the tax year is created only when none exists yet.
			if (isCBCValid) {
				var previousCBC = DatabaseSelector.SelectCBCByTaxPeriod(db, previousTaxPeriod.TaxPeriodID);
				var cbcNote = DatabaseSelector.SelectCBCNoteByTaxYear(db, newTaxPeriod.TaxYearID);

				// With no previous calculation or no previous CBC, an empty CBC is created.
				// Otherwise the previous CBC's item-level values are copied.
				if (previousCalculationId == 0 || previousCBC.CreatedByUserID == 0) {
					var newCBC = db.CBC.Create();
					LogLogic.LogChange(db.TransactionID, newCBC.CBCID, lockInfo.UserID, newCBC, item => { });

					if (cbcNote.CreatedByUserID == 0) {
						var newCBCNote = db.CBCNote.Create();
						LogLogic.LogChange(db.TransactionID, newCBCNote.CBCNoteID, lockInfo.UserID,
							newCBCNote, item => { });
					}
				} else {
					var rolledForwardCBC = db.CBC.Create();
					LogLogic.LogChange(db.TransactionID, rolledForwardCBC.CBCID, lockInfo.UserID,
						rolledForwardCBC, item =>
						{
							previousCBC.CopyItemLevelValues(item);
						});

					if (cbcNote.CreatedByUserID == 0) {
						var newCbcNote = db.CBCNote.Create();
						LogLogic.LogChange(db.TransactionID, newCbcNote.CBCNoteID, lockInfo.UserID,
							newCbcNote, item => { });
					}
				}
			}

			await CfcOperations.CreateCfcCalculationsForCtcCalcHeaderIfNeeded(db, newCalculation.Id,
				lockInfo);

			await waitOpChannel.SendUpdateAsync(waitOperation.UpdateTask("Processing: Creating Tax Calculations - Workbook", progress));
			progress += 10;

			var previousWorkbook =
				await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", previousTaxPeriod.TaxPeriodID, lockInfo.UserID);

			RenderedWorkbookContainer cloneOfPreviousWorkbook;
			// With no previous calculation or no cached workbook, a new workbook is created.
			// Otherwise the previous one is cloned, balances are rolled forward in a new tax year,
			// the index sheet is rebuilt for the new end date and CalculateFull recalculates every
			// formula.
			if (previousCalculationId == 0 || previousWorkbook == null) {
				cloneOfPreviousWorkbook = await db.WorkbookCache.CreateNewWorkbookForPeriod("TP", newTaxPeriod.TaxPeriodID,
					lockInfo.UserID);
			} else {
				cloneOfPreviousWorkbook = await db.WorkbookCache.CloneWorkbookToNewPeriod("TP",
					newTaxPeriod.TaxPeriodID, lockInfo.UserID, previousWorkbook);

				//Rollforwards for workbook
				if (inNewTaxYear) {
					WorkbookHelper.RollBalancesForward(cloneOfPreviousWorkbook.RenderedWorkbook);
				}

				WorkbookUtils.CreateIndexSheet(cloneOfPreviousWorkbook.RenderedWorkbook, newTaxPeriod.EndDate, true, null);
				cloneOfPreviousWorkbook.RenderedWorkbook.CalculateFull();

				await db.SaveChangesAsync();

				// Attachment links are copied as new rows pointing at the same attachments,
				// keeping the original adder and date added.
				var previousWorkbookAttachments = db.WorkbookAttachmentsLink.Where(x => x.WorkbookID == previousWorkbook.WorkbookId).ToList();

				foreach (var previousWorkbookAttachmentItem in previousWorkbookAttachments) {
					var newWorkbookAttachmentItem = new WorkbookAttachmentsLink()
					{
						WorkbookID = cloneOfPreviousWorkbook.WorkbookId,
						AddedByUser = previousWorkbookAttachmentItem.AddedByUser,
						AttachmentID = previousWorkbookAttachmentItem.AttachmentID,
						DateAdded = previousWorkbookAttachmentItem.DateAdded
					};

					db.WorkbookAttachmentsLink.Add(newWorkbookAttachmentItem);
				}

				await db.SaveChangesAsync();

				// Worksheet mappings of the previous period are sorted into buckets by the type
				// prefix decoded from ItemType. No case adds to the CFC bucket, and mappings of
				// other types are not collected.
				var previousCalcItemMappings = new Dictionary<string, List<WorksheetMapping>>() {
					{"CTC", new List<WorksheetMapping>() },
					{"RTC", new List<WorksheetMapping>() },
					{"RTCH", new List<WorksheetMapping>() },
					{"DTC", new List<WorksheetMapping>()  },
					{"CTL", new List<WorksheetMapping>() },
					{"RTL", new List<WorksheetMapping>() },
					{"DISBS", new List<WorksheetMapping>()  },
					{"GLR", new List<WorksheetMapping>() },
					{"CBC", new List<WorksheetMapping>() },
					{"CFC", new List<WorksheetMapping>() },
				};

				var worksheetMappings =
					DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", previousTaxPeriod.TaxPeriodID);

				foreach (var mapping in worksheetMappings) {
					var itemTypeResult = SelectHelper.DecodeTag(mapping.ItemType);

					switch (itemTypeResult.Item1) {
						case "CTC":
							previousCalcItemMappings["CTC"].Add(mapping);
							break;
						case "RTC":
							previousCalcItemMappings["RTC"].Add(mapping);
							break;
						case "RTCH":
							previousCalcItemMappings["RTCH"].Add(mapping);
							break;
						case "DTC":
							previousCalcItemMappings["DTC"].Add(mapping);
							break;
						case "CTL":
							previousCalcItemMappings["CTL"].Add(mapping);
							break;
						case "RTL":
							previousCalcItemMappings["RTL"].Add(mapping);
							break;
						case "DISBS":
							previousCalcItemMappings["DISBS"].Add(mapping);
							break;
						case "GLR":
							previousCalcItemMappings["GLR"].Add(mapping);
							break;
						case "CBC":
							previousCalcItemMappings["CBC"].Add(mapping);
							break;
					}
				}

				foreach (var previousCalcItemMapping in previousCalcItemMappings) {
					switch (previousCalcItemMapping.Key) {
						case "CTC":
							if (previousCalcItemMapping.Value.Count > 0) {
								// Builds a map from previous CTC item IDs to new ones, matching on
								// group code and template item code. A mapping is recreated only
								// when its item has an entry in that map.
								var item_id_map = new Dictionary<long, long>();


								var currentCTCItems =
									DatabaseSelector.SelectCTCItems(db, newCalculation.Id);

								var currentCTCCalcGroups =
									FetchHelper.SelectCalculationGroupsCTCByHeader(db, newCalculation.Id);

								var currentCTCCalcItems =
									FetchHelper.SelectCalculationItemsCTCByHeader(db, newCalculation.Id);

								var currentCicData =
									FetchHelper.SelectIncomeCategoriesByCalculation(db, newCalculation.Id);

								var itemsToMap = currentCTCItems.Select(x => new {
									Item = x,
									Group = currentCTCCalcGroups.FilterItem(x.CalculationGroupID),
									CalculationItem = currentCTCCalcItems.FilterItem(x.CalculationItemID)
								}).ToList();

								foreach (var ctcItem in previousCTCItems) {
									var previousCTCCalculationGroup =
										previousCTCCalcGroups.FilterItem(ctcItem.CalculationGroupID);

									var previousCTCCalculationItem =
										previousCTCCalcItems.FilterItem(ctcItem.CalculationItemID);

									var itemToLink = itemsToMap.SingleOrDefault(x =>
										x.Group.GroupCode == previousCTCCalculationGroup.GroupCode && x.CalculationItem.TemplateItemCode ==
										previousCTCCalculationItem.TemplateItemCode);

									// When the previous CTC_I group had no rows without an income
									// category but the new one does, the match is narrowed to the
									// new row without a category, so SingleOrDefault picks one row
									// out of several.
									if (previousCTCCalculationGroup.GroupCode == "CTC_I" &&
									    previousCTCItems.Count(x =>
										    x.CalculationGroupID == previousCTCCalculationGroup.CalculationGroupID &&
										    x.CompanyIncomeCategoryID == null) == 0 && currentCTCItems.Count(x =>
										    x.CalculationGroupID == previousCTCCalculationGroup.CalculationGroupID &&
										    x.CompanyIncomeCategoryID == null) > 0) {
										itemToLink = itemsToMap.SingleOrDefault(x =>
											x.Group.GroupCode == previousCTCCalculationGroup.GroupCode &&
											x.CalculationItem.TemplateItemCode == previousCTCCalculationItem.TemplateItemCode &&
											x.Item.CompanyIncomeCategoryID == null);
									}

									if (itemToLink != null) {
										item_id_map[ctcItem.CTCItemID] = itemToLink.Item.CTCItemID;
									}
								}


								foreach (var mapping in previousCalcItemMapping.Value) {
									if (item_id_map.ContainsKey(mapping.ItemID)) {
										var canIncludeMapping = true;


										// When the new calculation has income categories and the
										// previous one had none, mappings to rows without a
										// calculation item are kept only if the decoded tag's
										// second part is "CTC_M".
										if (currentCicData.Count > 0 && previousCicData.Count == 0) {
											var itemType =
												SelectHelper.DecodeTag(mapping.ItemType);

											var item =
												previousCTCItems.FilterItem(mapping.ItemID);

											if (item.CreatedByUserID != 0) {
												var itemCalcItemID = item.CalculationItemID;
												if (itemCalcItemID == null && itemType.Item2 != "CTC_M") {
													canIncludeMapping = false;
												}
											}
										}

										if (canIncludeMapping) {
											var newMapping = db.WorksheetMapping.Create();
											LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
												lockInfo.UserID, newMapping, item => { });
										}
									}
								}
							}

							break;
						case "RTC":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var rtcItems =
									DatabaseSelector.SelectRTCItems(db, newRTCHeader.RTCHeaderID);

								var currentRTCCalcGroups =
									FetchHelper.SelectCalculationGroupsRTCByHeader(db, newRTCHeader.RTCHeaderID);

								var currentRTCCalcItems =
									FetchHelper.SelectCalculationItemsRTCByHeader(db, newRTCHeader.RTCHeaderID);

								var itemsToMap = rtcItems.Select(x => new {
									Item = x,
									Group = currentRTCCalcGroups.FilterItem(x.CalculationGroupID),
									CalculationItem = currentRTCCalcItems.FilterItem(x.CalculationItemID)
								}).ToList();

								// RTC items are matched on group code and template item code in
								// the same way as CTC, and mappings are recreated only for
								// previous items that found a match.
								foreach (var rtcItem in previousRtcItems) {
									var previousRTCCalculationGroup = previousRTCCalcGroups.FilterItem(rtcItem.CalculationGroupID);
									var previousRTCCalculationItem = previousRTCCalcItems.FilterItem(rtcItem.CalculationItemID);

									var itemToLink = itemsToMap.SingleOrDefault(x => x.Group.GroupCode == previousRTCCalculationGroup.GroupCode && x.CalculationItem.TemplateItemCode == previousRTCCalculationItem.TemplateItemCode);

									if (itemToLink != null) {
										item_id_map[rtcItem.RTCItemID] = itemToLink.Item.RTCItemID;
									}
								}

								foreach (var mapping in previousCalcItemMapping.Value) {
									if (item_id_map.ContainsKey(mapping.ItemID)) {
										var newMapping = db.WorksheetMapping.Create();
										LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID, lockInfo.UserID, newMapping, item => { });
									}
								}
							}

							break;
						case "RTCH":
							// RTCH mappings are recreated one for one, without any item matching.
							if (previousCalcItemMapping.Value.Count > 0) {
								foreach (var mapping in previousCalcItemMapping.Value) {
									var newMapping = db.WorksheetMapping.Create();
									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						case "DTC":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var currentDtcItems =
									await DatabaseSelector.SelectDTCItems(db, newCalculation.Id);

								// New DTC items are matched to previous ones on group code and
								// template item code before the DTC mappings are recreated.
								foreach (var dtcItem in previousDTCItems) {
									var previousDTCItemToMap = currentDtcItems.SingleOrDefault(x =>
										x.CalculationGroup.GroupCode == dtcItem.CalculationGroup.GroupCode &&
										x.CalculationItem.TemplateItemCode == dtcItem.CalculationItem.TemplateItemCode);

									item_id_map[dtcItem.DTCItemID] = previousDTCItemToMap.DTCItemID;
								}

								foreach (var mapping in previousCalcItemMapping.Value) {
									var newMapping = db.WorksheetMapping.Create();
									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						case "CTL":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var currentCTLHeader =
									DatabaseSelector.SelectCTLHeaderByTaxPeriod(db, newTaxPeriod.TaxPeriodID);

								var currentCTLItems =
									DatabaseSelector.SelectCTLItems(db, currentCTLHeader.CTLHeaderID);

								foreach (var ctlItem in previousCTLCalculation.PreviousCTLItems) {
									var previousDTCItemToMap = currentCTLItems.SingleOrDefault(x =>
										x.CalculationGroup.GroupCode == ctlItem.CalculationGroup.GroupCode &&
										x.CalculationItem.TemplateItemCode == ctlItem.CalculationItem.TemplateItemCode);

									item_id_map[ctlItem.CTLItemID] = previousDTCItemToMap.CTLItemID;
								}


								foreach (var mapping in previousCalcItemMapping.Value) {
									// In a new tax year, mappings whose ItemType contains "CTL_C"
									// are skipped. All other CTL mappings are recreated.
									if (inNewTaxYear && mapping.ItemType.Contains("CTL_C")) { continue; }

									var newMapping = db.WorksheetMapping.Create();

									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						case "RTL":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var currentRtlHeader =
									DatabaseSelector.SelectRTLHeaderByTaxPeriod(db, newTaxPeriod.TaxPeriodID);

								var currentRtlItems =
									DatabaseSelector.SelectRTLItems(db, currentRtlHeader.RTLHeaderID);

								foreach (var rtlItem in previousRTLCalculation.PreviousRTLItems) {
									var previousRTLItemToMap =
										currentRtlItems.SingleOrDefault(x => x.CalculationGroup.GroupCode == rtlItem.CalculationGroup.GroupCode &&
										x.CalculationItem.TemplateItemCode == rtlItem.CalculationItem.TemplateItemCode);

									item_id_map[rtlItem.RTLItemID] = previousRTLItemToMap.RTLItemID;
								}

								foreach (var mapping in previousCalcItemMapping.Value) {
									var newMapping = db.WorksheetMapping.Create();
									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						case "DISBS":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var currentDISBS = DatabaseSelector.SelectDISBSHeaderByCompanyTaxPeriod(db,
									companyId, newTaxPeriod.TaxPeriodID);

								var disbsViews = db.DISBSView.Include(x => x.DISBSItem).Where(
										x => x.DISBSHeaderID == currentDISBS.DISBSHeaderID)
									.ToList();


								foreach (var disbsView in disbsViews) {
									var currentDISBSItems = disbsView.DISBSItem.ToList();

									var previousDISBSView = db.DISBSView.Include(x => x.DISBSItem)
										.SingleOrDefault(x => x.DISBSHeaderID == previousDISBS.DISBSHeaderID &&
										                      x.Name == disbsView.Name);

									// DISBS views are paired with previous views by Name. New
									// views without a previous counterpart get no mappings.
									if (previousDISBSView != null) {
										foreach (var previousDISBSItem in previousDISBSView.DISBSItem) {
											var previousDISBSItemToMap = currentDISBSItems.SingleOrDefault(x =>
												x.CalculationItem != null && previousDISBSItem.CalculationItem != null && x.CalculationItem.DDTCalculationItemID ==
												previousDISBSItem.CalculationItem.DDTCalculationItemID);

											item_id_map[previousDISBSItem.DISBSItemID] = previousDISBSItemToMap.DISBSItemID;
										}

										foreach (var mapping in previousCalcItemMapping.Value) {
											var newMapping = db.WorksheetMapping.Create();
											LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
												lockInfo.UserID, newMapping, item => { });
										}
									}
								}
							}

							break;
						case "GLR":
							if (previousCalcItemMapping.Value.Count > 0) {
								var item_id_map = new Dictionary<long, long>();

								var currentGLR = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db,
									companyId, newTaxPeriod.TaxPeriodID);

								var currentGLRItems =
									DatabaseSelector.SelectGLRItems(db, currentGLR.GLRHeaderID);

								foreach (var glrItem in previousGLRItems) {
									var previousGLRItemToMap = currentGLRItems.SingleOrDefault(x =>
										x.CalculationGroup.GroupCode == glrItem.CalculationGroup.GroupCode &&
										x.CalculationItem.TemplateItemCode == glrItem.CalculationItem.TemplateItemCode);

									item_id_map[glrItem.GLRItemID] = previousGLRItemToMap.GLRItemID;
								}

								foreach (var mapping in previousCalcItemMapping.Value) {
									var newMapping = db.WorksheetMapping.Create();
									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						case "CBC":
							if (previousCalcItemMapping.Value.Count > 0) {
								var currentGetCBC =
									DatabaseSelector.SelectCBCByTaxPeriod(db, newTaxPeriod.TaxPeriodID);

								foreach (var mapping in previousCalcItemMapping.Value) {
									var newMapping = db.WorksheetMapping.Create();
									LogLogic.LogChange(db.TransactionID, newMapping.WorksheetMappingID,
										lockInfo.UserID, newMapping, item => { });
								}
							}

							break;
						default:
							break;
					}
				}

				// A single save commits every worksheet mapping created above.
				await db.SaveChangesAsync();
			}

			// Receives the comment helper filled by every stage, the CTC items added for ghost
			// rows and the CTL and RTL results, so it must run last.
			await CalculationLogic.FinalizeCreateCalculationsAsync(db,
				waitOpChannel,
				waitOperation,
				progress,
				previousTaxPeriod,
				newTaxPeriod,
				lockInfo,
				commentItemRollforwardHelper,
				inNewTaxYear,
				taxPeriod,
				addedCTCItems,
				newCalculation,
				previousRTLCalculation,
				previousCTLCalculation);

			return newCalculation.Id;
		}

	}
}
