/*
 * A user control that shows IPCC codes as a tree built from the Id and ParentId of rows in a
 * binding list, and adds a child under the focused node through the tree's edit form. New appends
 * a placeholder row with Id "0" and opens the edit form on it. While the form is open, typing a
 * Name or an IndividualIPCCCode rebuilds the FullName and FullIPCCCode boxes from a prefix kept in
 * each editor's Tag. When the form closes, the handlers are detached, and a cancelled placeholder
 * is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using DevExpress.XtraEditors;
using RenveFen.Client.WebApiClient;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;

namespace RenveFen.Client.CarbonX
{
    public partial class IPCCCodeManagement : DevExpress.XtraEditors.XtraUserControl
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// The tree's data source, so adding a row here adds a node under the row whose Id matches
        /// its ParentId.
        /// </summary>
        private readonly BindingList<carbonx_za_GetIPCCCodesWithSeperatorsDTO> _bindingList = new BindingList<carbonx_za_GetIPCCCodesWithSeperatorsDTO>();
        private readonly CarbonXReferenceTableClient _referenceTableClient;
        /// <summary>
        /// Editors taken from the open edit form. They are set only between EditFormPrepared and
        /// EditFormHidden, which resets them to null.
        /// </summary>
        private TextEdit _editFormNameEdit;
        private TextEdit _editFormIpccEdit;
        private TextEdit _editFormFullNameEdit;
        private TextEdit _editFormFullIpccCodeEdit;

        public IPCCCodeManagement()
        {
            InitializeComponent();

            _httpClient = ConnectionUtils.BuildHttpClient(
                Program.InstanceToken
            ,   ConnectionUtils.CurrentServerUrl
            );

            _referenceTableClient = new CarbonXReferenceTableClient(
                ConnectionUtils.CurrentServerUrl
            ,   _httpClient
            );

            // Set after InitializeComponent, so KeyFieldName and ParentFieldName are already in
            // place when rows are bound.
            treeList1.DataSource = _bindingList;
        }

        private void bbiPrintPreview_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
        }

        private void bbiNew_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Without a focused node nothing is added. The node's Id, FullName and FullIPCCCode
            // must be non-null, or this throws.
            if (treeList1.FocusedNode == null)
            {
                return;
            }

            var parentId = treeList1.FocusedNode.GetValue("Id").ToString();
            var parentFullName = treeList1.FocusedNode.GetValue("FullName").ToString();
            var parentFullIpccCode = treeList1.FocusedNode.GetValue("FullIPCCCode").ToString();

            // Id "0" marks the unsaved row, and the lookups below match on it, so one such row is
            // expected at a time. Example: a parent with "Energy" and "1" gives "Energy > " and
            // "1.".
            var czaGetIPCCCodesWithSeperatorsDTO = new carbonx_za_GetIPCCCodesWithSeperatorsDTO
            {
                Id = "0",
                ParentId = parentId,
                FullName = parentFullName + " > ",
                FullIPCCCode = parentFullIpccCode + ".",
                IndividualIPCCCode = string.Empty,
                Name = string.Empty
            };

            _bindingList.Add(czaGetIPCCCodesWithSeperatorsDTO);

            // The new row is focused by its key, so the edit form opens on it and not on the
            // parent.
            treeList1.FocusedNode = treeList1.FindNodeByKeyID("0");
            treeList1.ShowEditForm();
        }

        private void treeList1_EditFormPrepared(object sender, DevExpress.XtraTreeList.EditFormPreparedEventArgs e)
        {
            _editFormNameEdit = e.BindableControls["Name"] as TextEdit;
            _editFormIpccEdit = e.BindableControls["IndividualIPCCCode"] as TextEdit;
            _editFormFullNameEdit = e.BindableControls["FullName"] as TextEdit;
            _editFormFullIpccCodeEdit = e.BindableControls["FullIPCCCode"] as TextEdit;

            // Tag keeps the row's FullName without its own Name, as it stood when the form opened.
            // This is the parent's name plus " > ", the prefix the typed name is appended to.
            var editedRow = _bindingList.Single(x => x.Id == e.Node.GetValue("Id").ToString());
            // Example: FullName "Energy > Fuel" with Name "Fuel" gives "Energy > "; a new row with
            // an empty Name keeps its whole FullName.
            _editFormNameEdit.Tag = editedRow.FullName.Substring(0, editedRow.FullName.Length - (editedRow.Name ?? string.Empty).Length);
            // Example: "1.A" minus "A" gives "1.".
            _editFormIpccEdit.Tag = editedRow.FullIPCCCode.Substring(0, editedRow.FullIPCCCode.Length - (editedRow.IndividualIPCCCode ?? string.Empty).Length);

            // Each subscription here is removed in EditFormHidden, so reopening the form does not
            // add a second handler.
            _editFormNameEdit.EditValueChanged += EditFormNameEditOnEditValueChanged;
            _editFormIpccEdit.EditValueChanged += EditFormIpccEditOnEditValueChanged;
        }

        private void EditFormIpccEditOnEditValueChanged(object sender, EventArgs e)
        {
            // The code editor takes one character (MaxLength 1), so the prefix "1." and "A" give
            // "1.A".
            _editFormFullIpccCodeEdit.Text = _editFormIpccEdit.Tag + _editFormIpccEdit.Text;
        }

        private void EditFormNameEditOnEditValueChanged(object sender, EventArgs e)
        {
            _editFormFullNameEdit.Text = _editFormNameEdit.Tag + _editFormNameEdit.Text;
        }

        private void treeList1_EditFormHidden(object sender, DevExpress.XtraTreeList.EditFormHiddenEventArgs e)
        {
            _editFormNameEdit.EditValueChanged -= EditFormNameEditOnEditValueChanged;
            _editFormIpccEdit.EditValueChanged -= EditFormIpccEditOnEditValueChanged;
            _editFormIpccEdit = null;
            _editFormNameEdit = null;
            _editFormFullIpccCodeEdit = null;
            _editFormFullNameEdit = null;

            var treeListDataSourceItem =
                _bindingList.SingleOrDefault(x => x.Id == "0");

            // Only a cancelled form drops the placeholder; with any other result the row with Id
            // "0" stays in the list.
            if (e.Result == DevExpress.XtraTreeList.EditFormResult.Cancel && treeListDataSourceItem != null)
            {
                _bindingList.Remove(treeListDataSourceItem);
            }
        }
    }
}
