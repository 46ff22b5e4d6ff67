// Stand-in for the DevExpress WinForms library (DevExpress.XtraLayout.LayoutControl.OptionsSerialization), written from the project's callers.
namespace DevExpress.XtraLayout
{
    public partial class LayoutControl
    {
        /// <summary>Which item settings a restored layout brings back (set by the designer code of the editors).</summary>
        public LayoutSerializationOptions OptionsSerialization { get; } = new LayoutSerializationOptions();
    }

    /// <summary>Flags naming the layout settings that RestoreLayoutFromStream applies.</summary>
    public class LayoutSerializationOptions
    {
        public bool RestoreAppearanceItemCaption { get; set; }
        public bool RestoreAppearanceTabPage { get; set; }
        public bool RestoreGroupEnabled { get; set; }
        public bool RestoreGroupPadding { get; set; }
        public bool RestoreGroupSpacing { get; set; }
        public bool RestoreLayoutGroupAppearanceGroup { get; set; }
        public bool RestoreLayoutItemEnabled { get; set; }
        public bool RestoreLayoutItemPadding { get; set; }
        public bool RestoreLayoutItemSpacing { get; set; }
        public bool RestoreRootGroupPadding { get; set; }
        public bool RestoreRootGroupSpacing { get; set; }
        public bool RestoreTabbedGroupPadding { get; set; }
        public bool RestoreTabbedGroupSpacing { get; set; }
        public bool RestoreTextToControlDistance { get; set; }
    }
}
