/*
 * Wraps a ReferenceType for editing in a Windows Forms PropertyGrid, copying its ID, Code and
 * Description into plain fields when constructed. The attributes group Code and Description under
 * "Details" and keep the ID hidden from the grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
namespace RenveFen.Helpers.PropertyEditor
{
    public class ReferenceTypeUI
    {
        // Fields...
        private static LoggerAdapter ReferenceTypeUITracer = LogManagerAdapter.GetLogger(typeof(ReferenceTypeUI));

        /// <summary>
        /// Stays 0 when the parameterless constructor is used.
        /// </summary>
        private int _referencetypeid;
        private string _code;
        private string _description;

        #region Constructors...

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceTypeUI"/> class.
        /// </summary>
        public ReferenceTypeUI()
        {
            this._code = string.Empty;
            this._description = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceTypeUI"/> class.
        /// </summary>
        public ReferenceTypeUI(ReferenceType referenceType)
        {
            // The setters below overwrite these with the source's values as they are, with no null
            // check.
            this._code = string.Empty;
            this._description = string.Empty;

            // A null referenceType throws NullReferenceException here.
            ReferenceTypeID = referenceType.ID;
            Code = referenceType.Code;
            Description = referenceType.Description;
        }

        #endregion Constructors...

        // Properties...
        #region Public Properties...

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Type ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ReferenceTypeID
        {
            // Browsable(false) keeps the ID out of the grid, but code can still set it.
            set { this._referencetypeid = value; }
            get { return this._referencetypeid; }
        }

        /// <summary>
        /// With no DisplayName attribute, the grid labels this row by its property name.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        public string Code
        {
            set { this._code = value; }
            get { return this._code; }
        }

        [Description("This is a required field.")]
        [Category("Details")]
        public string Description
        {
            set { this._description = value; }
            get { return this._description; }
        }

        #endregion Public Properties...
    }
}
