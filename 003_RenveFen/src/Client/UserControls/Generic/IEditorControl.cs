/*
 * Editor contract exposing dirty state, its ribbon, a same-target comparison with another editor,
 * and save and dirty-change events.
 */
using System;
using DevExpress.XtraBars.Ribbon;

namespace RenveFen.Client.UserControls.Generic
{
    public interface IEditorControl
    {
        bool IsDirty { get; }
        RibbonControl RibbonControl { get; }
        bool HasSameTarget(IEditorControl editorControl);

        event EventHandler<ItemSavingEventArgs> ItemSaving;
        event EventHandler<ItemSavedEventArgs> ItemSaved;
        event EventHandler<EventArgs> IsDirtyChanged;
    }
}
