/*
 * Defines a DevExpress repository item for a rich-text-based parameter editor, along with empty
 * painter and view-info subclasses. The static constructor registers the item with DevExpress
 * under its editor type name. That registration pairs the name with ParameterTextEdit, the view
 * info and the painter. The MultiLine and AllowEmptyValue options send a change notification only
 * when their value actually changes, and Assign copies them between items.
 */
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit;

namespace RenveFen.Client.UserControls {
  public class ParameterTextEditPainter : RichTextEditPainter {
    public ParameterTextEditPainter() {
    }
  }

  public class ParameterTextEditViewInfo : DevExpress.XtraEditors.ViewInfo.RichTextEditViewInfo {
    public ParameterTextEditViewInfo(RepositoryItem item) : base(item) {
    }

  }

  [UserRepositoryItem("RegisterParameterTextEdit")]
  public class RepositoryItemParameterTextEdit : RepositoryItemRichTextEdit {
    public const string REPOSITORY_ITEM_PARAMETER_CONTROL_NAME = "ParameterTextEdit";

    /// <summary>
    /// Runs before the first instance or static member is used, so the registration is in place
    /// before any item is created.
    /// </summary>
    static RepositoryItemParameterTextEdit() {
      RegisterParameterTextEdit();
    }

    private bool _multiLine;
    private bool _allowEmptyValue;

    /// <summary>
    /// The fields start out false, so setting MultiLine to false sends no notification, while
    /// setting AllowEmptyValue to true does.
    /// </summary>
    public RepositoryItemParameterTextEdit() {
      MultiLine = false;
      AllowEmptyValue = true;
    }

    /// <summary>
    /// This must equal the name given to EditorClassInfo in RegisterParameterTextEdit.
    /// </summary>
    public override string EditorTypeName => REPOSITORY_ITEM_PARAMETER_CONTROL_NAME;

    public static void RegisterParameterTextEdit() {
      DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Add(
        new DevExpress.XtraEditors.Registrator.EditorClassInfo(
          RepositoryItemParameterTextEdit.REPOSITORY_ITEM_PARAMETER_CONTROL_NAME,
          typeof(RenveFen.Client.UserControls.ParameterTextEdit),
          typeof(RepositoryItemParameterTextEdit),
          typeof(ParameterTextEditViewInfo),
          new ParameterTextEditPainter(),
          true));
    }

    public bool MultiLine { get { return _multiLine; } set { if(_multiLine != value) { _multiLine = value; OnPropertiesChanged(); } } }
    public bool AllowEmptyValue { get { return _allowEmptyValue; } set { if(_allowEmptyValue != value) { _allowEmptyValue = value; OnPropertiesChanged(); } } }

    public override void Assign(RepositoryItem item) {
      BeginUpdate();
      try {
        base.Assign(item);
        // If the source is a different item type, only the base properties are copied. The fields
        // are written directly, and EndUpdate then issues the change notification for the whole
        // batch.
        RepositoryItemParameterTextEdit source = item as RepositoryItemParameterTextEdit;
        if(source != null) {
          this._multiLine = source.MultiLine;
          this._allowEmptyValue = source.AllowEmptyValue;
        }
      } finally {
        EndUpdate();
      }
    }
  }
}
