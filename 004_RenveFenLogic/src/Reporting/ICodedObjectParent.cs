using System.Collections.Generic;

namespace RenveFen.Logic.Reporting
{
    /// <summary>
    /// A report object whose children are looked up by their code (a section holds groups, a group
    /// holds items). Implemented by <see cref="Section"/> and <see cref="Group"/>.
    /// </summary>
    public interface ICodedObjectParent<T>
    {
        IEnumerable<T> Children { get; }

        int IndexOf(T child);

        /// <summary>Index of the child with <paramref name="code"/>, or a negative number when there is none.</summary>
        int IndexOf(string code);

        T GetChild(string code);

        T GetChild(int index);

        /// <summary>Adds a child after the last one.</summary>
        T AddChild(string code, string name, params object[] metaData);
    }
}
