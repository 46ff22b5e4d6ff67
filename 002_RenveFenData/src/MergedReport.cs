/*
 * Report record that adds selected columns and rows, column types, designators and a key column
 * index to the fields from BaseObjectWithFile. By default it uses the element name "mrgRep". The
 * parameterless constructor chains to the string one, so the base constructors run first, then the
 * string constructor's body, then its own.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
	public class MergedReport : BaseObjectWithFile
	{
        public string SelectedColumns;
        public string SelectedRows;
		public string ColumnTypes;
		public string Designators;
		public int KeyColumn;
		public MergedReport(): this("mrgRep")
		{
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}","5", new Tuple<string, string>("traceLevel", "5")))
			{
				try
				{
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}
		public MergedReport(string xmlElementName) : base(xmlElementName)
		{
			string[] _params = new[]{ "xmlElementName" }; 
			object[] _values = new object[]{ xmlElementName }; 
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params}", "5", _params, _values, new Tuple<string, string>("traceLevel", "5")))
			{
				try
				{
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// This is an overload, not an override: a MergedReport held in a BaseObjectWithFile
		/// variable selects the base method and copies only the four shared fields.
		/// </summary>
		public void CopyValuesFrom(MergedReport source)
		{
			string[] _params = new[]{ "source" }; 
			object[] _values = new object[]{ source }; 
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params}", "4", _params, _values, new Tuple<string, string>("traceLevel", "4")))
			{
				try
				{
					// The shared fields are copied first; a null source makes this call throw
					// before any field in this class changes.
					base.CopyValuesFrom(source);
					SelectedColumns = source.SelectedColumns;
					SelectedRows = source.SelectedRows;
					ColumnTypes = source.ColumnTypes;
					Designators = source.Designators;
					// KeyColumn is an int, so it is copied by value; the string fields share the
					// same instances as the source.
					KeyColumn = source.KeyColumn;
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}

		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(MergedReport));
	}
}
