/*
 * Moves a list element one position up (toward index 0) or down by swapping it with its neighbour.
 * Nothing changes when the element is already at that end of the list. The extension method
 * changes the caller's IList in place. It follows the shared tracing pattern: it logs arguments on
 * entry, logs any exception before rethrowing it, and logs a plain leave on success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public static class ListExtensions
    {
        private static LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(ListExtensions));

        #region Methods

        /// <summary>
        /// Given an item at a certain index within a list, this method will swap it with the one ahead or before it in the list.
        /// </summary>
        public static void MoveItem<T>(this IList<T> list, int indexToMove, bool moveUp)
        {
            string[] parameterNames = { "list", "indexToMove", "moveUp" };
            object[] parameterValues = { list, indexToMove, moveUp };
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (_tracer.ShouldTrace("MoveItem(IList`1, Int32, Boolean)", traceOptions, parameterNames, parameterValues))
            {
                _tracer.TraceEnter("MoveItem(IList`1, Int32, Boolean)", traceOptions, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            try
            {
                if (moveUp)
                {
                    // Index 0 has no earlier neighbour, so moving up does nothing there; for
                    // example, index 2 swaps with index 1. Negative or too-large indexes are not
                    // checked, so they fail in the indexer and reach the catch.
                    if (indexToMove != 0)
                    {
                        T aux1 = list[indexToMove - 1];
                        list[indexToMove - 1] = list[indexToMove];
                        list[indexToMove] = aux1;
                    }
                }
                else
                {
                    // The last index has no later neighbour; with Count 4, index 3 stays put and
                    // index 1 swaps with 2. For an empty list Count - 1 is -1, so index 0 passes
                    // this test and the indexer throws.
                    if (indexToMove != list.Count - 1)
                    {
                        T aux2 = list[indexToMove + 1];
                        list[indexToMove + 1] = list[indexToMove];
                        list[indexToMove] = aux2;
                    }
                }
            }
            catch (Exception ex)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { ex };
                if (_tracer.ShouldTrace("MoveItem(IList`1, Int32, Boolean)", traceOptions, exceptionNames, exceptionValues))
                {
                    _tracer.TraceLeave("MoveItem(IList`1, Int32, Boolean)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // The original exception is rethrown after tracing, so callers still see the
                // indexer's error.
                throw;
            }
            if (_tracer.ShouldTrace("MoveItem(IList`1, Int32, Boolean)", traceOptions, null, null))
            {
                _tracer.TraceLeave("MoveItem(IList`1, Int32, Boolean)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion
    }
}
