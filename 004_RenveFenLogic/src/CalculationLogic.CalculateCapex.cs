/*
 * Computes how much available capex each income category may deduct under two allocation methods
 * labelled 7E and 7F, with a parallel set of FC-prefixed figures. Every intermediate figure is
 * written as a labelled row of a spreadsheet breakdown. CalculateCapex makes a series of passes
 * over the same company and category list. Each pass reads per-category and per-mine dictionaries
 * that an earlier pass must have filled completely, which is why the work is split over many
 * loops. Only categories with mining income and a positive mine number take part. __CapexAdd
 * writes each finished dictionary or total through the shared CapexSheet, whose row pointer only
 * moves forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Cache;
using ec=DevExpress.Spreadsheet;

namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		/// <summary>
		/// calcData gives, per company, its income categories and the mining income and available
		/// capex of each category, keyed by CompanyIncomeCategoryID. version switches the
		/// group-value formulas at 180. Working figures live in a local InternalCapexData, so
		/// separate calls share no figures. The Company objects in calcData can be changed, because
		/// a null name is replaced.
		/// </summary>
		internal static CapexData CalculateCapex(List<CapexCalcData> calcData, int? version)
		{
			// A missing version counts as 1. That is below 180, so both the 7E and the 7F group
			// values then use the older formulas.
			if (version == null)
				version = 1;

			// The result dictionaries are filled by key. Every category key, and the bare company
			// name of each company without categories, is set to zero in the first loop before any
			// pass writes real figures.
			var capexData = new CapexData();

			// The later passes read these dictionaries with the indexer and add to them with +=.
			// They rely on the reset loops below having created each category key and each mine
			// key first.
			var internalData = new InternalCapexData();

			// The rows go into a new blank workbook from WorkbookCache. That workbook becomes
			// CalculationBreakdown of the result.
			var workbook = WorkbookCache.CreateBlankWorkbook();

			// Column 0 holds row labels and column 1 row totals. Category and mine columns are
			// added after the first pass, once all keys are known.
			var wrk = new CapexSheet() { sheet = workbook.Worksheets["Sheet1"], columnList = new Dictionary<string, int>() { { "Item", 0 }, { "Total", 1 } } };
			// Set when any taking-part category has IsNewMine. It decides whether the 7F new-mine
			// extra deduction is computed and whether its two rows appear in the sheet.
			var tempNewMineOnTaxYear = false;

			foreach (var data in calcData)
			{
				var company = data.Company;

				// A null name is replaced on the caller's Company object, so category keys never
				// contain null. With an empty name, the key starts with the newline.
				if (string.IsNullOrEmpty(company.CompanyName))
					company.CompanyName = string.Empty;

				// A company without categories still gets zero output entries under its bare
				// company name. That key has no category column, so __CapexAdd adds it to the row
				// totals without giving it a cell.
				if(data.IncomeCategories.Count == 0)
				{
					capexData.Section367EGroupValue[company.CompanyName] = 0;
					capexData.FCSection367EGroupValue[company.CompanyName] = 0;

					capexData.Section367FGroupValue[company.CompanyName] = 0;
					capexData.FCSection367FGroupValue[company.CompanyName] = 0;

					capexData.CapexUtilised[company.CompanyName] = 0;
					capexData.FCCapexUtilised[company.CompanyName] = 0;

					capexData.ClosingCapex[company.CompanyName] = 0;
					capexData.FCClosingCapex[company.CompanyName] = 0;
				}

				// Every category gets zeroed entries in all per-category dictionaries, whether or
				// not it has mining income. This also gives it a sheet column, because columns
				// follow miningIncomeBeforeCapexPerTB. Within this loop the scalar totals are
				// zeroed again on each iteration. Two categories of one company with the same
				// description share a key and overwrite each other here and in every pass.
				foreach (var cic in data.IncomeCategories)
				{
					var icName = __GetICName(company, cic);

					internalData.miningIncomeBeforeCapexPerTB[icName] = 0;
					internalData.fcMiningIncomeBeforeCapexPerTB[icName] = 0;

					internalData.positiveMiningIncomeBeforeCapexPerTB[icName] = 0;
					internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] = 0;

					internalData.totalMiningLosses = 0;
					internalData.fcTotalMiningLosses = 0;

					internalData.totalTaxableMiningIncome = 0;
					internalData.fcTotalTaxableMiningIncome = 0;

					internalData.netMiningIncomeOfMinesPerTB[icName] = 0;
					internalData.fcNetMiningIncomeOfMinesPerTB[icName] = 0;

					internalData.availableCapexPerTB[icName] = 0;
					internalData.fcAvailableCapexPerTB[icName] = 0;

					internalData.capexClaimedPerTB[icName] = 0;
					internalData.fcCapexClaimedPerTB[icName] = 0;

					internalData.firstRemainingCapexPerTB[icName] = 0;
					internalData.fcFirstRemainingCapexPerTB[icName] = 0;

					internalData.firstRemainingMiningIncomePerTB[icName] = 0;
					internalData.fcFirstRemainingMiningIncomePerTB[icName] = 0;

					internalData.additionalCapexClaimablePerTB[icName] = 0;
					internalData.fcAdditionalCapexClaimablePerTB[icName] = 0;

					internalData.allocationOfAdditionalCapexUtilisedByOtherTB[icName] = 0;
					internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB[icName] = 0;

					internalData.secondRemainingCapexPerTB[icName] = 0;
					internalData.fcSecondRemainingCapexPerTB[icName] = 0;

					internalData.totalSecondRemainingCapex = 0;
					internalData.fcTotalSecondRemainingCapex = 0;

					internalData.secondRemainingMiningIncomePerTB[icName] = 0;
					internalData.fcSecondRemainingMiningIncomePerTB[icName] = 0;

					internalData.totalSecondRemainingMiningIncome = 0;
					internalData.fcTotalSecondRemainingMiningIncome = 0;

					internalData.remainingCapexPerTaxYear = 0;
					internalData.fcRemainingCapexPerTaxYear = 0;

					internalData.remainingMiningIncomePerTaxYear = 0;
					internalData.fcRemainingMiningIncomePerTaxYear = 0;

					internalData.deductibleCapex = 0;
					internalData.fcDeductibleCapex = 0;

					internalData.deductionOfCapexPerTB[icName] = 0;
					internalData.fcDeductionOfCapexPerTB[icName] = 0;

					internalData.allocationOfCapexPerTB[icName] = 0;
					internalData.fcAllocationOfCapexPerTB[icName] = 0;

					internalData.capexReminingPerTB[icName] = 0;
					internalData.fcCapexReminingPerTB[icName] = 0;

					internalData.finalCapexClaimablePerTB[icName] = 0;
					internalData.fcFinalCapexClaimablePerTB[icName] = 0;

					// Output entries start at zero. Categories left out of the mining passes
					// therefore return zero group, item, utilised and closing values.
					capexData.Section367EGroupValue[icName] = 0;
					capexData.FCSection367EGroupValue[icName] = 0;

					capexData.Section367EItemValue[icName] = 0;
					capexData.FCSection367EItemValue[icName] = 0;

					internalData.total367E = 0;
					internalData.fcTotal367E = 0;

					// The 7F per-category dictionaries are reset alongside the 7E ones. The two
					// methods start from separate figures and share only the first-pass inputs.
					internalData.miningIncomePerMineAllocatedPerTB7F[icName] = 0;
					internalData.fcMiningIncomePerMineAllocatedPerTB7F[icName] = 0;

					internalData.availableCapexPerTB7F[icName] = 0;
					internalData.fcAvailableCapexPerTB7F[icName] = 0;

					internalData.capexClaimedPerTB7F[icName] = 0;
					internalData.fcCapexClaimedPerTB7F[icName] = 0;

					internalData.firstCapexClaimableAllocatedPerTB7F[icName] = 0;
					internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName] = 0;

					internalData.miningIncomeRemainingPerTBAfterFirstAllocation7F[icName] = 0;
					internalData.fcMiningIncomeRemainingPerTBAfterFirstAllocation7F[icName] = 0;

					internalData.secondCapexClaimableAllocatedPerTB7F[icName] = 0;
					internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] = 0;

					internalData.allocationOfAdditionalCapexUtilisedByOtherTB7F[icName] = 0;
					internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB7F[icName] = 0;

					internalData.totalMiningIncomeRemainingPerMine7F = 0;
					internalData.fcTotalMiningIncomeRemainingPerMine7F = 0;

					internalData.miningIncomeAllocatedPerTB7F[icName] = 0;
					internalData.fcMiningIncomeAllocatedPerTB7F[icName] = 0;

					internalData.totalQuarterMiningIncomeRemaining7F = 0;
					internalData.fcTotalQuarterMiningIncomeRemaining7F = 0;

					internalData.totalCapexRemainingPerMineNewMines7F = 0;
					internalData.fcTotalCapexRemainingPerMineNewMines7F = 0;

					internalData.capexRemainingPerTB7F[icName] = 0;
					internalData.fcCapexRemainingPerTB7F[icName] = 0;

					internalData.additionalCapexClaimableNewMines7F = 0;
					internalData.fcAdditionalCapexClaimableNewMines7F = 0;

					internalData.additionalCapexClaimablePerTBNewMines7F[icName] = 0;
					internalData.fcAdditionalCapexClaimablePerTBNewMines7F[icName] = 0;

					internalData.totalAdditionalCapexClaimablePerTBNewMines7F = 0;
					internalData.fcTotalAdditionalCapexClaimablePerTBNewMines7F = 0;

					internalData.allocationAdditionalCapexDeductionPerTB7F[icName] = 0;
					internalData.fcAllocationAdditionalCapexDeductionPerTB7F[icName] = 0;

					internalData.finalRemainingCapexPerTB7F[icName] = 0;
					internalData.fcFinalRemainingCapexPerTB7F[icName] = 0;

					internalData.finalCapexClaimablePerMinePerTB7F[icName] = 0;
					internalData.fcFinalCapexClaimablePerMinePerTB7F[icName] = 0;

					capexData.Section367FGroupValue[icName] = 0;
					capexData.FCSection367FGroupValue[icName] = 0;

					capexData.Section367FItemValue[icName] = 0;
					capexData.FCSection367FItemValue[icName] = 0;

					internalData.total367F = 0;
					internalData.fcTotal367F = 0;

					capexData.CapexUtilised[icName] = 0;
					capexData.FCCapexUtilised[icName] = 0;

					capexData.ClosingCapex[icName] = 0;
					capexData.FCClosingCapex[icName] = 0;

					// This is the same test that every later pass repeats. Categories that fail it
					// keep the zeros just set.
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						if (cic.IsNewMine)
							tempNewMineOnTaxYear = true;

						// Mine-level entries are created once, on the first category seen for a
						// mine. Later categories of that mine add to them with +=, so zeroing them
						// again would drop the sums of the earlier categories.
						if (!internalData.miningIncomeBeforeCapexPerMine.ContainsKey(cic.MineNumber))
						{
							// All mine-level dictionaries are created together here, for both
							// methods and both figure sets. Later passes write them with += or
							// read them by indexer.
							internalData.miningIncomeBeforeCapexPerMine[cic.MineNumber] = 0;
							internalData.fcMiningIncomeBeforeCapexPerMine[cic.MineNumber] = 0;

							internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] = 0;
							internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] = 0;

							internalData.minesWithMiningLosses[cic.MineNumber] = 0;
							internalData.fcMinesWithMiningLosses[cic.MineNumber] = 0;

							internalData.minesWithTaxableIncome[cic.MineNumber] = 0;
							internalData.fcMinesWithTaxableIncome[cic.MineNumber] = 0;

							internalData.netMiningIncomeOfMines[cic.MineNumber] = 0;
							internalData.fcNetMiningIncomeOfMines[cic.MineNumber] = 0;

							internalData.capexClaimedPerMine[cic.MineNumber] = 0;
							internalData.fcCapexClaimedPerMine[cic.MineNumber] = 0;

							internalData.firstRemainingCapexPerMine[cic.MineNumber] = 0;
							internalData.fcFirstRemainingCapexPerMine[cic.MineNumber] = 0;

							internalData.firstRemainingMiningIncomePerMine[cic.MineNumber] = 0;
							internalData.fcFirstRemainingMiningIncomePerMine[cic.MineNumber] = 0;

							internalData.capexClaimablePerMine[cic.MineNumber] = 0;
							internalData.fcCapexClaimablePerMine[cic.MineNumber] = 0;

							internalData.miningIncomePerMine7F[cic.MineNumber] = 0;
							internalData.fcMiningIncomePerMine7F[cic.MineNumber] = 0;

							internalData.availableCapexPerMine7F[cic.MineNumber] = 0;
							internalData.fcAvailableCapexPerMine7F[cic.MineNumber] = 0;

							internalData.capexClaimablePerMine7F[cic.MineNumber] = 0;
							internalData.fcCapexClaimablePerMine7F[cic.MineNumber] = 0;

							internalData.capexClaimedPerMine7F[cic.MineNumber] = 0;
							internalData.fcCapexClaimedPerMine7F[cic.MineNumber] = 0;

							internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber] = 0;
							internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber] = 0;

							internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] = 0;
							internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] = 0;

							internalData.perMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] = 0;
							internalData.fcPerMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] = 0;

							internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] = 0;
							internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] = 0;

							internalData.perMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] = 0;
							internalData.fcPerMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] = 0;

							internalData.perMineMiningLossRecognised7F[cic.MineNumber] = 0;
							internalData.fcPerMineMiningLossRecognised7F[cic.MineNumber] = 0;

							internalData.quarterMiningIncomeRemainingPerMine7F[cic.MineNumber] = 0;
							internalData.fcQuarterMiningIncomeRemainingPerMine7F[cic.MineNumber] = 0;

							internalData.capexRemainingPerMine7F[cic.MineNumber] = 0;
							internalData.fcCapexRemainingPerMine7F[cic.MineNumber] = 0;

							internalData.capexRemainingPerMineNewMines7F[cic.MineNumber] = 0;
							internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber] = 0;

							internalData.additionalCapexClaimablePerMineNewMines7F[cic.MineNumber] = 0;
							internalData.fcAdditionalCapexClaimablePerMineNewMines7F[cic.MineNumber] = 0;

							internalData.allocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] = 0;
							internalData.fcAllocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] = 0;
						}

						// Raw income is looked up by CompanyIncomeCategoryID and summed into its
						// mine, losses included. Example: categories of mine 3 with 100 and -40
						// give a mine income of 60.
						internalData.miningIncomeBeforeCapexPerTB[icName] = data.MiningIncome[cic.CompanyIncomeCategoryID];
						internalData.fcMiningIncomeBeforeCapexPerTB[icName] = data.FCMiningIncome[cic.CompanyIncomeCategoryID];

						internalData.miningIncomeBeforeCapexPerMine[cic.MineNumber] += internalData.miningIncomeBeforeCapexPerTB[icName];
						internalData.fcMiningIncomeBeforeCapexPerMine[cic.MineNumber] += internalData.fcMiningIncomeBeforeCapexPerTB[icName];

						// Zero or negative category income is clamped to zero. The clamped figures
						// are the weights later passes use to split mine-level amounts among
						// categories.
						internalData.positiveMiningIncomeBeforeCapexPerTB[icName] = internalData.miningIncomeBeforeCapexPerTB[icName];

						if (internalData.positiveMiningIncomeBeforeCapexPerTB[icName] <= 0)
							internalData.positiveMiningIncomeBeforeCapexPerTB[icName] = 0;

						internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] = internalData.fcMiningIncomeBeforeCapexPerTB[icName];

						if (internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] <= 0)
							internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] = 0;

						// The positive total of a mine sums only the clamped figures. With
						// categories 100 and -40 it is 100 while the mine income is 60. It is the
						// divisor when net income and 7F income are split to categories.
						internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] += internalData.positiveMiningIncomeBeforeCapexPerTB[icName];
						internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] += internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName];
					}

				}
			}

			// Category columns start at 2 in the enumeration order of
			// miningIncomeBeforeCapexPerTB, followed by a spacer column and then one column per
			// mine, keyed by its number as text. Example: three categories and mines 1 and 4 give
			// columns 2 to 4, the spacer at 5, mine 1 at 6 and mine 4 at 7.
			var colIndex = 2;

			foreach (var item in internalData.miningIncomeBeforeCapexPerTB)
				wrk.columnList[item.Key] = colIndex++;

			wrk.columnList["Spacer"] = colIndex++;

			foreach (var item in internalData.miningIncomeBeforeCapexPerMine)
				wrk.columnList[item.Key.ToString()] = colIndex++;

			// Rows 0 and 1 hold the title and the version. Column headers go on row 2 and data
			// rows start on row 3.
			wrk.sheet.Cells[0, 0].Value = "Capex Breakdown";
			wrk.sheet.Cells[0, 0].Font.Bold = true;
			wrk.sheet.Cells[0, 0].Font.Size = 14;

			wrk.sheet.Cells[1, 0].Value = string.Format("Capex calculation version [{0}]", version.GetValueOrDefault(1));

			wrk.lineIndex = 2;

			// The spacer column gets no header, which leaves an empty column between the category
			// block and the mine block. Category headers show the full key, newline included.
			foreach (var cellItem in wrk.columnList)
			{
				if (cellItem.Key != "Spacer")
				{
					wrk.sheet.Cells[wrk.lineIndex, cellItem.Value].Value = cellItem.Key;
					wrk.sheet.Cells[wrk.lineIndex, cellItem.Value].Font.Bold = true;
				}
			}

			// Each __CapexAdd call writes one row and moves down one row. The extra increments
			// between pairs of calls leave a blank row between groups.
			wrk.lineIndex += 1;

			// Each figure is written as a pair: the plain row and the FC row, computed by the same
			// formula from FC inputs. Apart from the shared new-mine flag, FC figures come only
			// from FC inputs. The two sets can therefore differ, for instance in which method
			// supplies capex utilised.
			__CapexAdd("Mining income before capex per TB", internalData.miningIncomeBeforeCapexPerTB, false, ref wrk);
			__CapexAdd("FC mining income before capex per TB", internalData.fcMiningIncomeBeforeCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income before capex per mine", internalData.miningIncomeBeforeCapexPerMine, false, ref wrk);
			__CapexAdd("FC mining income before capex per mine", internalData.fcMiningIncomeBeforeCapexPerMine, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Positive mining income before capex per TB", internalData.positiveMiningIncomeBeforeCapexPerTB, false, ref wrk);
			__CapexAdd("FC positive mining income before capex per TB", internalData.fcPositiveMiningIncomeBeforeCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Positive mining income before capex per mine 7F", internalData.positiveMiningIncomeBeforeCapexPerMine7F, false, ref wrk);
			__CapexAdd("FC positive mining income before capex per mine 7F", internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F, false, ref wrk);

			// This pass needs every category's income already summed into its mine, so it runs as
			// a separate loop. Each mine's income splits into a loss part (zero or negative) and a
			// taxable part (zero or positive), and one of the two is always zero. A mine with
			// several categories is written once per category with the same value.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						internalData.minesWithMiningLosses[cic.MineNumber] = Math.Min(internalData.miningIncomeBeforeCapexPerMine[cic.MineNumber], 0);
						internalData.fcMinesWithMiningLosses[cic.MineNumber] = Math.Min(internalData.fcMiningIncomeBeforeCapexPerMine[cic.MineNumber], 0);

						internalData.minesWithTaxableIncome[cic.MineNumber] = Math.Max(internalData.miningIncomeBeforeCapexPerMine[cic.MineNumber], 0);
						internalData.fcMinesWithTaxableIncome[cic.MineNumber] = Math.Max(internalData.fcMiningIncomeBeforeCapexPerMine[cic.MineNumber], 0);
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Mines with mining losses", internalData.minesWithMiningLosses, false, ref wrk);
			__CapexAdd("FC mines with mining losses", internalData.fcMinesWithMiningLosses, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mines with taxable income", internalData.minesWithTaxableIncome, false, ref wrk);
			__CapexAdd("FC mines with taxable income", internalData.fcMinesWithTaxableIncome, false, ref wrk);

			// totalMiningLosses is zero or negative and totalTaxableMiningIncome is zero or
			// positive. Both are summed over mines, not over categories.
			internalData.totalMiningLosses = internalData.minesWithMiningLosses.Sum(v => v.Value);
			internalData.fcTotalMiningLosses = internalData.fcMinesWithMiningLosses.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total mining losses", internalData.totalMiningLosses, false, ref wrk);
			__CapexAdd("FC total mining losses", internalData.fcTotalMiningLosses, false, ref wrk);

			internalData.totalTaxableMiningIncome = internalData.minesWithTaxableIncome.Sum(v => v.Value);
			internalData.fcTotalTaxableMiningIncome = internalData.fcMinesWithTaxableIncome.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total taxable mining income", internalData.totalTaxableMiningIncome, false, ref wrk);
			__CapexAdd("FC total taxable mining income", internalData.fcTotalTaxableMiningIncome, false, ref wrk);

			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						// Net income spreads the total loss over the profitable mines in
						// proportion to their taxable income. Example: mines A 300, B 100 and C
						// -200 give losses -200 and taxable income 400. A nets 300 - 200*300/400 =
						// 150, B nets 50 and C stays at 0. With no taxable income the division is
						// skipped and every mine nets zero.
						internalData.netMiningIncomeOfMines[cic.MineNumber] = internalData.minesWithTaxableIncome[cic.MineNumber];

						if (internalData.totalTaxableMiningIncome != 0)
							internalData.netMiningIncomeOfMines[cic.MineNumber] += (internalData.totalMiningLosses * internalData.minesWithTaxableIncome[cic.MineNumber]) / internalData.totalTaxableMiningIncome;

						internalData.fcNetMiningIncomeOfMines[cic.MineNumber] = internalData.fcMinesWithTaxableIncome[cic.MineNumber];

						if (internalData.fcTotalTaxableMiningIncome != 0)
							internalData.fcNetMiningIncomeOfMines[cic.MineNumber] += (internalData.fcTotalMiningLosses * internalData.fcMinesWithTaxableIncome[cic.MineNumber]) / internalData.fcTotalTaxableMiningIncome;


						// A mine's net income goes to its categories by their share of the mine's
						// positive income. Example: A nets 150 and has categories with positive
						// income 200 and 100, so they get 100 and 50; a loss-making category gets
						// 0. When either guard fails, the entry keeps its zero from the reset.
						if ((internalData.netMiningIncomeOfMines[cic.MineNumber] > 0) && (internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] > 0))
							internalData.netMiningIncomeOfMinesPerTB[icName] = internalData.netMiningIncomeOfMines[cic.MineNumber] * internalData.positiveMiningIncomeBeforeCapexPerTB[icName] / internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber];

						if ((internalData.fcNetMiningIncomeOfMines[cic.MineNumber] > 0) && (internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] > 0))
							internalData.fcNetMiningIncomeOfMinesPerTB[icName] = internalData.fcNetMiningIncomeOfMines[cic.MineNumber] * internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] / internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber];

						// Available capex per category comes from the input by
						// CompanyIncomeCategoryID. It is also summed per mine for the 7F method.
						internalData.availableCapexPerTB[icName] = data.AvailableCapex[cic.CompanyIncomeCategoryID];
						internalData.fcAvailableCapexPerTB[icName] = data.FCAvailableCapex[cic.CompanyIncomeCategoryID];

						internalData.availableCapexPerMine7F[cic.MineNumber] += internalData.availableCapexPerTB[icName];
						internalData.fcAvailableCapexPerMine7F[cic.MineNumber] += internalData.fcAvailableCapexPerTB[icName];

						// First 7E claim: a category deducts its own capex up to its share of net
						// income. Example for one mine netting 200: X has share 100 and capex 250,
						// so it claims 100 and leaves capex 150 and income 0. Y has share 100 and
						// capex 60, so it claims 60 and leaves capex 0 and income 40.
						if (internalData.netMiningIncomeOfMinesPerTB[icName] >= 0)
							internalData.capexClaimedPerTB[icName] = Math.Min(internalData.netMiningIncomeOfMinesPerTB[icName], internalData.availableCapexPerTB[icName]);

						if (internalData.fcNetMiningIncomeOfMinesPerTB[icName] >= 0)
							internalData.fcCapexClaimedPerTB[icName] = Math.Min(internalData.fcNetMiningIncomeOfMinesPerTB[icName], internalData.fcAvailableCapexPerTB[icName]);

						internalData.capexClaimedPerMine[cic.MineNumber] += internalData.capexClaimedPerTB[icName];
						internalData.fcCapexClaimedPerMine[cic.MineNumber] += internalData.fcCapexClaimedPerTB[icName];

						// The first leftovers are capex not yet used, summed per mine as well, and
						// net income not yet covered. The next pass weights by them.
						internalData.firstRemainingCapexPerTB[icName] = internalData.availableCapexPerTB[icName] - internalData.capexClaimedPerTB[icName];
						internalData.fcFirstRemainingCapexPerTB[icName] = internalData.fcAvailableCapexPerTB[icName] - internalData.fcCapexClaimedPerTB[icName];

						internalData.firstRemainingCapexPerMine[cic.MineNumber] += internalData.firstRemainingCapexPerTB[icName];
						internalData.fcFirstRemainingCapexPerMine[cic.MineNumber] += internalData.fcFirstRemainingCapexPerTB[icName];

						internalData.firstRemainingMiningIncomePerTB[icName] = internalData.netMiningIncomeOfMinesPerTB[icName] - internalData.capexClaimedPerTB[icName];
						internalData.fcFirstRemainingMiningIncomePerTB[icName] = internalData.fcNetMiningIncomeOfMinesPerTB[icName] - internalData.fcCapexClaimedPerTB[icName];

					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Net mining income of mines", internalData.netMiningIncomeOfMines, false, ref wrk);
			__CapexAdd("FC net mining income of mines", internalData.fcNetMiningIncomeOfMines, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Net mining income of minex per TB", internalData.netMiningIncomeOfMinesPerTB, false, ref wrk);
			__CapexAdd("FC net mining income of minex per TB", internalData.fcNetMiningIncomeOfMinesPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Available capex per TB", internalData.availableCapexPerTB, false, ref wrk);
			__CapexAdd("FC available capex per TB", internalData.fcAvailableCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Available capex per mine 7F", internalData.availableCapexPerMine7F, false, ref wrk);
			__CapexAdd("FC available capex per mine 7F", internalData.fcAvailableCapexPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex claimed per TB", internalData.capexClaimedPerTB, false, ref wrk);
			__CapexAdd("FC capex claimed per TB", internalData.fcCapexClaimedPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex claimed per mine", internalData.capexClaimedPerMine, false, ref wrk);
			__CapexAdd("FC capex claimed per mine", internalData.fcCapexClaimedPerMine, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("First remaining capex per TB", internalData.firstRemainingCapexPerTB, false, ref wrk);
			__CapexAdd("FC first remaining capex per TB", internalData.fcFirstRemainingCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("First remaining capex per mine", internalData.firstRemainingCapexPerMine, false, ref wrk);
			__CapexAdd("FC first remaining capex per mine", internalData.fcFirstRemainingCapexPerMine, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("First remaining mining income per TB", internalData.firstRemainingMiningIncomePerTB, false, ref wrk);
			__CapexAdd("FC first remaining mining income per TB", internalData.fcFirstRemainingMiningIncomePerTB, false, ref wrk);

			// Second 7E claim, inside each mine: leftover capex of some categories is set against
			// leftover income of others. It reads the per-mine claim and leftover sums, which are
			// only complete after the previous loop.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						// Continuing the example, the mine nets 200 and has claimed 160, which
						// leaves income 40. Its leftover capex is 150, so it can claim min(150,
						// 40) = 40 more.
						internalData.firstRemainingMiningIncomePerMine[cic.MineNumber] = internalData.netMiningIncomeOfMines[cic.MineNumber] - internalData.capexClaimedPerMine[cic.MineNumber];
						internalData.fcFirstRemainingMiningIncomePerMine[cic.MineNumber] = internalData.fcNetMiningIncomeOfMines[cic.MineNumber] - internalData.fcCapexClaimedPerMine[cic.MineNumber];
						internalData.capexClaimablePerMine[cic.MineNumber] = Math.Min(internalData.firstRemainingCapexPerMine[cic.MineNumber], internalData.firstRemainingMiningIncomePerMine[cic.MineNumber]);
						internalData.fcCapexClaimablePerMine[cic.MineNumber] = Math.Min(internalData.fcFirstRemainingCapexPerMine[cic.MineNumber], internalData.fcFirstRemainingMiningIncomePerMine[cic.MineNumber]);

						// The extra claim goes to categories by their share of the mine's leftover
						// capex. X holds all 150 and gets 40; Y gets 0. If the mine can claim
						// nothing more or has no leftover capex, the entries stay zero.
						if ((internalData.capexClaimablePerMine[cic.MineNumber] > 0) && (internalData.firstRemainingCapexPerMine[cic.MineNumber] != 0))
							internalData.additionalCapexClaimablePerTB[icName] = internalData.capexClaimablePerMine[cic.MineNumber] * internalData.firstRemainingCapexPerTB[icName] / internalData.firstRemainingCapexPerMine[cic.MineNumber];

						if ((internalData.fcCapexClaimablePerMine[cic.MineNumber] > 0) && (internalData.fcFirstRemainingCapexPerMine[cic.MineNumber] != 0))
							internalData.fcAdditionalCapexClaimablePerTB[icName] = internalData.fcCapexClaimablePerMine[cic.MineNumber] * internalData.fcFirstRemainingCapexPerTB[icName] / internalData.fcFirstRemainingCapexPerMine[cic.MineNumber];

						// The same amount is charged, as a negative, against categories by their
						// share of leftover income. Y holds all 40 and gets -40; X gets 0. Mines
						// whose leftover income is zero or negative are skipped.
						if (internalData.firstRemainingMiningIncomePerMine[cic.MineNumber] > 0)
							internalData.allocationOfAdditionalCapexUtilisedByOtherTB[icName] = (-1) * internalData.capexClaimablePerMine[cic.MineNumber] * internalData.firstRemainingMiningIncomePerTB[icName] / internalData.firstRemainingMiningIncomePerMine[cic.MineNumber];

						if (internalData.fcFirstRemainingMiningIncomePerMine[cic.MineNumber] > 0)
							internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB[icName] = (-1) * internalData.fcCapexClaimablePerMine[cic.MineNumber] * internalData.fcFirstRemainingMiningIncomePerTB[icName] / internalData.fcFirstRemainingMiningIncomePerMine[cic.MineNumber];

						// Second leftovers: X keeps capex 150 - 40 = 110 and income 0, and Y keeps
						// capex 0 and income 40 - 40 = 0. Across the mine, capex taken and income
						// charged cancel.
						internalData.secondRemainingCapexPerTB[icName] = internalData.firstRemainingCapexPerTB[icName] - internalData.additionalCapexClaimablePerTB[icName];
						internalData.fcSecondRemainingCapexPerTB[icName] = internalData.fcFirstRemainingCapexPerTB[icName] - internalData.fcAdditionalCapexClaimablePerTB[icName];

						internalData.secondRemainingMiningIncomePerTB[icName] = internalData.firstRemainingMiningIncomePerTB[icName] + internalData.allocationOfAdditionalCapexUtilisedByOtherTB[icName];
						internalData.fcSecondRemainingMiningIncomePerTB[icName] = internalData.fcFirstRemainingMiningIncomePerTB[icName] + internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB[icName];
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("First remaining mining income per mine", internalData.firstRemainingMiningIncomePerMine, false, ref wrk);
			__CapexAdd("FC first remaining mining income per mine", internalData.fcFirstRemainingMiningIncomePerMine, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Second capex claimable per mine", internalData.capexClaimablePerMine, false, ref wrk);
			__CapexAdd("FC second capex claimable per mine", internalData.fcCapexClaimablePerMine, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Additional capex claimable per TB", internalData.additionalCapexClaimablePerTB, false, ref wrk);
			__CapexAdd("FC additional capex claimable per TB", internalData.fcAdditionalCapexClaimablePerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Allocation of capex utilised by other TB", internalData.allocationOfAdditionalCapexUtilisedByOtherTB, false, ref wrk);
			__CapexAdd("FC allocation of capex utilised by other TB", internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Second remaining capex per TB", internalData.secondRemainingCapexPerTB, false, ref wrk);
			__CapexAdd("FC second remaining capex per TB", internalData.fcSecondRemainingCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Second remaining mining income per TB", internalData.secondRemainingMiningIncomePerTB, false, ref wrk);
			__CapexAdd("FC second remaining mining income per TB", internalData.fcSecondRemainingMiningIncomePerTB, false, ref wrk);

			// Third 7E claim: the second leftovers of every category of every company are pooled
			// for the tax year, without regard to mine.
			internalData.totalSecondRemainingCapex = internalData.secondRemainingCapexPerTB.Sum(v => v.Value);
			internalData.fcTotalSecondRemainingCapex = internalData.fcSecondRemainingCapexPerTB.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total second remaining capex", internalData.totalSecondRemainingCapex, false, ref wrk);
			__CapexAdd("FC total second remaining capex", internalData.fcTotalSecondRemainingCapex, false, ref wrk);

			internalData.totalSecondRemainingMiningIncome = internalData.secondRemainingMiningIncomePerTB.Sum(v => v.Value);
			internalData.fcTotalSecondRemainingMiningIncome = internalData.fcSecondRemainingMiningIncomePerTB.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total second remaining mining income", internalData.totalSecondRemainingMiningIncome, false, ref wrk);
			__CapexAdd("FC total second remaining mining income", internalData.fcTotalSecondRemainingMiningIncome, false, ref wrk);

			// The pooled totals are copied under tax-year names, and the copies are what the
			// allocation pass divides by.
			internalData.remainingCapexPerTaxYear = internalData.totalSecondRemainingCapex;
			internalData.fcRemainingCapexPerTaxYear = internalData.fcTotalSecondRemainingCapex;

			internalData.remainingMiningIncomePerTaxYear = internalData.totalSecondRemainingMiningIncome;
			internalData.fcRemainingMiningIncomePerTaxYear = internalData.fcTotalSecondRemainingMiningIncome;

			wrk.lineIndex += 1;

			__CapexAdd("Remaining capex per tax year", internalData.remainingCapexPerTaxYear, false, ref wrk);
			__CapexAdd("FC Remaining capex per tax year", internalData.fcRemainingCapexPerTaxYear, false, ref wrk);

			__CapexAdd("Remaining mining income per tax year", internalData.remainingMiningIncomePerTaxYear, false, ref wrk);
			__CapexAdd("FC Remaining mining income per tax year", internalData.fcRemainingMiningIncomePerTaxYear, false, ref wrk);

			// The deductible capex is the smaller pool, so it never exceeds either pool. Example:
			// X's 110 of pooled capex against 30 of pooled income left by other mines gives 30.
			internalData.deductibleCapex = Math.Min(internalData.remainingCapexPerTaxYear, internalData.remainingMiningIncomePerTaxYear);
			internalData.fcDeductibleCapex = Math.Min(internalData.fcRemainingCapexPerTaxYear, internalData.fcRemainingMiningIncomePerTaxYear);

			wrk.lineIndex += 1;

			__CapexAdd("Deductible capex", internalData.deductibleCapex, false, ref wrk);
			__CapexAdd("FC deductible capex", internalData.fcDeductibleCapex, false, ref wrk);

			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						// Deductible capex is charged against each category's share of pooled
						// income and taken from each category's share of pooled capex, the latter
						// as a negative. Continuing: X holds all 110 of pooled capex, so its
						// allocation is -30. A category holding all 30 of income gets a deduction
						// of 30. A zero pool skips the division and leaves zeros.
						if (internalData.remainingMiningIncomePerTaxYear != 0)
							internalData.deductionOfCapexPerTB[icName] = (internalData.secondRemainingMiningIncomePerTB[icName] / internalData.remainingMiningIncomePerTaxYear) * internalData.deductibleCapex;

						if (internalData.fcRemainingMiningIncomePerTaxYear != 0)
							internalData.fcDeductionOfCapexPerTB[icName] = (internalData.fcSecondRemainingMiningIncomePerTB[icName] / internalData.fcRemainingMiningIncomePerTaxYear) * internalData.fcDeductibleCapex;

						if (internalData.remainingCapexPerTaxYear != 0)
							internalData.allocationOfCapexPerTB[icName] = (-1) * (internalData.secondRemainingCapexPerTB[icName] / internalData.remainingCapexPerTaxYear) * internalData.deductibleCapex;

						if (internalData.fcRemainingCapexPerTaxYear != 0)
							internalData.fcAllocationOfCapexPerTB[icName] = (-1) * (internalData.fcSecondRemainingCapexPerTB[icName] / internalData.fcRemainingCapexPerTaxYear) * internalData.fcDeductibleCapex;

						// X's capex remaining is 110 - 30 = 80.
						internalData.capexReminingPerTB[icName] = internalData.secondRemainingCapexPerTB[icName] + internalData.allocationOfCapexPerTB[icName];
						internalData.fcCapexReminingPerTB[icName] = internalData.fcSecondRemainingCapexPerTB[icName] + internalData.fcAllocationOfCapexPerTB[icName];

						// The final 7E claim is the negative sum of the three capex-side steps. X
						// gives -100 - 40 - 30 = -170, which against capex 250 leaves the 80
						// above.
						internalData.finalCapexClaimablePerTB[icName] = (-1) * internalData.capexClaimedPerTB[icName] - internalData.additionalCapexClaimablePerTB[icName] + internalData.allocationOfCapexPerTB[icName];
						internalData.fcFinalCapexClaimablePerTB[icName] = (-1) * internalData.fcCapexClaimedPerTB[icName] - internalData.fcAdditionalCapexClaimablePerTB[icName] + internalData.fcAllocationOfCapexPerTB[icName];

						// From version 180 the group value is that capex-side total. Before that,
						// it is the first claim less the income-side charges: -claimed + income
						// allocation - deduction. For X the newer form gives -170 and the older
						// form -100.
						capexData.Section367EGroupValue[icName] = version >= 180 ? internalData.finalCapexClaimablePerTB[icName] : (-1) * internalData.capexClaimedPerTB[icName] + internalData.allocationOfAdditionalCapexUtilisedByOtherTB[icName] - internalData.deductionOfCapexPerTB[icName];
						capexData.FCSection367EGroupValue[icName] = version >= 180 ? internalData.fcFinalCapexClaimablePerTB[icName] : (-1) * internalData.fcCapexClaimedPerTB[icName] + internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB[icName] - internalData.fcDeductionOfCapexPerTB[icName];

						// The totals of the group values decide, in the last pass, which method
						// supplies capex utilised.
						internalData.total367E += capexData.Section367EGroupValue[icName];
						internalData.fcTotal367E += capexData.FCSection367EGroupValue[icName];

						// The item value gathers the second and third steps, with the sign of the
						// capex allocation reversed. X gives 40 + 0 - 0 + 30 = 70.
						capexData.Section367EItemValue[icName] = internalData.additionalCapexClaimablePerTB[icName] + internalData.allocationOfAdditionalCapexUtilisedByOtherTB[icName] - internalData.deductionOfCapexPerTB[icName] - internalData.allocationOfCapexPerTB[icName];
						capexData.FCSection367EItemValue[icName] = internalData.fcAdditionalCapexClaimablePerTB[icName] + internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB[icName] - internalData.fcDeductionOfCapexPerTB[icName] - internalData.fcAllocationOfCapexPerTB[icName];
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Deduction of capex per TB", internalData.deductionOfCapexPerTB, false, ref wrk);
			__CapexAdd("FC deduction of capex per TB", internalData.fcDeductionOfCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Allocation of capex per TB", internalData.allocationOfCapexPerTB, false, ref wrk);
			__CapexAdd("FC allocation of capex per TB", internalData.fcAllocationOfCapexPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex remaining per TB", internalData.capexReminingPerTB, false, ref wrk);
			__CapexAdd("FC capex remaining per TB", internalData.fcCapexReminingPerTB, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Final capex claimable per TB", internalData.finalCapexClaimablePerTB, false, ref wrk);
			__CapexAdd("FC final capex claimable per TB", internalData.fcFinalCapexClaimablePerTB, false, ref wrk);

			wrk.lineIndex += 1;

			// These rows are the returned group values, written in bold. Bare company-name entries
			// count only in the total.
			__CapexAdd("Section 36 (7E) group value", capexData.Section367EGroupValue, true, ref wrk);
			__CapexAdd("FC section 36 (7E) group value", capexData.FCSection367EGroupValue, true, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Total 36 (7E)", internalData.total367E, true, ref wrk);
			__CapexAdd("FC total 36 (7E)", internalData.fcTotal367E, true, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Section 36 (7E) item value", capexData.Section367EItemValue, true, ref wrk);
			__CapexAdd("FC section 36 (7E) item value", capexData.FCSection367EItemValue, true, ref wrk);

			// The 7F method starts again from raw mine income, without the cross-mine loss offset
			// used by 7E. It reuses the available capex read for 7E.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						// Mine income is split over categories by their positive share, but only
						// for a profitable mine. A mine of 60 with categories 100 and -40 gives 60
						// and 0; a loss mine gives 0 to all.
						internalData.miningIncomePerMine7F[cic.MineNumber] = internalData.miningIncomeBeforeCapexPerMine[cic.MineNumber];
						internalData.fcMiningIncomePerMine7F[cic.MineNumber] = internalData.fcMiningIncomeBeforeCapexPerMine[cic.MineNumber];

						if ((internalData.miningIncomePerMine7F[cic.MineNumber] > 0) && (internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] != 0))
							internalData.miningIncomePerMineAllocatedPerTB7F[icName] = internalData.positiveMiningIncomeBeforeCapexPerTB[icName] * internalData.miningIncomePerMine7F[cic.MineNumber] / internalData.positiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber];

						if ((internalData.fcMiningIncomePerMine7F[cic.MineNumber] > 0) && (internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber] != 0))
							internalData.fcMiningIncomePerMineAllocatedPerTB7F[icName] = internalData.fcPositiveMiningIncomeBeforeCapexPerTB[icName] * internalData.fcMiningIncomePerMine7F[cic.MineNumber] / internalData.fcPositiveMiningIncomeBeforeCapexPerMine7F[cic.MineNumber];

						// A mine claims up to its own capex only when its income is not negative;
						// otherwise the claim keeps its zero. Leftover mine income is clamped at
						// zero, so a loss mine leaves 0 here and its loss returns later as
						// recognised loss.
						if (internalData.miningIncomePerMine7F[cic.MineNumber] >= 0)
							internalData.capexClaimablePerMine7F[cic.MineNumber] = Math.Min(internalData.miningIncomePerMine7F[cic.MineNumber], internalData.availableCapexPerMine7F[cic.MineNumber]);

						if (internalData.fcMiningIncomePerMine7F[cic.MineNumber] >= 0)
							internalData.fcCapexClaimablePerMine7F[cic.MineNumber] = Math.Min(internalData.fcMiningIncomePerMine7F[cic.MineNumber], internalData.fcAvailableCapexPerMine7F[cic.MineNumber]);

						internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] = internalData.miningIncomePerMine7F[cic.MineNumber] - internalData.capexClaimablePerMine7F[cic.MineNumber];

						if (internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] <= 0)
							internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] = 0;

						internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] = internalData.fcMiningIncomePerMine7F[cic.MineNumber] - internalData.fcCapexClaimablePerMine7F[cic.MineNumber];

						if (internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] <= 0)
							internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] = 0;

						internalData.availableCapexPerTB7F[icName] = internalData.availableCapexPerTB[icName];
						internalData.fcAvailableCapexPerTB7F[icName] = internalData.fcAvailableCapexPerTB[icName];

						// The first 7F claim per category is its allocated income up to its own
						// capex, and firstCapexClaimableAllocatedPerTB7F holds the capex left
						// unused. Example: allocated 60 and capex 100 claims 60 and leaves 40.
						internalData.capexClaimedPerTB7F[icName] = Math.Min(internalData.miningIncomePerMineAllocatedPerTB7F[icName], internalData.availableCapexPerTB7F[icName]);
						internalData.fcCapexClaimedPerTB7F[icName] = Math.Min(internalData.fcMiningIncomePerMineAllocatedPerTB7F[icName], internalData.fcAvailableCapexPerTB7F[icName]);

						internalData.capexClaimedPerMine7F[cic.MineNumber] += internalData.capexClaimedPerTB7F[icName];
						internalData.fcCapexClaimedPerMine7F[cic.MineNumber] += internalData.fcCapexClaimedPerTB7F[icName];

						internalData.firstCapexClaimableAllocatedPerTB7F[icName] = internalData.availableCapexPerTB7F[icName] - internalData.capexClaimedPerTB7F[icName];
						internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName] = internalData.fcAvailableCapexPerTB7F[icName] - internalData.fcCapexClaimedPerTB7F[icName];
					}
				}
			}


			wrk.lineIndex += 1;

			__CapexAdd("Mining income per mine 7F", internalData.miningIncomePerMine7F, false, ref wrk);
			__CapexAdd("FC mining income per mine 7F", internalData.fcMiningIncomePerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income per mine allocated per TB 7F", internalData.miningIncomePerMineAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC mining income per mine allocated per TB 7F", internalData.fcMiningIncomePerMineAllocatedPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex claimable per mine 7F", internalData.capexClaimablePerMine7F, false, ref wrk);
			__CapexAdd("FC capex claimable per mine 7F", internalData.fcCapexClaimablePerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income remaining per mine 7F", internalData.miningIncomeRemainingPerMine7F, false, ref wrk);
			__CapexAdd("FC mining income remaining per mine 7F", internalData.fcMiningIncomeRemainingPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Available capex per TB 7F", internalData.availableCapexPerTB7F, false, ref wrk);
			__CapexAdd("FC available capex per TB 7F", internalData.fcAvailableCapexPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex claimed per TB 7F", internalData.capexClaimedPerTB7F, false, ref wrk);
			__CapexAdd("FC capex claimed per TB 7F", internalData.fcCapexClaimedPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex claimed per mine 7F", internalData.capexClaimedPerMine7F, false, ref wrk);
			__CapexAdd("FC capex claimed per mine 7F", internalData.fcCapexClaimedPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("First capex claimable allocated per TB 7F", internalData.firstCapexClaimableAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC first capex claimable allocated per TB 7F", internalData.fcFirstCapexClaimableAllocatedPerTB7F, false, ref wrk);

			// Total of the clamped leftover mine income. It is the divisor when the new-mine extra
			// is charged against mines.
			internalData.totalMiningIncomeRemainingPerMine7F = internalData.miningIncomeRemainingPerMine7F.Sum(v => v.Value);
			internalData.fcTotalMiningIncomeRemainingPerMine7F = internalData.fcMiningIncomeRemainingPerMine7F.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total mining income remaining per mine 7F", internalData.totalMiningIncomeRemainingPerMine7F, false, ref wrk);
			__CapexAdd("FC total mining income remaining per mine 7F", internalData.fcTotalMiningIncomeRemainingPerMine7F, false, ref wrk);

			// These sums need every category's first claim, so they run in a new loop. For a loss
			// mine, the income left after the first allocation keeps its zero.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber] += internalData.firstCapexClaimableAllocatedPerTB7F[icName];
						internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber] += internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName];

						if (internalData.miningIncomePerMine7F[cic.MineNumber] >= 0)
							internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] = internalData.miningIncomePerMine7F[cic.MineNumber] - internalData.capexClaimedPerMine7F[cic.MineNumber];

						if (internalData.fcMiningIncomePerMine7F[cic.MineNumber] >= 0)
							internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] = internalData.fcMiningIncomePerMine7F[cic.MineNumber] - internalData.fcCapexClaimedPerMine7F[cic.MineNumber];

						// Income left per category after its own claim is allocated income minus
						// claim. It is never negative, because the claim never exceeds the
						// allocated income.
						internalData.miningIncomeRemainingPerTBAfterFirstAllocation7F[icName] = internalData.miningIncomePerMineAllocatedPerTB7F[icName] - internalData.capexClaimedPerTB7F[icName];
						internalData.fcMiningIncomeRemainingPerTBAfterFirstAllocation7F[icName] = internalData.fcMiningIncomePerMineAllocatedPerTB7F[icName] - internalData.fcCapexClaimedPerTB7F[icName];
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Capex remaining after claimable per mine 7F", internalData.capexRemainingAfterClaimablePerMine7F, false, ref wrk);
			__CapexAdd("FC capex remaining after claimable per mine 7F", internalData.fcCapexRemainingAfterClaimablePerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income remaining per mine after first allocation 7F", internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F, false, ref wrk);
			__CapexAdd("FC mining income remaining per mine after first allocation 7F", internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income remaining per TB after first allocation 7F", internalData.miningIncomeRemainingPerTBAfterFirstAllocation7F, false, ref wrk);
			__CapexAdd("FC mining income remaining per TB after first allocation 7F", internalData.fcMiningIncomeRemainingPerTBAfterFirstAllocation7F, false, ref wrk);

			// Second 7F claim within a mine: if leftover income covers all leftover capex, each
			// category claims its full leftover; otherwise each gets income times its share of
			// capex. Example: leftover capex 150, all in X, with leftover income 40 gives X 40.
			// With income 200, X would get 150.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						if (internalData.firstCapexClaimableAllocatedPerTB7F[icName] != 0)
						{
							if (internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] >= internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber])
								internalData.secondCapexClaimableAllocatedPerTB7F[icName] = internalData.firstCapexClaimableAllocatedPerTB7F[icName];
							else if (internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber] != 0)
								internalData.secondCapexClaimableAllocatedPerTB7F[icName] = internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] * internalData.firstCapexClaimableAllocatedPerTB7F[icName] / internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber];
						}

						if (internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName] != 0)
						{
							if (internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] >= internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber])
								internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] = internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName];
							else if (internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber] != 0)
								internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] = internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] * internalData.fcFirstCapexClaimableAllocatedPerTB7F[icName] / internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber];
						}

						// The per-mine sum must be complete before the next pass charges it
						// against income, so that charge runs in its own loop.
						internalData.perMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] += internalData.secondCapexClaimableAllocatedPerTB7F[icName];
						internalData.fcPerMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] += internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName];
					}
				}
			}

			// No blank row is added before these two pairs, so they follow the previous group
			// directly.
			__CapexAdd("Second capex claimable allocated per TB 7F", internalData.secondCapexClaimableAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC second capex claimable allocated per TB 7F", internalData.fcSecondCapexClaimableAllocatedPerTB7F, false, ref wrk);

			__CapexAdd("Per mine second capex claimable allocated per TB 7F", internalData.perMineSecondCapexClaimableAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC per mine second capex claimable allocated per TB 7F", internalData.fcPerMineSecondCapexClaimableAllocatedPerTB7F, false, ref wrk);

			// Each mine's second claim is charged against its categories, as a negative, by their
			// share of income left after their own claims, mirroring the 7E charge.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						if (internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] > 0)
							internalData.allocationOfAdditionalCapexUtilisedByOtherTB7F[icName] = (-1) * internalData.perMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] * internalData.miningIncomeRemainingPerTBAfterFirstAllocation7F[icName] / internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber];

						if (internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] > 0)
							internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB7F[icName] = (-1) * internalData.fcPerMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber] * internalData.fcMiningIncomeRemainingPerTBAfterFirstAllocation7F[icName] / internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber];

						// The clamped leftover mine income is split the same way. When the guards
						// pass, the category figures add up to the mine figure, and they are the
						// weights for charging the new-mine extra.
						if ((internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] > 0) && (internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] != 0))
							internalData.miningIncomeAllocatedPerTB7F[icName] = internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] * internalData.miningIncomeRemainingPerTBAfterFirstAllocation7F[icName] / internalData.miningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber];

						if ((internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] > 0) && (internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber] != 0))
							internalData.fcMiningIncomeAllocatedPerTB7F[icName] = internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] * internalData.fcMiningIncomeRemainingPerTBAfterFirstAllocation7F[icName] / internalData.fcMiningIncomeRemainingPerMineAfterFirstAllocation7F[cic.MineNumber];

						internalData.perMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] += internalData.miningIncomeAllocatedPerTB7F[icName];
						internalData.fcPerMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] += internalData.fcMiningIncomeAllocatedPerTB7F[icName];

						// A loss mine's negative income is recorded as recognised loss. Then 25%
						// of leftover income plus loss is taken per mine. Example: income 400 with
						// capex 100 leaves 300 and gives 75; income -200 leaves 0 and gives -50.
						if (internalData.miningIncomePerMine7F[cic.MineNumber] < 0)
							internalData.perMineMiningLossRecognised7F[cic.MineNumber] = internalData.miningIncomePerMine7F[cic.MineNumber];

						if (internalData.fcMiningIncomePerMine7F[cic.MineNumber] < 0)
							internalData.fcPerMineMiningLossRecognised7F[cic.MineNumber] = internalData.fcMiningIncomePerMine7F[cic.MineNumber];

						internalData.quarterMiningIncomeRemainingPerMine7F[cic.MineNumber] = (internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] + internalData.perMineMiningLossRecognised7F[cic.MineNumber]) * 0.25m;
						internalData.fcQuarterMiningIncomeRemainingPerMine7F[cic.MineNumber] = (internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] + internalData.fcPerMineMiningLossRecognised7F[cic.MineNumber]) * 0.25m;

						// Capex left per mine after both 7F claims. Only new mines carry it into
						// the new-mine pool. The test is made per category, so if the categories
						// of a mine differ in IsNewMine, the last one in loop order decides.
						internalData.capexRemainingPerMine7F[cic.MineNumber] = internalData.capexRemainingAfterClaimablePerMine7F[cic.MineNumber] - internalData.perMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber];
						internalData.fcCapexRemainingPerMine7F[cic.MineNumber] = internalData.fcCapexRemainingAfterClaimablePerMine7F[cic.MineNumber] - internalData.fcPerMineSecondCapexClaimableAllocatedPerTB7F[cic.MineNumber];

						if (cic.IsNewMine)
						{
							internalData.capexRemainingPerMineNewMines7F[cic.MineNumber] = internalData.capexRemainingPerMine7F[cic.MineNumber];
							internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber] = internalData.fcCapexRemainingPerMine7F[cic.MineNumber];
						}
						else
						{
							internalData.capexRemainingPerMineNewMines7F[cic.MineNumber] = 0;
							internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber] = 0;
						}


						// Per-category capex left after both 7F claims, before any new-mine extra.
						// It is the weight for spreading that extra.
						internalData.capexRemainingPerTB7F[icName] = internalData.availableCapexPerTB7F[icName] - internalData.capexClaimedPerTB7F[icName] - internalData.secondCapexClaimableAllocatedPerTB7F[icName];
						internalData.fcCapexRemainingPerTB7F[icName] = internalData.fcAvailableCapexPerTB7F[icName] - internalData.fcCapexClaimedPerTB7F[icName] - internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName];
					}
				}
			}


			wrk.lineIndex += 1;

			__CapexAdd("Allocation of additional capex utilised by other TB 7F", internalData.allocationOfAdditionalCapexUtilisedByOtherTB7F, false, ref wrk);
			__CapexAdd("FC allocation of additional capex utilised by other TB 7F", internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Mining income allocated per TB 7F", internalData.miningIncomeAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC mining income allocated per TB 7F", internalData.fcMiningIncomeAllocatedPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Per mine mining income allocated per TB 7F", internalData.perMineMiningIncomeAllocatedPerTB7F, false, ref wrk);
			__CapexAdd("FC per mine mining income allocated per TB 7F", internalData.fcPerMineMiningIncomeAllocatedPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Per mine mining loss recognised 7F", internalData.perMineMiningLossRecognised7F, false, ref wrk);
			__CapexAdd("FC per mine mining loss recognised 7F", internalData.fcPerMineMiningLossRecognised7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("25% mining income remaining per mine 7F", internalData.quarterMiningIncomeRemainingPerMine7F, false, ref wrk);
			__CapexAdd("FC 25% mining income remaining per mine 7F", internalData.fcQuarterMiningIncomeRemainingPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex remaining per mine 7F", internalData.capexRemainingPerMine7F, false, ref wrk);
			__CapexAdd("FC capex remaining per mine 7F", internalData.fcCapexRemainingPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex remaining per new mine 7F", internalData.capexRemainingPerMineNewMines7F, false, ref wrk);
			__CapexAdd("FC capex remaining per new mine 7F", internalData.fcCapexRemainingPerMineNewMines7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Capex remaining per TB 7F", internalData.capexRemainingPerTB7F, false, ref wrk);
			__CapexAdd("FC capex remaining per TB 7F", internalData.fcCapexRemainingPerTB7F, false, ref wrk);

			internalData.totalQuarterMiningIncomeRemaining7F = internalData.quarterMiningIncomeRemainingPerMine7F.Sum(v => v.Value);
			internalData.fcTotalQuarterMiningIncomeRemaining7F = internalData.fcQuarterMiningIncomeRemainingPerMine7F.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total 25% mining income remaining 7F", internalData.totalQuarterMiningIncomeRemaining7F, false, ref wrk);
			__CapexAdd("FC total 25% mining income remaining 7F", internalData.fcTotalQuarterMiningIncomeRemaining7F, false, ref wrk);

			internalData.totalCapexRemainingPerMineNewMines7F = internalData.capexRemainingPerMineNewMines7F.Sum(v => v.Value);
			internalData.fcTotalCapexRemainingPerMineNewMines7F = internalData.fcCapexRemainingPerMineNewMines7F.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total capex remaining per mine (new mines) 7F", internalData.totalCapexRemainingPerMineNewMines7F, false, ref wrk);
			__CapexAdd("FC total capex remaining per mine (new mines) 7F", internalData.fcTotalCapexRemainingPerMineNewMines7F, false, ref wrk);

			// The new-mine extra is the smaller of the total 25% income and the pooled new-mine
			// capex, and never below zero. Example: 25 and 110 give 25, and a negative 25% total
			// gives 0. Without a new mine, the figures keep their reset zeros and their rows are
			// left out of the sheet.
			if (tempNewMineOnTaxYear)
			{
				internalData.additionalCapexClaimableNewMines7F = Math.Min(internalData.totalQuarterMiningIncomeRemaining7F, internalData.totalCapexRemainingPerMineNewMines7F);

				if (internalData.additionalCapexClaimableNewMines7F < 0)
					internalData.additionalCapexClaimableNewMines7F = 0;

				internalData.fcAdditionalCapexClaimableNewMines7F = Math.Min(internalData.fcTotalQuarterMiningIncomeRemaining7F, internalData.fcTotalCapexRemainingPerMineNewMines7F);

				if (internalData.fcAdditionalCapexClaimableNewMines7F < 0)
					internalData.fcAdditionalCapexClaimableNewMines7F = 0;
			}

			if (tempNewMineOnTaxYear)
			{
				wrk.lineIndex += 1;

				__CapexAdd("Additional capex claimable (new mines) 7F", internalData.additionalCapexClaimableNewMines7F, false, ref wrk);
				__CapexAdd("FC additional capex claimable (new mines) 7F", internalData.fcAdditionalCapexClaimableNewMines7F, false, ref wrk);
			}

			// The extra is spread over new mines by their share of new-mine capex, then over each
			// mine's categories by their share of its remaining capex. Example: one new mine with
			// 110, all in X, receives 25, and X gets 25 * 110 / 110 = 25. Mines that are not new
			// have zero new-mine capex and get nothing.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						if (internalData.totalCapexRemainingPerMineNewMines7F > 0)
							internalData.additionalCapexClaimablePerMineNewMines7F[cic.MineNumber] = internalData.additionalCapexClaimableNewMines7F * internalData.capexRemainingPerMineNewMines7F[cic.MineNumber] / internalData.totalCapexRemainingPerMineNewMines7F;

						if (internalData.fcTotalCapexRemainingPerMineNewMines7F > 0)
							internalData.fcAdditionalCapexClaimablePerMineNewMines7F[cic.MineNumber] = internalData.fcAdditionalCapexClaimableNewMines7F * internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber] / internalData.fcTotalCapexRemainingPerMineNewMines7F;

						if ((internalData.additionalCapexClaimablePerMineNewMines7F[cic.MineNumber] != 0) && (internalData.capexRemainingPerMineNewMines7F[cic.MineNumber] != 0))
							internalData.additionalCapexClaimablePerTBNewMines7F[icName] = internalData.additionalCapexClaimablePerMineNewMines7F[cic.MineNumber] * internalData.capexRemainingPerTB7F[icName] / internalData.capexRemainingPerMineNewMines7F[cic.MineNumber];

						if ((internalData.fcAdditionalCapexClaimablePerMineNewMines7F[cic.MineNumber] != 0) && (internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber] != 0))
							internalData.fcAdditionalCapexClaimablePerTBNewMines7F[icName] = internalData.fcAdditionalCapexClaimablePerMineNewMines7F[cic.MineNumber] * internalData.fcCapexRemainingPerTB7F[icName] / internalData.fcCapexRemainingPerMineNewMines7F[cic.MineNumber];
					}
				}
			}


			wrk.lineIndex += 1;

			__CapexAdd("Additional capex claimable per mine (new mines) 7F", internalData.additionalCapexClaimablePerMineNewMines7F, false, ref wrk);
			__CapexAdd("FC additional capex claimable per mine (new mines) 7F", internalData.fcAdditionalCapexClaimablePerMineNewMines7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Additional capex claimable per TB (new mines) 7F", internalData.additionalCapexClaimablePerTBNewMines7F, false, ref wrk);
			__CapexAdd("FC additional capex claimable per TB (new mines) 7F", internalData.fcAdditionalCapexClaimablePerTBNewMines7F, false, ref wrk);

			// The category figures are summed again, and that sum, rather than the mine-level
			// extra, is what the next pass charges against income.
			internalData.totalAdditionalCapexClaimablePerTBNewMines7F = internalData.additionalCapexClaimablePerTBNewMines7F.Sum(v => v.Value);
			internalData.fcTotalAdditionalCapexClaimablePerTBNewMines7F = internalData.fcAdditionalCapexClaimablePerTBNewMines7F.Sum(v => v.Value);

			wrk.lineIndex += 1;

			__CapexAdd("Total additional capex claimable per TB (new mines) 7F", internalData.totalAdditionalCapexClaimablePerTBNewMines7F, false, ref wrk);
			__CapexAdd("FC total additional capex claimable per TB (new mines) 7F", internalData.fcTotalAdditionalCapexClaimablePerTBNewMines7F, false, ref wrk);

			// The extra is charged against income per mine by share of the total clamped leftover
			// income, then per category by share of the mine's allocated income. Example: an extra
			// of 25 with mines leaving 300 and 100 charges 18.75 and 6.25.
			foreach (var data in calcData)
			{
				var company = data.Company;

				foreach (var cic in data.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						if (internalData.totalMiningIncomeRemainingPerMine7F > 0)
							internalData.allocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] = internalData.totalAdditionalCapexClaimablePerTBNewMines7F * internalData.miningIncomeRemainingPerMine7F[cic.MineNumber] / internalData.totalMiningIncomeRemainingPerMine7F;

						if (internalData.fcTotalMiningIncomeRemainingPerMine7F > 0)
							internalData.fcAllocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] = internalData.fcTotalAdditionalCapexClaimablePerTBNewMines7F * internalData.fcMiningIncomeRemainingPerMine7F[cic.MineNumber] / internalData.fcTotalMiningIncomeRemainingPerMine7F;

						// The per-category charge needs a positive mine charge and nonzero
						// allocated mine income; otherwise it stays zero.
						if ((internalData.allocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] > 0) && (internalData.perMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] != 0))
							internalData.allocationAdditionalCapexDeductionPerTB7F[icName] = internalData.allocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] * internalData.miningIncomeAllocatedPerTB7F[icName] / internalData.perMineMiningIncomeAllocatedPerTB7F[cic.MineNumber];

						if ((internalData.fcAllocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] > 0) && (internalData.fcPerMineMiningIncomeAllocatedPerTB7F[cic.MineNumber] != 0))
							internalData.fcAllocationAdditionalCapexDeductionPerTB7F[icName] = internalData.fcAllocationAdditionalCapexDeductionPerMine7F[cic.MineNumber] * internalData.fcMiningIncomeAllocatedPerTB7F[icName] / internalData.fcPerMineMiningIncomeAllocatedPerTB7F[cic.MineNumber];

						// Final 7F figures: capex left is available capex minus all three claims,
						// and the final claim is their negative sum. Example: capex 100 with
						// claims 60, 40 and 0 leaves 0 and gives -100.
						internalData.finalRemainingCapexPerTB7F[icName] = internalData.availableCapexPerTB[icName] - internalData.capexClaimedPerTB7F[icName] - internalData.secondCapexClaimableAllocatedPerTB7F[icName] - internalData.additionalCapexClaimablePerTBNewMines7F[icName];
						internalData.fcFinalRemainingCapexPerTB7F[icName] = internalData.fcAvailableCapexPerTB[icName] - internalData.fcCapexClaimedPerTB7F[icName] - internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] - internalData.fcAdditionalCapexClaimablePerTBNewMines7F[icName];

						internalData.finalCapexClaimablePerMinePerTB7F[icName] = (-1) * internalData.capexClaimedPerTB7F[icName] - internalData.secondCapexClaimableAllocatedPerTB7F[icName] - internalData.additionalCapexClaimablePerTBNewMines7F[icName];
						internalData.fcFinalCapexClaimablePerMinePerTB7F[icName] = (-1) * internalData.fcCapexClaimedPerTB7F[icName] - internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] - internalData.fcAdditionalCapexClaimablePerTBNewMines7F[icName];

						// From version 180 the 7F group value is that final claim. Before that, it
						// combines the first claim with the income-side charges of the second
						// claim and of the new-mine extra.
						capexData.Section367FGroupValue[icName] = version >= 180 ? internalData.finalCapexClaimablePerMinePerTB7F[icName] : (-1) * internalData.capexClaimedPerTB7F[icName] + internalData.allocationOfAdditionalCapexUtilisedByOtherTB7F[icName] - internalData.allocationAdditionalCapexDeductionPerTB7F[icName];
						capexData.FCSection367FGroupValue[icName] = version >= 180 ? internalData.fcFinalCapexClaimablePerMinePerTB7F[icName] : (-1) * internalData.fcCapexClaimedPerTB7F[icName] + internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB7F[icName] - internalData.fcAllocationAdditionalCapexDeductionPerTB7F[icName];

						internalData.total367F += capexData.Section367FGroupValue[icName];
						internalData.fcTotal367F += capexData.FCSection367FGroupValue[icName];

						// The item value gathers the second claim, its income charge, the new-mine
						// extra and the reversed charge of that extra.
						capexData.Section367FItemValue[icName] = internalData.secondCapexClaimableAllocatedPerTB7F[icName] + internalData.allocationOfAdditionalCapexUtilisedByOtherTB7F[icName] + internalData.additionalCapexClaimablePerTBNewMines7F[icName] - internalData.allocationAdditionalCapexDeductionPerTB7F[icName];
						capexData.FCSection367FItemValue[icName] = internalData.fcSecondCapexClaimableAllocatedPerTB7F[icName] + internalData.fcAllocationOfAdditionalCapexUtilisedByOtherTB7F[icName] + internalData.fcAdditionalCapexClaimablePerTBNewMines7F[icName] - internalData.fcAllocationAdditionalCapexDeductionPerTB7F[icName];
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Allocation of additional capex deduction per mine 7F", internalData.allocationAdditionalCapexDeductionPerMine7F, false, ref wrk);
			__CapexAdd("FC allocation of additional capex deduction per mine 7F", internalData.fcAllocationAdditionalCapexDeductionPerMine7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Allocation of additional capex deduction per TB 7F", internalData.allocationAdditionalCapexDeductionPerTB7F, false, ref wrk);
			__CapexAdd("FC allocation of additional capex deduction per TB 7F", internalData.fcAllocationAdditionalCapexDeductionPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Final remaining capex per TB 7F", internalData.finalRemainingCapexPerTB7F, false, ref wrk);
			__CapexAdd("FC final remaining capex per TB 7F", internalData.fcFinalRemainingCapexPerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Final capex claimable per mine per TB 7F", internalData.finalCapexClaimablePerMinePerTB7F, false, ref wrk);
			__CapexAdd("FC final capex claimable per mine per TB 7F", internalData.fcFinalCapexClaimablePerMinePerTB7F, false, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Section 36 (7F) group value", capexData.Section367FGroupValue, true, ref wrk);
			__CapexAdd("FC section 36 (7F) group value", capexData.FCSection367FGroupValue, true, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Total 36 (7F)", internalData.total367F, true, ref wrk);
			__CapexAdd("FC total 36 (7F)", internalData.fcTotal367F, true, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Section 36 (7F) item value", capexData.Section367FItemValue, true, ref wrk);
			__CapexAdd("FC section 36 (7F) item value", capexData.FCSection367FItemValue, true, ref wrk);

			// The last pass compares the complete 7E and 7F totals, so it runs only after both
			// methods' loops have finished.
			foreach (var kvp in calcData)
			{
				var company = kvp.Company;

				foreach (var cic in kvp.IncomeCategories)
				{
					if (cic.HasMiningIncome && (cic.MineNumber > 0))
					{
						var icName = __GetICName(company, cic);

						// The method with the larger absolute total deduction supplies
						// CapexUtilised, because group values are negative when capex is claimed.
						// A tie falls through to the 7E figures. Local and foreign currency are
						// chosen independently, so they can come from different methods. Example:
						// total367F = -900 and total367E = -1000 gives |-1000| < |-900| false, so
						// 7E is used.
						if (Math.Abs(internalData.total367E) < Math.Abs(internalData.total367F))
							capexData.CapexUtilised[icName] = internalData.finalCapexClaimablePerMinePerTB7F[icName];
						else
							capexData.CapexUtilised[icName] = internalData.finalCapexClaimablePerTB[icName];

						if (Math.Abs(internalData.fcTotal367E) < Math.Abs(internalData.fcTotal367F))
							capexData.FCCapexUtilised[icName] = internalData.fcFinalCapexClaimablePerMinePerTB7F[icName];
						else
							capexData.FCCapexUtilised[icName] = internalData.fcFinalCapexClaimablePerTB[icName];

						// Closing capex is available capex plus the chosen negative claim. With 7E
						// for X it is 250 - 170 = 80, matching capexReminingPerTB.
						capexData.ClosingCapex[icName] = internalData.availableCapexPerTB[icName] + capexData.CapexUtilised[icName];
						capexData.FCClosingCapex[icName] = internalData.fcAvailableCapexPerTB[icName] + capexData.FCCapexUtilised[icName];
					}
				}
			}

			wrk.lineIndex += 1;

			__CapexAdd("Capex utilised", capexData.CapexUtilised, true, ref wrk);
			__CapexAdd("FC capex utilised", capexData.FCCapexUtilised, true, ref wrk);

			wrk.lineIndex += 1;

			__CapexAdd("Closing capex", capexData.ClosingCapex, true, ref wrk);
			__CapexAdd("FC closing capex", capexData.FCClosingCapex, true, ref wrk);

			// The workbook holding every breakdown row is returned with the figures, and the sheet
			// ends with the closing capex rows.
			capexData.CalculationBreakdown = workbook;

			return capexData;

			// The category key joins the company name and the category description with a newline.
			// The newline keeps keys apart from Item, Total, Spacer and mine numbers in
			// columnList.
			string __GetICName(Company company, CompanyIncomeCategory cic)
			{
				return $"{company.CompanyName}\n{cic.CategoryDescription}";
			}
		}

		/// <summary>
		/// The breakdown worksheet of CalculateCapex: the sheet, the column of each row label, total,
		/// category and mine key, and the row the next line is written to.
		/// </summary>
		private class CapexSheet
		{
			/// <summary>
			/// All breakdown cells go to this one worksheet, addressed by zero-based row and
			/// column.
			/// </summary>
			public ec.Worksheet sheet;
			/// <summary>
			/// Keys are the header texts: Item, Total, the category keys, Spacer and mine numbers
			/// as text. Values are zero-based column indexes.
			/// </summary>
			public Dictionary<string, int> columnList;
			/// <summary>
			/// Set to 2 for the header row and only ever increased. Callers add 1 themselves to
			/// leave blank rows.
			/// </summary>
			public int lineIndex;
		}

		/// <summary>
		/// Writes one breakdown line: the label, the total of the values, and each value under the
		/// column of its key (category name or mine number); a key without a column is left out.
		/// Result lines are written in bold. The sheet then moves to the next line.
		/// </summary>
		private static void __CapexAdd<TKey>(string label, Dictionary<TKey, decimal> values, bool result, ref CapexSheet wrk)
		{
			// Keys are turned to text with ToString, so integer mine keys match mine columns and
			// category keys match category columns. Per-category rows fill only category cells and
			// per-mine rows only mine cells.
			foreach (var value in values)
			{
				if (wrk.columnList.TryGetValue(value.Key.ToString(), out var column))
					wrk.sheet.Cells[wrk.lineIndex, column].Value = value.Value;
			}

			// The total covers every value, placed in a cell or not, so bare company-name entries
			// count without a cell. An empty dictionary gives a total of 0.
			__CapexAdd(label, values.Values.Sum(), result, ref wrk);
		}

		/// <summary>
		/// Writes one breakdown line holding only the label and a total, then moves to the next line.
		/// </summary>
		private static void __CapexAdd(string label, decimal total, bool result, ref CapexSheet wrk)
		{
			// Item and Total are always present in columnList, because both are set where the
			// sheet is created.
			wrk.sheet.Cells[wrk.lineIndex, wrk.columnList["Item"]].Value = label;
			wrk.sheet.Cells[wrk.lineIndex, wrk.columnList["Total"]].Value = total;

			// Bold marks the rows taken from the returned CapexData and the 7E and 7F totals.
			if (result)
			{
				wrk.sheet.Cells[wrk.lineIndex, wrk.columnList["Item"]].Font.Bold = true;
				wrk.sheet.Cells[wrk.lineIndex, wrk.columnList["Total"]].Font.Bold = true;
			}

			// Advancing here lets callers write rows in sequence without tracking positions.
			wrk.lineIndex += 1;
		}
	}
}
