/*
 * Text-box cell editor that keeps Shift+Enter and cursor keys inside the editor, and draws a
 * rounded ridged border over itself under one skin.
 */
using System.Drawing;
using System.Windows.Forms;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView
{
    public class DataGridViewCustomTextBoxEditingControl : DataGridViewTextBoxEditingControl
    {
        private DataGridViewCell attachedToGridCell;
        [Traced(Level = TraceLevel.Detailed)]
        public override bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {

            switch (keyData & Keys.KeyCode)
            {
                // Plain Enter returns false so the grid handles it, while Shift+Enter stays with
                // the editor.
                case Keys.Return:
                    if ((keyData & Keys.Shift) == Keys.Shift)
                    {
                        return true;
                    }
                    return false;
                // Keys.Next is Page Down; these keys always stay in the editor so they move the
                // caret, not the current cell.
                case Keys.PageUp:
                case Keys.Next:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
            }
            // Any other key goes to the editor only when the grid does not claim it.
            return !dataGridViewWantsInputKey;
        }

        [Traced(Level = TraceLevel.Verbose)]

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (GraphicsHelpers.GetSkinID() == (int)Skins.TaxCycle)
                GraphicsHelpers.DrawRoundRecRidged(e.Graphics, Bounds, Color.DarkGray, Color.Black);

        }
    }
}
