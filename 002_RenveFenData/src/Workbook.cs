using Newtonsoft.Json;

namespace RenveFen.Data
{
	/// <summary>
	/// Workbook with file content, tagged "wbk".
	/// </summary>
	public class Workbook : BaseObjectWithFile
	{
		public Workbook() : base("wbk")
		{
		}

		/// <summary>The workbook file's bytes as loaded (read by the datasheet import).</summary>
		public byte[] Content;
	}
}
