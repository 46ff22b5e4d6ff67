using System.Windows.Forms;
using System.Linq.Expressions;
using DevExpress.XtraBars.Ribbon;
using RenveFen.UserControls.Generic;
using Renvefen.Framework;
using Renvefen.Framework.Controls;
using RenveFen.Data.DTO.KeyAccounts;
using RenveFen.Libraries.Dialog;
using RenveFen.Helpers;

using RenveFen.Data;
using DevExpress.XtraEditors;

using RenveFen.ServiceCommon;
using Renvefen.Framework.Import;
using DevExpress.XtraLayout;
using UnitsNet;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraLayout.Customization;
using RenveFen.Data.DTO.CarbonX;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;

namespace RenveFen.CarbonX
{
    public partial class TaxYearEditor : XtraUserControl, UserControls.Generic.IEditorControl
    {
    }
}
