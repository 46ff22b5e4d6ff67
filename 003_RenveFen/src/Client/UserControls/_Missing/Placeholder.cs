using System.Drawing;
using System.Windows.Forms;

namespace RenveFen.Client.CarbonX
{
    /// <summary>
    /// The empty panel the CarbonX manager shows while no node is selected: it shows its Text centred (an empty
    /// Text shows a blank area).
    /// </summary>
    public class Placeholder : UserControl
    {
        private readonly Label label;

        public Placeholder()
        {
            label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(label);
        }

        public override string Text
        {
            get => label.Text;
            set => label.Text = value;
        }
    }
}
