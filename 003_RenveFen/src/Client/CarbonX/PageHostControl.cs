using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace RenveFen.Client.CarbonX
{
    /// <summary>
    /// The control a content page of the CarbonX manager's navigation frame holds: it hosts one editor
    /// or list (Content), filling the page. ChangeControl reads Content back to tell whether an editor
    /// for the same target is already shown.
    /// </summary>
    public class PageHostControl : XtraUserControl
    {
        private Control _content;

        public PageHostControl()
        {
            Dock = DockStyle.Fill;
        }

        public Control Content
        {
            get => _content;
            set
            {
                if (_content != null)
                {
                    Controls.Remove(_content);
                }

                _content = value;

                if (_content != null)
                {
                    _content.Dock = DockStyle.Fill;
                    Controls.Add(_content);
                }
            }
        }
    }
}
