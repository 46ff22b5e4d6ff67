namespace RenveFen.Framework.Model.Entities
{
    /// <summary>
    /// Kinds of task message, as stored in TaskMessage.LinkType: a message (preferred by the review grids)
    /// or a note.
    /// </summary>
    public enum TaskMessageEnum
    {
        Message = 1,
        Note = 2
    }
}
