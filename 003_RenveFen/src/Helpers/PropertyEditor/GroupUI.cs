/*
 * Holds an editable, flat copy of a data group's fields for a property grid, where attributes set
 * each property's category, label, description and whether it is shown. The constructor that takes
 * a group copies every field through the property setters, and the parameterless one gives a blank
 * new group. Most properties only store their value. IsTaxPayer is the exception: switching it off
 * asks the user to confirm and clears the designated entity.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace RenveFen.Helpers.PropertyEditor
{
    /// <summary>
    /// Copy of RenveFen.Data.Group flattened for the UI so that it works well with our property grid
    /// </summary>
    public class GroupUI
    {
        /// <summary>
        /// Hidden from the grid and read-only there, but still carried so the edited copy keeps the
        /// group's ID.
        /// </summary>
        private int _groupid;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int GroupID
        {
            get
            {
                return _groupid;
            }
            set
            {
                _groupid = value;
            }
        }
        private string _groupname;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group Name")]
        public string GroupName
        {
            get
            {
                return _groupname;
            }
            set
            {
                _groupname = value;
            }
        }
        private bool _foreigncompanytax;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Show Foreign Company Tax")]
        public bool ForeignCompanyTax
        {
            get
            {
                return _foreigncompanytax;
            }
            set
            {
                _foreigncompanytax = value;
            }
        }
        private decimal _startingrate;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Starting Tax Rate for Group I/S Disclosure (%)")]
        public decimal StartingRate
        {
            get
            {
                return _startingrate;
            }
            set
            {
                _startingrate = value;
            }
        }
        private bool _excludefromallcompanieslist;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Exclude companies from the list of all companies")]
        public bool ExcludeFromAllCompaniesList
        {
            get
            {
                return _excludefromallcompanieslist;
            }
            set
            {
                _excludefromallcompanieslist = value;
            }
        }
        /// <summary>
        /// Like GroupID, this is hidden from the grid but kept on the copy, so the group's sort
        /// mode is not lost while editing.
        /// </summary>
        private RenveFen.Data.GroupSortMode _sortmode;
        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Group sort mode")]
        [Browsable(false)]
        [ReadOnly(true)]
        public RenveFen.Data.GroupSortMode SortMode
        {
            get
            {
                return _sortmode;
            }
            set
            {
                _sortmode = value;
            }
        }

        private bool _istaxpayer;
        [Description("This is a required field.")]
        [Category("Tax Payer")]
        [DisplayName("Is this group a tax payer?")]
        public bool IsTaxPayer
        {
            get
            {
                return _istaxpayer;
            }
            set
            {
                // Only a change from true to false prompts. Setting false again, or setting true,
                // stores the value with no dialog. Any caller, not just the grid, gets the modal
                // dialog.
                if (_istaxpayer == true && value == false)
                {
                    // Answering No returns before anything is stored, so IsTaxPayer stays true and
                    // the designated entity is untouched.
                    if (XtraMessageBox.Show("Marking a group as a non Tax Payer also removes the currently selected Designated Entity, would you like to continue?",
                        "Marking a group as a non Tax Payer", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No) return;
                    // The entity is cleared before the flag is stored, so after Yes a non tax
                    // payer group holds no designated entity.
                    DesignatedEntity = null;
                }
                _istaxpayer = value;
            }
        }

        private bool _iscbcgroup;
        [Description("This is a required field. Only one group may have this set to true.")]
        [Category("Details")]
        [DisplayName("Is this group for CbC reporting?")]
        public bool IsCBCGroup
        {
            get
            {
                return _iscbcgroup;
            }
            set
            {
                // The value is stored as given. The one-group rule in the description is not
                // checked in this class.
                _iscbcgroup = value;
            }
        }

        private RenveFen.Data.Company _designatedEntity;
        /// <summary>
        /// The grid edits this through DesignatedEntityEditor. The setter stores whatever it
        /// receives, so the membership and mines rule in the description is not enforced here.
        /// </summary>
        [Editor(typeof(DesignatedEntityEditor), typeof(UITypeEditor))]
        [Category("Tax Payer")]
        [DisplayName("Designated Entity")]
        [Description("The Designated Entity for a Tax Payer group has to already belong to the group and contain all distinct mines in the group. \n(determined by the mine number, whether it is Unrefined or Refined as well as the start of the description)")]
        [TypeConverter(typeof(ReadOnlyTypeConverter))]
        public RenveFen.Data.Company DesignatedEntity
        {
            get
            {
                return _designatedEntity;
            }
            set
            {
                _designatedEntity = value;
            }
        }

        // --------------------------------------------------------- Public Methods

        /// <summary>
        /// Constructor, initializes defaults
        /// </summary>
        public GroupUI()
        {
            // GroupName starts empty rather than null and sorting starts alphabetical. The other
            // fields keep their defaults: 0, false and a null entity.
            _groupname = string.Empty;
            _sortmode = RenveFen.Data.GroupSortMode.Alpha;
        }

        /// <summary>
        /// Constructor, creates a copy of a RenveFen.Data.Group
        /// </summary>
        /// <param name="group"></param>
        public GroupUI(RenveFen.Data.Group group)
        {
            // Same defaults as the parameterless constructor, which the copied values below then
            // overwrite.
            _groupname = string.Empty;
            _sortmode = RenveFen.Data.GroupSortMode.Alpha;

            GroupID = group.ID;
            GroupName = group.Name;
            ForeignCompanyTax = group.ForeignCompanyTax;
            StartingRate = group.StartingRate;
            ExcludeFromAllCompaniesList = group.ExcludeFromAllCompaniesList;
            SortMode = group.SortMode;
            // _istaxpayer is still false at this point, so the confirmation dialog cannot appear
            // during the copy. Setting DesignatedEntity after it means the entity is never cleared
            // by that setter.
            IsTaxPayer = group.IsTaxPayer;
            IsCBCGroup = group.IsCBCGroup;
            DesignatedEntity = group.DesignatedEntity;
        }
    }
}
