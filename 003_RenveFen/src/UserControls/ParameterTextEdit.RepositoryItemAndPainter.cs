/*
 * Defines a DevExpress rich-text repository item, with matching view-info and painter subclasses,
 * and registers all of them under one editor type name. The static constructor runs the
 * registration the first time the class is used. Each new item turns MultiLine off and
 * AllowEmptyValue on. Assign copies both flags from another item of the same type inside a
 * BeginUpdate/EndUpdate pair.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace RenveFen.UserControls {
    public class ParameterTextEditPainter : RichTextEditPainter {
        public ParameterTextEditPainter() {
        }
    }

    public class ParameterTextEditViewInfo : RichTextEditViewInfo {
        public ParameterTextEditViewInfo(RepositoryItem item) : base(item) {
        }
    }

    [UserRepositoryItem("RegisterParameterTextEdit")]
    public class RepositoryItemParameterTextEdit : RepositoryItemRichTextEdit {
        /// <summary>
        /// The same string serves as EditorTypeName and as the registration key, so the item and
        /// the editor resolve to each other.
        /// </summary>
        public const string REPOSITORY_ITEM_PARAMETER_CONTROL_NAME = "ParameterTextEdit";

        static RepositoryItemParameterTextEdit() {
            RegisterParameterTextEdit();
        }

        public RepositoryItemParameterTextEdit() {
            // The backing field already defaults to false, so this assignment raises no change
            // notification, while AllowEmptyValue going to true does.
            MultiLine = false;
            AllowEmptyValue = true;
        }

        public override string EditorTypeName => REPOSITORY_ITEM_PARAMETER_CONTROL_NAME;

        public static void RegisterParameterTextEdit() {
            // Maps the name to the editor, repository item, view info and one shared painter
            // instance in the default registry.
            EditorRegistrationInfo.Default.Editors.Add(
                new EditorClassInfo(REPOSITORY_ITEM_PARAMETER_CONTROL_NAME, typeof(ParameterTextEdit),
                typeof(RepositoryItemParameterTextEdit), typeof(ParameterTextEditViewInfo),
                new ParameterTextEditPainter(), true));
        }
        bool _multiLine;
        public bool MultiLine {
            get => _multiLine;
            set {
                // Notifies listeners only on a real change, so assigning the same value is silent.
                if (_multiLine != value) {
                    _multiLine = value;
                    OnPropertiesChanged();
                }
            }
        }
        bool _allowEmptyValue;
        public bool AllowEmptyValue {
            get => _allowEmptyValue;
            set {
                if (_allowEmptyValue != value) {
                    _allowEmptyValue = value;
                    OnPropertiesChanged();
                }
            }
        }
        public override void Assign(RepositoryItem item) {
            BeginUpdate();
            try {
                base.Assign(item);
                // Writes the fields directly so no per-property notification fires; EndUpdate
                // covers the whole copy. Other item types get only the base copy.
                if (item is RepositoryItemParameterTextEdit source) {
                    _multiLine = source.MultiLine;
                    _allowEmptyValue = source.AllowEmptyValue;
                }
            }
            finally {
                EndUpdate();
            }
        }
    }
}
