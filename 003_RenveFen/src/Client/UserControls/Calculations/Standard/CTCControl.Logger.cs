/*
 * Adds to the partial CTCControl one static logger, obtained from LogManagerAdapter for the
 * CTCControl type.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.Utils;
using DevExpress.XtraRichEdit;
using AutoMapper;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.DTO;
using RenveFen.Framework;
using RenveFen.Logic;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using RenveFen.Client.UserControls.Base;

namespace RenveFen.Client.UserControls.Calculations.Standard
{
    public partial class CTCControl : MappableControl
    {
        /// <summary>
        /// Being static, this one logger is shared by every CTCControl instance and is created once
        /// with the class.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CTCControl));
    }
}
