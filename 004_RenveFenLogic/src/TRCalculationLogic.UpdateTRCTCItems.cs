/*
 * Recomputes a company's TRCTC items in local and foreign currency, then saves them in bulk.
 * UpdateTRCTCItems first checks the incoming list and the stored items. It then calls
 * MapItemValues and MapItemFCValues, which write member sums onto target items in place, and
 * ApplyTRCForumulas, which builds unsaved formula items from the mapped sums. Next it writes
 * values onto each item by tax code in three passes over the same list; the CTC_S_PU and CTC_M
 * results depend on the earlier passes. Finally it hands the list, with the differences list that
 * was given to the loading call, to the bulk save.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Data;
using Tan = RenveFen.Framework.Asserts.TRCalculationAssert;
using Taj = RenveFen.Framework.Asserts.TemplateAssert;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Works on updatedItems in place. Every item is stamped with lockInfo.UserID and
        /// DateTime.Now in the main pass, and its values are replaced by a total, kept, or zeroed
        /// according to its tax code. lockInfo is used for the load, the stamps and the save.
        /// </summary>
        private static void UpdateTRCTCItems(Company company, LockInfo lockInfo, List<TRCTCItem> updatedItems)
        {
            // This check runs before anything is loaded or changed, so if it throws, updatedItems
            // is still as the caller passed it.
            Tan.EnsurePort1ValuesPresent(updatedItems);
            // The same list instance goes to the loading call and later to the bulk save, which
            // links the two calls.
            var differences = new List<PropertyDescriptorChangedEventArgs>();
            // The stored items are used only by the check on the next line. Everything after it
            // works on updatedItems.
            var originalItems = TRCTCItemManager.GetAllByCompanyIncludeCalculationMetaData(lockInfo, company, null, differences);

            Tan.EnsurePort2Mutation(originalItems);

            #region Calculate MapItemValues

            // MapItemValues changes updatedItems in place: each map's target item receives the
            // sums of its members. The returned dictionary maps each map key to the target's local
            // sum. The totals taken later read these rewritten items.
            var inCTCMapItems = MapItemValues(updatedItems, TRCTCCalculations.GetCTCMapDataForCalculation());
            // The formula items are built from the mapped sums alone and are never added to
            // updatedItems. They only feed DefineNewItems for the Total code.
            var newItems = ApplyTRCForumulas(inCTCMapItems);
            // The foreign-currency map is built from the same items. MapItemValues writes the
            // foreign-currency sum onto the target item, and this dictionary holds that
            // NewFCCalculationValue. The FC dictionary is assumed to have every key of the local
            // one, because line 192 indexes it without a check.
            var inCTCMapItemsFC = MapItemFCValues(updatedItems, TRCTCCalculations.GetCTCMapDataForCalculationFC());

            #endregion Calculate MapItemValues

            // Holds each matched code's value as text formatted with the current culture. Add
            // throws ArgumentException if two items that both have a type-of-value record share a
            // matched code.
            var previousTotalValues = new Dictionary<string, string>();
            // value and fcValue are shared by the loop and the lambdas below. Each branch sets
            // them before reading them, so nothing carries over from one item to the next.
            var value = 0m;
            var fcValue = 0m;

            #region Finding TotalValue by TypeOfValue

            // Copies each item's NewCalculationValue, as left by the mapping, onto the
            // type-of-value record of that item's tax item. Items with no record are skipped.
            foreach (TRCTCItem cti in updatedItems)
            {
                value = cti.NewCalculationValue;
                var typeOfValue = TRCTCCalculations.GetCTCTypeOfValue(cti.TRCalculationTaxItem);

                if (typeOfValue != null)
                {
                    // ToUpper makes this match ignore case, so "xa" is handled here, while the
                    // later passes compare codes exactly. A null TaxCode throws
                    // NullReferenceException at ToUpper. Codes that are not listed pass through
                    // with no change.
                    switch (cti.TRCalculationTaxItem.TaxCode.ToUpper())
                    {
                        case "XA":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XA", value.ToString());
                            break;

                        case "XB":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XB", value.ToString());
                            break;

                        case "T":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("T", value.ToString());
                            break;

                        case "E":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("E", value.ToString());
                            break;

                        case "XC":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XC", value.ToString());
                            break;

                        case "XE":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XE", value.ToString());
                            break;

                        case "XD":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XD", value.ToString());
                            break;

                        case "XF":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("XF", value.ToString());
                            break;

                        case "D":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("D", value.ToString());
                            break;

                        case "J":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("J", value.ToString());
                            break;

                        case "F":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("F", value.ToString());
                            break;

                        case "K":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("K", value.ToString());
                            break;

                        case "V":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("V", value.ToString());
                            break;

                        case "O":
                            typeOfValue.TotalValue = value;
                            previousTotalValues.Add("O", value.ToString());
                            break;

                        // Only X also stamps both the record and the item with the user and the
                        // current time. The item's value is written back unchanged.
                        case "X":
                            Assert.NotNull(cti.TRCalculationTaxItem.TaxCode, nameof(PropertyDescriptorChangedEventArgs.TaxCode));
                            Assert.NotNullEmptyOrWhitespace(cti.TRCalculationTaxItem.TaxCode, nameof(PropertyDescriptorChangedEventArgs.TaxCode));

                            typeOfValue.TotalValue = value;
                            typeOfValue.ModifiedByUserID = lockInfo.UserID;
                            typeOfValue.DateModified = DateTime.Now;
                            previousTotalValues.Add("X", value.ToString());

                            cti.NewCalculationValue = value;
                            cti.ModifiedByUserID = lockInfo.UserID;
                            cti.DateModified = DateTime.Now;
                            break;
                    }
                }
            }

            #endregion Finding TotalValue by TypeOfValue

            // Every total below is read from updatedItems once: after the mapping, and before the
            // passes that rewrite items. A pass that writes one code therefore does not change the
            // totals it assigns to later codes. Each pair gives the local total and, when called
            // with true, the foreign-currency total.
            var CTC_T_Total = TRCTCCalculations.DefineCTC_T_Total(updatedItems);
            var FC_CTC_T_Total = TRCTCCalculations.DefineCTC_T_Total(updatedItems, true);
            var CTC_U_Total = TRCTCCalculations.DefineCTC_U_Total(updatedItems);
            var FC_CTC_U_Total = TRCTCCalculations.DefineCTC_U_Total(updatedItems, true);
            var CTC_B_Total = TRCTCCalculations.DefineCTC_B_Total(updatedItems);
            var FC_CTC_B_Total = TRCTCCalculations.DefineCTC_B_Total(updatedItems, true);
            var CTC_D_Total = TRCTCCalculations.DefineCTC_D_Total(updatedItems);
            var FC_CTC_D_Total = TRCTCCalculations.DefineCTC_D_Total(updatedItems, true);
            var CTC_E_Total = TRCTCCalculations.DefineCTC_E_Total(updatedItems);
            var FC_CTC_E_Total = TRCTCCalculations.DefineCTC_E_Total(updatedItems, true);
            var CTC_C_Total = TRCTCCalculations.DefineCTC_C_Total(updatedItems);
            var FC_CTC_C_Total = TRCTCCalculations.DefineCTC_C_Total(updatedItems, true);
            var CTC_F_Total = TRCTCCalculations.DefineCTC_F_Total(updatedItems);
            var FC_CTC_F_Total = TRCTCCalculations.DefineCTC_F_Total(updatedItems, true);
            var CTC_G_Total = TRCTCCalculations.DefineCTC_G_Total(updatedItems);
            var FC_CTC_G_Total = TRCTCCalculations.DefineCTC_G_Total(updatedItems, true);
            var CTC_H_Total = TRCTCCalculations.DefineCTC_H_Total(updatedItems);
            var FC_CTC_H_Total = TRCTCCalculations.DefineCTC_H_Total(updatedItems, true);
            var CTC_O_Total = TRCTCCalculations.DefineCTC_O_Total(updatedItems);
            var FC_CTC_O_Total = TRCTCCalculations.DefineCTC_O_Total(updatedItems, true);
            var CTC_W_Total = TRCTCCalculations.DefineCTC_W_Total(updatedItems);
            var FC_CTC_W_Total = TRCTCCalculations.DefineCTC_W_Total(updatedItems, true);
            var CTC_J_Total = TRCTCCalculations.DefineCTC_J_Total(updatedItems);
            var FC_CTC_J_Total = TRCTCCalculations.DefineCTC_J_Total(updatedItems, true);
            var CTC_S_Total = TRCTCCalculations.DefineCTC_S_Total(updatedItems);
            var FC_CTC_S_Total = TRCTCCalculations.DefineCTC_S_Total(updatedItems, true);
            var Revenue_Total = TRCTCCalculations.DefineCTC_Revenue_Total(updatedItems);
            var FC_Revenue_Total = TRCTCCalculations.DefineCTC_Revenue_Total(updatedItems, true);
            var CTC_K_Total = TRCTCCalculations.DefineCTC_K_Total(updatedItems);
            var FC_CTC_K_Total = TRCTCCalculations.DefineCTC_K_Total(updatedItems, true);
            var CTC_V_Rate = TRCTCCalculations.DefineCTC_V_Rate(updatedItems);
            var FC_CTC_V_Rate = TRCTCCalculations.DefineCTC_V_Rate(updatedItems, true);
            var Total_Ratio = TRCTCCalculations.DefineTotal_Ratio(updatedItems);
            var FC_Total_Ratio = TRCTCCalculations.DefineTotal_Ratio(updatedItems, true);
            // Total is taken from the formula items, not from updatedItems.
            var newTotal = TRCTCCalculations.DefineNewItems(newItems);
            var newFCTotal = TRCTCCalculations.DefineNewItems(newItems, true);
            // Used only to round CTC_L in the main pass. Math.Round throws
            // ArgumentOutOfRangeException if this is outside 0 to 28.
            var decimalPlaces = TRCTCCalculations.GetDecimalPlaces(updatedItems);
            var CTC_M_Total = TRCTCCalculations.DefineCTC_M_Total(updatedItems);
            var FC_CTC_M_Total = TRCTCCalculations.DefineCTC_M_Total(updatedItems, true);
            var CTC_N_Total = TRCTCCalculations.DefineCTC_N_Total(updatedItems);
            var FC_CTC_N_Total = TRCTCCalculations.DefineCTC_N_Total(updatedItems, true);

            // The first matching branch wins, so order matters. A code that is also a map key
            // takes the mapped sums, even if a named branch below lists it. Every item reaches
            // some branch, so every item is stamped.
            updatedItems.ForEach(x =>
            {
                // The test uses map keys, not target codes. An item gets a map's sums only if its
                // own code equals that map's key, and the key need not be the target's code.
                if (inCTCMapItems.ContainsKey(x.TRCalculationTaxItem.TaxCode))
                {
                    value = inCTCMapItems[x.TRCalculationTaxItem.TaxCode];
                    x.NewCalculationValue = value;

                    fcValue = inCTCMapItemsFC[x.TRCalculationTaxItem.TaxCode];
                    x.NewFCCalculationValue = fcValue;

                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "X")
                {
                    // X takes the T helper total computed before this pass, not the value copied
                    // onto its type-of-value record.
                    x.NewCalculationValue = CTC_T_Total;
                    x.NewFCCalculationValue = FC_CTC_T_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == Taj.CTCU)
                {
                    x.NewCalculationValue = CTC_U_Total;
                    x.NewFCCalculationValue = FC_CTC_U_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "XA")
                {
                    // XA and XB reach these branches only when they are not map keys, and they are
                    // then zeroed. When XA is a map key, the first branch gives it the mapped sum
                    // instead.
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "XB")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "B")
                {
                    x.NewCalculationValue = CTC_B_Total;
                    x.NewFCCalculationValue = FC_CTC_B_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == Taj.CTCD)
                {
                    // Reassigning the current values leaves this item's numbers as they are; only
                    // the stamp changes. Each later branch of this form does the same.
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "D")
                {
                    x.NewCalculationValue = CTC_D_Total;
                    x.NewFCCalculationValue = FC_CTC_D_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(E)")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "E")
                {
                    x.NewCalculationValue = CTC_E_Total;
                    x.NewFCCalculationValue = FC_CTC_E_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "C")
                {
                    x.NewCalculationValue = CTC_C_Total;
                    x.NewFCCalculationValue = FC_CTC_C_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "F")
                {
                    x.NewCalculationValue = CTC_F_Total;
                    x.NewFCCalculationValue = FC_CTC_F_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(G)")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "G")
                {
                    x.NewCalculationValue = CTC_G_Total;
                    x.NewFCCalculationValue = FC_CTC_G_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(H)")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "H")
                {
                    x.NewCalculationValue = CTC_H_Total;
                    x.NewFCCalculationValue = FC_CTC_H_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(I)")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_J/O_(L)")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "O")
                {
                    x.NewCalculationValue = CTC_O_Total;
                    x.NewFCCalculationValue = FC_CTC_O_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(N)")
                {
                    // These codes are zeroed outright rather than taken from a total.
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(M)")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_W")
                {
                    x.NewCalculationValue = CTC_W_Total;
                    x.NewFCCalculationValue = FC_CTC_W_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_P")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_(P)")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_Q")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_R")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_S")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_O")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_J")
                {
                    x.NewCalculationValue = CTC_J_Total;
                    x.NewFCCalculationValue = FC_CTC_J_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "S")
                {
                    x.NewCalculationValue = CTC_S_Total;
                    x.NewFCCalculationValue = FC_CTC_S_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "Revenue")
                {
                    x.NewCalculationValue = Revenue_Total;
                    x.NewFCCalculationValue = FC_Revenue_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "K")
                {
                    x.NewCalculationValue = CTC_K_Total;
                    x.NewFCCalculationValue = FC_CTC_K_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_V")
                {
                    // CTC_V and TotalRatio get the helper results taken before this pass, just as
                    // the total codes do.
                    x.NewCalculationValue = CTC_V_Rate;
                    x.NewFCCalculationValue = FC_CTC_V_Rate;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "TotalRatio")
                {
                    x.NewCalculationValue = Total_Ratio;
                    x.NewFCCalculationValue = FC_Total_Ratio;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "Total")
                {
                    // Total comes from the formula items built by ApplyTRCForumulas. Its value
                    // does not depend on anything this pass writes.
                    x.NewCalculationValue = newTotal;
                    x.NewFCCalculationValue = newFCTotal;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_L")
                {
                    // Rounds in place with Math.Round's default round-half-to-even rule. At 2
                    // places, 2.345 becomes 2.34 and 2.355 becomes 2.36. Both currencies use the
                    // same number of places.
                    var val = x.NewCalculationValue;
                    x.NewCalculationValue = Math.Round(val, decimalPlaces);

                    var fcVal = x.NewFCCalculationValue;
                    x.NewFCCalculationValue = Math.Round(fcVal, decimalPlaces);

                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_M")
                {
                    // CTC_M is set here from the early total, then overwritten in the last pass
                    // with a total recomputed after CTC_S_PU is known.
                    x.NewCalculationValue = CTC_M_Total;
                    x.NewFCCalculationValue = FC_CTC_M_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_N")
                {
                    // CTC_N keeps the total taken before this pass. Unlike CTC_M it is not
                    // recomputed later, so the last pass writes the same number again.
                    x.NewCalculationValue = CTC_N_Total;
                    x.NewFCCalculationValue = FC_CTC_N_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_T")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_h")
                {
                    // CTC_h, CTC_f, CTC_k and CTC_v keep their values in this pass. They are
                    // zeroed only in the last pass, after the CTC_M total has been recomputed from
                    // the items.
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_f")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_k")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_v")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_O_")
                {
                    value = x.NewCalculationValue;
                    fcValue = x.NewFCCalculationValue;
                    x.NewCalculationValue = value;
                    x.NewFCCalculationValue = fcValue;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else
                {
                    // Any code not listed above is zeroed. This includes CTC_S_PU, which the next
                    // step sets.
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
            });

            // These starting totals for CTC_S_PU are read after the main pass. The per-category XA
            // amounts are then added to them.
            var CTC_S_PU_Total = TRCTCCalculations.DefineCTC_S_PU_Total(updatedItems);
            var FC_CTC_S_PU_Total = TRCTCCalculations.DefineCTC_S_PU_Total(updatedItems, true);
            // Visits each distinct category found across all items' category lists once. Distinct
            // relies on the equality of the category type.
            foreach (var ic in updatedItems.SelectMany(x => x.TRCalculationTaxItem.CompanyIncomeCategoryList).Select(x => x.CompanyIncomeCategory).Distinct())
            {
                // With no XA map key the loop adds nothing, and both totals stay as the helper
                // returned them.
                if (inCTCMapItems.ContainsKey("XA"))
                {
                    var xa = inCTCMapItems["XA"];
                    Tan.ThrowPort7CalculationValueIfInvalid(xa, nameof(xa));
                    // The mutation check is given only the items whose CompanyIncomeCategoryID
                    // matches this category, along with the XA code.
                    Tan.EnsurePort7CalculationMutation(updatedItems.Where(cti => cti.CompanyIncomeCategoryID == ic.CompanyIncomeCategoryID).ToList(), "XA");

                    // A null PrevTaxPayerID counts as 0, so only categories with a positive ID add
                    // the XA sum. For example, XA = 100 over three categories, two of them with
                    // positive IDs, adds 200 to the local total.
                    var addXA = ic.PrevTaxPayerID.GetValueOrDefault() > 0;
                    CTC_S_PU_Total = addXA ? CTC_S_PU_Total + xa : CTC_S_PU_Total;
                    // The FC total calls the helper for every category and passes addXA along. The
                    // helper, not this loop, decides what each category adds in foreign currency.
                    FC_CTC_S_PU_Total += TRCTCCalculations.CalculateFC_CTC_S_PU(updatedItems, addXA, "XA", ic);
                }
            }

            // Only the CTC_S_PU item changes here. Every other item keeps what the main pass gave
            // it.
            updatedItems.ForEach(x =>
            {
                if (x.TRCalculationTaxItem.TaxCode == "CTC_S_PU")
                {
                    x.NewCalculationValue = CTC_S_PU_Total;
                    x.NewFCCalculationValue = FC_CTC_S_PU_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
            });

            // CTC_M is recomputed after CTC_S_PU has its final value and while CTC_h, CTC_f, CTC_k
            // and CTC_v still hold theirs. Moving the zeroing pass above this call would change
            // what the helper reads.
            CTC_M_Total = TRCTCCalculations.DefineCTC_M_Total(updatedItems);
            FC_CTC_M_Total = TRCTCCalculations.DefineCTC_M_Total(updatedItems, true);

            // Writes the recomputed CTC_M, writes CTC_N's earlier total again, and zeroes four
            // codes. All other items keep their values from the earlier passes.
            updatedItems.ForEach(x =>
            {
                if (x.TRCalculationTaxItem.TaxCode == "CTC_M")
                {
                    x.NewCalculationValue = CTC_M_Total;
                    x.NewFCCalculationValue = FC_CTC_M_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_N")
                {
                    x.NewCalculationValue = CTC_N_Total;
                    x.NewFCCalculationValue = FC_CTC_N_Total;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_h")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_f")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_k")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
                else if (x.TRCalculationTaxItem.TaxCode == "CTC_v")
                {
                    x.NewCalculationValue = 0;
                    x.NewFCCalculationValue = 0;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = DateTime.Now;
                }
            });

            // Saves updatedItems after all three passes, with the differences list that was given
            // to the loading call.
            TRCalculationMetaDataManager.SaveBulkTRCTCItems(lockInfo, company, updatedItems, differences);
        }

        /// <summary>
        /// For each map entry, the target is the first item whose code equals the last code in the
        /// entry's list. For each income category of that target, the method sums
        /// NewCalculationValue and NewFCCalculationValue over all other items in that category whose code
        /// is in the list, and writes the sums onto the target. Each category overwrites the
        /// previous sums, so the target ends with the sum for its last category. For example, list
        /// ["A1","A2","T"] with values 10 and 5 on A1 and A2 and 0 on T sets T to 15. The returned
        /// value is the target's local NewCalculationValue. Maps whose target is missing are left
        /// out of the result. A duplicate key would make Add throw.
        /// </summary>
        private static Dictionary<string, decimal> MapItemValues<T>(List<T> items, Dictionary<string, List<string>> maps) where T : BaseObject
        {
            // Keys are the map keys, not the target codes. That is why the main pass can match an
            // item only by a code equal to a key.
            var tempItems = new Dictionary<string, decimal>();

            foreach (var map in maps)
            {
                // The target itself is left out of its own sum, so a total it already holds is
                // not added again.
                var item = items.FirstOrDefault(x => x is TRCTCItem cti && cti.TRCalculationTaxItem.TaxCode == map.Value.Last());
                if (item != null)
                {
                    // The double cast is needed because T is only known to be a BaseObject. The
                    // pattern match above already guarantees this item is a TRCTCItem.
                    var castItem = (TRCTCItem)(BaseObject)item;
                    // If the target has no categories, its values are not touched. The returned
                    // value is then whatever the target held before.
                    foreach (var compIncCat in castItem.TRCalculationTaxItem.CompanyIncomeCategoryList.Distinct())
                    {
                        // Items that are not TRCTCItem are skipped. Only the target instance is
                        // excluded, so a second item with the target's code still counts if that
                        // code is in the list. An empty match sums to 0.
                        var value = items.Where(x => x is TRCTCItem cti && !ReferenceEquals(cti, castItem) && cti.TRCalculationTaxItem.CompanyIncomeCategoryList.Contains(compIncCat) && map.Value.Contains(cti.TRCalculationTaxItem.TaxCode))
                                         .Sum(x => ((TRCTCItem)(BaseObject)x).NewCalculationValue);

                        var fcValue = items.Where(x => x is TRCTCItem cti && !ReferenceEquals(cti, castItem) && cti.TRCalculationTaxItem.CompanyIncomeCategoryList.Contains(compIncCat) && map.Value.Contains(cti.TRCalculationTaxItem.TaxCode))
                                         .Sum(x => ((TRCTCItem)(BaseObject)x).NewFCCalculationValue);


                        // Items change in place, so a later map whose list includes this target
                        // reads the new sum. Maps run in the dictionary's enumeration order.
                        castItem.NewCalculationValue = value;
                        castItem.NewFCCalculationValue = fcValue;
                    }
                    tempItems.Add(map.Key, castItem.NewCalculationValue);
                }
            }
            return tempItems;
        }

        /// <summary>
        /// Runs MapItemValues one map at a time and returns each target's NewFCCalculationValue.
        /// </summary>
        private static Dictionary<string, decimal> MapItemFCValues(List<TRCTCItem> items, Dictionary<string, List<string>> maps)
        {
            // Keyed by map key. Each value is the target's NewFCCalculationValue after that map
            // has run.
            var fcItems = new Dictionary<string, decimal>();
            foreach (var map in maps)
            {
                // Each single-map call rewrites both of the target's values from the current items
                // before its FC value is read. Writes made by earlier maps are therefore visible
                // to later ones.
                MapItemValues(items, new Dictionary<string, List<string>> { { map.Key, map.Value } });
                // This repeats the target search of MapItemValues, so the same first item is read.
                // A missing target adds no key.
                var item = items.FirstOrDefault(x => x.TRCalculationTaxItem.TaxCode == map.Value.Last());
                if (item != null)
                    fcItems.Add(map.Key, item.NewFCCalculationValue);
            }
            return fcItems;
        }

        /// <summary>
        /// Builds unsaved TRCTCItem objects that hold only a tax code and NewCalculationValue: one
        /// per mapped sum, then one per formula. Formulas read computedValues with the indexer, so
        /// every key a formula uses must already be present; otherwise KeyNotFoundException is
        /// thrown and the formula items after it are never built.
        /// </summary>
        public static List<TRCTCItem> ApplyTRCForumulas(Dictionary<string, decimal> inCTCMapItems)
        {
            var newItems = new List<TRCTCItem>();
            var computedValues = new Dictionary<string, decimal>();

            /// <summary>
            /// Adds an item to the newItems list and to the computedValues dictionary.
            /// </summary>
            /// <param name="taxCode">The taxcode of the item</param>
            /// <param name="value">The calculated value of the item</param>
            var addItem = new Action<string, decimal>((taxCode, value) =>
            {
                var tRCTCItem = new TRCTCItem
                {
                    TRCalculationTaxItem = new TRCalculationTaxItem
                    {
                        TaxCode = taxCode
                    },
                    NewCalculationValue = value
                };
                newItems.Add(tRCTCItem);

                // newItems receives every item, but computedValues keeps only the first value for
                // each code. A repeated code therefore does not change what later formulas read.
                if (!computedValues.ContainsKey(tRCTCItem.TRCalculationTaxItem.TaxCode))
                    computedValues.Add(tRCTCItem.TRCalculationTaxItem.TaxCode, tRCTCItem.NewCalculationValue);
            });

            foreach (var input in inCTCMapItems)
            {
                // A map key K becomes the code CTC_K_S. For example, key W with sum 40 becomes
                // CTC_W_S = 40.
                addItem($"CTC_{input.Key}_S", input.Value);
            }

            addItem("CTC_W", computedValues["CTC_W_S"] + computedValues["CTC_W_T"]);
            addItem("CTC_J", computedValues["CTC_J_S"] + computedValues["CTC_J_T"]);
            // CTC_S is the sum of the same four values used for CTC_W and CTC_J, so it equals
            // CTC_W plus CTC_J.
            addItem("CTC_S", computedValues["CTC_J_S"] + computedValues["CTC_J_T"] + computedValues["CTC_W_S"] + computedValues["CTC_W_T"]);
            // CTC_K and CTC_V are differences: with CTC_K_S = 10 and CTC_K_T = 4, CTC_K is 6.
            addItem("CTC_K", computedValues["CTC_K_S"] - computedValues["CTC_K_T"]);
            addItem("CTC_V", computedValues["CTC_V_S"] - computedValues["CTC_V_T"]);
            // Adds both K values and subtracts both V values. With K values 10 and 4 and V values
            // 3 and 2, TotalRatio is 9.
            addItem("TotalRatio", computedValues["CTC_K_S"] + computedValues["CTC_K_T"] - computedValues["CTC_V_S"] - computedValues["CTC_V_T"]);
            // Total sums both values of A, B, D, E, C, F, G, H, O and N.
            addItem("Total", computedValues["CTC_A_S"] + computedValues["CTC_A_T"] + computedValues["CTC_B_S"] + computedValues["CTC_B_T"] + computedValues["CTC_D_S"] +
                            computedValues["CTC_D_T"] + computedValues["CTC_E_S"] + computedValues["CTC_E_T"] + computedValues["CTC_C_S"] + computedValues["CTC_C_T"] + computedValues["CTC_F_S"] + computedValues["CTC_F_T"] + computedValues["CTC_G_S"] +
                            computedValues["CTC_G_T"] + computedValues["CTC_H_S"] + computedValues["CTC_H_T"] + computedValues["CTC_O_S"] + computedValues["CTC_O_T"] + computedValues["CTC_N_S"] + computedValues["CTC_N_T"]);

            // CTC_M sums the same terms as Total, except for the O and N pairs.
            addItem("CTC_M", computedValues["CTC_A_S"] + computedValues["CTC_A_T"] + computedValues["CTC_B_S"] + computedValues["CTC_B_T"] + computedValues["CTC_D_S"] + computedValues["CTC_D_T"] +
                             computedValues["CTC_E_S"] + computedValues["CTC_E_T"] + computedValues["CTC_C_S"] + computedValues["CTC_C_T"] + computedValues["CTC_F_S"] + computedValues["CTC_F_T"] + computedValues["CTC_G_S"] + computedValues["CTC_G_T"] +
                             computedValues["CTC_H_S"] + computedValues["CTC_H_T"]);

            return newItems;
        }

    }
}
