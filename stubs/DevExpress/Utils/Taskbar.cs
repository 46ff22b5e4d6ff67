// Stand-in for the DevExpress WinForms library (DevExpress.Utils.Taskbar), written from the project's callers.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.Utils.Taskbar
{
    public enum TaskbarButtonProgressMode { NoProgress, Indeterminate, Normal, Error, Paused }

    /// <summary>
    /// Keeps the taskbar button state of its parent form. Under Mono there is no taskbar progress API,
    /// so the state is held and mirrored into the parent form's caption as a percentage.
    /// </summary>
    public class TaskbarAssistant : Component
    {
        private TaskbarButtonProgressMode progressMode;
        private long progressCurrentValue, progressMaximumValue = 100;
        private string baseCaption;
        public TaskbarAssistant() { }
        public TaskbarAssistant(IContainer container) : this() { container?.Add(this); }
        public Control ParentControl { get; set; }
        public Control Control { get => ParentControl; set => ParentControl = value; }
        public TaskbarButtonProgressMode ProgressMode { get => progressMode; set { progressMode = value; UpdateCaption(); } }
        public long ProgressCurrentValue { get => progressCurrentValue; set { progressCurrentValue = value; UpdateCaption(); } }
        public long ProgressMaximumValue { get => progressMaximumValue; set { progressMaximumValue = value; UpdateCaption(); } }
        public System.Drawing.Icon OverlayIcon { get; set; }

        private void UpdateCaption()
        {
            if (!(ParentControl is Form form) || form.IsDisposed) return;
            if (baseCaption == null) baseCaption = form.Text;
            switch (progressMode)
            {
                case TaskbarButtonProgressMode.Normal when progressMaximumValue > 0:
                    form.Text = $"[{progressCurrentValue * 100 / progressMaximumValue}%] {baseCaption}";
                    break;
                case TaskbarButtonProgressMode.NoProgress:
                    form.Text = baseCaption;
                    baseCaption = null;
                    break;
                default:
                    form.Text = baseCaption;
                    break;
            }
        }
    }
}
namespace DevExpress.Utils.Taskbar.Core { internal static class TaskbarCoreNamespace { } }
