// Part of the RenveFen tracer library: a logged unit of work (data, filter, action) and its result.
using System;
using System.Diagnostics;
using global::Serilog.Events;

namespace RenveFen.Tracer.Serilog.Adapters
{
    /// <summary>Describes an activity on some data; <see cref="Accomplish{TResult}"/> runs and logs it.</summary>
    public class Activity<TData>
    {
        private readonly LoggerAdapter _logger;
        private string _filter;

        internal Activity(LoggerAdapter logger, TData data)
        {
            _logger = logger;
            Data = data;
        }

        public TData Data { get; }

        /// <summary>Names the filter (e.g. source and period) the activity works under.</summary>
        public Activity<TData> ForFilter(string filter)
        {
            _filter = filter;
            return this;
        }

        /// <summary>Runs the activity, writing its start, its end with the elapsed time, or its failure at Error.</summary>
        public ActivityResult<TResult> Accomplish<TResult>(Func<TData, TResult> action)
        {
            string data = TraceFormat.Value(Data);
            _logger.Write(LogEventLevel.Information, null, "Activity on {Data} for {Filter} started", data, _filter);
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var result = action(Data);
                _logger.Write(LogEventLevel.Information, null, "Activity on {Data} for {Filter} finished in {ElapsedMs} ms", data, _filter, stopwatch.ElapsedMilliseconds);
                return new ActivityResult<TResult>(result, stopwatch.Elapsed);
            }
            catch (Exception exception)
            {
                _logger.Write(LogEventLevel.Error, exception, "Activity on {Data} for {Filter} failed after {ElapsedMs} ms", data, _filter, stopwatch.ElapsedMilliseconds);
                throw;
            }
        }
    }

    /// <summary>The outcome of a logged activity.</summary>
    public class ActivityResult<TResult>
    {
        internal ActivityResult(TResult value, TimeSpan elapsed)
        {
            Value = value;
            Elapsed = elapsed;
        }

        public TResult Value { get; }
        public TimeSpan Elapsed { get; }

        /// <summary>The value the activity produced.</summary>
        public TResult JustReturnValue() => Value;
    }
}
