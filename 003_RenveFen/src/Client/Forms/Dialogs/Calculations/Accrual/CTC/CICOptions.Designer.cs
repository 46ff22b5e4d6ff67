#pragma warning disable CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена
namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
    using DevExpress.Utils;
    using DevExpress.Utils.Behaviors;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.DXErrorProvider;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraLayout;
    using DevExpress.XtraLayout.Utils;
    using RenveFen.Data;
    using RenveFen.Tracer.Serilog.Adapters;
    using RenveFen.Utilities.Extensions;


    public partial class CICOptions
        : DevExpress.XtraEditors.XtraForm
    {
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(CICOptions));
    }
}

#pragma warning restore CS0108, CS1591 // Поведінка прихована. Відсутні коментарі XML для загальнодоступно видимого типу або члена
