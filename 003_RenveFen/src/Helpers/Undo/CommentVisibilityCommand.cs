/*
 * Packages a change of comment visibility on a spreadsheet range as a SpreadsheetGear range
 * command that the undo system can reverse. The constructor hands the range to the CommandRange
 * base and keeps the target visibility. Execute then applies that visibility through Range.Comment
 * and reports success. UndoFlags names comments as the part of the range to save and UndoSupport
 * reports PreserveSelection, so the saved state covers exactly what Execute changes. Every member
 * wraps its body in the same trace pattern: a ShouldTrace gate, an entry log with a Stopwatch
 * timestamp, a leave log with the result or the exception, then a rethrow.
 */
using System;
using System.Diagnostics;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Undo
{
	/// <summary>
	/// A custom command built on the SpreadsheetGear.Commands.CommandRange class
	/// that turns comment visibility off/on as an undoable action.
	/// </summary>
	public class CommentVisibilityCommand : CommandRange
	{
		/// <summary>
		/// One logger shared by every instance of this command.
		/// </summary>
		private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CommentVisibilityCommand));

		/// <summary>
		/// Fixed at construction, so each run of Execute applies the same value. Running the
		/// command twice with false hides the comments twice; it does not toggle them.
		/// </summary>
		private readonly bool _visible;

		/// <summary>
		/// Initializes a new instance of the CommentVisibilityCommand class
		/// </summary>
		/// <param name="range">The range whose comments visibility should change.</param>
		/// <param name="visible">The new comment visibility setting.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("SpreadsheetGear.Documentation", "SG1012:NullArgumentMustDocumentExceptionOnThrow", Justification = "The compiler takes care of ensuring that no arguments are null.")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("SpreadsheetGear.Documentation", "SG1014:ArgMayBeNull", Justification = "The compiler takes care of ensuring that no arguments are null.")]
		public CommentVisibilityCommand(IRange range, bool visible) : base(range)
		{
			// Parallel name/value arrays for the trace. visible is boxed into the object array
			// alongside the range.
			string[] traceNames = new string[] {"range", "visible"};
			object[] traceValues = new object[] {range, visible};
			Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			long start = 0;
			// The key ".ctor(IRange, Boolean)" uses CLR type names and is reused for every trace
			// call of this constructor.
			if (Logger.ShouldTrace(".ctor(IRange, Boolean)", traceArgs, traceNames, traceValues))
			{
				Logger.TraceEnter(".ctor(IRange, Boolean)", traceArgs, traceNames, traceValues);
				start = Stopwatch.GetTimestamp();
			}
			try
			{
				// Only the flag is kept here. The range itself is held by the CommandRange base
				// and is reached later through Range.
				_visible = visible;
			}

			catch (Exception exception)
			{
				string[] traceExceptionNames = new string[] {"$exception"};
				object[] traceExceptionValues = new object[] {exception};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace(".ctor(IRange, Boolean)", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave(".ctor(IRange, Boolean)", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

				// Rethrows the original exception after logging, so a failure in construction
				// still reaches the caller.
				throw;
			}

			traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
			if (Logger.ShouldTrace(".ctor(IRange, Boolean)", traceArgs, null, null)) Logger.TraceLeave(".ctor(IRange, Boolean)", traceArgs, start, Stopwatch.GetTimestamp(), null, null);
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
				// Range is the range passed to the base constructor. One assignment through
				// Range.Comment applies _visible to it, whether that value is true or false.
				Range.Comment.Visible = _visible;
				// true is set only after the assignment has finished. If the assignment throws,
				// control goes to the catch and Execute never returns false: success is reported
				// by returning and failure by an exception.
				getReturn = true;
			}

			catch (Exception exception)
			{
				string[] traceExceptionNames = new string[] {"$exception"};
				object[] traceExceptionValues = new object[] {exception};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("Execute()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("Execute()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

				throw;
			}

			// The bool result is logged under a null name, marking it as the return value.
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
					// The same label is used whether the command shows or hides comments, because
					// it does not look at _visible.
					getReturn = "Set Comment Visibility";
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
					// Reported for every instance. This contrasts with UndoIgnoringGenericCommand,
					// which reports Ignore.
					getReturn = CommandUndoSupport.PreserveSelection;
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

		/// <summary>
		/// Gets the CommandRangeUndoFlags that tell the undo system which parts of the range to save.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get
			{
				Tuple<string, string>[] traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				long start = 0;
				if (Logger.ShouldTrace("get_UndoFlags()", traceArgs, null, null))
				{
					Logger.TraceEnter("get_UndoFlags()", traceArgs, null, null);
					start = Stopwatch.GetTimestamp();
				}
				CommandRangeUndoFlags getReturn;
				try
				{
					// The flag chosen is a comments flag, matching Execute, which changes only
					// Range.Comment. If Execute is changed to alter other parts of the range, this
					// flag decides whether that state is saved for undo.
					getReturn = CommandRangeUndoFlags.CommentsNormal;
				}

				catch (Exception exception)
				{
					string[] traceExceptionNames = new string[] {"$exception"};
					object[] traceExceptionValues = new object[] {exception};
					traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
					if (Logger.ShouldTrace("get_UndoFlags()", traceArgs, traceExceptionNames, traceExceptionValues)) Logger.TraceLeave("get_UndoFlags()", traceArgs, start, Stopwatch.GetTimestamp(), traceExceptionNames, traceExceptionValues);

					throw;
				}

				string[] traceNames = new string[] {null};
				object[] traceValues = new object[] {getReturn};
				traceArgs = new Tuple<string, string>[] {Tuple.Create<string, string>("traceLevel", "4")};
				if (Logger.ShouldTrace("get_UndoFlags()", traceArgs, traceNames, traceValues)) Logger.TraceLeave("get_UndoFlags()", traceArgs, start, Stopwatch.GetTimestamp(), traceNames, traceValues);

				// Returned unchanged for every instance, so the saved parts do not depend on
				// whether _visible is true or false.
				return getReturn;
			}
		}
	}
}
