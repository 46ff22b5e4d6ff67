/*
 * Chooses whether processing runs once per journal or once for all journals.
 */
namespace RenveFen.Client.Forms.Integration.JournalPosting
{
    public enum JournalProcessingMode
    {
        ExecuteOncePerJournal,
        ExceuteOnceWithAllJournals
    }
}
