using System;
using RenveFen.Tracer.Serilog.Adapters;
using System.Collections;
using System.Collections.Generic;

namespace RenveFen.Helpers.Objects
{
    /// <summary>
    /// A lightweight tree implementation with support for quick search from any node.
    /// </summary>
	public sealed class TreeItem : IEnumerable<TreeItem>
	{
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TreeItem));

		/// <summary>
		/// The parent
		/// </summary>
		protected TreeItem _parent;
		/// <summary>
		/// The previous
		/// </summary>
		protected TreeItem _previous;
		/// <summary>
		/// The next
		/// </summary>
		protected TreeItem _next;

		/// <summary>
		/// The first child
		/// </summary>
		protected TreeItem _firstChild;
		/// <summary>
		/// The last child
		/// </summary>
		protected TreeItem _lastChild;

		/// <summary>
		/// The data
		/// </summary>
		private object _data;

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>
		/// The parent.
		/// </value>
		public TreeItem Parent
		{
			get
			{
				return _parent;
			}
		}

		/// <summary>
		/// Gets the previous.
		/// </summary>
		/// <value>
		/// The previous.
		/// </value>
		public TreeItem Previous
		{
			get
			{
				return _previous;
			}
		}

		/// <summary>
		/// Gets the next.
		/// </summary>
		/// <value>
		/// The next.
		/// </value>
		public TreeItem Next
		{
			get
			{
				return _next;
			}
		}

        public TreeItem FirstChild
		{
			get
			{
				return _firstChild;
			}
		}

		/// <summary>
		/// Gets the last child.
		/// </summary>
		/// <value>
		/// The last child.
		/// </value>
		public TreeItem LastChild
		{
			get
			{
				return _lastChild;
			}
		}

        public object Data
		{
			get
			{
				return _data;
			}
			set
			{
                _data = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeItem" /> class.
		/// </summary>
		public TreeItem() : this(null, null)
		{
		}

		public TreeItem(object data) : this(null, data)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeItem" /> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="data">The data.</param>
        protected TreeItem(TreeItem parent, object data)
        {
            _data = data;
            _parent = parent;
            _previous = _next = _firstChild = _lastChild = null;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<TreeItem> GetEnumerator()
		{
			// Enumerates this node and its following siblings only; children and earlier siblings
			// are not visited.
			TreeItem entry = this;
			while (entry != null)
			{
				yield return entry;
				entry = entry._next;
			}
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
		/// </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public TreeItem InsertPrevious(object data)
		{
			TreeItem entry = new TreeItem(_parent, data);

			// With no previous sibling the new node becomes the parent's first child, so the
			// parent's head link is updated.
			if (_previous == null)
			{
				entry._next = this;
				_previous = entry;

				if (_parent != null)
				{
					_parent._firstChild = entry;
				}
			}
			else
			{
				_previous._next = entry;
				entry._previous = _previous;
				entry._next = this;
				_previous = entry;
			}

            return entry;
		}

		public TreeItem InsertNext(object data)
		{
			TreeItem entry = new TreeItem(_parent, data);

			// With no next sibling the new node becomes the parent's last child, so the parent's
			// tail link is updated.
			if (_next == null)
			{
				entry._previous = this;
				_next = entry;

				if (_parent != null)
				{
					_parent._lastChild = entry;
				}
			}
			else
			{
				_next._previous = entry;
				entry._next = _next;
				entry._previous = this;
				_next = entry;
			}

            return entry;
		}

		public TreeItem InsertChild(object data)
		{
			TreeItem entry = new TreeItem(this, data);

			// An empty child list means the new node is both first and last child.
			if (_firstChild == null)
			{
				_firstChild = _lastChild = entry;
			}
			else
			{
				// Prepends: the new node goes in front of the current first child.
				entry._next = _firstChild;
				_firstChild._previous = entry;
				_firstChild = entry;
			}

            return entry;
		}

		public TreeItem AppendChild(object data)
		{
			TreeItem entry = new TreeItem(this, data);

			if (_lastChild == null)
			{
				_lastChild = _firstChild = entry;
			}
			else
			{
				// Appends: the new node goes after the current last child.
				entry._previous = _lastChild;
				_lastChild._next = entry;
				_lastChild = entry;
			}

            return entry;
		}

		public void Detach()
		{
			if (_previous != null)
			{
				_previous._next = _next;
			}

			if (_next != null)
			{
				_next._previous = _previous;
			}

			// The parent's head and tail are moved past this node so the parent no longer reaches
			// it.
			if (_parent != null)
			{
				TreeItem parent = (TreeItem)_parent;
				if (object.ReferenceEquals(parent._firstChild, this))
				{
					parent._firstChild = _next;
				}

				if (object.ReferenceEquals(parent._lastChild, this))
				{
					parent._lastChild = _previous;
				}
			}

			// Only the links to the parent and siblings are cleared; this node keeps its own
			// children, so the whole subtree moves with it.
			_parent = _previous = _next = null;
		}

        /// <summary>
        /// Finds the nodes.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A list containing all the nodes with the specified value inside.</returns>
		public List<TreeItem> FindNodes(object value)
		{
			// A set is used so each node is reported once; the returned list's order is not
			// defined by the walk.
			HashSet<TreeItem> result = new HashSet<TreeItem>();

            Stack stack = new Stack();
            // Seeding the stack with this node means the walk also continues into this node's
            // later siblings and their subtrees, not only its descendants.
            stack.Push(this);

            TreeItem entry = this.FirstChild;
			do
			{
				// Descend along first children, stacking each node, so a node's subtree is visited
				// before its next sibling.
				while (entry != null)
				{
					stack.Push(entry);

					entry = entry.FirstChild;
				}

				entry = (TreeItem)stack.Pop();

				// object.Equals matches a null value against nodes whose data is null, and
				// compares boxed values by value rather than reference.
				if (object.Equals(entry.Data, value))
				{
					result.Add(entry);
				}

				entry = entry.Next;
			}
			while (entry != null || stack.Count > 0);

            stack.Clear();

            return new List<TreeItem>(result);
		}

	}
}
