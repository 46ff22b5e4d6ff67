/*
 * Builds trees from nodes that each link to their parent, their neighbouring siblings and the two
 * ends of their own child chain, so siblings form a doubly linked list whose ends the parent also
 * records. InsertPrevious, InsertNext, InsertChild and AppendChild each create a node and splice
 * it into a chain, keeping the parent's first and last child pointers in step. Detach unsplices a
 * node together with everything below it. Enumeration walks forward along the next links from a
 * node, and FindNodes walks depth first from a node to collect those whose data equals a value.
 * Every member wraps its work in the same trace pattern through one static logger shared by all
 * instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Objects
{
    /// <summary>
    /// Provides for the creation of simple tree structures.
    /// Each node holds pointers to its parent, its previous and next
    /// siblings, and the first and last of its children.
    /// 
    /// The enumerator returns this node and the siblings that follow it.
    /// </summary>
    public sealed class TreeItem : IEnumerable<TreeItem>
    {
        /// <summary>Provides access to the parent node for this node.</summary>
        protected TreeItem _parent;

        /// <summary>Provides access to the previous node for this node.</summary>
        protected TreeItem _previous;

        /// <summary>Provides access to the next node for this node.</summary>
        protected TreeItem _next;

        /// <summary>Provides access to the first child node for this node.</summary>
        protected TreeItem _firstChild;

        /// <summary>Provides access to the last child node for this node.</summary>
        protected TreeItem _lastChild;

        /// <summary>
        /// Payload for the node; it takes no part in linking and is read only through the Data
        /// getter, which FindNodes uses for its equality test.
        /// </summary>
        private object _data;

        /// <summary>
        /// One logger shared by every TreeItem; each member asks it through ShouldTrace whether to
        /// record entry and leave events before it passes them on.
        /// </summary>
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(TreeItem));

        /// <summary>
        /// Provides access to the parent node for this node.
        /// </summary>
        public TreeItem Parent
        {
            // A one-field read wrapped in the trace pattern used throughout. ShouldTrace gates an
            // entry record, and the read runs in a try so that any exception is traced with its
            // timestamps and rethrown. The result is traced on leave. Parent is null for a root
            // and for any node after Detach.
            get
            {
                // The property accessors pass level "3", the constructor "2" and the mutators "1";
                // ShouldTrace receives the level together with the member name and any names and
                // values.
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_Parent()", logParams, null, null))
                {
                    _log.TraceEnter("get_Parent()", logParams, null, null);
                    // startTicks is set only when the entry was traced; otherwise the leave calls
                    // below receive 0 as the start.
                    startTicks = Stopwatch.GetTimestamp();
                }

                TreeItem result;
                try
                {
                    result = _parent;
                }
                catch (Exception ex)
                {
                    // The exception is handed to the logger under the name "$exception" so the
                    // leave record can carry it; the bare throw then rethrows it with its stack
                    // trace intact.
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_Parent()", logParams, exNames, exValues))
                        _log.TraceLeave("get_Parent()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                // The return value goes to the logger with a null name, whereas parameters
                // elsewhere are passed under their own names.
                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_Parent()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_Parent()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
        }

        /// <summary>
        /// Provides access to the previous sibling node for this node.
        /// </summary>
        public TreeItem Previous
        {
            // Previous is null for the first node of a sibling chain; InsertPrevious relies on
            // that to decide whether the parent's first child pointer must move.
            get
            {
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_Previous()", logParams, null, null))
                {
                    _log.TraceEnter("get_Previous()", logParams, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }

                TreeItem result;
                try
                {
                    result = _previous;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_Previous()", logParams, exNames, exValues))
                        _log.TraceLeave("get_Previous()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_Previous()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_Previous()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
        }

        /// <summary>
        /// Provides access to the next sibling node for this node.
        /// </summary>
        public TreeItem Next
        {
            // Next is null at the end of a sibling chain, which is the stop condition for the
            // enumerator and ends each sibling run in FindNodes.
            get
            {
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_Next()", logParams, null, null))
                {
                    _log.TraceEnter("get_Next()", logParams, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }

                TreeItem result;
                try
                {
                    result = _next;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_Next()", logParams, exNames, exValues))
                        _log.TraceLeave("get_Next()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_Next()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_Next()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
        }

        /// <summary>
        /// Provides access to the first child node for this node.
        /// </summary>
        public TreeItem FirstChild
        {
            // Null when the node has no children; FindNodes follows this getter down to the
            // deepest first descendant, so each of its steps is traced here too.
            get
            {
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_FirstChild()", logParams, null, null))
                {
                    _log.TraceEnter("get_FirstChild()", logParams, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }

                TreeItem result;
                try
                {
                    result = _firstChild;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_FirstChild()", logParams, exNames, exValues))
                        _log.TraceLeave("get_FirstChild()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_FirstChild()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_FirstChild()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
        }

        /// <summary>
        /// Provides access to the last child node for this node.
        /// </summary>
        public TreeItem LastChild
        {
            // Null when the node has no children; it is moved by AppendChild, InsertNext and
            // Detach, while InsertChild sets it only when the child chain was empty.
            get
            {
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_LastChild()", logParams, null, null))
                {
                    _log.TraceEnter("get_LastChild()", logParams, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }

                TreeItem result;
                try
                {
                    result = _lastChild;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_LastChild()", logParams, exNames, exValues))
                        _log.TraceLeave("get_LastChild()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_LastChild()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_LastChild()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
        }

        /// <summary>
        /// Provides access to the data stored for this node.
        /// </summary>
        public object Data
        {
            // Returns the stored payload as is; FindNodes reads it through this getter for every
            // visited node.
            get
            {
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("get_Data()", logParams, null, null))
                {
                    _log.TraceEnter("get_Data()", logParams, null, null);
                    startTicks = Stopwatch.GetTimestamp();
                }

                object result;
                try
                {
                    result = _data;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("get_Data()", logParams, exNames, exValues))
                        _log.TraceLeave("get_Data()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                var resultNames = new string[] { null };
                var resultValues = new object[] { result };
                if (_log.ShouldTrace("get_Data()", logParams, resultNames, resultValues))
                    _log.TraceLeave("get_Data()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

                return result;
            }
            // Replacing the payload leaves links and children untouched, and since there is no
            // result the leave record carries no names or values.
            set
            {
                var paramNames = new[] { "value" };
                var paramValues = new object[] { value };
                var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "3") };
                long startTicks = 0;

                if (_log.ShouldTrace("set_Data(Object)", logParams, paramNames, paramValues))
                {
                    _log.TraceEnter("set_Data(Object)", logParams, paramNames, paramValues);
                    startTicks = Stopwatch.GetTimestamp();
                }

                try
                {
                    _data = value;
                }
                catch (Exception ex)
                {
                    var exNames = new[] { "$exception" };
                    var exValues = new object[] { ex };
                    if (_log.ShouldTrace("set_Data(Object)", logParams, exNames, exValues))
                        _log.TraceLeave("set_Data(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                    throw;
                }

                if (_log.ShouldTrace("set_Data(Object)", logParams, null, null))
                    _log.TraceLeave("set_Data(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), null, null);
            }
        }

        /// <summary>
        /// Creates a default tree.
        /// </summary>
        public TreeItem() : this(null, null) { }

        /// <summary>
        /// Creates a default tree with node data.
        /// </summary>
        /// <param name="data">Object containing node data.</param>
        public TreeItem(object data) : this(null, data) { }

        /// <summary>
        /// Creates a tree from existing elements.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="data">Object containing node data.</param>
        protected TreeItem(TreeItem parent, object data)
        {
            // All nodes are created here. The public constructors pass a null parent, and the
            // insert methods pass either this node's parent for a new sibling or this node for a
            // new child. The node is left unlinked: setting _parent alone does not put it into the
            // parent's chain, so the caller must wire the previous, next and child pointers
            // itself.
            var paramNames = new[] { "parent", "data" };
            var paramValues = new object[] { parent, data };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "2") };
            long startTicks = 0;

            if (_log.ShouldTrace(".ctor(TreeItem, Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter(".ctor(TreeItem, Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                this._data = data;
                this._parent = parent;

                // _lastChild is not listed here, but as a field it already starts as null, so a
                // fresh node has no siblings and no children.
                this._firstChild = this._next = this._previous = null;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace(".ctor(TreeItem, Object)", logParams, exNames, exValues))
                    _log.TraceLeave(".ctor(TreeItem, Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            if (_log.ShouldTrace(".ctor(TreeItem, Object)", logParams, null, null))
                _log.TraceLeave(".ctor(TreeItem, Object)", logParams, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Returns an iterator that returns siblings of this node.
        /// </summary>
        /// <returns>Returns an iterator over items of type TreeItem.</returns>
        public IEnumerator<TreeItem> GetEnumerator()
        {
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("GetEnumerator()", logParams, null, null))
            {
                _log.TraceEnter("GetEnumerator()", logParams, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }

            IEnumerator<TreeItem> result;
            try
            {
                // EnumerateSiblings is an iterator, so this call only creates it. The walk runs
                // later, as the caller moves through it, outside this try, and the traced result
                // is the unstarted enumerator. Earlier siblings are not returned: on the middle
                // node of A, B, C the sequence is B then C.
                result = EnumerateSiblings(this);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("GetEnumerator()", logParams, exNames, exValues))
                    _log.TraceLeave("GetEnumerator()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (_log.ShouldTrace("GetEnumerator()", logParams, resultNames, resultValues))
                _log.TraceLeave("GetEnumerator()", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return result;
        }

        /// <summary>
        /// Yields the given node and then each node reached through _next until it is null. Links
        /// are read at each step, so inserting or detaching nodes during enumeration changes what
        /// later steps return.
        /// </summary>
        private static IEnumerator<TreeItem> EnumerateSiblings(TreeItem first)
        {
            for (TreeItem temp = first; temp != null; temp = temp._next)
            {
                yield return temp;
            }
        }

        /// <summary>
        /// The non-generic enumerator is routed through the traced generic one, so both give the
        /// same sibling walk.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Inserts an item before the current node, optionally with data.
        /// </summary>
        /// <param name="data">Optional node data.</param>
        /// <returns>TreeItem. The newly inserted tree item.</returns>
        public TreeItem InsertPrevious(object data)
        {
            var paramNames = new[] { "data" };
            var paramValues = new object[] { data };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("InsertPrevious(Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter("InsertPrevious(Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            TreeItem newItem;
            try
            {
                // The new node gets this node's parent, so it joins the same chain; for a
                // parentless node it becomes an unparented neighbour.
                newItem = new TreeItem(_parent, data);

                // With no previous sibling, this node heads the chain, so the new node becomes the
                // new head and the parent's first child pointer moves to it; the last child
                // pointer stays as it was.
                if (null == _previous)
                {
                    newItem._next = this;
                    this._previous = newItem;

                    // A parentless node has no first child pointer to update.
                    if (null != _parent)
                        _parent._firstChild = newItem;
                }
                else
                {
                    // Places the new node between the old previous node and this node.
                    // newItem._previous is read from this._previous before the final assignment
                    // overwrites it, so this order must be kept. For A, C with InsertPrevious on
                    // C: A._next becomes N, N._previous A, N._next C and C._previous N, giving A,
                    // N, C.
                    _previous._next = newItem;
                    newItem._previous = this._previous;
                    newItem._next = this;
                    this._previous = newItem;
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("InsertPrevious(Object)", logParams, exNames, exValues))
                    _log.TraceLeave("InsertPrevious(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { newItem };
            if (_log.ShouldTrace("InsertPrevious(Object)", logParams, resultNames, resultValues))
                _log.TraceLeave("InsertPrevious(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return newItem;
        }

        /// <summary>
        /// Inserts an item after the current node, optionally with data.
        /// </summary>
        /// <param name="data">Optional node data.</param>
        /// <returns>TreeItem. The newly inserted tree item.</returns>
        public TreeItem InsertNext(object data)
        {
            var paramNames = new[] { "data" };
            var paramValues = new object[] { data };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("InsertNext(Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter("InsertNext(Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            TreeItem newItem;
            try
            {
                // As in InsertPrevious, the new node shares this node's parent and starts with no
                // links of its own.
                newItem = new TreeItem(_parent, data);

                // With no next sibling, this node ends the chain, so the new node becomes the tail
                // and the parent's last child pointer follows it.
                if (null == _next)
                {
                    newItem._previous = this;
                    this._next = newItem;

                    if (null != _parent)
                        _parent._lastChild = newItem;
                }
                else
                {
                    // The old next node is relinked first and this._next is overwritten last,
                    // because the lines before it read it. For A, C with InsertNext on A the
                    // result is A, N, C with A._next = N and C._previous = N.
                    _next._previous = newItem;
                    newItem._next = _next;
                    newItem._previous = this;
                    this._next = newItem;
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("InsertNext(Object)", logParams, exNames, exValues))
                    _log.TraceLeave("InsertNext(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { newItem };
            if (_log.ShouldTrace("InsertNext(Object)", logParams, resultNames, resultValues))
                _log.TraceLeave("InsertNext(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return newItem;
        }

        /// <summary>
        /// Inserts a child, optionally with data. If the current node
        /// has children, the new node becomes the first child of the
        /// current node.
        /// </summary>
        /// <param name="data">Optional node data.</param>
        /// <returns>TreeItem. The newly inserted tree item.</returns>
        public TreeItem InsertChild(object data)
        {
            var paramNames = new[] { "data" };
            var paramValues = new object[] { data };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("InsertChild(Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter("InsertChild(Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            TreeItem newItem;
            try
            {
                // The new node's parent is this node, which is what makes it a child rather than a
                // sibling.
                newItem = new TreeItem(this, data);

                // An empty child chain gets the new node as both its first and its last child.
                if (null == _firstChild)
                {
                    _firstChild = _lastChild = newItem;
                }
                else
                {
                    // Otherwise the new node is pushed at the front: it points at the old first
                    // child, that child points back at it, and only then does _firstChild move.
                    // _lastChild is unchanged, so children B, C become N, B, C.
                    newItem._next = _firstChild;
                    this._firstChild._previous = newItem;
                    this._firstChild = newItem;
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("InsertChild(Object)", logParams, exNames, exValues))
                    _log.TraceLeave("InsertChild(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { newItem };
            if (_log.ShouldTrace("InsertChild(Object)", logParams, resultNames, resultValues))
                _log.TraceLeave("InsertChild(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return newItem;
        }

        /// <summary>
        /// Appends a child, optionally with data. If the current node
        /// has children, the new node becomes the last child of the
        /// current node.
        /// </summary>
        /// <param name="data">Optional node data.</param>
        /// <returns>TreeItem. The newly appended tree item.</returns>
        public TreeItem AppendChild(object data)
        {
            var paramNames = new[] { "data" };
            var paramValues = new object[] { data };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("AppendChild(Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter("AppendChild(Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            TreeItem newItem;
            try
            {
                newItem = new TreeItem(this, data);

                // An empty child chain gets the new node at both ends, as in InsertChild.
                if (null == _lastChild)
                {
                    _firstChild = _lastChild = newItem;
                }
                else
                {
                    // Mirrors InsertChild at the tail: the new node points back at the old last
                    // child, that child points forward to it, and then _lastChild moves.
                    // _firstChild is unchanged, so children B, C become B, C, N.
                    newItem._previous = _lastChild;
                    this._lastChild._next = newItem;
                    this._lastChild = newItem;
                }
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("AppendChild(Object)", logParams, exNames, exValues))
                    _log.TraceLeave("AppendChild(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { newItem };
            if (_log.ShouldTrace("AppendChild(Object)", logParams, resultNames, resultValues))
                _log.TraceLeave("AppendChild(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return newItem;
        }

        /// <summary>
        /// Removes a node and all its children from its parent.
        /// </summary>
        public void Detach()
        {
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("Detach()", logParams, null, null))
            {
                _log.TraceEnter("Detach()", logParams, null, null);
                startTicks = Stopwatch.GetTimestamp();
            }

            try
            {
                // Neighbours are joined across this node first; for A, B, C, detaching B gives
                // A._next = C and C._previous = A.
                if (null != _previous)
                    _previous._next = this._next;

                if (null != _next)
                    _next._previous = this._previous;

                // The parent's end pointers move inward only when this node is an end. An only
                // child leaves both null, because its _next and _previous are null.
                if (null != this._parent)
                {
                    TreeItem parent = this._parent;

                    if (parent._firstChild == this)
                        parent._firstChild = this._next;

                    if (parent._lastChild == this)
                        parent._lastChild = this._previous;
                }

                // The node's own links are cleared last, since the steps above read them.
                // _firstChild and _lastChild are kept, so the whole subtree stays under this node.
                // On a root with no neighbours, Detach only clears links that were already null.
                this._parent = this._previous = this._next = null;
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("Detach()", logParams, exNames, exValues))
                    _log.TraceLeave("Detach()", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            if (_log.ShouldTrace("Detach()", logParams, null, null))
                _log.TraceLeave("Detach()", logParams, startTicks, Stopwatch.GetTimestamp(), null, null);
        }

        /// <summary>
        /// Searches all tree nodes for nodes that contain the specified data value.
        /// </summary>
        /// <param name="value">Object containing the node data.</param>
        /// <returns>List of TreeItem. A list of nodes that contain the specified data.</returns>
        public List<TreeItem> FindNodes(object value)
        {
            var paramNames = new[] { "value" };
            var paramValues = new object[] { value };
            var logParams = new Tuple<string, string>[] { new Tuple<string, string>("traceLevel", "1") };
            long startTicks = 0;

            if (_log.ShouldTrace("FindNodes(Object)", logParams, paramNames, paramValues))
            {
                _log.TraceEnter("FindNodes(Object)", logParams, paramNames, paramValues);
                startTicks = Stopwatch.GetTimestamp();
            }

            List<TreeItem> resList;
            try
            {
                // Matches are gathered in a set keyed on the node references, since TreeItem
                // overrides neither Equals nor GetHashCode. The list returned at the end is built
                // from this set, so its order follows the HashSet and not the visit order.
                HashSet<TreeItem> resSet = new HashSet<TreeItem>();
                Stack searchStack = new Stack();
                // This node is pushed first, so it is popped and tested only after all its
                // descendants.
                searchStack.Push(this);
                // Iterative post-order walk. The inner loop pushes a node and its chain of first
                // children, the pop tests the deepest pending node, and the step then moves to
                // that node's next sibling. For a root R with children A (which has child A1) and
                // B, the visits are A1, A, B, R. After R is popped the step goes to R.Next, so
                // siblings that follow this node, and their subtrees, are searched too; preceding
                // siblings and ancestors are not.
                for (TreeItem temp = FirstChild; temp != null || searchStack.Count > 0; temp = temp.Next)
                {
                    while (temp != null)
                    {
                        searchStack.Push(temp);
                        temp = temp.FirstChild;
                    }

                    // With no children and no following siblings, only this node is on the stack,
                    // so the loop runs once and the result holds this node or is empty.
                    temp = (TreeItem)searchStack.Pop();
                    // The static object.Equals counts two nulls as a match, so searching for null
                    // returns nodes without data; otherwise the stored data's own Equals decides.
                    if (Equals(temp.Data, value))
                    {
                        resSet.Add(temp);
                    }
                }
                searchStack.Clear();

                // Each node is popped exactly once, so the set never rejects a duplicate; it is
                // copied into a new list for the caller.
                resList = new List<TreeItem>(resSet);
            }
            catch (Exception ex)
            {
                var exNames = new[] { "$exception" };
                var exValues = new object[] { ex };
                if (_log.ShouldTrace("FindNodes(Object)", logParams, exNames, exValues))
                    _log.TraceLeave("FindNodes(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), exNames, exValues);
                throw;
            }

            var resultNames = new string[] { null };
            var resultValues = new object[] { resList };
            if (_log.ShouldTrace("FindNodes(Object)", logParams, resultNames, resultValues))
                _log.TraceLeave("FindNodes(Object)", logParams, startTicks, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return resList;
        }
    }
}
