using System;
using System.Windows.Forms;

namespace RenveFen.Utilities.WaitOperations
{
    /// <summary>
    /// The kinds of long work a workbook shows the wait form for, and the text the wait form shows for each.
    /// </summary>
    public static class DisplayWaitForm
    {
        public enum ActionEnum
        {
            /// <summary>A datasheet is being drawn again from its definition.</summary>
            Redraw,
            /// <summary>The workbook's internal sheets are being shown or hidden (debug mode).</summary>
            ShowDev,
        }

        /// <summary>The wait form title for an action (given as its number).</summary>
        public static string Caption(int action)
        {
            switch ((ActionEnum)action)
            {
                case ActionEnum.Redraw:
                    return "Drawing DataSheet...";
                case ActionEnum.ShowDev:
                    return "Updating internal sheets...";
                default:
                    return "Please wait...";
            }
        }
    }

    /// <summary>
    /// Runs work behind the blocking wait form (over the active form) as soon as it is created, the form's title chosen by
    /// the <see cref="DisplayWaitForm.ActionEnum"/> action; used in a using block, the work is complete when the block is entered.
    /// </summary>
    public sealed class BlockingWaitOperation : IDisposable
    {
        public BlockingWaitOperation(int action, Action<WaitOperationManager.BlockingWaitOperationController> work)
        {
            WaitOperationManager.Instance.StartBlockingWaitOperation(Form.ActiveForm, new IndeterminateWaitOperationTask(DisplayWaitForm.Caption(action), string.Empty), work);
        }

        public void Dispose()
        {
        }
    }
}
