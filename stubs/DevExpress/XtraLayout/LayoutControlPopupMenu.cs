// Stand-in for the DevExpress WinForms library (DevExpress.XtraLayout.LayoutControl.PopupMenuShowing, ShowCustomizationForm), written from the project's callers.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    /// <summary>Data of the context-menu request on a layout control: the point clicked.</summary>
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(Point point) { Point = point; }
        public Point Point { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public partial class LayoutControl
    {
        /// <summary>Raised when the user right-clicks the control, before its context menu opens.</summary>
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right) return;
            var args = new PopupMenuShowingEventArgs(e.Location);
            PopupMenuShowing?.Invoke(this, args);
        }

        /// <summary>
        /// Opens the customization window (when customization is allowed): it lists the registered item types, and Add puts a
        /// new item of the selected type, with a unique name, into the root group; hidden items are listed too and Restore
        /// puts the selected one back into the root group.
        /// </summary>
        public void ShowCustomizationForm()
        {
            if (!AllowCustomization) return;
            var form = new Form { Text = "Customization", FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, Size = new Size(260, 360), StartPosition = FormStartPosition.CenterParent };
            if (OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize is Rectangle designBounds && !designBounds.IsEmpty)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = designBounds;
            }
            var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Key" };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            var add = new Button { Text = "Add" };
            var restore = new Button { Text = "Restore" };
            void Fill()
            {
                list.Items.Clear();
                foreach (var type in FixedItemTypes) list.Items.Add(new System.Collections.Generic.KeyValuePair<string, object>(type.Name, type));
                foreach (var item in HiddenItems) list.Items.Add(new System.Collections.Generic.KeyValuePair<string, object>(item.Name ?? item.TypeName, item));
            }
            add.Click += (s, e) =>
            {
                if (!(list.SelectedItem is System.Collections.Generic.KeyValuePair<string, object> pair) || !(pair.Value is Type type)) return;
                var item = (BaseLayoutItem)Activator.CreateInstance(type);
                GetUniqueName(item);
                Root.AddItem(item);
                RequestLayout();
                Fill();
            };
            restore.Click += (s, e) =>
            {
                if (!(list.SelectedItem is System.Collections.Generic.KeyValuePair<string, object> pair) || !(pair.Value is BaseLayoutItem item)) return;
                HiddenItems.Remove(item);
                Root.AddItem(item);
                RequestLayout();
                Fill();
            };
            buttons.Controls.AddRange(new Control[] { add, restore });
            form.Controls.Add(list);
            form.Controls.Add(buttons);
            Fill();
            form.Show(FindForm());
        }
    }
}
