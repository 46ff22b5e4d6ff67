/*
 * Abstract base for XML-backed records that carry an ID, a calculation type and ID, and a file
 * kept as a Base64 string. SetOriginalFile turns raw bytes into that string, and CopyValuesFrom
 * copies all four fields from another instance. Each method runs inside a trace scope from
 * ENTRACE.ENTER and logs, then rethrows, any exception.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
	public abstract class BaseObjectWithFile : XmlObject
	{
		public int ID;       
        public string CalculationType;
		public int CalculationID;
		public string OriginalFile;       

        public BaseObjectWithFile(string xmlElementName): base(xmlElementName)
		{
			// The element name goes straight to the XmlObject base constructor; this body only
			// opens a trace scope.
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, xmlElementName={xmlElementName}","5", "xmlElementName:xmlElementName", new Tuple<string, string>("traceLevel", "5")))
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

        public void SetOriginalFile(byte[] file)
		{
			string[] _params = new[]{ "file" };
			object[] _values = new object[] { file };
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params}", "4", _params, _values, new Tuple<string, string>("traceLevel", "4")))
			{
				try
				{
					// A null array leaves OriginalFile at its earlier value, so passing null does
					// not clear it.
					if (file != null)
					{
						// For example, the bytes 01 02 03 encode to "AQID".
						var strFile = System.Convert.ToBase64String(file);
						OriginalFile = strFile.Replace("\"", string.Empty);
					}
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}
		public void CopyValuesFrom(BaseObjectWithFile source)
		{
			string[] _params = new[]{ "source" }; 
			object[] _values = new object[]{ source }; 
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params}", "4", _params, _values, new Tuple<string, string>("traceLevel", "4")))
			{
				try
				{
					// A null source throws here, before any field is assigned; the catch logs it
					// and rethrows.
					ID = source.ID;
					CalculationType = source.CalculationType;
					CalculationID = source.CalculationID;
					OriginalFile = source.OriginalFile;
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}
		/// <summary>
		/// Static initializers run before any instance constructor, so _log is ready even though it
		/// is declared last.
		/// </summary>
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(BaseObjectWithFile));
	}
}
