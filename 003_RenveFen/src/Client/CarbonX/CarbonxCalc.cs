/*
 * A DevExpress user control that holds no child controls yet: the constructor only creates a
 * component container and sets font-based autoscaling, and disposal releases that container. Both
 * the setup and the dispose paths run inside a trace scope that logs any exception and then
 * rethrows it, so callers still see the failure.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Utils;
using DevExpress.XtraTreeList.Nodes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.CarbonX
{
    public class CarbonxCalc : DevExpress.XtraEditors.XtraUserControl
    {
        private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CarbonxCalc));

        public CarbonxCalc()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            using (_log.TraceScope().Info(new { disposing }))
                try
                {
                    // The container is disposed only on an explicit Dispose call (disposing true),
                    // not on a finalizer pass.
                    if (disposing && (this.components != null))
                    {
                        this.components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                catch (Exception exception)
                {
                    _log.TraceException(exception);
                    throw;
                }
        }

        private void InitializeComponent()
        {
            using (_log.TraceScope())
                try
                {
                    this.components = new System.ComponentModel.Container();

                    this.AutoScaleMode = AutoScaleMode.Font;

                }
                catch (Exception exception)
                {
                    _log.TraceException(exception);
                    throw;
                }
        }

        #region - - - - - - Control Variables - - - - - -

        private IContainer components;

        #endregion

    }
}
