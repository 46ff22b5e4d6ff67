/*
 * Edits one DTO, held by EditorParameters, through a DevExpress data layout that builds an editor
 * for each field it retrieves from the object's type, choosing editor types and wiring behaviour
 * from attributes on the properties and from the lookup entries in the parameters. On Load, and
 * each time the parameters raise TargetObjectChanged, the object is rebound and the buttons
 * refreshed. After binding, an editor value change marks the control dirty, which shows the
 * Modified status item and enables Save and Reset. Save buttons go through SaveItemAsync, which
 * raises a cancellable ItemSaving, calls the parameters' save, then raises ItemSaved. Property
 * attribute lists are cached in a static dictionary shared by every instance.
 */
using DevExpress.Data.Filtering;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraDataLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;

using RenveFen.Tracer.Serilog;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;

namespace RenveFen.Client.UserControls.Generic {
    public partial class GenericItemEditorControl : DevExpress.XtraEditors.XtraUserControl, IEditorControl {

        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GenericItemEditorControl));

        /// <summary>
        /// Keyed by the target type's full name, a "+" and the property name, for example
        /// "Ns.OrderDto+Quantity"; the value holds the property's own attributes only, since
        /// GetCustomAttributes is called with false. FieldRetrieving adds entries, and
        /// FieldRetrieved reads them with the indexer, so it depends on FieldRetrieving having run
        /// first for the same field. Entries are never removed.
        /// </summary>
        private static readonly Dictionary <string, IList<System.Attribute>> _customAttributeCache = new Dictionary<string, IList<System.Attribute>>();

        /// <summary>
        /// When false, the Delete button shows no prompt and deletes nothing.
        /// </summary>
        private readonly bool _shouldUseGenericDelete;
        /// <summary>
        /// True only while BindTargetObject runs, so value changes raised while fields are
        /// generated and filled do not count as user edits.
        /// </summary>
        private bool _isBinding;
        /// <summary>
        /// Backing store for IsDirty; change it through the property so the ribbon items and
        /// IsDirtyChanged follow.
        /// </summary>
        private bool _isDirty;
        private GenericEditorParameters _editorParameters;

        /// <summary>
        /// EditorParameters must be assigned before the control loads, because the Load handler
        /// dereferences it.
        /// </summary>
        public GenericItemEditorControl( bool shouldUseGenericDelete ) {
            _shouldUseGenericDelete = shouldUseGenericDelete;
            InitializeComponent();
        }

        /// <summary>
        /// The parameters used by this control
        /// </summary>
        public GenericEditorParameters EditorParameters
        {
            get {
                return _editorParameters;
            }
            // Assigning does not rebind; the TargetObjectChanged subscription is made once in
            // Load, on whatever instance is set at that moment.
            set {
                _editorParameters = value;

            }
        }

        private void GenericEditorControl_Load( object sender, EventArgs e ) {
            try {
                // Subscribed before the first bind, so later target replacements rebind and
                // refresh the buttons the same way as the initial load.
                EditorParameters.TargetObjectChanged += ( o, args ) => {
                    this.BindTargetObject();
                    this.UpdateButtons();
                };
                this.BindTargetObject();
                this.UpdateButtons();
            }
            catch ( Exception ex ) {

                throw;
            }

        }

        /// <summary>
        /// Rebuilds the whole layout for the current target object and ends by clearing the dirty
        /// state.
        /// </summary>
        private void BindTargetObject() {
            try {
                _isBinding = true;

                // Giving the binding source the Type first gives it the property schema; Clear and
                // Add then leave the target as its only item, so Current is the target object.
                this.bindingSource1.DataSource = this.EditorParameters.TargetObject.GetType();
                this.bindingSource1.Clear();
                this.bindingSource1.Add(EditorParameters.TargetObject);

                // Cause this type to be proessed with field reterieve events
                this.dataLayoutControl1.DataSource = this.bindingSource1;
                // RetrieveFields raises FieldRetrieving and FieldRetrieved for each field;
                // OnPropertyChanged writes edits to the object on every change instead of waiting
                // for validation.
                this.dataLayoutControl1.RetrieveFields(new RetrieveFieldsParameters() {
                    DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged
                });

                // Cleared only after every field has been retrieved and bound.
                _isBinding = false;

                // Goes through the setter, hiding the Modified item and disabling Save and Reset.
                this.IsDirty = false;
            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// Chooses the editor type for one field in three stages: property attributes, then a
        /// matching lookup entry, then a spin editor for plain numbers. A stage that sets Handled
        /// keeps the numeric default from replacing its choice.
        /// </summary>
        private void dataLayoutControl1_FieldRetrieving( object sender, FieldRetrievingEventArgs e ) {
            try {
                // Find candidates with custom attributes from cache if they exist
                var classFieldName = EditorParameters.TargetObject.GetType().FullName + "+" + e.FieldName;

                // The first field seen for a type and name fills the cache by reflection over the
                // public instance property; later bindings reuse the list.
                if (!_customAttributeCache.ContainsKey(classFieldName)) {
                    var propertyInfo = EditorParameters.TargetObject.GetType().GetProperty(e.FieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    _customAttributeCache.Add(classFieldName, new List<System.Attribute>(
                                                                                        propertyInfo.GetCustomAttributes(false).Cast<System.Attribute>()
                                                                                        ));
                }

                foreach (var attribute in _customAttributeCache[classFieldName] ?? new List<System.Attribute>()) {
                    // A string pick list gets a LookUpEdit editor type and is marked handled.
                    if (attribute is StringPickListAttribute) {
                        e.EditorType = typeof(DevExpress.XtraEditors.LookUpEdit);
                        e.Handled= true;
                    }
                    // Hides the field while the bound DTO has Id 0, which UpdateButtons also
                    // treats as not yet saved.
                    if (attribute is ExcludeFromNewObjectAttribute)
                    {
                        var theObject = ((sender as DataLayoutControl).DataSource as BindingSource).Current as DtoBase;
                        if (theObject.Id == 0)
                        {
                            e.Visible = false;
                            e.Handled = true;
                        }
                    
                    }
                }

                // Is there a lookup/combo-edit this needs to be bound to?
                var lookup = EditorParameters.Lookups.Where(x => x.FieldNames.Contains(e.FieldName)).ToList();
                // At most one lookup entry may name a field; with two entries naming it, the bind
                // fails with InvalidOperationException.
                if (lookup.Count > 0) {
                    if (lookup.Count > 1) {
                        throw new InvalidOperationException($"There are multiple lookup entries for the same field [{e.FieldName}]");
                    }

                    e.EditorType = typeof(DevExpress.XtraEditors.LookUpEdit);
                    e.Handled = true;
                }

                // auto handle numeric values
                if (e.DataType == typeof(int) || e.DataType == typeof(decimal)) {
                    // Plain numeric fields are bound to a spinner since this generic editor does not know anything about root... lookups
                    if (!e.Handled && e.EditorType == typeof(DevExpress.XtraEditors.TextEdit) && !EditorParameters.Lookups.Any(x => x.FieldNames.Contains(e.FieldName))) {
                        // Applied only to int or decimal fields that nothing above handled and for
                        // which the layout proposed a plain TextEdit.
                        e.EditorType = typeof(DevExpress.XtraEditors.SpinEdit);
                        e.Handled = true;
                    }
                }
                // Set for every field, whichever editor was chosen.
                e.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;


            }
            catch ( Exception ex ) {

                throw;
            }

        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The base setter runs only on a real change of text.
                if (value != base.Text)
                {
                    base.Text = value;
                }
            }
        }

        /// <summary>
        /// Runs after the layout has created a field's editor; configures it by control type from
        /// the cached attributes, hooks dirty tracking and binds lookup data. Being async void,
        /// RetrieveFields continues as soon as the lookup fetch is awaited, and the lookup list is
        /// filled later.
        /// </summary>
        private async void dataLayoutControl1_FieldRetrieved( object sender, FieldRetrievedEventArgs e ) {
            try
            {
                var classFieldName = EditorParameters.TargetObject.GetType().FullName + "+" + e.FieldName;

                switch (e.Control)
                {
                    case DevExpress.XtraEditors.ComboBoxEdit combo:
                        // Combos get a fixed list of allowed strings; HideTextEditor lets the user
                        // pick an item but not type one.
                        var stringPickList = _customAttributeCache[classFieldName].FirstOrDefault(x => x is StringPickListAttribute) as StringPickListAttribute;
                        if (stringPickList != null)
                        {
                            combo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                            combo.Properties.Items.AddRange(stringPickList.AllowedValues.ToList());
                        }

                        break;
                    case DevExpress.XtraEditors.CheckEdit checkEdit:

                        // check enabling/visible of other fields
                        {
                            // The other field's layout item is found by the name "ItemFor" plus
                            // OtherFieldName and is enabled while the box differs from
                            // PredicateValue: with PredicateValue true, checking disables it and
                            // unchecking enables it. This runs only on CheckedChanged, not at bind
                            // time.
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is DisableOtherOnBooleanValueAttribute);
                            if (attribute is DisableOtherOnBooleanValueAttribute disableOtherOnBooleanValue)
                            {
                                checkEdit.CheckedChanged += (o, args) =>
                                {
                                    var fieldLayoutItem = dataLayoutControl1.Items.FindByName($"ItemFor{disableOtherOnBooleanValue.OtherFieldName}") as LayoutControlItem;
                                    if (fieldLayoutItem != null)
                                    {
                                        fieldLayoutItem.Enabled = disableOtherOnBooleanValue.PredicateValue != checkEdit.Checked;
                                    }
                                };
                            }
                        }
                        {
                            // Same rule for visibility: the other field is shown while Checked
                            // differs from PredicateValue and hidden while they match.
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is HideOtherOnBooleanValueAttribute);

                            if (attribute is HideOtherOnBooleanValueAttribute hideOtherOnBooleanValue)
                            {
                                checkEdit.CheckedChanged += (o, args) =>
                                {
                                    var fieldLayoutItem = dataLayoutControl1.Items.FindByName($"ItemFor{hideOtherOnBooleanValue.OtherFieldName}") as LayoutControlItem;
                                    if (fieldLayoutItem != null)
                                    {
                                        fieldLayoutItem.Visibility = (hideOtherOnBooleanValue.PredicateValue != checkEdit.Checked) ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

                                    }
                                };
                            }
                        }


                        break;

                    case DevExpress.XtraGrid.GridControl gridControl:
                        // Grid fields show their caption above the grid.
                        e.Item.TextVisible = true;
                        e.Item.TextLocation = Locations.Top;

                        // is this a grid that can only be viewed?
                        {
                            // EditableAttribute.AllowEdit decides whether the grid's default view
                            // allows editing, applied whenever that view changes.
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is System.ComponentModel.DataAnnotations.EditableAttribute);
                            if (attribute is System.ComponentModel.DataAnnotations.EditableAttribute editableAttribute)
                            {

                                gridControl.DefaultViewChanged += (o, args) =>
                                {
                                    (gridControl.DefaultView as DevExpress.XtraGrid.Views.Base.ColumnView).OptionsBehavior.Editable = editableAttribute.AllowEdit;
                                };

                            }
                        }

                        // this grid must display specific columns only
                        {
                            // When the grid's data source changes, columns not listed are removed
                            // and the listed ones are ordered by position: ColumnNames
                            // ["Name","Amount"] gives Name index 0, Amount index 1 and no other
                            // columns.
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is DisplayColumnsAttribute);
                            if (attribute is DisplayColumnsAttribute displayColumnsAttribute)
                            {
                                gridControl.DataSourceChanged += (o, args) =>
                                {
                                    var view = gridControl.DefaultView as DevExpress.XtraGrid.Views.Base.ColumnView;

                                    // Remove all other column that are not in the set of columns we want displayed
                                    foreach (var extraColumn in view.Columns.Except(view.Columns.Where(x => displayColumnsAttribute.ColumnNames.Contains(x.FieldName))).ToList())
                                    {
                                        view.Columns.Remove(extraColumn);
                                    }

                                    for (int index = 0; index < displayColumnsAttribute.ColumnNames.Count; index++)
                                    {
                                        view.Columns[displayColumnsAttribute.ColumnNames[index]].VisibleIndex = index;

                                    }
                                };
                            }

                        }
                        break;
                    case DevExpress.XtraEditors.SpinEdit spinner:
                        {
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is System.ComponentModel.DataAnnotations.RangeAttribute) as System.ComponentModel.DataAnnotations.RangeAttribute;
                            if (attribute != null)
                            {
                                // A RangeAttribute bounds the spinner; Range(1, 100) limits it to
                                // 1 through 100 after conversion to decimal.
                                spinner.Properties.MinValue = Convert.ToDecimal(attribute.Minimum);
                                spinner.Properties.MaxValue = Convert.ToDecimal(attribute.Maximum);
                            }
                        }
                        {
                            // With AllowNull, a Delete-glyph button is added that sets the value
                            // to null, and NullText is shown while the value is empty; without it,
                            // null input is turned off.
                            var attribute = _customAttributeCache[classFieldName].FirstOrDefault(x => x is NullHandlingAttribute) as NullHandlingAttribute;
                            if (attribute != null)
                            {
                                spinner.Properties.AllowNullInput = attribute.AllowNull ? DefaultBoolean.True : DefaultBoolean.False;
                                if (attribute.AllowNull)
                                {
                                    var nullButton = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete);
                                    nullButton.Click += (o, args) =>
                                    {
                                        spinner.EditValue = null;
                                    };
                                    spinner.Properties.Buttons.Add(nullButton);

                                    spinner.Properties.NullText = attribute.NullText;
                                }
                            }
                        }

                        break;

                    default:

                        break;

                }

                // Hooks every created editor's value changes into dirty tracking; changes raised
                // while _isBinding is true are ignored.
                if (e.RepositoryItem != null)
                {
                    e.RepositoryItem.EditValueChanged += (o, args) =>
                    {
                        if (!_isBinding)
                        {
                            // Property field has been forcibly changed post the data binding... signal the control is in a dirty state
                            IsDirty = true;
                        }
                    };
                }


                // Only visible fields with a lookup entry whose editor is a LookUpEdit get lookup
                // data.
                if (e.Item.Visible
                        && EditorParameters.Lookups.FirstOrDefault(x => x.FieldNames.Contains(e.FieldName)) is GenericLookupInfo lookup
                            && e.RepositoryItem is DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit lookupRepositoryItem)
                {

                    lookupRepositoryItem.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                    // Unset members fall back to "Id" for key and value and "Name" for display.
                    lookupRepositoryItem.KeyMember = lookup.KeyMember ?? "Id";
                    lookupRepositoryItem.DisplayMember = lookup.DisplayMember ?? "Name";
                    lookupRepositoryItem.ValueMember = lookup.ValueMember ?? "Id";
                    // Each DisplayColumns key is a field name and its value a caption; an empty
                    // caption adds the column by field name only. With no entries a single "Name"
                    // column is shown.
                    if (lookup.DisplayColumns.Any())
                    {
                        foreach (var addDisplayColumn in lookup.DisplayColumns)
                        {
                            lookupRepositoryItem.Columns.Add(
                                string.IsNullOrEmpty(addDisplayColumn.Value) ?
                                    new DevExpress.XtraEditors.Controls.LookUpColumnInfo(addDisplayColumn.Key)
                                    : new DevExpress.XtraEditors.Controls.LookUpColumnInfo(addDisplayColumn.Key, addDisplayColumn.Value)
                                );
                        }
                    }
                    else
                    {
                        lookupRepositoryItem.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name"));
                    }

                    // The field shows no choices until this fetch completes and the data source is
                    // assigned.
                    var lookupData = await lookup.GetLookupDataAsync();
                    lookupRepositoryItem.DataSource = lookupData;

                }


            }
            catch ( Exception ex ) {

                throw;
            }

        }
        #region Button code
        /// <summary>
        /// Proceeds to Close only when nothing is dirty or the user confirms.
        /// </summary>
        private void bbiClose_ItemClick( object sender, ItemClickEventArgs e ) {
            try {
                if ( ContinueIfDirty() ) {
                    this.Close();
                }
            }
            catch ( Exception ex ) {

                throw;
            }
        }

        /// <summary>
        /// Deletes unless the user answers No, then raises ItemDeleted for the target, which also
        /// clears the dirty state.
        /// </summary>
        private async void bbiDelete_ItemClick( object sender, ItemClickEventArgs e ) {
            try
            {
                if (_shouldUseGenericDelete && DevExpress.XtraEditors.XtraMessageBox.Show("Are you sure you want to delete this item?", "Delete?",
                       MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.No)
                {
                    await EditorParameters.DeleteObjectAsync();
                    OnRaiseItemDeleted(new ItemDeletedEventArgs<DtoBase>(EditorParameters.TargetObject, 0, false));
                }

            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// After confirmation the parameters restore the target to its pre-edit values, and the
        /// rebind clears the dirty state.
        /// </summary>
        private void bbiReset_ItemClick( object sender, ItemClickEventArgs e ) {
            try
            {
                if (ContinueIfDirty())
                {
                    EditorParameters.ResetTargetObjectToBeforeEdit();

                    BindTargetObject();
                    UpdateButtons();
                }
            }
            catch ( Exception ex ) {

                throw;
            }



        }

        /// <summary>
        /// Returns true at once when clean; when dirty, returns true for OK and false for Cancel.
        /// </summary>
        private bool ContinueIfDirty() {
            try {
                if (!IsDirty) {
                    return true;
                }
                return (XtraMessageBox.Show("Are you sure?", "Reset changes...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.Cancel);
            }
            catch ( Exception ex ) {

                throw;
            }

        }

        /// <summary>
        /// Starts a new object through the parameters only after a save that went through.
        /// </summary>
        private async void bbiSaveAndNew_ItemClick( object sender, ItemClickEventArgs e ) {
            try {
                // Skipped when the save was cancelled or rejected, so the unsaved edits are kept.
                if (await SaveItemAsync()) {
                    EditorParameters.InitNewObject();
                }
            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// Returns true once the item has been saved; false when the save was cancelled or
        /// rejected by validation.
        /// </summary>
        private async Task<bool> SaveItemAsync() {
            // Order: ItemSaving, which handlers may cancel; SaveObjectAsync on the bound object;
            // ItemSaved with the result; the returned callback; UpdateButtons. Entity validation
            // errors arrive either as a typed ApiException or as the inner exception of a plain
            // one; both are shown in a message box and make the method return false.
            bool saved = false;
            try {
                if (OnRaiseItemSaving(new ItemSavingEventArgs(bindingSource1.Current as DtoBase))) {
                    {
                        // The callback runs after the ItemSaved handlers, so they see the result
                        // first.
                        var (result, callback) = await EditorParameters.SaveObjectAsync(bindingSource1.Current as DtoBase);
                        OnRaiseItemSaved(new ItemSavedEventArgs(result));
                        callback();
                        saved = true;
                    }
                    // Refreshes Save and Delete from the target's Id once the save has gone
                    // through.
                    this.UpdateButtons();
                }
            }
            catch (ApiException<EntityValidationException> ex)
            {
                await DevExpress.XtraEditors.XtraMessageBox.ShowAsync(ex.Message);
            }
            catch (ApiException ex)
            {

                // A plain ApiException is shown only when it wraps a validation exception; any
                // other is rethrown to the caller.
                if (ex.InnerException is EntityValidationException)
                {
                    await DevExpress.XtraEditors.XtraMessageBox.ShowAsync((ex.InnerException as EntityValidationException).Message);

                }
                else
                {
                    throw;
                }
            }
            catch ( Exception ex ) {

                throw;
            }
            return saved;
        }

        private async void bbiSaveAndClose_ItemClick( object sender, ItemClickEventArgs e ) {
            try {
                await SaveItemAsync();
                this.Close();
            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// The result is not used; a validation failure has already been shown by SaveItemAsync.
        /// </summary>
        private async void bbiSave_ItemClick( object sender, ItemClickEventArgs e ) {
            try {
                await SaveItemAsync();
            }
             catch ( Exception ex ) {

                throw;
            }


        }

        #endregion

        private void Close() {
            try {

            }
            catch ( Exception ex ) {

                throw;
            }

        }

        /// <summary>
        /// Raised after the save call returns and before its callback runs.
        /// </summary>
        protected virtual void OnRaiseItemSaved( ItemSavedEventArgs e ) {
            try {
                ItemSaved?.Invoke(this, e);
            }
            catch ( Exception ex ) {

                throw;
            }

        }

        public event EventHandler<ItemSavedEventArgs> ItemSaved;

        /// <summary>
        /// Raised from the IsDirty setter on every assignment, even when the value stays the same.
        /// </summary>
        protected virtual void OnRaiseIsDirtyChanged() {
            try {
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
            catch ( Exception ex ) {

                throw;
            }

        }

        /// <summary>
        /// Handlers run before the dirty state is cleared.
        /// </summary>
        private void OnRaiseItemDeleted( ItemDeletedEventArgs<DtoBase> e ) {
            try
            {
                ItemDeleted?.Invoke(this, e);
                IsDirty = false;
            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// Raised after a confirmed generic delete, with the deleted target object.
        /// </summary>
        public event EventHandler<ItemDeletedEventArgs<DtoBase>> ItemDeleted;

        /// <summary>
        /// Only this control changes the value; each assignment refreshes the Modified item, Save
        /// and Reset, then raises IsDirtyChanged.
        /// </summary>
        public bool IsDirty
        {
            get {
                return _isDirty;
            }
            private set {
                try {
                    _isDirty = value;
                    bsiModified.Visibility = _isDirty ? BarItemVisibility.OnlyInRuntime : BarItemVisibility.Never;
                    // Save needs both a dirty state and passing child validation; ValidateChildren
                    // is skipped when not dirty because of short-circuit evaluation.
                    bbiSave.Enabled = _isDirty && this.ValidateChildren();
                    bbiReset.Enabled = _isDirty;

                    OnRaiseIsDirtyChanged();
                }
                catch ( Exception ex ) {

                    throw;
                }



            }
        }

        public event EventHandler<EventArgs> IsDirtyChanged;

        public DevExpress.XtraBars.Ribbon.RibbonControl RibbonControl
        {
            get { return mainRibbonControl; }
        }

        /// <summary>
        /// Compares target objects by reference, so two editors holding separate but equal copies
        /// report different targets, and any other IEditorControl type gives false.
        /// </summary>
        public bool HasSameTarget( IEditorControl genericEditorControl ) {
            try {
                if (!(genericEditorControl is GenericItemEditorControl otherControl)) {
                    return false;
                }
                return (ReferenceEquals(otherControl.EditorParameters.TargetObject, this.EditorParameters.TargetObject));
            }
            catch ( Exception ex ) {

                throw;
            }

        }

        public event EventHandler<ItemSavingEventArgs> ItemSaving;

        /// <summary>
        /// Handlers may set Cancel; the method returns the inverse of Cancel as the last handler
        /// left it, true with no handlers.
        /// </summary>
        protected virtual bool OnRaiseItemSaving( ItemSavingEventArgs e ) {
            try {
                ItemSaving?.Invoke(this, e);
                return !e.Cancel;
            }
            catch ( Exception ex ) {

                throw;
            }


        }

        /// <summary>
        /// Treats an Id of zero or below as unsaved: Delete is off and Save is enabled only for a
        /// PeriodDto, so other new objects need an edit before Save is enabled. With a positive Id,
        /// Delete is on and Save is left as IsDirty set it.
        /// </summary>
        public void UpdateButtons() {
            try
            {

                if (EditorParameters.TargetObject.Id <= 0)
                {
                    // Cannot delete un-save object
                    bbiSave.Enabled = EditorParameters.TargetObject is RenveFen.Data.DTO.CarbonX.PeriodDto; 
                    bbiDelete.Enabled = false;
                }
                else
                {
                    bbiDelete.Enabled = true;
                }

            }
            catch ( Exception ex ) {

                throw;
            }

        }
    }
}
