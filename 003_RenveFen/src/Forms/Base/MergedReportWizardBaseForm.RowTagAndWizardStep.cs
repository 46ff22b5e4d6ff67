/*
 * Declares shared pieces of the form class: a static logger, a numbered wizard step enum, and a
 * small tag type that pairs an insert-or-delete marker with a row index.
 */
using AutoMapper;
using RenveFen.Configuration;
using RenveFen.Data;
using RenveFen.Forms.Base.DevEx;
using RenveFen.Logic.Factories;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.DevEx.Behaviors;
using RenveFen.Utilities.ExcelHelpers;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;
using RenveFen.Forms.Components.Wizard.Utilities;

namespace RenveFen.Forms.Base
{
    public partial class MergedReportWizardBaseForm : AutoCloseBaseForm
    {
        /// <summary>
        /// Static, so one logger instance serves every instance of this form.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MergedReportWizardBaseForm));

        private enum WizardStep
        {
            Step1 = 1,
            Step2 = 2,
            /// <summary>
            /// Step3 to Step5 have no explicit value, so they continue from Step2 as 3, 4 and 5.
            /// Because numbering starts at 1, the default value 0 matches no step.
            /// </summary>
            Step3,
            Step4,
            Step5
        }

        /// <summary>
        /// Both properties are settable and start as Insert and 0.
        /// </summary>
        private class RowTag
        {
            public RowType RowType { get; set; }
            public int RowIndex { get; set; }
        }

        private enum RowType
        {
            /// <summary>
            /// Insert is the first member, so it is the default value 0.
            /// </summary>
            Insert,
            Delete
        }
    }
}
