/*
 * Totals carbon-calculation figures over a fixed, ordered set of child results and exposes those
 * children as a read-only indexed list. The constructor copies the children once into a private
 * list. Every later read goes through InternalList, and each emission or rand figure is recomputed
 * from the children on every get rather than cached. Each member wraps its body in the same trace
 * pattern: ShouldTrace decides whether to log, TraceEnter records entry and a start timestamp, and
 * TraceLeave records either the result or the caught exception before it is rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;

namespace RenveFen.Logic.CarbonX;

/// <summary>
/// The aggregate is itself a CarbonCalcResult, so it can sit as a child inside another aggregate.
/// TContainedCalc must be a result over TContainedIdentity, which lets the overriding properties
/// read from each child the same figures they expose themselves.
/// </summary>
public abstract class AggregateCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentity> : CarbonCalcResult<TIdentityObject>, IReadOnlyList<TContainedCalc>
    where TIdentityObject : DtoBase
    where TContainedCalc : CarbonCalcResult<TContainedIdentity>
    where TContainedIdentity : DtoBase {
    /// <summary>
    /// The base constructor runs before the null check below, so the identity object has already
    /// been handed up by the time a null sequence is rejected.
    /// </summary>
    protected AggregateCarbonCalcResult(TIdentityObject identityObject, IEnumerable<TContainedCalc> childCalculations) : base(identityObject) {
        // These arrays pair each parameter name with its value, position by position, for the
        // entry trace.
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
        // Stays 0 when entry is not traced, so in that case TraceLeave receives 0 as its start
        // time.
        long _traceTime = 0L;
        // ShouldTrace is asked with the member signature, the level props and the parameters, and
        // only when it agrees is entry logged and the clock started.
        if (_logger.ShouldTrace(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
            _logger.TraceEnter(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _methodParamNames, _methodParamValues);
            _traceTime = Stopwatch.GetTimestamp();
        }
        try {
            // A null sequence raises ArgumentException with the parameter name as its message, and
            // the catch below traces it and rethrows it. An empty sequence passes and gives an
            // aggregate with no children.
            if (childCalculations == null) {
                throw new ArgumentException("childCalculations");
            }

            // The spread enumerates the sequence once into a new List. A lazy query is therefore
            // run here, and any error it throws surfaces in this constructor. Order and duplicates
            // are kept, and later changes to the source collection do not reach the aggregate,
            // though the child objects themselves are shared references.
            _childCalculations = [.. childCalculations];
        } catch (Exception ex) {
            // On failure the parameter arrays are replaced by a single "$exception" entry, so
            // TraceLeave logs the error instead of the inputs.
            object exception = ex;
            _methodParamNames = [
                "$exception"
            ];
            _methodParamValues = [
                exception
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                _logger.TraceLeave(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
            }

            // A bare throw rethrows the same exception with its original stack trace, so callers
            // see the real failure point.
            throw;
        }

        // The success path logs leave with no name/value pairs, because a constructor has no
        // return value to record.
        _traceTimeProps = [
            Tuple.Create<string, string>("traceLevel", "3"),
        ];
        if (_logger.ShouldTrace(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, null, null)) {
            _logger.TraceLeave(".ctor(TIdentityObject, IEnumerable`1)", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), null, null);
        }
    }

    /// <summary>
    /// Static fields of a generic class exist once per closed type, so each combination of type
    /// arguments gets its own logger created for that type.
    /// </summary>
    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(AggregateCarbonCalcResult<TIdentityObject, TContainedCalc, TContainedIdentity>));
    /// <summary>
    /// Assigned only in the constructor. With the field private and readonly and only the
    /// IReadOnlyList surface public, callers cannot add, remove or reorder children after
    /// construction.
    /// </summary>
    private readonly IList<TContainedCalc> _childCalculations;

    /// <summary>
    /// Single access point for the stored children, so every public member's read also produces its
    /// own level 3 trace entry nested inside the caller's.
    /// </summary>
    private IList<TContainedCalc> InternalList {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_InternalList()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_InternalList()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            IList<TContainedCalc> returnValue;
            try {
                returnValue = _childCalculations;
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_InternalList()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_InternalList()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            // A null name marks the traced value as the return value rather than a parameter.
            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_InternalList()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_InternalList()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Traced with traceLevel "1" while the other members use "3", so whether enumeration is logged
    /// can differ from the other reads, depending on how ShouldTrace treats the level.
    /// </summary>
    public IEnumerator<TContainedCalc> GetEnumerator() {
        Tuple<string, string>[] _traceTimeProps = [
            Tuple.Create<string, string>("traceLevel", "1"),
        ];
        long _traceTime = 0L;
        if (_logger.ShouldTrace("GetEnumerator()", _traceTimeProps, null, null)) {
            _logger.TraceEnter("GetEnumerator()", _traceTimeProps, null, null);
            _traceTime = Stopwatch.GetTimestamp();
        }
        IEnumerator<TContainedCalc> returnValue;
        try {
            // Hands out the stored list's own enumerator. Because nothing here can change that
            // list after construction, enumeration is not invalidated by writes through this type.
            returnValue = InternalList.GetEnumerator();
        } catch (Exception ex) {
            object exception = ex;
            string[] _methodParamNames = [
                "$exception"
            ];
            object[] _methodParamValues = [
                exception
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "1"),
            ];
            if (_logger.ShouldTrace("GetEnumerator()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                _logger.TraceLeave("GetEnumerator()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
            }

            throw;
        }

        string[] _traceParamNames = [
            null,
        ];
        object[] _traceParamValues = [
            returnValue,
        ];
        _traceTimeProps = [
            Tuple.Create<string, string>("traceLevel", "1"),
        ];
        if (_logger.ShouldTrace("GetEnumerator()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
            _logger.TraceLeave("GetEnumerator()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
        }

        return returnValue;
    }

    /// <summary>
    /// Lets callers test for an empty aggregate without reading or summing any child figures.
    /// </summary>
    public bool HasChildCalculations {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_HasChildCalculations()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_HasChildCalculations()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            bool returnValue;
            try {
                // Any on the list is true once at least one child was supplied. For example, a
                // constructor given an empty array yields false here and 0 from Count.
                returnValue = InternalList.Any();
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_HasChildCalculations()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_HasChildCalculations()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_HasChildCalculations()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_HasChildCalculations()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// The non-generic enumerator forwards to the generic one, so a foreach over either interface
    /// takes the same traced path.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }

    public int Count {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_Count()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_Count()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            int returnValue;
            try {
                // Count is fixed at construction. For example, three children passed in give 3 for
                // the whole life of the object, duplicates included.
                returnValue = InternalList.Count;
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_Count()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_Count()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_Count()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_Count()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Positions follow the order in which the constructor's sequence yielded the children.
    /// </summary>
    public TContainedCalc this[int index] {
        get {
            string[] _methodParamNames = [
                nameof(index)
            ];
            object[] _methodParamValues = [
                index
            ];
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_Item(Int32)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                _logger.TraceEnter("get_Item(Int32)", _traceTimeProps, _methodParamNames, _methodParamValues);
                _traceTime = Stopwatch.GetTimestamp();
            }
            TContainedCalc returnValue;
            try {
                // The valid range is 0 to Count - 1. With three children, index 3 makes the list
                // throw ArgumentOutOfRangeException, which is traced as "$exception" and rethrown.
                returnValue = InternalList[index];
            } catch (Exception ex) {
                object exception = ex;
                _methodParamNames = [
                    "$exception"
                ];
                _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_Item(Int32)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_Item(Int32)", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            // The parameter arrays are reused to carry the returned child, with a null name
            // marking it as the result, as in the other getters.
            _methodParamNames = [
                null,
            ];
            _methodParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_Item(Int32)", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                _logger.TraceLeave("get_Item(Int32)", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Emissions are not stored on the aggregate. Each read sums the children's EmissionsAsCo2Kg
    /// again, so a later change inside a child shows up on the next read.
    /// </summary>
    public override CalculationResult<Mass?> EmissionsAsCo2Kg {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_EmissionsAsCo2Kg()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_EmissionsAsCo2Kg()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            CalculationResult<Mass?> returnValue;
            try {
                // When a child is itself an aggregate, its EmissionsAsCo2Kg is again a sum over
                // its own children, so nested aggregates total from the leaves upward. The Sum
                // overload for CalculationResult<Mass?> decides how null masses combine.
                returnValue = InternalList.Sum(x => x.EmissionsAsCo2Kg);
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_EmissionsAsCo2Kg()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_EmissionsAsCo2Kg()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_EmissionsAsCo2Kg()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_EmissionsAsCo2Kg()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// The same recompute-on-read pattern applies to the rand value before allowances.
    /// </summary>
    public override CalculationResult<double?> RandValueBeforeAllowances {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_RandValueBeforeAllowances()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_RandValueBeforeAllowances()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            CalculationResult<double?> returnValue;
            try {
                // The Sum overload over CalculationResult<double?> decides how null child values
                // and an empty list combine. A large tree is walked in full on every read.
                returnValue = InternalList.Sum(x => x.RandValueBeforeAllowances);
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_RandValueBeforeAllowances()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_RandValueBeforeAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_RandValueBeforeAllowances()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_RandValueBeforeAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Allowances are totalled on their own, independently of the before and after figures.
    /// </summary>
    public override CalculationResult<double?> RandValueOfAllowances {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_RandValueOfAllowances()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_RandValueOfAllowances()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            CalculationResult<double?> returnValue;
            try {
                returnValue = InternalList.Sum(x => x.RandValueOfAllowances);
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_RandValueOfAllowances()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_RandValueOfAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_RandValueOfAllowances()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_RandValueOfAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// The after-allowances total is summed directly from each child's own RandValueAfterAllowances
    /// rather than derived here from the two totals above. It therefore agrees with them only as
    /// far as each child's own three figures agree.
    /// </summary>
    public override CalculationResult<double?> RandValueAfterAllowances {
        get {
            Tuple<string, string>[] _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            long _traceTime = 0L;
            if (_logger.ShouldTrace("get_RandValueAfterAllowances()", _traceTimeProps, null, null)) {
                _logger.TraceEnter("get_RandValueAfterAllowances()", _traceTimeProps, null, null);
                _traceTime = Stopwatch.GetTimestamp();
            }
            CalculationResult<double?> returnValue;
            try {
                returnValue = InternalList.Sum(x => x.RandValueAfterAllowances);
            } catch (Exception ex) {
                object exception = ex;
                string[] _methodParamNames = [
                    "$exception"
                ];
                object[] _methodParamValues = [
                    exception
                ];
                _traceTimeProps = [
                    Tuple.Create<string, string>("traceLevel", "3"),
                ];
                if (_logger.ShouldTrace("get_RandValueAfterAllowances()", _traceTimeProps, _methodParamNames, _methodParamValues)) {
                    _logger.TraceLeave("get_RandValueAfterAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _methodParamNames, _methodParamValues);
                }

                throw;
            }

            string[] _traceParamNames = [
                null,
            ];
            object[] _traceParamValues = [
                returnValue,
            ];
            _traceTimeProps = [
                Tuple.Create<string, string>("traceLevel", "3"),
            ];
            if (_logger.ShouldTrace("get_RandValueAfterAllowances()", _traceTimeProps, _traceParamNames, _traceParamValues)) {
                _logger.TraceLeave("get_RandValueAfterAllowances()", _traceTimeProps, _traceTime, Stopwatch.GetTimestamp(), _traceParamNames, _traceParamValues);
            }

            return returnValue;
        }
    }
}
