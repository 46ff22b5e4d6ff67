using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace RenveFen.Client.Helpers
{
    /// <summary>
    /// Keeps the activation history of one tab group of the main form (most recently selected first), so that when
    /// a document of another group is selected this group can bring back its own last document.
    /// </summary>
    public class TabGroupHelper
    {
        private readonly DocumentGroup _group;
        private readonly List<BaseDocument> _history = new List<BaseDocument>();

        public TabGroupHelper(DocumentGroup group)
        {
            _group = group;
        }

        /// <summary>
        /// The document was selected in this group: it becomes the top of the history.
        /// </summary>
        public void MoveControlToTop(BaseDocument document)
        {
            _history.Remove(document);
            _history.Insert(0, document);
        }

        /// <summary>
        /// The document is not (or no longer) part of this group's history.
        /// </summary>
        public void PopControl(BaseDocument document)
        {
            _history.Remove(document);
        }

        /// <summary>
        /// The most recent document of this group that is still in it, or null when there is none or it is already the
        /// group's selected document (so re-activating it would change nothing and raise no further selection).
        /// </summary>
        public Document GetNextDocumentToActivate()
        {
            _history.RemoveAll(d => !(d is Document document) || !_group.Items.Contains(document));
            var next = _history.OfType<Document>().FirstOrDefault();
            if (next == null || ReferenceEquals(_group.SelectedDocument, next))
                return null;
            return next;
        }
    }
}
