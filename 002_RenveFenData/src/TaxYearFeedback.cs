/*
 * Holds feedback on a new tax year: an optional ID and a message, each behind a property whose
 * getter and setter open a trace scope and log, then rethrow, any exception. Unlike the XmlObject
 * classes here, it has no base type and no element name. Both values start as null, and the
 * setters store any value, including null, unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using RenveFen.Tracer.Serilog.Extensions;
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data
{
	public class TaxYearFeedback
	{
		private int? newTaxYearID;
		/// <summary>
		/// Nullable, so null stands for no ID, and a read before any set returns null.
		/// </summary>
		public int? NewTaxYearID
		{
			get
			{ 
				using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}","4", new Tuple<string, string>("traceLevel", "4")))
				{
					try
					{
						return newTaxYearID;
					}
					catch (Exception ex) 
					{
						_log.Error("$Exception={$Exception}", ex);
						throw;
					}
				}
			}
			set
			{
				// The incoming value is packed into parallel name and value arrays so that the
				// trace scope can record it under the {@Params} placeholder.
				string[] _params = new[]{ "value" }; 
				object[] _values = new object[]{ value }; 
				using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params})", "4", _params, _values, new Tuple<string, string>("traceLevel", "4")))
				{
					try
					{
						newTaxYearID = value;
					}
					catch (Exception ex) 
					{
						_log.Error("$Exception={$Exception}", ex);
						throw;
					}
				}      
			}
		}		

		private string newTaxPeriodFeedbackMessage;
		/// <summary>
		/// Follows the same pattern as NewTaxYearID: plain stored value with tracing around each
		/// access.
		/// </summary>
		public string NewTaxPeriodFeedbackMessage
		{
			get
			{ 
				using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}","4", new Tuple<string, string>("traceLevel", "4")))
				{
					try
					{
						return newTaxPeriodFeedbackMessage;
					}
					catch (Exception ex) 
					{
						_log.Error("$Exception={$Exception}", ex);
						throw;
					}
				}
			}
			set
			{
				string[] _params = new[]{ "value" }; 
				object[] _values = new object[]{ value }; 
				using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}, Params={@Params})", "4", _params, _values, new Tuple<string, string>("traceLevel", "4")))
				{
					try
					{
						newTaxPeriodFeedbackMessage = value;
					}
					catch (Exception ex) 
					{
						_log.Error("$Exception={$Exception}", ex);
						throw;
					}
				}      
			}
		}
		/// <summary>
		/// Only opens a trace scope, so both backing fields keep their null defaults.
		/// </summary>
		public TaxYearFeedback()
		{
			using(ENTRACE.ENTER(_log, "TraceLevel={TraceLevel}","5", new Tuple<string, string>("traceLevel", "5")))
			{
				try
				{
					;
				}
				catch (Exception ex)
				{
					_log.Error("$Exception={$Exception}", ex);
					throw;
				}
			}
		}
		private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(TaxYearFeedback));
	}
}
