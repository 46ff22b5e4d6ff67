/*
 * Holds Data entries laid out by column groups, keeping a reference to the owning report object
 * that can be reassigned after construction.
 */
using RenveFen.Logic.Reporting.Base;
using RenveFen.Utilities;

namespace RenveFen.Logic.Reporting
{
	public class DataList : ListObjectWithColumnGroups<Data>
	{
		public DataList(CodedReportObjectWithColumnGroups parent, string code, string name, ColumnGroupList columnGroups, params object[] metaData)
			: base(code, name, columnGroups, metaData) => Parent = parent;

		public CodedReportObjectWithColumnGroups Parent { get; private set; }

		/// <summary>
		/// Group uses this to rebind its data list to itself after construction.
		/// </summary>
		public void SetParent(CodedReportObjectWithColumnGroups parent)
		{
			Parent = parent;
		}
	}
}
