/*
 * Identifies a document control by title and screen Guid, matches it against key/value pairs, and
 * signals activation.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Client.UserControls.Base
{
    public interface IDocumentControl
    {
        bool CanBringToFront(Dictionary<string, string> matchList);
        string Title { get; }
        void DocumentControlActivated();
        Guid ScreenId { get; }
    }
}
