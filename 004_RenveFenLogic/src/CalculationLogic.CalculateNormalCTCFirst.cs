/*
 * Recomputes the lettered CTC summary rows of one calculation header in two columns: the local
 * amount, and a foreign amount converted at the average rate. The method loads the header, company
 * and tax period, and takes the local and foreign currencies in effect at the period's end to
 * fetch the exchange rate. For each lettered group it finds the group's total item by code and
 * derives a new value pair, either from stored values or from totals computed earlier.
 * LogLogic.LogChange receives a lambda that writes the pair onto the item, and it is called only
 * when CtcItemChange returns true. The sections must keep their order because later groups reuse
 * earlier locals, and after saving the method runs the comment check, then CalculateDTC, then
 * CalculateCTL.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using RenveFen.Data.DTO;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using Serilog;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Helpers;
using RenveFen.Logic.Calculations.Accrual.CFC;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Comments;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Logic
{
    /// <summary>
    /// contain method relpated to Calculation tax request
    /// </summary>
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Steps depend on one another: C, F, J, K, L and N are built from totals computed in
        /// earlier sections, so moving a section above the ones it reads would use zeroes or stale
        /// values.
        /// </summary>
        private static async Task CalculateNormalCTC_First(IRenveFenDbContext db, int calcHeaderID, LockInfo lockInfo)
        {
            var decimalPlaces = await GlobalLogic.GetDecimalPlaces(db);
            var percentDecimalPlaces = await GlobalLogic.GetPercentageDecimalPlaces(db);

            var calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, company);

            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            // Both currencies are resolved as at the tax period's end date, and the rate between
            // them converts every local figure below.
            var lc = FetchHelper.SelectLC(db, company.CompanyID, taxPeriod.EndDate);
            var fc = FetchHelper.SelectFC(db, company.CompanyID, taxPeriod.EndDate);
            var exRate = await GlobalLogic.FetchExchangeRate(db, taxPeriod.TaxPeriodID, lc.CurrencyID, fc.CurrencyID);

            // Every item read or changed in this method comes from this set, and the single
            // SaveChangesAsync near the end is the only save here.
            var ctcItemsTracked = DatabaseSelector.TrackCTCItems(db, calcHeader.Id);
            var calculationGroupCTC = FetchHelper.SelectCalculationGroupsCTCByHeader(db, calcHeader.Id);
            var calculationItemCTC = FetchHelper.SelectCalculationItemsCTCByHeader(db, calcHeader.Id);

            var containsLimitation = AssessableLossGeneralUtils.ContainsLimitationRow(calculationGroupCTC, calculationItemCTC);

            // When the calculation has no fixed rebate, a default-constructed FixedRebate is used,
            // so its CalculationItemID and Percentage hold their default values in the M loop.
            var fixedRibate =
                DatabaseSelector.SelectFixedRebatesByCalculation(db, calcHeaderID).FirstOrDefault() ?? new FixedRebate();

            var ctcAGroup = calculationGroupCTC.FilterByCode("CTC_A");
            var ctcA = ctcItemsTracked.FilterGroupLevelTotalItem(ctcAGroup.CalculationGroupID);
            var ctcATotal = ctcA.CalculationValue;
            // value and fcValue are shared scratch variables reused by every section and loop
            // below, including inside the LogChange lambdas.
            decimal value = 0.0M;

            // A keeps its stored local value, and only its foreign figure is recomputed at the
            // average rate.
            decimal fcValue = exRate.AtAverageRate(ctcA.CalculationValue);
            var fcCtc_ATotal = fcValue;
            if (CtcItemChange(ctcA, ctcATotal, fcCtc_ATotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcA.CTCItemID, lockInfo.UserID, ctcA, item =>
                {
                    item.CalculationValue = ctcATotal;
                    item.ForeignCalculationValue = fcCtc_ATotal;
                });
            }

            var ctcTGroup = calculationGroupCTC.FilterByCode("CTC_T");
            var ctcT = ctcItemsTracked.FilterGroupLevelTotalItem(ctcTGroup.CalculationGroupID);
            // T is forced to zero in both columns on every run.
            var ctcTTotal = 0.0M;
            var fcCtc_TTotal = 0.0M;
            if (CtcItemChange(ctcT, ctcTTotal, fcCtc_TTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcT.CTCItemID, lockInfo.UserID, ctcT, item =>
                {
                    item.CalculationValue = ctcTTotal;
                    item.ForeignCalculationValue = fcCtc_TTotal;
                });
            }

            var ctcUGroup = calculationGroupCTC.FilterByCode("CTC_U");
            var ctcU = ctcItemsTracked.FilterGroupLevelTotalItem(ctcUGroup.CalculationGroupID);
            // U is A plus T, and with T fixed at zero it always equals A.
            var ctcUTotal = ctcATotal + ctcTTotal;
            var fcCtc_UTotal = fcCtc_ATotal + fcCtc_TTotal;
            if (CtcItemChange(ctcU, ctcUTotal, fcCtc_UTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcU.CTCItemID, lockInfo.UserID, ctcU, item =>
                {
                    item.CalculationValue = ctcUTotal;
                    item.ForeignCalculationValue = fcCtc_UTotal;
                });
            }

            var ctcBGroup = calculationGroupCTC.FilterByCode("CTC_B");
            var ctcB = ctcItemsTracked.FilterGroupLevelTotalItem(ctcBGroup.CalculationGroupID);
            var ctcBTotal = 0.0M;
            var fcCtc_BTotal = 0.0M;
            // Each B row keeps its local value and gets a fresh foreign value, and both feed the
            // running totals. Rows are logged one by one before the group total.
            foreach (var ctcItem in ctcItemsTracked.FilterTotalColumnItems(ctcBGroup.CalculationGroupID))
            {
                value = ctcItem.CalculationValue;
                ctcBTotal += value;
                fcValue = exRate.AtAverageRate(ctcItem.CalculationValue);
                fcCtc_BTotal += fcValue;
                if (CtcItemChange(ctcItem, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, item =>
                    {
                        item.CalculationValue = value;
                        item.ForeignCalculationValue = fcValue;
                    });
                }
            }

            // The group total is the sum of its rows in each column. Example: rows of 1,000 and
            // 2,500 give B = 3,500 locally and the sum of their two converted figures in the
            // foreign column.
            if (CtcItemChange(ctcB, ctcBTotal, fcCtc_BTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcB.CTCItemID, lockInfo.UserID, ctcB, item =>
                {
                    item.CalculationValue = ctcBTotal;
                    item.ForeignCalculationValue = fcCtc_BTotal;
                });
            }

            var ctcDGroup = calculationGroupCTC.FilterByCode("CTC_D");
            var ctcD = ctcItemsTracked.FilterGroupLevelTotalItem(ctcDGroup.CalculationGroupID);
            var ctcDTotal = 0.0M;
            var fcCtc_DTotal = 0.0M;
            // D follows the same row-then-total pattern as B.
            foreach (var ctcItem in ctcItemsTracked.FilterTotalColumnItems(ctcDGroup.CalculationGroupID))
            {
                value = ctcItem.CalculationValue;
                ctcDTotal += value;
                fcValue = exRate.AtAverageRate(ctcItem.CalculationValue);
                fcCtc_DTotal += fcValue;
                if (CtcItemChange(ctcItem, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, item =>
                    {
                        item.CalculationValue = value;
                        item.ForeignCalculationValue = fcValue;
                    });
                }
            }

            if (CtcItemChange(ctcD, ctcDTotal, fcCtc_DTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcD.CTCItemID, lockInfo.UserID, ctcD, item =>
                {
                    item.CalculationValue = ctcDTotal;
                    item.ForeignCalculationValue = fcCtc_DTotal;
                });
            }

            var ctcEGroup = calculationGroupCTC.FilterByCode("CTC_E");
            var ctcE = ctcItemsTracked.FilterGroupLevelTotalItem(ctcEGroup.CalculationGroupID);
            var ctcETotal = 0.0M;
            var fcCtc_ETotal = 0.0M;
            // E follows the same row-then-total pattern as B.
            foreach (var ctcItem in ctcItemsTracked.FilterTotalColumnItems(ctcEGroup.CalculationGroupID))
            {
                value = ctcItem.CalculationValue;
                ctcETotal += value;
                fcValue = exRate.AtAverageRate(ctcItem.CalculationValue);
                fcCtc_ETotal += fcValue;
                if (CtcItemChange(ctcItem, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, item =>
                    {
                        item.CalculationValue = value;
                        item.ForeignCalculationValue = fcValue;
                    });
                }
            }

            if (CtcItemChange(ctcE, ctcETotal, fcCtc_ETotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcE.CTCItemID, lockInfo.UserID, ctcE, item =>
                {
                    item.CalculationValue = ctcETotal;
                    item.ForeignCalculationValue = fcCtc_ETotal;
                });
            }

            var ctcCGroup = calculationGroupCTC.FilterByCode("CTC_C");
            var ctcC = ctcItemsTracked.FilterGroupLevelTotalItem(ctcCGroup.CalculationGroupID);
            // C is D plus E in each column, so it depends on both loops above having finished.
            var ctcCTotal = ctcDTotal + ctcETotal;
            var fcCtc_CTotal = fcCtc_DTotal + fcCtc_ETotal;
            if (CtcItemChange(ctcC, ctcCTotal, fcCtc_CTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcC.CTCItemID, lockInfo.UserID, ctcC, item =>
                {
                    item.CalculationValue = ctcCTotal;
                    item.ForeignCalculationValue = fcCtc_CTotal;
                });
            }

            var ctcFGroup = calculationGroupCTC.FilterByCode("CTC_F");
            var ctcF = ctcItemsTracked.FilterGroupLevelTotalItem(ctcFGroup.CalculationGroupID);

            // F is the only group whose total item is checked for null. Without an F item this
            // section is skipped, and no later total reads F.
            if (ctcF != null)
            {
                // F combines U, B and C. Example: U = 10,000, B = 3,500 and C = 1,500 give F =
                // 15,000.
                var ctcFTotal = ctcUTotal + ctcBTotal + ctcCTotal;
                var fcCtc_FTotal = fcCtc_UTotal + fcCtc_BTotal + fcCtc_CTotal;
                if (CtcItemChange(ctcF, ctcFTotal, fcCtc_FTotal))
                {
                    LogLogic.LogChange(db.TransactionID, ctcF.CTCItemID, lockInfo.UserID, ctcF, item =>
                    {
                        item.CalculationValue = ctcFTotal;
                        item.ForeignCalculationValue = fcCtc_FTotal;
                    });
                }
            }

            var ctcGGroup = calculationGroupCTC.FilterByCode("CTC_G");
            var ctcG = ctcItemsTracked.FilterGroupLevelTotalItem(ctcGGroup.CalculationGroupID);
            var ctcGTotal = 0.0M;
            var fcCtc_GTotal = 0.0M;
            // cfcTotal is used twice: Item1 replaces the CFC income row in G, and Item2 replaces
            // the CFC rebate row in M. When it is null, those rows keep their stored values.
            var cfcTotal = CfcCalculation.CalculateCfcTotalForCtcCalc(db, calcHeaderID, default(CfcParent), company.CompanyID);
            var cfcRow = ctcItemsTracked.FilterTotalColumnItems(ctcGGroup.CalculationGroupID);
            if (cfcRow.Any())
            {
                foreach (var ctcG_Any in cfcRow)
                {
                    // The CFC income row is identified by an exact match on its display text.
                    if (ctcG_Any.CalculationItem.DisplayText == "Calculated CFC Income" && cfcTotal != null)
                    {
                        value = cfcTotal.Item1;
                    }
                    else
                    {
                        value = ctcG_Any.CalculationValue;
                    }

                    ctcGTotal += value;
                    fcValue = exRate.AtAverageRate(ctcG_Any.CalculationValue);
                    fcCtc_GTotal += fcValue;
                    if (CtcItemChange(ctcG_Any, value, fcValue))
                    {
                        LogLogic.LogChange(db.TransactionID, ctcG_Any.CTCItemID, lockInfo.UserID, ctcG_Any, item =>
                        {
                            item.CalculationValue = value;
                            item.ForeignCalculationValue = fcValue;
                        });
                    }
                }
            }
            else
            {
                // When G has no column rows, its total keeps the stored value on the G item and
                // only the foreign figure is recomputed.
                ctcGTotal = ctcG.CalculationValue;
                fcCtc_GTotal = exRate.AtAverageRate(ctcG.CalculationValue);
            }

            if (CtcItemChange(ctcG, ctcGTotal, fcCtc_GTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcG.CTCItemID, lockInfo.UserID, ctcG, item =>
                {
                    item.CalculationValue = ctcGTotal;
                    item.ForeignCalculationValue = fcCtc_GTotal;
                });
            }

            var ctcHGroup = calculationGroupCTC.FilterByCode("CTC_H");
            var ctcH = ctcItemsTracked.FilterGroupLevelTotalItem(ctcHGroup.CalculationGroupID);
            // H keeps its stored local value and is only converted.
            var ctcHTotal = ctcH.CalculationValue;
            fcValue = exRate.AtAverageRate(ctcH.CalculationValue);
            var fcCtc_HTotal = fcValue;
            if (CtcItemChange(ctcH, ctcHTotal, fcCtc_HTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcH.CTCItemID, lockInfo.UserID, ctcH, item =>
                {
                    item.CalculationValue = ctcHTotal;
                    item.ForeignCalculationValue = fcCtc_HTotal;
                });
            }

            var ctcIGroup = calculationGroupCTC.FilterByCode("CTC_I");
            var ctcI = ctcItemsTracked.FilterGroupLevelTotalItem(ctcIGroup.CalculationGroupID);
            var ctcITotal = ctcI.CalculationValue;
            fcValue = exRate.AtAverageRate(ctcI.CalculationValue);
            decimal fcCtc_ITotal = fcValue;

            if (containsLimitation)
            {
                var data = CTCLogic.GetAssessableLossLimitationDataForCtc(db, calcHeaderID, company, taxPeriod);

                AssessableLossLimitationCalculator.WriteValuesToCtc(db, calcHeaderID, data);

                ctcITotal = data.AssessableLossAllowed;
                fcCtc_ITotal = exRate.AtAverageRate(data.AssessableLossAllowed);
            }
            else if (CtcItemChange(ctcI, ctcITotal, fcCtc_ITotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcI.CTCItemID, lockInfo.UserID, ctcI, item =>
                {
                    item.CalculationValue = ctcITotal;
                    item.ForeignCalculationValue = fcCtc_ITotal;
                });
            }

            var ctcWGroup = calculationGroupCTC.FilterByCode("CTC_W");
            var ctcW = ctcItemsTracked.FilterGroupLevelTotalItem(ctcWGroup.CalculationGroupID);
            var ctcWTotal = 0.0M;
            // W is forced to zero in both columns.
            var fcCtc_WTotal = 0.0M;
            if (CtcItemChange(ctcW, ctcWTotal, fcCtc_WTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcW.CTCItemID, lockInfo.UserID, ctcW, item =>
                {
                    item.CalculationValue = ctcWTotal;
                    item.ForeignCalculationValue = fcCtc_WTotal;
                });
            }

            var ctcJGroup = calculationGroupCTC.FilterByCode("CTC_J");
            var ctcJ = ctcItemsTracked.FilterGroupLevelTotalItem(ctcJGroup.CalculationGroupID);
            // J adds A, B, C, G, H and I. U, F and W are not included. Example: A = 10,000, B =
            // 3,500, C = 1,500, G = 0, H = 0 and I = -5,000 give J = 10,000.
            var ctcJTotal = ctcATotal + ctcBTotal + ctcCTotal + ctcGTotal + ctcHTotal + ctcITotal;
            var fcCtc_JTotal = fcCtc_ATotal + fcCtc_BTotal + fcCtc_CTotal + fcCtc_GTotal + fcCtc_HTotal + fcCtc_ITotal;
            if (CtcItemChange(ctcJ, ctcJTotal, fcCtc_JTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcJ.CTCItemID, lockInfo.UserID, ctcJ, item =>
                {
                    item.CalculationValue = ctcJTotal;
                    item.ForeignCalculationValue = fcCtc_JTotal;
                });
            }

            var ctcVGroup = calculationGroupCTC.FilterByCode("CTC_V");
            var ctcV = ctcItemsTracked.FilterGroupLevelTotalItem(ctcVGroup.CalculationGroupID);
            // V holds the period's tax rate as a percentage, and the same rate is written to both
            // columns because a rate is not converted.
            var taxRate = taxPeriod.TaxRate;
            var ctcVRate = taxRate;
            var fcCtc_VRate = taxRate;
            if (CtcItemChange(ctcV, ctcVRate, fcCtc_VRate))
            {
                LogLogic.LogChange(db.TransactionID, ctcV.CTCItemID, lockInfo.UserID, ctcV, item =>
                {
                    item.CalculationValue = ctcVRate;
                    item.ForeignCalculationValue = fcCtc_VRate;
                });
            }

            var ctcKGroup = calculationGroupCTC.FilterByCode("CTC_K");
            var ctcK = ctcItemsTracked.FilterGroupLevelTotalItem(ctcKGroup.CalculationGroupID);
            // K is J times the rate divided by 100. Example: J = 100,000 at V = 28 gives K =
            // 28,000, and J = -50,000 gives -14,000.
            var ctcKTotal = ctcJTotal * ctcVRate / 100.0M;
            var fcCtc_KTotal = fcCtc_JTotal * fcCtc_VRate / 100.0M;
            // A negative K is raised to zero only for a company that is neither for consolidation
            // nor a division in this period. The two columns are floored independently, so
            // consolidation and division companies keep a negative K.
            if (!company.IsForConsolidation &&
                !company.IsCompanyDivision(taxPeriod))
            {
                if (ctcKTotal < 0.0M) ctcKTotal = 0.0M;
                if (fcCtc_KTotal < 0.0M) fcCtc_KTotal = 0.0M;
            }

            if (CtcItemChange(ctcK, ctcKTotal, fcCtc_KTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcK.CTCItemID, lockInfo.UserID, ctcK, item =>
                {
                    item.CalculationValue = ctcKTotal;
                    item.ForeignCalculationValue = fcCtc_KTotal;
                });
            }

            var ctcLGroup = calculationGroupCTC.FilterByCode("CTC_L");
            var ctcL = ctcItemsTracked.FilterGroupLevelTotalItem(ctcLGroup.CalculationGroupID);
            // L depends on the sign of J, and each column chooses its branch from its own J.
            // Example: I = -20,000 and J = -50,000 give L = 30,000, while J = 10,000 gives L = I =
            // -20,000.
            var newL = ctcITotal - ctcJTotal;
            var newFcL = fcCtc_ITotal - fcCtc_JTotal;
            decimal newTotal = 0.0M;
            decimal newFCTotal = 0.0M;

            if (ctcJTotal < 0.0M)
            {
                newTotal = newL;
            }
            else
            {
                newTotal = ctcITotal;
            }

            if (fcCtc_JTotal < 0.0M)
            {
                newFCTotal = newFcL;
            }
            else
            {
                newFCTotal = fcCtc_ITotal;
            }

            if (CtcItemChange(ctcL, newTotal, newFCTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcL.CTCItemID, lockInfo.UserID, ctcL, item =>
                {
                    item.CalculationValue = newTotal;
                    item.ForeignCalculationValue = newFCTotal;
                });
            }

            var ctcMGroup = calculationGroupCTC.FilterByCode("CTC_M");
            var ctcM = ctcItemsTracked.FilterGroupLevelTotalItem(ctcMGroup.CalculationGroupID);
            var ctcMTotal = 0.0M;
            var fcCtc_MTotal = 0.0M;
            // This ID marks which M row is the fixed rebate row; the comparison below uses .Value
            // on the row's nullable CalculationItemID.
            var itemRebate = fixedRibate.CalculationItemID;
            foreach (var ctcItem in ctcItemsTracked.FilterTotalColumnItems(ctcMGroup.CalculationGroupID))
            {
                long? calculationItemId = ctcItem.CalculationItemID;
                var itemValue = ctcItem.CalculationValue;
                

                // Line 415 sets the fixed rebate row's value to the K item's stored
                // CalculationValue times the rebate percentage, so the rebate follows the tax
                // figure already on the K item. Example: K = 28,000 and Percentage = 10 gives
                // 2,800.
                if (itemRebate == calculationItemId.Value)
                {
                    itemValue = ctcK.CalculationValue * fixedRibate.Percentage / 100.0M;
                }

                // When cfcTotal is present, the CFC rebate row is matched by its exact display
                // text and takes Item2 as its local value.
                if (ctcItem.CalculationItem.DisplayText is "Calculated CFC 6quat rebate" && cfcTotal != null)
                {
                    value = cfcTotal.Item2;
                }
                else
                {
                    value = itemValue;
                }

                ctcMTotal += value;
                // The foreign rebate figure is converted from itemValue.
                fcValue = exRate.AtAverageRate(itemValue);
                fcCtc_MTotal += fcValue;
                if (CtcItemChange(ctcItem, value, fcValue))
                {
                    LogLogic.LogChange(db.TransactionID, ctcItem.CTCItemID, lockInfo.UserID, ctcItem, item =>
                    {
                        item.CalculationValue = value;
                        item.ForeignCalculationValue = fcValue;
                    });
                }
            }

            // M's total item gets the sums of its rows, logged after all the rows.
            if (CtcItemChange(ctcM, ctcMTotal, fcCtc_MTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcM.CTCItemID, lockInfo.UserID, ctcM, item =>
                {
                    item.CalculationValue = ctcMTotal;
                    item.ForeignCalculationValue = fcCtc_MTotal;
                });
            }

            var ctcNGroup = calculationGroupCTC.FilterByCode("CTC_N");
            var ctcN = ctcItemsTracked.FilterGroupLevelTotalItem(ctcNGroup.CalculationGroupID);
            // N is K plus M in each column, so it uses K after the zero floor.
            var ctcNTotal = ctcKTotal + ctcMTotal;
            var fcCtc_NTotal = fcCtc_KTotal + fcCtc_MTotal;
            if (CtcItemChange(ctcN, ctcNTotal, fcCtc_NTotal))
            {
                LogLogic.LogChange(db.TransactionID, ctcN.CTCItemID, lockInfo.UserID, ctcN, item =>
                {
                    item.CalculationValue = ctcNTotal;
                    item.ForeignCalculationValue = fcCtc_NTotal;
                });
            }

            // All changes are saved before the comment check and before the DTC and CTL
            // calculations, which then run in that order.
            await db.SaveChangesAsync();
            await CommentsLogic.CheckValueChange(db, taxPeriod.TaxPeriodID, "CTC");
            await CalculateDTC(db, calcHeaderID, lockInfo);

            // CTL is keyed by the tax period rather than by the calculation header.
            await CalculateCTL(db, taxPeriod.TaxPeriodID, lockInfo);
        }
    }
}
