/*
 * Wraps an arbitrary workbook update as a SpreadsheetGear command so it can run through the
 * command mechanism while reporting its undo support as Ignore. The Func<bool> constructor stores
 * the delegate, and the Action constructor adapts a void update to that form by appending return
 * true. Execute later invokes the stored delegate and passes its bool straight back. DisplayText
 * and UndoSupport return fixed values. Every member wraps its body in the same trace pattern:
 * check ShouldTrace, log entry with a Stopwatch timestamp, log leave with either the result or the
 * caught exception, and rethrow so callers still see the failure.
 */
using System;
using System.Diagnostics;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Undo
{
	/// <summary>
	/// A generic command built on the SpreadsheetGear.Commands.Command class that allows for executing updates
	/// without using the UndoStack
	/// </summary>
	/// <exclude />
	public class UndoIgnoringGenericCommand : Command
	{
		/// <summary>
		/// Shared by all instances, so every trace call in this class goes through this one logger.
		/// </summary>
		private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(UndoIgnoringGenericCommand));
		/// <summary>
		/// Set once in the constructor and read only by Execute. Null is not rejected here, so a
		/// null delegate fails only when Execute calls it, not at construction.
		/// </summary>
		private readonly Func<bool> _func;

		/// <summary>
		/// Initializes a new instance of the UndoIgnoringGenericCommand class
		/// </summary>
		/// <param name="workbook">The IWorkbook the command runs against.</param>
		/// <param name="func">The function to execute.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("SpreadsheetGear.Documentation", "SG1012:NullArgumentMustDocumentExceptionOnThrow", Justification = "The compiler takes care of ensuring that no arguments are null.")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("SpreadsheetGear.Documentation", "SG1014:ArgMayBeNull", Justification = "The compiler takes care of ensuring that no arguments are null.")]
		public UndoIgnoringGenericCommand(IWorkbook workbook, Func<bool> func) : base(workbook)
		{
			// Names and values are parallel arrays. Index 0 pairs "workbook" with the workbook and
			// index 1 pairs "func" with the delegate, so the logger can report each argument by
			// name.
			string[] traceNames = new string[] {"workbook", "func"};
			object[] traceValues = new object[] {workbook, func};
			Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			// start stays 0 unless entry tracing ran, and whatever value it holds is what the
			// later TraceLeave calls receive as the start time.
			long start = 0;
			// The key uses the CLR form Func`1 for a generic with one type argument, and the same
			// string is used for the enter call and both leave calls of this constructor.
			if (Logger.ShouldTrace(".ctor(IWorkbook, Func`1)", traceArgs, traceNames, traceValues))
			{
				Logger.TraceEnter(".ctor(IWorkbook, Func`1)", traceArgs, traceNames, traceValues);
				start = Stopwatch.GetTimestamp();
			}
			try
			{
				_func = func;
			}

			catch (Exception exception)
			{
				// The exception is logged under the pseudo-name "$exception" in the slot where a
				// normal exit would put its result.
				string[] traceExceptionNames = new string[] {"$exception"};
				object[] traceExceptionValues = new object[] {exception};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace(".ctor(IWorkbook, Func`1)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave(".ctor(IWorkbook, Func`1)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

				// throw without an operand rethrows the same exception with its original stack
				// trace, so tracing never swallows a failure.
				throw;
			}

			traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			// A constructor has no result, so the normal exit passes null names and values.
			if (Logger.ShouldTrace(".ctor(IWorkbook, Func`1)", traceArgs, null, null)) Logger.TraceLeave(".ctor(IWorkbook, Func`1)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
		}

		/// <summary>
		/// Initializes a new instance for an update that returns nothing; it always counts as completed.
		/// </summary>
		/// <param name="workbook">The IWorkbook the command runs against.</param>
		/// <param name="action">The update to execute.</param>
		public UndoIgnoringGenericCommand(IWorkbook workbook, Action action) : this(workbook, () => { action(); return true; })
		{
		}

		/// <summary>
		/// Called first with command.Execute().
		/// </summary>
		/// <returns>true if everything in this command successfully completed and it should be added to the UndoStack; otherwise false.</returns>
		protected override bool Execute()
		{
			Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			long start = 0;
			if (Logger.ShouldTrace("Execute()", traceArgs, null, null))
			{
				Logger.TraceEnter("Execute()", traceArgs, null, null);
				start = Stopwatch.GetTimestamp();
			}
			bool getReturn;
			try
			{
				// The delegate's bool becomes the command's result. The Action constructor always
				// yields true, while a Func can return false to report that the update did not
				// complete. An exception from the delegate skips the assignment and goes to the
				// catch below.
				getReturn = _func();
			}

			catch (Exception exception)
			{
				string[] traceExceptionNames = new string[] {"$exception"};
				object[] traceExceptionValues = new object[] {exception};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("Execute()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("Execute()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

				throw;
			}

			// The result is recorded under a null name, the convention this file uses to mark a
			// return value as distinct from a named argument.
			string[] traceNames = new string[] {null};
			object[] traceValues = new object[] {getReturn};
			traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			if (Logger.ShouldTrace("Execute()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("Execute()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

			return getReturn;
		}

		/// <summary>
		/// Gets the display text for this command.
		/// </summary>
		public override string DisplayText
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_DisplayText()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_DisplayText()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				string getReturn;
				try
				{
					// Fixed label, the same for every instance whatever its delegate does.
					getReturn = "Generic Command";
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_DisplayText()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_DisplayText()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_DisplayText()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_DisplayText()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				return getReturn;
			}
		}

		/// <summary>
		/// Gets a value indicating support of Undo when this command is added to the UndoStack.
		/// </summary>
		public override CommandUndoSupport UndoSupport
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_UndoSupport()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_UndoSupport()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				CommandUndoSupport getReturn;
				try
				{
					// Every instance reports Ignore, so the undo handling cannot vary per update.
					// Work that has to be undoable needs a command that reports other support,
					// such as CommentVisibilityCommand with PreserveSelection.
					getReturn = CommandUndoSupport.Ignore;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_UndoSupport()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_UndoSupport()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_UndoSupport()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_UndoSupport()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				return getReturn;
			}
		}
	}
}
