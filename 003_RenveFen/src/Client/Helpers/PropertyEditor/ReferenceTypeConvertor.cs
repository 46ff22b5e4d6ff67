/*
 * Supplies the drop-down list for ReferenceCodeUI's reference-type text. Each time the list is
 * requested, it fetches the reference types from the server as XML, parses them into ReferenceType
 * objects and turns each into "Code (ID)" text. It builds on StringConverter, so values stay plain
 * strings. The list is offered but not enforced, which leaves validation to the property that
 * receives the text. Each override traces entry, then the result or the exception, and rethrows
 * any failure.
 */
namespace RenveFen.Client.Helpers.PropertyEditor
{
   using System;
   using System.ComponentModel;
   using System.Diagnostics;
   using System.IO;
   using System.Linq;
   using System.Xml.XPath;


   using RenveFen.Data;
   using RenveFen.Tracer.Serilog.Adapters;
   using RenveFen.Utilities.Xml;

   /// <summary>
   /// Attached to ReferenceCodeUI.ReferenceType by a TypeConverter attribute. The three overrides
   /// together decide whether a list is offered, what it holds and whether other text is allowed.
   /// </summary>
   public class ReferenceTypeConvertor :
      StringConverter
   {
      /// <summary>
      /// Static logger shared by all converter instances; each method logs under its full signature
      /// text.
      /// </summary>
      private static LoggerAdapter ReferenceTypeConvertorTracer = LogManagerAdapter.GetLogger(typeof(ReferenceTypeConvertor));

      /// <summary>Returns whether this object supports a standard set of values that can be picked from a list.</summary>
      /// <returns>true in all cases.</returns>
      /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This can be null, so always check.</param>
      public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
      {
         {
            // context is only recorded for tracing. No override here reads it otherwise, so a null
            // context changes nothing.
            String[] __vhsArgNames = new String[] { "context" };
            Object[] __vhsArgValues = new Object[] { context };
            System.Tuple<System.String,System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "1") };
            Int64 __vhsStartTicks = default(Int64);
            // The start timestamp is taken only when entry is traced; otherwise the exit trace
            // receives 0.
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues))
            {
               ReferenceTypeConvertorTracer.TraceEnter("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues);
               __vhsStartTicks = Stopwatch.GetTimestamp();
            }
            Boolean __vhsReturn;
            try
            {
               // Returning true makes an editor that uses TypeDescriptor ask GetStandardValues for
               // the list.
               __vhsReturn = true;
            }
            catch (Exception vhs4CaughtException)
            {
               System.Object exception = (System.Object)vhs4CaughtException;
               if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, new System.String[] { "$exception" }, new System.Object[] { exception }))
               {
                  ReferenceTypeConvertorTracer.TraceLeave("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new System.String[] { "$exception" }, new System.Object[] { exception });
               }
               throw;
            }
            String[] __vhsTraceReturnArgNames = new String[] { null };
            Object[] __vhsTraceReturnArgValues = new Object[] { __vhsReturn };
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, __vhsTraceReturnArgNames, __vhsTraceReturnArgValues))
            {
               ReferenceTypeConvertorTracer.TraceLeave("GetStandardValuesSupported(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceReturnArgNames, __vhsTraceReturnArgValues);
            }
            return __vhsReturn;
         }
      }
      
      
      /// <summary>Returns a collection of standard values collected from the list of reference types.</summary>
      /// <returns>A standard reference type values collection.</returns>
      /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This can be null, so always check.</param>
      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
         {
            String[] __vhsArgNames = new String[] { "context" };
            Object[] __vhsArgValues = new Object[] { context };
            System.Tuple<System.String,System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "1") };
            Int64 __vhsStartTicks = default(Int64);
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues))
            {
               ReferenceTypeConvertorTracer.TraceEnter("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues);
               __vhsStartTicks = Stopwatch.GetTimestamp();
            }
            StandardValuesCollection __vhsReturn;
            try
            {
               // The server call runs on every request, with no caching. Its string result is read
               // into an XPathDocument, so a failed call or malformed XML throws here and goes to
               // the catch below.
               XPathDocument document = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Manager/GetReferenceTypeListXML", null)));

               // Each parsed ReferenceType becomes its Code, a space and its ID in parentheses.
               // For example, Code Region with ID 7 gives "Region (7)", which ReferenceCodeUI's
               // setter splits back into ID 7. The list keeps the order the helper returns, and an
               // empty parse gives an empty collection.
               __vhsReturn = new StandardValuesCollection(XmlHelpers.ParseAndCreateListFromXML<ReferenceType>(document.CreateNavigator(), "rtl").Select(rt => $"{rt.Code} ({rt.ID})").ToList().ToArray());
            }
            catch (Exception vhs4CaughtException)
            {
               // Server, XML and parsing failures are traced as "$exception" and rethrown, so no
               // partial list is returned.
               System.Object exception = (System.Object)vhs4CaughtException;
               if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, new System.String[] { "$exception" }, new System.Object[] { exception }))
               {
                  ReferenceTypeConvertorTracer.TraceLeave("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new System.String[] { "$exception" }, new System.Object[] { exception });
               }
               throw;
            }
            // The finished collection is traced as the result under a null name.
            System.String[] __vhsTraceReturnArgNames0 = new System.String[] { null };
            System.Object[] __vhsTraceReturnArgValues0 = new System.Object[] { __vhsReturn };
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, __vhsTraceReturnArgNames0, __vhsTraceReturnArgValues0))
            {
               ReferenceTypeConvertorTracer.TraceLeave("GetStandardValues(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceReturnArgNames0, __vhsTraceReturnArgValues0);
            }
            return __vhsReturn;
         }
      }

      /// <summary>Queries whether the list of standard values returned from GetStandardValues() is an exclusive list.</summary>
      /// <returns>false in all cases.</returns>
      /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This can be null, so always check.</param>
      public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
      {
         {
            String[] __vhsArgNames = new String[] { "context" };
            Object[] __vhsArgValues = new Object[] { context };
            System.Tuple<System.String,System.String>[] __vhsAdapterTags = new System.Tuple<System.String, System.String>[] { System.Tuple.Create("traceLevel", "1") };
            Int64 __vhsStartTicks = default(Int64);
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues))
            {
               ReferenceTypeConvertorTracer.TraceEnter("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, __vhsArgNames, __vhsArgValues);
               __vhsStartTicks = Stopwatch.GetTimestamp();
            }
            bool __vhsReturn;
            try
            {
               // Returning false lets the user type text that is not in the list. That text is
               // checked only by the receiving property's setter, which rejects any form it cannot
               // parse.
               __vhsReturn = false;
            }
            catch (Exception vhs4CaughtException)
            {
               System.Object exception = (System.Object)vhs4CaughtException;
               if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, new System.String[] { "$exception" }, new System.Object[] { exception }))
               {
                  ReferenceTypeConvertorTracer.TraceLeave("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), new System.String[] { "$exception" }, new System.Object[] { exception });
               }
               throw;
            }
            // If entry was not traced, this exit trace also receives 0 as the start time.
            String[] __vhsTraceReturnArgNames = new String[] { null };
            Object[] __vhsTraceReturnArgValues = new Object[] { __vhsReturn };
            if (ReferenceTypeConvertorTracer.ShouldTrace("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, __vhsTraceReturnArgNames, __vhsTraceReturnArgValues))
            {
               ReferenceTypeConvertorTracer.TraceLeave("GetStandardValuesExclusive(ITypeDescriptorContext)", __vhsAdapterTags, __vhsStartTicks, Stopwatch.GetTimestamp(), __vhsTraceReturnArgNames, __vhsTraceReturnArgValues);
            }
            return __vhsReturn;
         }
      }
   }
}
