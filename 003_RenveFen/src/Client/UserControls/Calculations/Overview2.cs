/*
 * Shows overview rows in a pivot grid whose column fields are set up in the designer code, and
 * loads them from the server only when the button is clicked. The constructor binds an empty list,
 * so the grid starts blank. Each click fetches the rows for the current user, replaces the list
 * and rebinds the grid. The three grid event handlers only trace the call and log and rethrow any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraPivotGrid;
using RenveFen.Client.Helpers;
using RenveFen.Data.DTO;
using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.UserControls.Calculations
{
    public partial class Overview2 : DevExpress.XtraEditors.XtraUserControl
    {
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Overview2));

        /// <summary>
        /// Replaced, not cleared, on each load, so a reference taken earlier keeps the old rows.
        /// </summary>
        public BindingList<OverviewDataDto> _data = new BindingList<OverviewDataDto>();

        public Overview2()
        {
            InitializeComponent();
            // Binds the empty list so the grid has a source before the first load.
            pivotGridControl1.DataSource = _data;
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            using (logger.Track(level: 2, sender, e))
            {
                try
                {
                    // The signed-in user's ID is passed in the query string of the server call.
                    var q = Utils.ServerGetCall<IEnumerable<OverviewDataDto>>($"Global/GetOverviewData?currentUserId={Program.CurrentUser.ID}", null);
                    _data = new BindingList<OverviewDataDto>(q.ToList());
                    // After the field is reassigned, the grid still points at the previous list,
                    // so it must be rebound here before refreshing.
                    pivotGridControl1.DataSource = _data;
                    pivotGridControl1.RefreshData();
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }

        private void pivotGridControl1_BeginRefresh(object sender, EventArgs e)
        {
            using (logger.Track(level: 2, sender, e))
            {
                try
                {
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }

        private void pivotGridControl1_EndRefresh(object sender, EventArgs e)
        {
            using (logger.Track(level: 2, sender, e))
            {
                try
                {
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }

        private void pivotGridControl1_CustomCellValue(object sender, PivotCellValueEventArgs e)
        {
            using (logger.Track(level: 2, sender, e))
            {
                try
                {
                }
                catch (Exception exception)
                {
                    logger.LogException(exception, level: 2);
                    throw;
                }
            }
        }
    }
}
