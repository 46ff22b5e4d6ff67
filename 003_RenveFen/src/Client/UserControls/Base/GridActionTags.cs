namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Tags of the add / delete buttons the server places in spanning grid rows; StatusControl compares a clicked
    /// cell's string Tag with the member names to run AddAction or DeleteAction.
    /// </summary>
    public enum SpanningType
    {
        Add,
        Delete
    }

    /// <summary>
    /// Tags of the move-up / move-down buttons in grid rows; StatusControl runs UpAction or DownAction for them.
    /// </summary>
    public enum eUpDownType
    {
        Up,
        Down
    }
}
