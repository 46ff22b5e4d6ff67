/*
 * Builds a tree of nodes, each wrapping a property and holding its predecessor nodes as children
 * in insertion order. Predecessors are added either as existing nodes or as new nodes made from
 * properties. Traverse and Flatten both walk the tree depth-first, visiting a node before its
 * predecessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenveFen.Logic.CarbonX
{
    public class CalculationNode
    {
        private readonly List<CalculationNode> _predecessors;

        public CalculationNode(PropertyInfo propertyInfo)
        {
            _predecessors = new List<CalculationNode>();
            PropertyInfo = propertyInfo;
        }

        public PropertyInfo PropertyInfo { get; }

        /// <summary>
        /// Indexes in insertion order and throws ArgumentOutOfRangeException when out of range.
        /// </summary>
        public CalculationNode this[int i] => _predecessors[i];

        public IEnumerable<CalculationNode> Predecessors => _predecessors.AsReadOnly();

        /// <summary>
        /// Returns the added node so callers can chain further predecessors onto it; the same node
        /// may be added more than once.
        /// </summary>
        public CalculationNode AddPredecessor(CalculationNode calculationNode)
        {
            _predecessors.Add(calculationNode);
            return calculationNode;
        }

        public CalculationNode AddPredecessor(PropertyInfo propertyInfo)
        {
            var calculationNode = new CalculationNode(propertyInfo);
            _predecessors.Add(calculationNode);
            return calculationNode;
        }

        /// <summary>
        /// Creates one child per property, in argument order, and returns the new nodes.
        /// </summary>
        public CalculationNode[] AddPredecessors(params PropertyInfo[] propertyInfos) =>
            propertyInfos.Select(AddPredecessor).ToArray();

        /// <summary>
        /// Removes only the first occurrence and returns false when the node is absent.
        /// </summary>
        public bool RemoveChild(CalculationNode node) => _predecessors.Remove(node);

        public void Traverse(Action<CalculationNode> action)
        {
            action.Invoke(this);

            foreach (var predecessor in _predecessors)
            {
                predecessor.Traverse(action);
            }
        }

        /// <summary>
        /// Lazy pre-order listing: A with children B (holding C) and D yields A, B, C, D.
        /// </summary>
        public IEnumerable<CalculationNode> Flatten() =>
            new[] { this }.Concat(_predecessors.SelectMany(x => x.Flatten()));

        public override string ToString() => $"{PropertyInfo.Name} - [{string.Join(", ", Predecessors.Select(x => x.PropertyInfo.Name))}]";
    }
}
