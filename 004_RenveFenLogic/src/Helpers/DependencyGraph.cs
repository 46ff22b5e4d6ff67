/*
 * Keeps a dependency graph over every value of an enum type and produces an order in which each
 * value comes after the values it depends on. The constructor gives each enum value an empty list,
 * then passes the supplied map through AddDependencies and AddDependency. AddDependency runs
 * CheckCycle before storing each edge, so the stored graph never contains a loop.
 * GetDependencyOrder then runs a depth-first traversal through TopologicalSortUtil over the shared
 * adjacency map. Each method opens a trace scope and rethrows any exception unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Helpers;

public class DependencyGraph<T>
    where T : Enum
{
    #region Members

    /// <summary>
    /// Maps each vertex to the vertices it depends on, so each edge points from the dependent value
    /// to its dependency.
    /// </summary>
    private readonly Dictionary<T, List<T>> _adjacency;

    private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DependencyGraph<T>));

    #endregion

    #region Constructors

    public DependencyGraph(Dictionary<T, List<T>> dependencies = null)
    {
        using LogScope _ = _logger.TraceWithParams(dependencies);

        try
        {
            _adjacency = new Dictionary<T, List<T>>();

            // Initialize adjacency list with all enum values
            foreach (var value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                // Giving every enum value a list means a value with no dependencies still appears
                // in the order, and CheckCycle finds a list for each defined value.
                _adjacency[value] = new List<T>();
            }

            // Populate dependencies
            if (dependencies != null)
            {
                foreach (var kvp in dependencies)
                {
                    // A cycle in the supplied map makes the constructor throw at the first edge
                    // that would close it.
                    AddDependencies(kvp.Key, kvp.Value);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion

    #region Methods

    private void AddDependency(
        T vertex,
        T dependency
        )
    {
        using LogScope _ = _logger.TraceWithParams(vertex, dependency);

        try
        {
            // Check for cycles
            if (CheckCycle(vertex, dependency))
            {
                throw new Exception($"Cycle detected for {vertex} => {dependency}! Can't add dependency");
            }

            if (!_adjacency.ContainsKey(vertex))
            {
                _adjacency[vertex] = new List<T>();
            }

            if (!_adjacency.ContainsKey(dependency))
            {
                _adjacency[dependency] = new List<T>();
            }

            // Duplicate edges are appended again, and the traversals tolerate them because they
            // skip visited vertices.
            _adjacency[vertex].Add(dependency);
        }
        catch (Exception)
        {
            throw;
        }
    }

    private void AddDependencies(
        T vertex,
        List<T> dependencies
        )
    {
        using LogScope _ = _logger.TraceWithParams(vertex, dependencies);

        try
        {
            foreach (var item in dependencies)
            {
                AddDependency(vertex, item);
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    public List<T> GetDependencyOrder()
    {
        using LogScope _ = _logger.TraceExecutionTime();

        try
        {
            Stack<T> stack = new Stack<T>();
            HashSet<T> visited = new HashSet<T>();

            // Traverse all vertices
            foreach (var vertex in _adjacency.Keys)
            {
                if (!visited.Contains(vertex))
                {
                    // Starting from each unvisited vertex also reaches values that nothing depends
                    // on and values with no edges.
                    TopologicalSortUtil(vertex, visited, stack);
                }
            }

            // Process the stack to get the processing order
            List<T> processOrder = new List<T>();
            while (stack.Count > 0)
            {
                processOrder.Add(stack.Pop());
            }

            // Worked example: with A depending on B, the traversal pushes B and then A. Popping
            // gives [A, B], and reversing that gives [B, A], so dependencies come first.
            processOrder.Reverse();
            return processOrder;
        }
        catch (Exception)
        {
            throw;
        }
    }

    private void TopologicalSortUtil(
        T vertex,
        HashSet<T> visited,
        Stack<T> stack
        )
    {
        using LogScope _ = _logger.TraceWithParams(vertex, visited, stack);

        try
        {
            visited.Add(vertex);

            // Visit all adjacent vertices
            foreach (var adjVertex in _adjacency[vertex])
            {
                if (!visited.Contains(adjVertex))
                {
                    TopologicalSortUtil(adjVertex, visited, stack);
                }
            }

            // Push the current vertex to the stack
            stack.Push(vertex);
        }
        catch (Exception)
        {
            throw;
        }
    }

    private bool CheckCycle(T start, T newDependency)
    {
        using LogScope _ = _logger.TraceWithParams(start, newDependency);

        try
        {
            HashSet<T> visited = new HashSet<T>();
            Stack<T> stack = new Stack<T>();
            // The search walks existing edges from the new dependency. For example, with A → B
            // stored, adding B → A starts at A, reaches B, which is the start, and reports a
            // cycle.
            stack.Push(newDependency);

            while (stack.Count > 0)
            {
                T current = stack.Pop();

                if (current.Equals(start))
                {
                    return true; // Cycle detected
                }

                foreach (T neighbor in _adjacency[current])
                {
                    if (!visited.Contains(neighbor))
                    {
                        visited.Add(neighbor);
                        stack.Push(neighbor);
                    }
                }
            }

            return false; // No cycle detected
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion
}
