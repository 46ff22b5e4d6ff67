using AutoMapper;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using RenveFen.Data;
using RenveFen.Data.Helpers;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Logic.Calculations.Accrual.GLR;
using RenveFen.Logic.Calculations.Accrual.CFC;
using System.Data.Entity;
using Z.EntityFramework.Extensions;
using DevExpress.Data.Filtering;
using System.Net.Mail;
using EntityState = System.Data.Entity.EntityState;
using Newtonsoft.Json;
using System.Data.Entity.Infrastructure;

// ReSharper disable LocalizableElement
namespace RenveFen.Logic
{
    public static partial class CTCLogic
    {
        // Cells the built client controls post under their own cell type (by control type, as one type can mean
        // another thing on another screen): value cells, item-label cells, then group-label cells.
        private static readonly (string ControlType, CellType CellType)[] ClientValueCells = { ("DTC", CellType.Formula), ("CTL", CellType.Locked), ("RTC", CellType.Numeric), ("RTL", CellType.Value), ("TR_DTC", CellType.Data), ("GLR", CellType.Currency), ("CTC", CellType.Amount), ("CFC", CellType.UserInputted), ("TR_CTC", CellType.EditableOnline) };
        private static readonly (string ControlType, CellType CellType)[] ClientItemLabelCells = { ("DTC", CellType.Input), ("CTL", CellType.Comments), ("RTL", CellType.Comment), ("TR_CTC", CellType.DescriptionArea) };
        private static readonly (string ControlType, CellType CellType)[] ClientGroupLabelCells = { ("RTL", CellType.Description), ("CTC", CellType.Genericlable), ("CTC", CellType.Group) };

        public static async Task<List<string>> UpdateListOfCellValues(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            List<string> updateCellErrorList = new List<string>();
            // The lock is taken before the try block. If acquiring it throws, the finally block
            // does not run and no removal is attempted.
            await AccessLogic.GetLockOrFail(db, lockInfo);
            try
            {
                // UpdateCell for All TaxCategory Values and the client's value cells (ClientValueCells; GLR's go to the amount blocks below)
                var hasTaxCategoryValues = cellValues.Where(x => x.CellType == CellType.TaxCategory || ClientValueCells.Contains((x.ControlType, x.CellType))).ToList();
                // Each cell type is handled in its own pass, in a fixed order. Tax categories run
                // first, then the GLR amount columns that depend on that same subset, then the
                // other types.
                if (hasTaxCategoryValues.Count > 0)
                {
                    // Routing uses the first cell's control type for the whole group. Cells with
                    // another control type are sent to the same routine as the first one.
                    var firstTaxCategoryValue = hasTaxCategoryValues.First(); // Assuming control type is the same for all TaxCategory values
                    // A control type with no matching case skips the update silently. No error is
                    // added for it.
                    switch (firstTaxCategoryValue.ControlType)
                    {
                        case "CFC":
                            await CfcOperations.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "CTL":
                            await CTLLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "DTC":
                            await DTCLogic.UpdateItem(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "RTC":
                            await RTCLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "RTL":
                            await RTLLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
#if NOT_YET_COMPILING // the provisional layer is not built: ProvCTCLogic.UpdateCellValue (ProvCTCLogic.GetXMLAndUpdateCells.cs, listed out) waits on UpdateCTCCellValuePassthrough and ProvCalculationLogic.CalculateProvisional, ProvRTCLogic.UpdateCellValue (ProvRTCLogic.GetXMLAndUpdateCells.cs, listed out) on ProvCalculationLogic.CalculateProvRTC; until it builds, a PROV_CTC/PROV_RTC paste matches no case and updates nothing
                        case "PROV_CTC":
                            await ProvCTCLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "PROV_RTC":
                            await ProvRTCLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
#endif
                        case "TR_DTC":
                            await TRDTCLogic.UpdateItem(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "TR_CTC":
                            await TRCTCLogic.UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                        case "CTC":
                            await UpdateCellValue(db, hasTaxCategoryValues, lockInfo);
                            break;
                    }
                }
                // UpdateCell for All ORIGINALAMOUNT Values
                var hasORIGINALAMOUNTValues = hasTaxCategoryValues.Where(x => x.ORIGINALAMOUNT == "OriginalAmount").ToList();
                if (hasORIGINALAMOUNTValues.Count > 0)
                {
                    await GeneralLedgerReconLogic.UpdateGLROriginalValue(db, hasORIGINALAMOUNTValues, lockInfo);
                }
                // UpdateCell for All RENVEFENAMOUNT Values
                var hasRENVEFENAMOUNTValues = hasTaxCategoryValues.Where(x => x.RENVEFENAMOUNT == "RenveFenAmount").ToList();
                if (hasRENVEFENAMOUNTValues.Count > 0)
                {
                    await GeneralLedgerReconLogic.UpdateGLRCapturedValue(db, hasRENVEFENAMOUNTValues, lockInfo);
                }
                // UpdateCell for All Calculation Item Values and the client's item-label cells (ClientItemLabelCells)
                var hasCalculationItemValues = cellValues.Where(x => x.CellType == CellType.CalculationItem || ClientItemLabelCells.Contains((x.ControlType, x.CellType))).ToList();
                if (hasCalculationItemValues.Count > 0)
                {
                    // A control type not listed here, such as PROV_CTC, leaves these cells
                    // unapplied. The error list also stays as it was.
                    var firstCalculationItemValue = hasCalculationItemValues.First(); // Assuming control type is the same for all CalculationItem values
                    switch (firstCalculationItemValue.ControlType)
                    {
                        case "CTC":
                            // This assignment replaces the error list rather than adding to it.
                            // Only the account-number step further down appends, so messages from
                            // both steps reach the caller.
                            updateCellErrorList = await CTCLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "DTC":
                            updateCellErrorList = await DTCLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "RTC":
                            updateCellErrorList = await RTCLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "RTL":
                            updateCellErrorList = await RTLLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "CTL":
                            updateCellErrorList = await CTLLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "GLR":
                            updateCellErrorList = await GeneralLedgerReconLogic.UpdateGLRDescription(db, hasCalculationItemValues, lockInfo);
                            break;
                        case "TR_CTC":
                            updateCellErrorList = await TRCTCLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
#if NOT_YET_COMPILING // TRDTCLogic.UpdateCalculationItem: both copies are another model (TRDTCLogic.SwapNonMonetaryAndUnmap.cs: CalculationItem.TemplateColumn/CalculationColumn, TRDTCItem.AccountCode, SwapSourceToDTC/SwapDTCToSource; TRDTCLogic.ItemOperationsOtherVersion.cs: TRDTCItem.CA/TB/CalculationCA/CalculationTB/SyncKey, AuditInfo, db.GetID exist nowhere); until one builds, a TR_DTC item paste matches no case and updates nothing
                        case "TR_DTC":
                            updateCellErrorList = await TRDTCLogic.UpdateCalculationItem(db, hasCalculationItemValues, lockInfo);
                            break;
#endif
                    }
                }
                // UpdateCell for All Calculation Group Values and the client's group-label cells (ClientGroupLabelCells; the CFC screen posts its Group cells as CTC)
                var hasCalculationGroupValues = cellValues.Where(x => x.CellType == CellType.CalculationGroup || ClientGroupLabelCells.Contains((x.ControlType, x.CellType))).ToList();
                if (hasCalculationGroupValues.Count > 0)
                {
                    // Only the control types listed here are handled for groups. DTC and the PROV
                    // screens fall through without any update.
                    var firstCalculationGroupValue = hasCalculationGroupValues.First(); // Assuming control type is the same for all CalculationGroup values
                    switch (firstCalculationGroupValue.ControlType)
                    {
                        case "CTC":
                            await CTCLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
                        case "RTC":
                            await RTCLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
                        case "RTL":
                            await RTLLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
#if NOT_YET_COMPILING // CTLLogic.UpdateCalculationGroup: the CTLLogic.UpdateCalculationGroup.cs copy (listed out) writes the pasted cell through XmlDataGridMultiplePaste.ApplyToCalculationGroup with DatabaseSelector.SelectCTLLineItem/SelectCTLOBLineItem, which exist nowhere and whose work cannot be derived (the CTLLogic.UpdateCellValuePassthrough.cs and ITL copies are other programs); until it builds, a CTL group paste matches no case and updates nothing
                        case "CTL":
                            await CTLLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
#endif
                        case "TR_CTC":
                            await TRCTCLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
                        case "TR_RTC":
                            await TRRTCLogic.UpdateCalculationGroup(db, hasCalculationGroupValues, lockInfo);
                            break;
                    }
                }
                // UpdateCell for All Transitional Credit Refined Values
                var hasTransitionalCreditRefinedValues = cellValues.Where(x => x.CellType == CellType.TransitionalCreditRefined).ToList();
                if (hasTransitionalCreditRefinedValues.Count > 0)
                {
                    // Only the RTC screen handles refined transitional credits. Any other control
                    // type leaves these cells unapplied.
                    var firstTransitionalCreditRefinedValue = hasTransitionalCreditRefinedValues.First(); // Assuming control type is the same for all Transitional Credit Refined values
                    // ReSharper disable once ConvertSwitchStatementToSwitchExpression
                    switch (firstTransitionalCreditRefinedValue.ControlType)
                    {
                        case "RTC":
                            await RTCLogic.UpdateTransitionalCreditRefined(db, hasTransitionalCreditRefinedValues, lockInfo);
                            break;
                    }
                }
                // UpdateCell for All Transitional Credit Unrefined Values
                var hasTransitionalCreditUnrefinedValues = cellValues.Where(x => x.CellType == CellType.TransitionalCreditUnrefined).ToList();
                if (hasTransitionalCreditUnrefinedValues.Count > 0)
                {
                    // Only the RTC screen handles unrefined transitional credits. Any other
                    // control type leaves these cells unapplied.
                    var firstTransitionalCreditUnrefinedValue = hasTransitionalCreditUnrefinedValues.First(); // Assuming control type is the same for all Transitional Credit Unrefined values
                    // ReSharper disable once ConvertSwitchStatementToSwitchExpression
                    switch (firstTransitionalCreditUnrefinedValue.ControlType)
                    {
                        case "RTC":
                            await RTCLogic.UpdateTransitionalCreditUnrefined(db, hasTransitionalCreditUnrefinedValues, lockInfo);
                            break;
                    }
                }
                // UpdateCell for All GLR Journal Values and the GLR client's journal value (PlainNumber) cells
                var hasGlrJournalValues = cellValues.Where(x => x.CellType == CellType.GLRJournal || (x.ControlType == "GLR" && x.CellType == CellType.PlainNumber)).ToList();
                if (hasGlrJournalValues.Count > 0)
                {
                    await GeneralLedgerReconLogic.UpdateGLRJournalValue(db, hasGlrJournalValues, lockInfo);
                }
                // UpdateCell for All GLR CR Journal Values
                var hasGlrCRJournalValues = cellValues.Where(x => x.CellType == CellType.GLRCRJournal).ToList();
                if (hasGlrCRJournalValues.Count > 0)
                {
                    await GeneralLedgerReconLogic.UpdateGLRJournalCR(db, hasGlrCRJournalValues, lockInfo);
                }

                // UpdateCell for All GLR QuickAccess Values
                var hasGlrQuickAccessValues = cellValues.Where(x => x.CellType == CellType.JsonQuickAccessField).ToList();
                if (hasGlrQuickAccessValues.Count > 0)
                {
                    // Unlike the other updates, this call receives no lock information.
                    await GeneralLedgerReconLogic.UpdateJsonQuickAccessField(db, hasGlrQuickAccessValues);
                }

                // UpdateCell for All GLR Account Number Values and the GLR client's account (DiamondControl) cells
                var hasAccountNumberValues = cellValues.Where(x => x.CellType == CellType.GLRAccountProvisionNumber || (x.ControlType == "GLR" && x.CellType == CellType.DiamondControl)).ToList();
                if (hasAccountNumberValues.Count > 0)
                {
                    // Messages from the account-number update are appended, so they are kept
                    // alongside any calculation-item messages returned earlier.
                    var glr = await GeneralLedgerReconLogic.UpdateGlrAccountNumber(db, hasAccountNumberValues, lockInfo);
                    updateCellErrorList.AddRange(glr);

                }

#if NOT_YET_COMPILING // the provisional layer is not built: ProvRTCLogic.UpdateTransitionalCreditRefined/Unrefined (ProvRTCLogic.TransitionalCreditUpdates.cs, listed out) need ProvCalculationLogic.CalculateProvRTC; until it builds, provisional tax accrual and balance sheet cells update nothing
                // UpdateCell for All Provisional Tax Accrual
                var hasProvisionalTaxAccrualCellTypes = cellValues.Where(x => x.CellType == CellType.ProvisionalTaxAccrualAddition || x.CellType == CellType.ProvisionalTaxAccrualSubtraction
                                                                      || x.CellType == CellType.AnnualTaxAccrual).ToList();
                if (hasProvisionalTaxAccrualCellTypes.Count > 0)
                {
                    await ProvRTCLogic.UpdateTransitionalCreditRefined(db, hasProvisionalTaxAccrualCellTypes, lockInfo);
                }

                // UpdateCell for All Provisional Tax Balance Sheet
                var hasProvisionalBalanceSheetCellTypes = cellValues.Where(x => x.CellType == CellType.ProvisionalTaxBalanceSheetAddition || x.CellType == CellType.ProvisionalTaxBalanceSheetSubtraction || x.CellType == CellType.ProvisionalTaxBalanceSheetSubtotal).ToList();
                if (hasProvisionalBalanceSheetCellTypes.Count > 0)
                {
                    await ProvRTCLogic.UpdateTransitionalCreditUnrefined(db, hasProvisionalBalanceSheetCellTypes, lockInfo);
                }
#endif
            }
            finally
            {
                // The lock is released only when it was taken for this single call. A lock the
                // caller holds for longer is left in place, even when an update above throws.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }

            // The list is empty when no step reported anything, including when the batch itself
            // was empty.
            return updateCellErrorList;
        }
    }
}
