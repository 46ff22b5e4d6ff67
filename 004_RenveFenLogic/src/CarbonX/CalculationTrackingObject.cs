/*
 * Records calculation issues against the properties of a derived object and gathers them along a
 * dependency graph declared with CalculationPredecessor attributes. Property nodes are built by
 * reflection once per type and property name and kept in a static cache that all instances share,
 * while each instance keeps its own map from node to issue list. A property getter can call
 * AddIssue to record a problem against itself, then call CheckIssuesOrCreateResult. That method
 * collects the property's own issues plus those of its predecessors, recursively. If any collected
 * issue has Error severity, it returns the fallback value instead of running the computation. An
 * exception thrown by the computation is recorded as an Error on the calling property and returned
 * as the result's only issue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MoreLinq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Base class for objects that are a part of calculation flow and to track the origin of any issues.
    /// </summary>
    public abstract class CalculationTrackingObject
    {
        /// <summary>
        /// Per-instance issue lists, keyed by the node taken from the static cache, so the same
        /// property always maps to the same key object.
        /// </summary>
        private readonly ConcurrentDictionary<CalculationNode, List<CalculationIssue>> _calculationIssues;

        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CalculationTrackingObject));
        /// <summary>
        /// Keys come from GetFullPropertyName and use the type's short name without its namespace,
        /// such as "Foo:Bar" for property Bar of class Foo.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CalculationNode> CalculationCache = new ConcurrentDictionary<string, CalculationNode>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculationTrackingObject"/> class.
        /// </summary>
        protected CalculationTrackingObject()
        {
            using (Log.EnterClass())
            {
                _calculationIssues = new ConcurrentDictionary<CalculationNode, List<CalculationIssue>>();
            }
        }

        /// <summary>
        /// Gets all issues that were recorded during calculations, keyed by property name.
        /// </summary>
        public IReadOnlyDictionary<string, IEnumerable<CalculationIssue>> CalculationIssues
        {
            get
            {
                using (Log.EnterMember(traceLevel: 3))
                {
                    // The snapshot is keyed by property name, and its read-only wrappers still
                    // view the same lists that AddIssue appends to.
                    var result = new ReadOnlyDictionary<string, IEnumerable<CalculationIssue>>(
                        _calculationIssues.ToDictionary(x => x.Key.PropertyInfo.Name, y => (IEnumerable<CalculationIssue>)y.Value.AsReadOnly()));

                    return result;
                }
            }
        }

        private string GetFullPropertyName(string propertyName)
        {
            using (Log.EnterMember(propertyName))
            {
                return $"{GetType().Name}:{propertyName}";
            }
        }

        private CalculationNode InspectProperty(string propertyName)
        {
            using (Log.EnterMember(propertyName))
            {
                if (string.IsNullOrWhiteSpace(propertyName)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(propertyName));

                // When the node is already cached, the reflection lookup below is skipped.
                if (!CalculationCache.TryGetValue(GetFullPropertyName(propertyName), out var result))
                {
                    // Single throws if no public instance property has this name, for example when
                    // the caller is a method rather than a property.
                    var p = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Single(x => x.Name == propertyName);
                    result = InspectProperty(p);
                }

                return result;
            }
        }

        private CalculationNode InspectProperty(PropertyInfo propertyInfo)
        {
            using (Log.EnterMember(propertyInfo))
            {
                if (propertyInfo == null) throw new ArgumentNullException(nameof(propertyInfo));

                // The factory builds the predecessor nodes first, by recursion. For example,
                // RandValueAfterAllowances resolves RandValueOfAllowances, then
                // RandValueBeforeAllowances, then EmissionsAsCo2Kg.
                var result = CalculationCache.GetOrAdd(GetFullPropertyName(propertyInfo.Name), s =>
                {
                    var cn = new CalculationNode(propertyInfo);

                    // DistinctBy drops repeated attributes that name the same property, so each
                    // predecessor is linked only once.
                    foreach (var predecessorAttribute in propertyInfo.GetCustomAttributes<CalculationPredecessorAttribute>()
                        .DistinctBy(x => x.PropertyName).ToList())
                    {
                        var predecessor = InspectProperty(predecessorAttribute.PropertyName);
                        cn.AddPredecessor(predecessor);
                    }

                    return cn;
                });

                return result;
            }
        }

        /// <summary>
        /// Adds a <see cref="CalculationIssue"/> to the results.
        /// </summary>
        protected void AddIssue(CalculationIssueSeverity severity = CalculationIssueSeverity.Warning, string message = "",
            [CallerMemberName] string callerName = "")
        {
            using (Log.EnterMember(severity, message, callerName))
            {
                // The compiler fills callerName with the calling member's name, which inside a
                // property getter is the property's name.
                if (string.IsNullOrWhiteSpace(callerName)) throw new ArgumentException();

                var calculationNode = InspectProperty(callerName);

                // The first issue for a node creates its list, and later issues are appended to
                // that existing list.
                _calculationIssues.AddOrUpdate(calculationNode,
                    _ => new List<CalculationIssue>
                    {
                        new CalculationIssue(severity, message)
                    },
                    (s, list) =>
                    {
                        list.Add(new CalculationIssue(severity, message));
                        return list;
                    });
            }
        }

        /// <summary>
        /// Checks if any issues were recorded and return them.
        /// </summary>
        protected IEnumerable<CalculationIssue> IssueCheck([CallerMemberName] string callerName = "")
        {
            using (Log.EnterMember(callerName))
            {
                var calculationNode = InspectProperty(callerName);
                var result = InternalIssueCheck(calculationNode.PropertyInfo);

                return result;
            }
        }

        private IEnumerable<CalculationIssue> InternalIssueCheck(PropertyInfo propertyInfo)
        {
            using (Log.EnterMember(propertyInfo))
            {
                var cn = InspectProperty(propertyInfo);

                var result = new List<CalculationIssue>();

                // The node's own issues come first, then each predecessor's issues, depth first. A
                // predecessor reachable through two paths contributes its issues twice.
                result.AddRange(!_calculationIssues.ContainsKey(cn)
                    ? new List<CalculationIssue>()
                    : _calculationIssues.Single(x => x.Key == cn).Value);

                foreach (var predecessor in cn.Predecessors)
                {
                    result.AddRange(InternalIssueCheck(predecessor.PropertyInfo));
                }

                return result.AsReadOnly();
            }
        }

        /// <summary>
        /// Checks if any issues were recorded and return a <see cref="CalculationResult{TValue}"/> available
        /// for the result.
        /// </summary>
        protected CalculationResult<TValue> CheckIssuesOrCreateResult<TValue>(TValue valueIfError,
            Func<TValue> createResult,
            [CallerMemberName] string callerName = "")
        {
            using (Log.EnterMember(valueIfError, createResult, callerName))
            {
                if (createResult == null) throw new ArgumentNullException(nameof(createResult));
                if (string.IsNullOrWhiteSpace(callerName)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(callerName));

                var issues = IssueCheck(callerName);

                // Only Error severity blocks the computation, and warnings travel with the
                // computed value.
                if (issues.Any(x => x.Severity == CalculationIssueSeverity.Error))
                {
                    return new CalculationResult<TValue>(valueIfError, issues);
                }

                try
                {
                    return new CalculationResult<TValue>(createResult(), issues);
                }
                catch (Exception ex)
                {
                    // The error is recorded on the caller so that any property listing it as a
                    // predecessor also sees the error and returns its own fallback value. The
                    // returned result carries only this exception's issue, not the earlier ones.
                    AddIssue(CalculationIssueSeverity.Error, ex.Message, callerName);
                    return new CalculationResult<TValue>(valueIfError,
                        new List<CalculationIssue> { new CalculationIssue(CalculationIssueSeverity.Error, ex.Message) });
                }
            }
        }
    }
}
