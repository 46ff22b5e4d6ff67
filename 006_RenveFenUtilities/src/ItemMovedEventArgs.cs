using System;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    #region Custom EventArgs

    /// <summary>
    /// Event data for EventHandler with a type parameter.
    /// To be used when processing lists to report that an item has been added, updated, or deleted.
    /// </summary>
    public class ItemMovedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// One tracer is shared by all instances of each closed generic type, since a static field
        /// in a generic class exists once per type argument.
        /// </summary>
        private static LoggerAdapter _tracer = LogManagerAdapter.GetLogger(typeof(ItemMovedEventArgs<T>));

        #region Properties

        private readonly T _item;

        /// <summary>
        /// The item that is moving within the list.
        /// </summary>
        public T Item
        {
            get
            {
                // The trace options array is rebuilt on every call, so each read of Item allocates
                // even when tracing is off.
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                // ShouldTrace is asked separately before entry and before leave, so an entry can
                // be logged without a matching leave if the answer changes between calls;
                // startTimestamp then stays 0.
                if (_tracer.ShouldTrace("get_Item()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_Item()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                T item = _item;
                string[] returnNames = { null };
                // The item is boxed into the return values array before the trace check, so a
                // value-type T is boxed on every read.
                object[] returnValues = { item };
                if (_tracer.ShouldTrace("get_Item()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_Item()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return item;
            }
        }

        private readonly int _sourceIndex;

        /// <summary>
        /// The original index of the item within the list.
        /// </summary>
        public int SourceIndex
        {
            get
            {
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("get_SourceIndex()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_SourceIndex()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                // The value is copied to a local first so the same number that is logged is the
                // one returned.
                int sourceIndex = _sourceIndex;
                string[] returnNames = { null };
                object[] returnValues = { sourceIndex };
                if (_tracer.ShouldTrace("get_SourceIndex()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_SourceIndex()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return sourceIndex;
            }
        }

        private readonly int _destinationIndex;

        /// <summary>
        /// The index where the item will be moved to.
        /// </summary>
        public int DestinationIndex
        {
            get
            {
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("get_DestinationIndex()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_DestinationIndex()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                int destinationIndex = _destinationIndex;
                string[] returnNames = { null };
                object[] returnValues = { destinationIndex };
                if (_tracer.ShouldTrace("get_DestinationIndex()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_DestinationIndex()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return destinationIndex;
            }
        }

        private readonly int _count;

        /// <summary>
        /// The amount of items being moved.
        /// </summary>
        public int Count
        {
            get
            {
                Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
                long startTimestamp = 0;
                if (_tracer.ShouldTrace("get_Count()", traceOptions, null, null))
                {
                    _tracer.TraceEnter("get_Count()", traceOptions, null, null);
                    startTimestamp = Stopwatch.GetTimestamp();
                }
                int count = _count;
                string[] returnNames = { null };
                object[] returnValues = { count };
                if (_tracer.ShouldTrace("get_Count()", traceOptions, returnNames, returnValues))
                {
                    _tracer.TraceLeave("get_Count()", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
                }
                return count;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Populates a new instance of the ItemMovedEventArgs class with the specified item and indexes.
        /// </summary>
        /// <param name="item">The item that is being moved.</param>
        /// <param name="sourceIndex">The original index of the item.</param>
        /// <param name="destinationIndex">The destination index where the item will be moved to.</param>
        public ItemMovedEventArgs(T item, int sourceIndex, int destinationIndex)
            : this(item, sourceIndex, destinationIndex, 1)
        {
            // This body runs only after the four-argument constructor has finished, so that
            // constructor's entry and leave are logged before this one's entry.
            string[] parameterNames = { "item", "sourceIndex", "destinationIndex" };
            object[] parameterValues = { item, sourceIndex, destinationIndex };
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (_tracer.ShouldTrace(".ctor(T, Int32, Int32)", traceOptions, parameterNames, parameterValues))
            {
                _tracer.TraceEnter(".ctor(T, Int32, Int32)", traceOptions, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            // Entry and leave are logged with no work between them; the fields were already set by
            // the chained constructor, which stored a count of 1.
            if (_tracer.ShouldTrace(".ctor(T, Int32, Int32)", traceOptions, null, null))
            {
                _tracer.TraceLeave(".ctor(T, Int32, Int32)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Populates a new instance of the ItemMovedEventArgs class with the specified information.
        /// </summary>
        /// <param name="item">The item being moved.</param>
        /// <param name="sourceIndex">The original index of the item.</param>
        /// <param name="destinationIndex">The destination index where the item will be moved to.</param>
        /// <param name="count">The amount of items being move.</param>
        public ItemMovedEventArgs(T item, int sourceIndex, int destinationIndex, int count)
        {
            string[] parameterNames = { "item", "sourceIndex", "destinationIndex", "count" };
            object[] parameterValues = { item, sourceIndex, destinationIndex, count };
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "5") };
            long startTimestamp = 0;
            if (_tracer.ShouldTrace(".ctor(T, Int32, Int32, Int32)", traceOptions, parameterNames, parameterValues))
            {
                _tracer.TraceEnter(".ctor(T, Int32, Int32, Int32)", traceOptions, parameterNames, parameterValues);
                startTimestamp = Stopwatch.GetTimestamp();
            }
            // The fields are readonly and set only here, so an instance never changes after
            // construction. No range check is made: negative indexes or a zero count are stored as
            // given.
            this._item = item;
            this._sourceIndex = sourceIndex;
            this._destinationIndex = destinationIndex;
            this._count = count;
            if (_tracer.ShouldTrace(".ctor(T, Int32, Int32, Int32)", traceOptions, null, null))
            {
                _tracer.TraceLeave(".ctor(T, Int32, Int32, Int32)", traceOptions, startTimestamp, Stopwatch.GetTimestamp(), null, null);
            }
        }

        #endregion
    }
    #endregion
}
