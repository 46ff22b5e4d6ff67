/*
 * Converts a date value into text for display. The value is first cut to year-month-day, and then
 * the standard DateTime conversion runs on that text. When there is nothing to show, it returns a
 * fixed minimum date instead. The single override wraps its work in tracing: it logs entry, then
 * logs exit with the result or with a caught exception, which is rethrown unchanged.
 */
namespace RenveFen.Client.Helpers.PropertyEditor
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.Globalization;

   using RenveFen.Data;

   using RenveFen.Tracer.Serilog.Adapters;

   /// <summary>
   /// Acts as a TypeConverter that inherits all of DateTimeConverter's behaviour except ConvertTo,
   /// which it replaces.
   /// </summary>
   public class DateUI :
      DateTimeConverter
   {
      private static LoggerAdapter DateUITracer = LogManagerAdapter.GetLogger(typeof(DateUI));

      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
         {
            System.String[] __vhsArgNames = new System.String[] { "context", "culture", "value", "destinationType" };
            System.Object[] __vhsArgValues = new System.Object[] { context, culture, value, destinationType };
            System.Tuple<System.String,System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "1") };
            System.Int64 __vhsStartTicks = default(System.Int64);
            // The start timestamp is taken only when entry is traced; otherwise it stays 0, and
            // that 0 is what the exit trace receives.
            if (DateUITracer.ShouldTrace("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues))
            {
               DateUITracer.TraceEnter("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues);
               __vhsStartTicks = Stopwatch.GetTimestamp();
            }
            System.Object __vhsReturn;
            try
            {
               // A null value, or one whose text is empty, returns Company.MIN_DATE as is,
               // whatever destinationType asks for. Anything else becomes date-only text first, so
               // a time of day such as 14:30 never reaches the base converter.
               if (value == null || string.IsNullOrEmpty(value.ToString()))
               {
                  __vhsReturn = Company.MIN_DATE;
               }
               else
               {
                  // Get the DateTime value from the object or try to parse it from a string
                  var dateTime = value is DateTime ? (DateTime)value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);

                  // Convert it to the desired format (only date part)
                  var formattedDateStr = dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

                  // Use the base conversion but with the newly constructed string
                  __vhsReturn = base.ConvertTo(context, culture, formattedDateStr, destinationType);
               }
            }
            catch (Exception vhs3CaughtException)
            {
               // A DateTime.Parse failure on text that is not a date, or a failure in the base
               // conversion, lands here. It is traced under the name "$exception" and rethrown
               // with throw;, so the caller sees the original exception and stack.
               System.Object exception = (System.Object)vhs3CaughtException;
               if (DateUITracer.ShouldTrace("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, new System.String[] { "$exception" }, new System.Object[] { exception }))
               {
                  DateUITracer.TraceLeave("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new System.String[] { "$exception" }, new System.Object[] { exception });
               }
               throw;
            }
            // The result is traced under a null name, unlike arguments, which carry their
            // parameter names.
            String[] __vhsTraceReturnArgNames = new String[] { null };
            Object[] __vhsTraceReturnArgValues = new Object[] { __vhsReturn };
            if (DateUITracer.ShouldTrace("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, __vhsTraceReturnArgNames, __vhsTraceReturnArgValues))
            {
               DateUITracer.TraceLeave("ConvertTo(ITypeDescriptorContext, CultureInfo, Object, Type)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceReturnArgNames, __vhsTraceReturnArgValues);
            }
            return __vhsReturn;
         }
      }
   }
}
