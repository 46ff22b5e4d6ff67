using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.PropertyEditor
{
    /// <summary>A reference code UI.</summary>
    public class ReferenceCodeUI
    {
        #region Fields
        private static LoggerAdapter ReferenceCodeUITracer = LogManagerAdapter.GetLogger(typeof(ReferenceCodeUI));
        #endregion

        #region Constructors
        /// <summary>Initializes a new instance of the RenveFen.Helpers.PropertyEditor.ReferenceCodeUI class.</summary>
        public ReferenceCodeUI() {
            _code = String.Empty;
            _description = String.Empty;
            _value = String.Empty;
        }

        /// <summary>Initializes a new instance of the RenveFen.Helpers.PropertyEditor.ReferenceCodeUI class.</summary>
        /// <param name="referenceCode">The reference code.</param>
        public ReferenceCodeUI(Data.ReferenceCode referenceCode) {
            // The strings start empty so that the properties never return null before they are
            // assigned.
            _code = String.Empty;
            _description = String.Empty;
            _value = String.Empty;

            // The ReferenceType setter parses its text here, so the "name - (id)" format built
            // below must stay in step with that parsing.
            this.ReferenceCodeID = referenceCode.ID;
            this.Code = referenceCode.Code;
            this.Description = referenceCode.Description;
            this.Value = referenceCode.Value;
            // A zero type identifier is shown as "Not set", which the ReferenceType setter maps
            // back to zero, so the text and the identifier stay in step both ways.
            if (referenceCode.ReferenceTypeID != 0)
                this.ReferenceType = String.Format("{0} - ({1})", referenceCode.ReferenceType, referenceCode.ReferenceTypeID);
            else
                this.ReferenceType = "Not set";
        }
        #endregion

        #region Properties
        /// <summary>Gets or sets the identifier of the reference code.</summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Code ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ReferenceCodeID {
            get {
                return _referencecodeid;
            }
            set {
                _referencecodeid = value;
            }
        }

        /// <summary>Gets or sets the code.</summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Code {
            get {
                return _code;
            }
            set {
                _code = value;
            }
        }

        /// <summary>Gets or sets the description.</summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Description {
            get {
                return _description;
            }
            set {
                _description = value;
            }
        }

        /// <summary>Gets or sets the value.</summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        /// <summary>Gets the identifier of the reference type.</summary>
        [Browsable(false)]
        public int ReferenceTypeID {
            get {
                return _referencetypeid;
            }
        }

        /// <summary>Gets or sets the type of the reference.</summary>
        [TypeConverter(typeof(ReferenceTypeConvertor))]
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Type")]
        public string ReferenceType {
            get {
                return _referencetype;
            }
            set {
                // The identifier starts at zero so that it never keeps the value parsed from
                // earlier text. The text and the identifier are stored only after the text has
                // parsed, so a rejected value leaves both as they were.
                int referenceTypeId = 0;
                // Only the exact text "Not set" leaves the identifier at zero; any other text must
                // carry "(id)" or the setter throws, so a null value fails at the split.
                if (value != "Not set")
                {
                    // Parse reference type ID
                    var fields = value.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 2)
                        throw new InvalidDataException("Invalid value format");
                    // Splitting on both parentheses with empty entries removed turns "Sales Tax -
                    // (12)" into "Sales Tax - " and "12", so fields[1] holds the identifier. A
                    // type name that itself contains parentheses shifts the fields, and a
                    // non-numeric field throws a FormatException.
                    referenceTypeId = int.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                _referencetype = value;
                _referencetypeid = referenceTypeId;
            }
        }
        #endregion

        #region Fields
        private int _referencecodeid;
        private string _code;
        private string _description;
        private int _referencetypeid;
        private string _value;
        private string _referencetype;

        #endregion
    }
}
