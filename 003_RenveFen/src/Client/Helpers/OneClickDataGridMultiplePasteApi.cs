/*
 * Sends a batch of pasted grid cell values, together with lock details, to the server in one call.
 * Any text the server returns is shown as an error, and the control's view is refreshed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;

namespace RenveFen.Client.Helpers
{
public class OneClickDataGridMultiplePasteApi : MappableControl
{
        public void UpDateCellValuesChanges(List<XmlDataGridMultiplePaste> cellValues,LockInfo _lockInfo)
        {
            try
            {
                var result = Utils.ServerPostCall<string>("CTC/UpdateListOfCellValues", new Dictionary<string, object> { { "cellValuedetails", cellValues }, { "LockInfo", _lockInfo } });
                // A non-empty string reply is treated as an error message. An empty reply means
                // the update went through.
                if (!result.IsEmpty())
                {
                    XtraMessageBox.Show(result, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                Program.HandleError(ex, Program.Severity.Medium, null);
                Program.DoRefresh(Identity);
            }
            // Runs after both success and a handled exception, so the view is refreshed whether or
            // not the update succeeded.
            Program.DoRefresh(Identity);
        }

}
}
