namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// The comments' exchange with the server.
        /// </summary>
        private static class Integration
        {
            /// <summary>
            /// Saves every loaded comment of every loaded period to the server, one call each, before returning (so a
            /// state set on many comments at once, such as the validated checklist, reaches the server).
            /// </summary>
            public static void Server_AttemptSynchronousUpload()
            {
                foreach (var library in LoadedLibraries.Values)
                    foreach (var itemDto in library.commentItems)
                    {
                        SaveComment(itemDto);
                        itemDto.IsWorkbookCommentModified = false;
                    }
            }
        }
    }
}
