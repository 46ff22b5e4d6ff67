/*
 * Selects whether a list allows editing, single or multiple selection, or viewing only.
 */
namespace RenveFen.Client.UserControls.Generic
{
    public enum ListMode
    {
        Editable,
        SelectOnly,
        ReadOnly,
        MultiSelectOnly
    }
}
