/*
 * Extends the editor parameters with a typed list of lookup entries for one DTO type and exposes
 * it through a traced getter. The constructor hands both arguments to the base class and sets the
 * list to an empty read-only wrapper. The getter only reads that field, and reports entry, timing
 * and the result or exception to the logger when tracing applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AutoMapper;
using RenveFen.Client.Controllers.CarbonX;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Data.DTO.CarbonX.Good;
using RenveFen.Data.DTO.CarbonX.Small;
using RenveFen.Data.DTO.CarbonX.Supplier;

namespace RenveFen.UserControls.Generic;

public class GenericEditorParameters<TDto> : GenericEditorParameters
    where TDto : DtoBase
{
    private readonly IReadOnlyList<GenericLookupInfo<TDto>> lookups;

    /// <summary>
    /// No member of this class adds entries, so Lookups yields an empty list.
    /// </summary>
    public GenericEditorParameters(TDto targetObject, GenericCollectionEditorParameters<TDto> collectionEditorParameters)
        : base(targetObject, collectionEditorParameters) =>
        this.lookups = new List<GenericLookupInfo<TDto>>().AsReadOnly();

    private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log =
        RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GenericEditorParameters<TDto>));

    public IReadOnlyList<GenericLookupInfo<TDto>> Lookups
    {
        get
        {
            Tuple<string, string>[] trace_parms = [Tuple.Create("traceLevel", "3")];
            // Stays zero when entry tracing is skipped, so a later leave trace then receives zero
            // as its start timestamp.
            long startTicks = 0;
            if (log.ShouldTrace("get_Lookups()", trace_parms, null, null))
            {
                log.TraceEnter("get_Lookups()", trace_parms, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }

            IReadOnlyList<GenericLookupInfo<TDto>> result;
            try
            {
                result = lookups;
            }
            catch (Exception ex)
            {
                string[] names = ["$exception"];
                object[] values = [ex];
                if (log.ShouldTrace("get_Lookups()", trace_parms, names, values))
                {
                    log.TraceLeave("get_Lookups()", trace_parms, startTicks, Stopwatch.GetTimestamp(), names, values);
                }
                // Rethrows with the original stack trace once the exception has been logged.
                throw;
            }

            // Unlike the catch path's named exception, the result is passed without a name.
            string[] resultNames = [null];
            object[] resultValues = [result];
            if (log.ShouldTrace("get_Lookups()", trace_parms, resultNames, resultValues))
            {
                log.TraceLeave("get_Lookups()", trace_parms, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
