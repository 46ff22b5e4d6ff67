/*
 * Wraps a Group's settings for editing in a property grid, using component-model attributes to set
 * each property's category, label, help text and whether it is shown or editable. The Group
 * constructor copies the values across once. After that, edits change only this object. Clearing
 * IsTaxPayer asks the user to confirm, because doing so also clears DesignatedEntity.
 * DesignatedEntity is chosen through a custom drop-down editor and shown through a read-only
 * converter.
 */
using System.ComponentModel;

using RenveFen.Data;

namespace RenveFen.Client.Helpers.PropertyEditor
{
    public class GroupUI
    {
        #region fields

        private int _groupid;
        private bool _foreigncompanytax;
        private decimal _startingrate;
        private bool _excludefromallcompanieslist;
        private bool _istaxpayer;
        private bool _iscbcgroup;
        private Company _designatedEntity;

        #endregion fields

        #region constructors

        public GroupUI()
        {

        }
        /// <summary>
        /// Copies each Group value into the matching property, so group must not be null.
        /// IsTaxPayer goes through its setter here, but the confirmation prompt cannot appear
        /// because _istaxpayer starts false.
        /// </summary>
        public GroupUI(Group group)
        {
            GroupID = group.ID;
            GroupName = group.Name;
            ForeignCompanyTax = group.ForeignCompanyTax;
            StartingRate = group.StartingRate;
            ExcludeFromAllCompaniesList = group.ExcludeFromAllCompaniesList;
            SortMode = group.SortMode;
            IsTaxPayer = group.IsTaxPayer;
            IsCBCGroup = group.IsCBCGroup;
            DesignatedEntity = group.DesignatedEntity;
        }
        #endregion constructors

        #region properties

        /// <summary>
        /// The ID is hidden from the grid and marked read-only, so it is carried along for
        /// identification without being editable.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int GroupID
        {
            get { return _groupid; }
            set { _groupid = value; }
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group Name")]
        public string GroupName { get; set; } = string.Empty;

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Show Foreign Company Tax")]
        public bool ForeignCompanyTax
        {
            get { return _foreigncompanytax; }
            set { _foreigncompanytax = value; }
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Starting Tax Rate for Group I/S Disclosure (%)")]
        public decimal StartingRate
        {
            get { return _startingrate; }
            set { _startingrate = value; }
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Exclude companies from the list of all companies")]
        public bool ExcludeFromAllCompaniesList
        {
            get { return _excludefromallcompanieslist; }
            set { _excludefromallcompanieslist = value; }
        }

        /// <summary>
        /// Hidden like GroupID. When the parameterless constructor is used, it defaults to
        /// ByMineNumber.
        /// </summary>
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group sort mode")]
        [Browsable(false)]
        [ReadOnly(true)]
        public GroupSortMode SortMode { get; set; } = GroupSortMode.ByMineNumber;

        [Description("This is a required field.")]
        [Category("Tax Payer")]
        [DisplayName("Is this group a tax payer?")]
        public bool IsTaxPayer
        {
            get { return _istaxpayer; }
            set
            {
                // The prompt fires only on a true-to-false change. Setting false to true, or
                // assigning the current value again, stores the value directly.
                if (_istaxpayer && !value)
                {
                    // Answering No returns before the field is written, so the group stays a tax
                    // payer and keeps its Designated Entity. Answering Yes clears the entity first
                    // and then stores false.
                    if (DevExpress.XtraEditors.XtraMessageBox.Show("Marking a group as a non Tax Payer also removes " +
                                "the currently selected Designated Entity, would you like to continue?",
                                "Marking a group as a non Tax Payer",
                                System.Windows.Forms.MessageBoxButtons.YesNo,
                                System.Windows.Forms.MessageBoxIcon.Warning) ==
                        System.Windows.Forms.DialogResult.No)
                        return;
                    else
                        DesignatedEntity = null;
                }

                // Reached for every change except one the user declined.
                _istaxpayer = value;
            }
        }

        [Description("This is a required field. Only one group may have this set to true.")]
        [Category("Details")]
        [DisplayName("Is this group for CbC reporting?")]
        public bool IsCBCGroup
        {
            get { return _iscbcgroup; }
            set { _iscbcgroup = value; }
        }

        /// <summary>
        /// The entity can only be picked through DesignatedEntityEditor. The converter stops the
        /// value being typed as text in the grid.
        /// </summary>
        [Editor(typeof(DesignatedEntityEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Tax Payer")]
        [DisplayName("Designated Entity")]
        [Description("The Designated Entity for a Tax Payer group has to already belong to the group "
             + "and contain all distinct mines in the group. \n" +
             "(determined by the mine number, whether it is Unrefined or Refined as well as the start of the description)")]
        [TypeConverter(typeof(ReadOnlyTypeConverter))]
        public Company DesignatedEntity
        {
            get { return _designatedEntity; }
            set { _designatedEntity = value; }
        }

        #endregion properties
    }
}
