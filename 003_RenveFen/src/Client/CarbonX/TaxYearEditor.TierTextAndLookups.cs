/*
 * Supplies the editor's grid behaviour: tier display text, fuel-name lookups, a mapping between
 * two calculation enums, a context-menu entry and disposal. Every method is wrapped in the same
 * tracing shape. Entry is traced only when Log.ShouldTrace allows it. The body runs inside a try,
 * and exceptions are traced under the name "$exception" and rethrown unchanged. Return values are
 * traced on leave. The display-text handler depends on the Year and
 * CurrentCalculationLabelSelected state of the editor, and the lookup reads the four reference
 * lists that the editor holds.
 */
using DevExpress.XtraEditors;
using System;
using System.Diagnostics;
using System.Linq;

namespace RenveFen.Client.CarbonX
{
    public partial class TaxYearEditor : XtraUserControl, RenveFen.Client.UserControls.Generic.IEditorControl
    {

        /// <summary>
        /// Runs once for each displayed cell of the grid and only rewrites the text of cells in the
        /// Tier column.
        /// </summary>
        private void SetCustomDisplayTextForTier(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            const string methodName = "SetCustomDisplayTextForTier(Object, CustomColumnDisplayTextEventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var parameterNames = new[] { "sender", "e" };
            var parameterValues = new object[] { sender, e };
            // This stays 0 when entry isn't traced, so a traced leave can then receive a start
            // timestamp of 0.
            long startTimestamp = 0;
            if (Log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // Both conditions come from editor state, not from the row. For example, a 2023
                // year or a non-Network label leaves every Tier cell showing its normal text.
                if (e.Column.FieldName == "Tier" && Year.StartDate.Year >= 2024
                    && CurrentCalculationLabelSelected == Data.DTO.CarbonX.CalculationLabel.Network)
                {
                    // e.Value is stringified and parsed against both tier enums. Enum.TryParse
                    // also accepts numeric strings, so "1" parses into either enum. A null Value
                    // throws here, and the catch below traces and rethrows it.
                    if (Enum.TryParse<Data.DTO.CarbonX.NCVTier>(e.Value.ToString(), out var resultNCV)
                        && resultNCV != RenveFen.Data.DTO.CarbonX.NCVTier.tier3)
                    {
                        e.DisplayText = CARBON_TAX_TIER_TEXT;
                    }
                    // Both checks run independently. A value that parses in either enum as
                    // anything other than tier3 gets the carbon-tax text, and tier3 keeps its
                    // default text.
                    if (Enum.TryParse<Data.DTO.CarbonX.EmissionFactorTier>(e.Value.ToString(), out var resultEmissionFactor)
                        && resultEmissionFactor != RenveFen.Data.DTO.CarbonX.EmissionFactorTier.tier3)
                    {
                        e.DisplayText = CARBON_TAX_TIER_TEXT;
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw preserves the original stack trace after the exception has been
                // traced.
                throw;
            }

            if (Log.ShouldTrace(methodName, traceLevel, null, null))
            {
                Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Resolves an id to the Fuel text of the row in the reference list chosen by the table
        /// kind.
        /// </summary>
        private string GetReferenceTableItem(RenveFen.Data.DTO.CarbonX.ReferenceTable referenceTable, int id)
        {
            const string methodName = "GetReferenceTableItem(ReferenceTable, Int32)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var parameterNames = new[] { "referenceTable", "id" };
            var parameterValues = new object[] { referenceTable, id };
            long startTimestamp = 0;
            if (Log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // Each arm returns DEFAULT_NULL_TEXT when no row has the id or the matching row's
                // Fuel is null. An unlisted table kind also yields it. SingleOrDefault throws if
                // two rows share the id, and that exception is traced and rethrown.
                result = referenceTable switch
                {
                    Data.DTO.CarbonX.ReferenceTable.NCV => _referenceTableNCVDto.SingleOrDefault(r => r.Id == id)?.Fuel ?? DEFAULT_NULL_TEXT,
                    Data.DTO.CarbonX.ReferenceTable.EmissionFactorCH4 => _referenceTableEFCH4.SingleOrDefault(r => r.Id == id)?.Fuel ?? DEFAULT_NULL_TEXT,
                    Data.DTO.CarbonX.ReferenceTable.EmissionFactorCO2 => _referenceTableEFCO2.SingleOrDefault(r => r.Id == id)?.Fuel ?? DEFAULT_NULL_TEXT,
                    Data.DTO.CarbonX.ReferenceTable.EmissionFactorN2O => _referenceTableEFN2O.SingleOrDefault(r => r.Id == id)?.Fuel ?? DEFAULT_NULL_TEXT,
                    _ => DEFAULT_NULL_TEXT
                };
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // The single null name marks the traced value as the return value rather than a
            // parameter.
            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (Log.ShouldTrace(methodName, traceLevel, returnNames, returnValues))
            {
                Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

        /// <summary>
        /// Mobile and Stationary map to their namesakes. Every other calculation type falls into
        /// Other, so new enum members also become Other unless an arm is added.
        /// </summary>
        private static Data.DTO.CarbonX.StationaryOrMobile MapCarbonCalculationTypeToStationaryOrMobile(Data.DTO.CarbonX.CarbonCalculationType calcType)
        {
            const string methodName = "MapCarbonCalculationTypeToStationaryOrMobile(CarbonCalculationType)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var parameterNames = new[] { "calcType" };
            var parameterValues = new object[] { calcType };
            long startTimestamp = 0;
            if (Log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            Data.DTO.CarbonX.StationaryOrMobile result;
            try
            {
                // The switch expression cannot throw for an enum input because the discard arm
                // covers all values. The catch only keeps the shared tracing shape.
                result = calcType switch
                {
                    Data.DTO.CarbonX.CarbonCalculationType.Mobile => Data.DTO.CarbonX.StationaryOrMobile.Mobile,
                    Data.DTO.CarbonX.CarbonCalculationType.Stationary => Data.DTO.CarbonX.StationaryOrMobile.Stationary,
                    _ => Data.DTO.CarbonX.StationaryOrMobile.Other
                };
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (Log.ShouldTrace(methodName, traceLevel, returnNames, returnValues))
            {
                Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

        /// <summary>
        /// Extends the grid's context menu when the right-click lands on a data row cell. Headers,
        /// empty space and group rows are left unchanged.
        /// </summary>
        private void gridView1_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            const string methodName = "gridView1_PopupMenuShowing(Object, PopupMenuShowingEventArgs)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var parameterNames = new[] { "sender", "e" };
            var parameterValues = new object[] { sender, e };
            long startTimestamp = 0;
            if (Log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                if (e.HitInfo.InRowCell)
                {
                    // The match is on the column caption, not the field name, so renaming a
                    // caption changes which columns get the item. Only "NCV" exactly and captions
                    // starting with "EF" qualify.
                    if (e.HitInfo.Column.Caption == "NCV" ||
                    e.HitInfo.Column.Caption.StartsWith("EF"))
                    {
                        e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(
                            "Try to find matching data for other columns...",
                            (o, args) =>
                            {
                            }));
                    }
                }
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            if (Log.ShouldTrace(methodName, traceLevel, null, null))
            {
                Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern. Designer components are released only on an
        /// explicit Dispose (disposing true), not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            const string methodName = "Dispose(Boolean)";
            var traceLevel = new[] { Tuple.Create("traceLevel", "2") };
            var parameterNames = new[] { "disposing" };
            var parameterValues = new object[] { disposing };
            long startTimestamp = 0;
            if (Log.ShouldTrace(methodName, traceLevel, parameterNames, parameterValues))
            {
                Log.TraceEnter(methodName, traceLevel, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            try
            {
                // components can be null when the designer created no components, hence the check.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                // This runs after the components are released. If components.Dispose throws,
                // base.Dispose is skipped and the exception is traced and rethrown.
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (Log.ShouldTrace(methodName, traceLevel, exceptionNames, exceptionValues))
                {
                    Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }

            // The leave trace carries no names or values because Dispose returns nothing.
            if (Log.ShouldTrace(methodName, traceLevel, null, null))
            {
                Log.TraceLeave(methodName, traceLevel, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }
    }
}
