// Stand-in for the DevExpress WinForms library (DevExpress.XtraEditors style controller), written from the project's callers.
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>Supplies a shared appearance to the controls that name it as their StyleController.</summary>
    public interface IStyleController
    {
        AppearanceObject Appearance { get; }
    }

    public class StyleController : System.ComponentModel.Component, IStyleController
    {
        public StyleController() { }
        public StyleController(System.ComponentModel.IContainer container) { container?.Add(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
    }
}
