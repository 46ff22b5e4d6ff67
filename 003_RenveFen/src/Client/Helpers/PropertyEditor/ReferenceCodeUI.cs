/*
 * Holds an editable copy of a reference code for a property editor: plain fields behind properties
 * whose attributes set category, label, visibility and read-only state. The constructor copies a
 * ReferenceCode and builds the reference-type text, which it passes through the ReferenceType
 * setter. That setter is the only place the reference-type ID is written: it parses the number in
 * parentheses out of the text, so the text and the ID stay in step. Every property accessor is
 * wrapped in the same tracing pattern: a ShouldTrace check before logging entry, then a timed exit
 * that logs the result or, on failure, the exception, which is then rethrown.
 */
namespace RenveFen.Client.Helpers.PropertyEditor
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Globalization;
   using System.IO;
   using RenveFen.Data;
   using RenveFen.Tracer.Serilog.Adapters;

   /// <summary>
   /// An attribute-driven editor reads and writes this object through its public properties, so
   /// each edit passes through the setters' tracing and, for ReferenceType, through its parsing.
   /// </summary>
   public class ReferenceCodeUI
   {  
		/// <summary>
		/// Backing field for ReferenceCodeID; it starts at 0 and changes only through that
		/// property's setter.
		/// </summary>
		private int _referencecodeid;
		/// <summary>
		/// Code, Description and Value start as empty strings, so a new object returns "" rather
		/// than null; their setters accept null without checks.
		/// </summary>
		private string _code= string.Empty;
		private string _description= string.Empty;
		private string _value= string.Empty;
		/// <summary>
		/// Written only by the ReferenceType setter, in the same step as _referencetype;
		/// ReferenceTypeID has no setter.
		/// </summary>
		private int _referencetypeid;
		/// <summary>
		/// Has no initializer, so it is null until ReferenceType is set, unlike the other text
		/// fields.
		/// </summary>
		private string _referencetype;

	   /// <summary>
	   /// One logger shared by all instances; each accessor logs under its own member name, such as
	   /// "get_Code()" or "set_ReferenceType(String)".
	   /// </summary>
	   private static LoggerAdapter ReferenceCodeUITracer = LogManagerAdapter.GetLogger(typeof(ReferenceCodeUI));
		
      /// <summary>
      /// Leaves both IDs at 0, the three text fields empty and ReferenceType null; no setter runs,
      /// so nothing is traced.
      /// </summary>
      public ReferenceCodeUI() { }

      /// <summary>
      /// Copies a ReferenceCode field by field through the public setters, so each copy is traced.
      /// A null referenceCode throws NullReferenceException at the first read.
      /// </summary>
      public ReferenceCodeUI(ReferenceCode referenceCode)
      {

          this.ReferenceCodeID = referenceCode.ID;
          this.Code = referenceCode.Code;
          this.Description = referenceCode.Description;
          this.Value = referenceCode.Value;
          // A type ID of 0 becomes the literal "Not set", which the setter maps back to 0. Any
          // other ID is written as name, " - (", ID and ")": a name Region with ID 7 gives "Region
          // - (7)", which the setter parses back to 7.
          if (referenceCode.ReferenceTypeID != 0)
             ReferenceType = $"{referenceCode.ReferenceType} - ({referenceCode.ReferenceTypeID})";
          else
             ReferenceType = "Not set";
       }
	 
		

		              /// <summary>
		              /// Browsable(false) hides this from the grid and ReadOnly(true) marks it
		              /// read-only, so it is set only in code, such as by the copying constructor.
		              /// </summary>
		              [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Code ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ReferenceCodeID
        {
            get
            {
               // Every property accessor here uses the tag "traceLevel" "3", while the converter
               // methods use "1"; the tag is handed to every ShouldTrace, TraceEnter and
               // TraceLeave call.
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               // Entry is logged and the start time taken only when ShouldTrace agrees. Getters
               // pass null names and values because they have no arguments.
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceCodeID()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_ReferenceCodeID()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               int __vhsReturn;
               try
               {
                  __vhsReturn = _referencecodeid;
               }
               catch (Exception vhsCaughtException)
               {
                  // Any exception is logged as "$exception" with start and end timestamps and
                  // rethrown with throw;, which keeps the original stack; no value is returned on
                  // that path.
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceCodeID()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_ReferenceCodeID()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               // The value read is traced under a null name; if entry was not traced, the start
               // passed here is still 0.
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceCodeID()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_ReferenceCodeID()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
            // Setters follow a fixed order: trace the incoming value, assign the field inside try,
            // then trace the exit.
            set
            {
               String[] __vhsTraceSetMemberArgNames = new String[] { "value" };
               Object[] __vhsTraceSetMemberArgValues = new Object[] { value };
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceCodeID(Int32)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceEnter("set_ReferenceCodeID(Int32)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               try
               {
                  _referencecodeid = value;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceCodeID(Int32)", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("set_ReferenceCodeID(Int32)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               // The exit trace passes null names and values because a setter returns nothing.
               if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceCodeID(Int32)", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceLeave("set_ReferenceCodeID(Int32)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
               }
            }
        }
		
        /// <summary>
        /// Code, Description and Value share one pattern: a traced string property that stores any
        /// text, null or empty included, exactly as given.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Code
        {
            get
            {
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("get_Code()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_Code()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               string __vhsReturn;
               try
               {
                  __vhsReturn = _code;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_Code()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_Code()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_Code()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_Code()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
            set
            {
               String[] __vhsTraceSetMemberArgNames = new String[] { "value" };
               Object[] __vhsTraceSetMemberArgValues = new Object[] { value };
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("set_Code(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceEnter("set_Code(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               try
               {
                  _code = value;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("set_Code(String)", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("set_Code(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               if (ReferenceCodeUITracer.ShouldTrace("set_Code(String)", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceLeave("set_Code(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
               }
            }
        }
		
        /// <summary>
        /// Shown under Details with its property name as the label, as no DisplayName is set.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Description
        {
            get
            {
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("get_Description()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_Description()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               string __vhsReturn;
               try
               {
                  __vhsReturn = _description;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_Description()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_Description()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_Description()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_Description()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
            set
            {
               String[] __vhsTraceSetMemberArgNames = new String[] { "value" };
               Object[] __vhsTraceSetMemberArgValues = new Object[] { value };
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("set_Description(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceEnter("set_Description(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               try
               {
                  _description = value;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("set_Description(String)", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("set_Description(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               if (ReferenceCodeUITracer.ShouldTrace("set_Description(String)", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceLeave("set_Description(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
               }
            }
        }
		
        /// <summary>
        /// Same as Code: no check on the text, and the Details category with the default label.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Value
        {
            get
            {
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("get_Value()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_Value()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               string __vhsReturn;
               try
               {
                  __vhsReturn = _value;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_Value()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_Value()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_Value()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_Value()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
            set
            {
               String[] __vhsTraceSetMemberArgNames = new String[] { "value" };
               Object[] __vhsTraceSetMemberArgValues = new Object[] { value };
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("set_Value(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceEnter("set_Value(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               try
               {
                  _value = value;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("set_Value(String)", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("set_Value(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               if (ReferenceCodeUITracer.ShouldTrace("set_Value(String)", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceLeave("set_Value(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
               }
            }
        }

        /// <summary>
        /// Read-only and hidden from the grid. Its value comes from the last ReferenceType text
        /// that parsed, or is 0 for "Not set" or before any set.
        /// </summary>
        [Browsable(false)]
        public int ReferenceTypeID
        {
            // Only a getter exists, so this can change only through the ReferenceType setter.
            get
            {
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceTypeID()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_ReferenceTypeID()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               int __vhsReturn;
               try
               {
                  __vhsReturn = _referencetypeid;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceTypeID()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_ReferenceTypeID()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceTypeID()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_ReferenceTypeID()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
        }

        /// <summary>
        /// The TypeConverter attribute links this text to ReferenceTypeConvertor, whose list of
        /// "Code (ID)" strings is not exclusive. Typed text is also accepted, so this setter's
        /// parsing is what rejects bad input.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Type")]
        [TypeConverter(typeof(ReferenceTypeConvertor))]
        public string ReferenceType
        {
            get
            {
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceType()", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceEnter("get_ReferenceType()", __vhsAdapterTags, (String[])null, (Object[])null);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               string __vhsReturn;
               try
               {
                  __vhsReturn = _referencetype;
               }
               catch (Exception vhsCaughtException)
               {
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceType()", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("get_ReferenceType()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               String[] __vhsTraceGetMemberArgNames = new String[] { null };
               Object[] __vhsTraceGetMemberArgValues = new Object[] { __vhsReturn };
               if (ReferenceCodeUITracer.ShouldTrace("get_ReferenceType()", __vhsAdapterTags, __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceLeave("get_ReferenceType()", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceGetMemberArgNames, __vhsTraceGetMemberArgValues);
               }
               return __vhsReturn;
            }
            set
            {
               // The incoming text is traced before parsing, so a rejected value still appears in
               // the entry log.
               String[] __vhsTraceSetMemberArgNames = new String[] { "value" };
               Object[] __vhsTraceSetMemberArgValues = new Object[] { value };
               System.Tuple<System.String, System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "3") };
               Int64 __vhsStartTicks = default(Int64);
               if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceType(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues))
               {
                  ReferenceCodeUITracer.TraceEnter("set_ReferenceType(String)", __vhsAdapterTags, __vhsTraceSetMemberArgNames, __vhsTraceSetMemberArgValues);
                  __vhsStartTicks = Stopwatch.GetTimestamp();
               }
               try
               {
                  string[] idTemp;
                  // The text and the ID are stored only after the text has parsed, so a rejected
                  // value leaves both as they were. The ID starts at 0, so "Not set" always
                  // leaves the ID at 0.
                  int referenceTypeId = 0;
                  // Only the exact, case-sensitive text "Not set" skips parsing. "not set" goes
                  // through the parse branch, and a null value throws NullReferenceException at
                  // Split.
                  if (value != "Not set")
                  {
                     // Splitting on both parentheses and dropping empty pieces leaves the ID as
                     // the second piece. "Region (7)" gives ["Region ", "7"], and "Region - (7)"
                     // gives ["Region - ", "7"]; any text after the closing parenthesis becomes a
                     // third piece and is ignored.
                     idTemp = value.Split(new char[] { '(', ')'}, StringSplitOptions.RemoveEmptyEntries);
                     // Text with no parenthesised part, or with only "()", yields fewer than two
                     // pieces and is rejected. For example, "Region ()" leaves just ["Region "].
                     if (idTemp.Length < 2)
                        throw new InvalidDataException("Invalid value format");

                     // The second piece must be a whole number in invariant culture. "Region (x)"
                     // throws FormatException, and a number outside the Int32 range throws
                     // OverflowException.
                     referenceTypeId = Int32.Parse(idTemp[1], CultureInfo.InvariantCulture)  ;
                  }
                  // The text is kept exactly as entered, so the display keeps whichever format it
                  // arrived in, while the ID holds only the number.
                  _referencetype = value;
                  _referencetypeid = referenceTypeId;
               }
               catch (Exception vhsCaughtException)
               {
                  // Split, format and parse failures are traced here and rethrown unchanged to
                  // whoever assigned the property.
                  Object exception = vhsCaughtException;
                  if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceType(String)", __vhsAdapterTags, new String[] { "$exception" }, new Object[] { exception }))
                  {
                     ReferenceCodeUITracer.TraceLeave("set_ReferenceType(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new String[] { "$exception" }, new Object[] { exception });
                  }
                  throw;
               }
               // As with the other setters, the exit is traced with null names because nothing is
               // returned.
               if (ReferenceCodeUITracer.ShouldTrace("set_ReferenceType(String)", __vhsAdapterTags, (String[])null, (Object[])null))
               {
                  ReferenceCodeUITracer.TraceLeave("set_ReferenceType(String)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), (String[])null, (Object[])null);
               }
            }
        }
	}
}
