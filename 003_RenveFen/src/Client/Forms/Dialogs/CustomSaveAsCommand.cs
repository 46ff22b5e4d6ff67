/*
 * Before the spreadsheet's Save As runs, reads a sequence of IT10BRecord objects back out of the
 * sheet. It starts at the cell named by the type's RepeatingElementAttribute and steps one row or
 * column at a time until it reaches a cell without a Tag. For each record, every public property
 * that has a position is read at its offset, converted, and assigned. The records are posted to
 * the server after the base save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DevExpress.Utils.Commands;
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using RenveFen.Client.Helpers;
using RenveFen.Data.DTO.CFC;
using RenveFen.Data.Reporting;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs
{
	public class CustomSaveAsCommand : SaveDocumentAsCommand
	{
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CustomSaveAsCommand));

		public CustomSaveAsCommand(ISpreadsheetControl control) : base(control) { }

		protected override Boolean ExecuteCore(ICommandUIState state)
		{
			var properties = typeof(IT10BRecord)
				.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
				.Select(x => new ExcelReportItem(x))
				.Where(x => x.HasPosition);

			var attributes = typeof(IT10BRecord).GetCustomAttribute<RepeatingElementAttribute>();

			var cell = InnerControl.Document.Range[attributes.StartingCell];

			var items = new List<IT10BRecord>();

			// The loop ends at the first untagged cell. Each tagged cell is expected to carry a
			// FieldState whose CfcId identifies the record.
			while (cell[0].Tag != null)
			{
				var rsp = new IT10BRecord((cell[0].Tag as FieldState).CfcId);
				foreach (var property in properties)
				{
					// Offsets are relative to the record's start cell. For example, RowOffset 0
					// and ColumnOffset 2 reads the cell two columns to the right.
					var target = cell.Offset(property.OffsetPosition.RowOffset, property.OffsetPosition.ColumnOffset);
					var value  = target.Value.ToObject();
					// Values pass through ToString before a TypeConverter; a null cell value
					// stays null.
					value = value == null ? null : property.TypeConverter != null ? property.TypeConverter.ConvertToSource(value.ToString()) : Convert.ChangeType(value, property.Property.PropertyType);
					if (property.Editable != null && property.Editable.AllowEdit)
					{
						// Clearing the fill before the base save means editable cells are written
						// without their highlight.
						target[0].Fill.BackgroundColor = Color.Empty;
					}
					property.Property.SetValue(rsp, value);
				}
				// Vertical advances one row down; any other direction advances one column right.
				cell = attributes.RepeatDirection == RepeatDirection.Vertical ? cell.Offset(1, 0) : cell.Offset(0, 1);
				items.Add(rsp);
			}
			// Records are posted only after the base save returns, and only if it succeeded.
			var res = base.ExecuteCore(state);

			if (res)
			{
				var parameters = new Dictionary<String, Object> { ["records"] = items };
				Utils.ServerPostCall<String>("CFC/UpdateIT10BData", parameters);
			}

			return res;
		}
	}
}
