using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Logic.Reporting;

namespace RenveFen.Logic.Reporting
{
    /// <summary>
    /// A section in a form.
    /// </summary>
    public class Section : Reporting.Base.CodedReportObjectWithColumnGroups, ICodedObjectParent<Group>
    {
        #region Lifetime

        /// <summary>
        /// Groups are owned by this section and only created through SetGroup, so each group is
        /// built with this section as its parent and shares its column group list.
        /// </summary>
        private readonly GroupList _Groups;

        /// <summary>
        /// Creates a new instance of the <see cref="Section"/> class.
        /// </summary>
        /// <param name="code">The code of the new section.</param>
        /// <param name="name">The name of the new section.</param>
        /// <param name="columnGroups">The column groups of the new section.</param>
        /// <param name="metaData">The meta data of the new section.</param>
        protected Section(string code, string name, ColumnGroupList columnGroups, params object[] metaData)
            : base(code, name, columnGroups, metaData)
        {
            // The list starts empty, so Children yields nothing until AddChild or SetGroup is
            // called.
            _Groups = new GroupList();
        }

        /// <summary>
        /// Creates a new section owned by the specified alternative, with its own empty column group list.
        /// </summary>
        public Section(Alternative parent, string code, string name, params object[] metaData)
            : this(code, name, null, metaData)
        {
            ChangeColumnGroupList(new ColumnGroupList(this));
            Parent = parent;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the alternative this section belongs to.
        /// </summary>
        public Alternative Parent { get; private set; }

        #endregion
        #region ICodedObjectParent implementation

        /// <summary>
        /// Gets an enumerable collection of all children in the queue.
        /// </summary>
        public IEnumerable<Group> Children { get { return _Groups; } }

        /// <summary>
        /// Gets the index position of the specified group.
        /// </summary>
        /// <param name="child">The group object to find.</param>
        /// <returns>The index of the specified group.</returns>
        public int IndexOf(Group child)
        {
            return _Groups.IndexOf(child);
        }

        /// <summary>
        /// Gets the index position of the group with the specified code.
        /// </summary>
        /// <param name="code">The code to find.</param>
        /// <returns>The index of the specified group in the collection.</returns>
        public int IndexOf(string code)
        {
            return _Groups.IndexOf(code);
        }

        /// <summary>
        /// Gets the child item with the specified code.
        /// </summary>
        /// <param name="code">The code of the child item to find.</param>
        /// <returns>The child with the specified code.</returns>
        public Group GetChild(string code)
        {
            // Lookup by code is delegated to the group list; the result for an unknown code
            // depends on that list's indexer.
            return _Groups[code];
        }

        /// <summary>
        /// Gets a child item from the specified position in the current collection.
        /// </summary>
        /// <param name="index">The position of the child item to find.</param>
        /// <returns>The child of the collection at the specified position.</returns>
        public Group GetChild(int index)
        {
            return _Groups[index];
        }

        /// <summary>
        /// Creates a new group and sets the code, name and mete data of the group.
        /// </summary>
        /// <param name="code">The code of the new group in the active queue.</param>
        /// <param name="name">The name of the new group in the active queue.</param>
        /// <param name="metaData">The meta data of the new group in the active queue.</param>
        /// <returns>The group that has just been added to the collection.</returns>
        public Group AddChild(string code, string name, params object[] metaData)
        {
            // Using the current count as the index appends the new group after the existing ones,
            // keeping the order in which groups were added.
            return SetGroup(_Groups.Count, code, name, metaData);
        }

        /// <summary>
        /// Creates a new group with the specified code, name and metadata and stores it
        /// at the specified position.
        /// </summary>
        /// <param name="index">The position of the code in the active queue.</param>
        /// <param name="code">The code of the group in the active queue.</param>
        /// <param name="name">The name of the group in the active queue.</param>
        /// <param name="metaData">The metadata of the group in the active queue.</param>
        /// <returns>The group that has just been added to the collection.</returns>
        public Group SetGroup(int index, string code, string name, params object[] metaData)
        {
            // The group receives the section's current ColumnGroups reference, so a later
            // ChangeColumnGroupList on the section does not update groups that already exist.
            Group group = new Group(this, code, name, ColumnGroups, metaData);
            // How an index already in use or past the end is handled depends on GroupList.Set;
            // AddChild passes Count so the group is appended.
            _Groups.Set(index, group);
            return group;
        }

        /// <summary>
        /// Sets the parent alternative.
        /// </summary>
        /// <param name="alternative">The parent alternative.</param>
        public void SetParent(Alternative alternative)
        {
            // Parent stays null until this is called, and nothing here stops it from being
            // reassigned or set back to null.
            Parent = alternative;
        }

        #endregion
    }

}
