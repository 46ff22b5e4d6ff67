/*
 * Wraps a reference type record in an object whose attributes drive how a property grid shows it,
 * with Code and Description under Details and the ID hidden and read-only. The second constructor
 * fills it from a data entity; the empty one leaves the ID at zero and both strings empty.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DevExpress.XtraEditors.DXErrorProvider;
using RenveFen.Data;
using RenveFen.Logic;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class ReferenceTypeUI
    {
        private int _referencetypeid;
        /// <summary>
        /// Browsable(false) keeps the ID out of the grid even though the property still has a
        /// public setter.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Reference Type ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int ReferenceTypeID
        {
            get { return _referencetypeid; }
            set { _referencetypeid = value; }
        }
        private string _code = string.Empty;
        [Description("This is a required field.")]
        [Category("Details")]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }
        private string _description = string.Empty;
        [Description("This is a required field.")]
        [Category("Details")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public ReferenceTypeUI() { }
        /// <summary>
        /// Copies the ID, Code and Description from the entity; a null entity throws
        /// NullReferenceException on the first read.
        /// </summary>
        public ReferenceTypeUI(RenveFen.Data.ReferenceType referenceType)
        {
            this.ReferenceTypeID = referenceType.ID;
            this.Code = referenceType.Code;
            this.Description = referenceType.Description;
        }
    }
}
