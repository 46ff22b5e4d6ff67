/*
 * Restricts an aggregate so that every child is itself an aggregate, giving a two-level tree whose
 * figures total from the grandchildren upward through the inherited Sum-based properties. The
 * constructor adds no logic: the base stores the children and rejects a null sequence, and only
 * then does this body trace its own entry and leave.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX;
public abstract class AggregateOfAggregatesCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentityObject, TChildCalc, TChildIdentityObject>
    : AggregateCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentityObject>
    where TIdentityObject : DtoBase
    where TContainedCalc : AggregateCarbonCalcResult<TContainedIdentityObject, TChildCalc, TChildIdentityObject>
    where TContainedIdentityObject : DtoBase
    where TChildCalc : CarbonCalcResult<TChildIdentityObject>
    where TChildIdentityObject : DtoBase {
    /// <summary>
    /// Because the base constructor finishes first, a null sequence throws before this body runs,
    /// so this type's trace never records that failure. The timing here also excludes the base's
    /// copy of the children.
    /// </summary>
    protected AggregateOfAggregatesCarbonCalcResult(TIdentityObject identityObject, IEnumerable<TContainedCalc> childCalculations) : base(identityObject, childCalculations) {
        string[] _methodParamNames = [
            nameof(identityObject),
            nameof(childCalculations)
        ];
        object[] _methodParamValues = [
            identityObject,
            childCalculations
        ];
        Tuple<string, string>[] _traceTimeProps = [
            Tuple.Create<string, string>("traceLevel", "3"),
        ];
        long _traceTime = 0L;
        if (_logger.ShouldTrace(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
            _logger.TraceEnter(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _methodParamNames, _methodParamValues);
            _traceTime = Stopwatch.GetTimestamp();
        }
        _traceTimeProps = [
            Tuple.Create<string, string>("traceLevel", "3"),
        ];
        if (_logger.ShouldTrace(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, null, null)) {
            _logger.TraceLeave(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), null, null);
        }
    }

    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AggregateOfAggregatesCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentityObject, TChildCalc, TChildIdentityObject>));
}
