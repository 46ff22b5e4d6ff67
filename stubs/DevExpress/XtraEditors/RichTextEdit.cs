// Stand-in for the DevExpress WinForms library (RichTextEdit editor and editor registration), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemRichTextEdit : RepositoryItem
    {
        public RepositoryItemRichTextEdit() { OptionsVerticalScrollbar.Changed += (s, e) => OnPropertiesChanged(); }
        public DevExpress.XtraRichEdit.DocumentFormat DocumentFormat { get; set; } = DevExpress.XtraRichEdit.DocumentFormat.PlainText;
        /// <summary>When the editor shows its vertical scroll bar.</summary>
        public DevExpress.XtraRichEdit.ScrollbarOptions OptionsVerticalScrollbar { get; } = new DevExpress.XtraRichEdit.ScrollbarOptions();
        /// <summary>Whether a read-only editor still takes the caret (false: it does not take the focus).</summary>
        public bool ShowCaretInReadOnly { get => showCaretInReadOnly; set { showCaretInReadOnly = value; OnPropertiesChanged(); } }
        private bool showCaretInReadOnly = true;
        /// <summary>The editor's height in grid cells and bar items (0: the default height).</summary>
        public int CustomHeight { get; set; }
        public override Control CreateEditor() { var e = new RichTextEdit(); e.Properties.Assign(this); return e; }
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>
    /// Holds only the repository item in this stub, unlike DevExpress, whose view info also works
    /// out the editor's layout (its bounds and regions) for painting.
    /// </summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; }
        public RepositoryItem Item { get; }
    }
    public class RichTextEditViewInfo : BaseEditViewInfo { public RichTextEditViewInfo(RepositoryItem item) : base(item) { } }
}

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>
    /// Has no members and draws nothing in this stub, unlike DevExpress, whose painters draw an
    /// editor's contents, for example in grid cells.
    /// </summary>
    public class BaseEditPainter { }
    public class RichTextEditPainter : BaseEditPainter { }
}

namespace DevExpress.XtraEditors.Registrator
{
    /// <summary>Names a static method that registers a custom editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UserRepositoryItemAttribute : Attribute
    {
        public UserRepositoryItemAttribute(string registerMethodName) { RegisterMethodName = registerMethodName; }
        public string RegisterMethodName { get; }
    }

    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type repositoryType, Type viewInfoType, DevExpress.XtraEditors.Drawing.BaseEditPainter painter, bool designTimeVisible)
        { Name = name; EditorType = editorType; PropertiesType = repositoryType; ViewInfoType = viewInfoType; Painter = painter; DesignTimeVisible = designTimeVisible; }
        public string Name { get; }
        public Type EditorType { get; }
        public Type PropertiesType { get; }
        public Type ViewInfoType { get; }
        public DevExpress.XtraEditors.Drawing.BaseEditPainter Painter { get; }
        public bool DesignTimeVisible { get; }
        public RepositoryItem CreateRepositoryItem() => (RepositoryItem)Activator.CreateInstance(PropertiesType);
    }

    public class EditorClassInfoCollection : List<EditorClassInfo>
    {
        public EditorClassInfo this[string name] => Find(i => i.Name == name);
        public new void Add(EditorClassInfo info) { RemoveAll(i => i.Name == info.Name); base.Add(info); }
    }

    /// <summary>The registered editors, by name.</summary>
    public class EditorRegistrationInfo
    {
        public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A rich text editor: a RichEditControl inside an editor host; EditValue is the text.</summary>
    public class RichTextEdit : BaseEdit
    {
        private readonly RichEditControl editor = new RichEditControl();
        public RichTextEdit() : this(null) { }
        protected RichTextEdit(RepositoryItemRichTextEdit properties)
        {
            // An editor registered under its EditorTypeName gets the repository item type it was registered with.
            InitProperties(properties ?? (RepositoryItemRichTextEdit)Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName]?.CreateRepositoryItem() ?? new RepositoryItemRichTextEdit());
            SetInner(editor);
            editor.ContentChanged += (s, e) => { if (!UpdatingInner) UserChanged(editor.Text); };
        }
        public new RepositoryItemRichTextEdit Properties => (RepositoryItemRichTextEdit)base.Properties;
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            editor.Options.VerticalScrollbar.Visibility = Properties.OptionsVerticalScrollbar.Visibility;
            editor.TabStop = !(Properties.ReadOnly && !Properties.ShowCaretInReadOnly);
        }
        protected override void ShowValue(object value) { var text = Convert.ToString(value) ?? string.Empty; if (editor.Text != text) editor.Text = text; }
    }
}
