/*
 * Supplies property-grid support pieces: a type converter that shows a fixed placeholder in place
 * of a value, and a classifier view model whose attributes drive how a property grid labels,
 * groups and locks its fields. Every member runs inside a verbose logging scope from its class's
 * static logger. Any exception is logged and then rethrown unchanged, so callers see the same
 * failures they would without the logging. ClassifierUI can be built empty or filled from a
 * Classifier, with its four values copied through the logged setters.
 */
using System;
using System.ComponentModel;
using RenveFen.Data;
using DevExpress.Spreadsheet;
using System.Drawing;
using System.Reflection;
using Brushes = System.Drawing.Brushes;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using RenveFen.Tracer.Serilog.Adapters;
using System.Globalization;
using System.Security.Cryptography;
using MoreLinq;
using Newtonsoft.Json;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    /// <summary>
    /// Works as a display converter: whatever the value holds, only a short placeholder string is
    /// produced, so the grid cell never shows the raw content.
    /// </summary>
    public class JsonDataTypeConverter : TypeConverter
    {

        /// <summary>
        /// One logger is shared by all instances. Each call below opens a verbose scope with its
        /// arguments and disposes it when the call ends, including when it throws.
        /// </summary>
        private static readonly LoggerAdapter Log_trace1 = LogManagerAdapter.GetLogger(typeof(JsonDataTypeConverter));
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod(), context, culture, value, destinationType))
            {
                try
                {
                    // destinationType is not checked, and the result is one of two strings. A null
                    // value, "" or "   " gives "(empty)"; any other text, such as "x", gives
                    // "(additional data - open to view)".
                    return string.IsNullOrWhiteSpace(value?.ToString()) ? "(empty)" : "(additional data - open to view)";
                }
                catch (Exception ex)
                {
                    Log_trace1.Error(ex);
                    throw;
                }
            }
        }
    }






    /// <summary>
    /// Editable wrapper over a Classifier for a property grid. The attributes on each property set
    /// its label, its "Details" category and its description text.
    /// </summary>
    public class ClassifierUI
    {
        private static readonly LoggerAdapter Log_trace1 = LogManagerAdapter.GetLogger(typeof(ClassifierUI));
        private int _classifierid;
        /// <summary>
        /// Browsable(false) hides the ID from the grid and ReadOnly(true) blocks editing there, so
        /// the value copied from the classifier is kept.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Classifier ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ClassifierID
        {
            get
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
                {
                    try
                    {
                        return _classifierid;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
            set
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod(), value))
                {
                    try
                    {
                        _classifierid = value;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
        }

        private int _classifiercode;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Classifier Code")]
        public int ClassifierCode
        {
            get
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
                {
                    try
                    {
                        return _classifiercode;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
            set
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod(), value))
                {
                    try
                    {
                        _classifiercode = value;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Starts as string.Empty rather than null, so an instance built with the empty constructor
        /// still reports a name.
        /// </summary>
        private string _classifiername = string.Empty;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Classifier Name")]
        public string ClassifierName
        {
            get
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
                {
                    try
                    {
                        return _classifiername;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
            set
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod(), value))
                {
                    try
                    {
                        _classifiername = value;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
        }

        private bool _issystemclassifier;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Is this a system classifier?")]
        public bool IsSystemClassifier
        {
            get
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod()))
                {
                    try
                    {
                        return _issystemclassifier;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
            set
            {
                using (Log_trace1.VerboseCall(MethodBase.GetCurrentMethod(), value))
                {
                    try
                    {
                        _issystemclassifier = value;
                    }
                    catch (Exception ex)
                    {
                        Log_trace1.Error(ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the ID and code at 0, the name empty and the flag false, for callers that fill
        /// the fields themselves.
        /// </summary>
        public ClassifierUI()
        {
        }
        /// <summary>
        /// classifier must not be null: reading classifier.ID would throw a NullReferenceException
        /// before any field is set. Each assignment below goes through a logged setter.
        /// </summary>
        public ClassifierUI(Classifier classifier)
        {
            ClassifierID = classifier.ID;
            ClassifierCode = classifier.Code;
            ClassifierName = classifier.Name;
            IsSystemClassifier = classifier.IsSystemClassifier;
        }
    }
}
