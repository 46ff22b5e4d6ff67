using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using RenveFen.Client.Helpers.Comments;
using RenveFen.Tests.Utilities;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using RenveFen.Utilities.Configuration;
using Xunit;

namespace RenveFen.Tests.Forms
{
    [Collection("GlobalState")]
    public class CommentsTests
    {
        // A period's loaded comments, as CommentsController keeps them, without the server fetch.
        private static CommentsController.PeriodPoolDefinition Library(int taxPeriodId, params CommentItemDto[] comments)
        {
            var library = (CommentsController.PeriodPoolDefinition)FormatterServices.GetUninitializedObject(typeof(CommentsController.PeriodPoolDefinition));
            library.TaxPeriodId = taxPeriodId;
            library.commentItems = new BindingList<CommentItemDto>(comments);
            return CommentsController.LoadedLibraries[taxPeriodId] = library;
        }

        // Job 35 (comments), saving a workbook (SaveAllUnsavedForPeriod): an edited comment the server does not take
        // stays marked as edited, so the next save sends it again.
        [Fact]
        public void EditedCommentTheServerRefusesStaysUnsaved()
        {
            var server = new LocalServer((request, body) => Tuple.Create(500, "refused"));
            var settings = RenveFenUserSettingsManager.Instance;
            var comment = new CommentItemDto { ID = 5, TaxPeriodID = 901, CalculationType = "Workbook", IsWorkbookCommentModified = true };
            try
            {
                settings.LoadSettings(true);
                settings.CurrentSettings.ServerConnections.Add(new ServerConnection { ServerUrl = server.Url });
                Library(901, comment);

                Assert.ThrowsAny<Exception>(() => CommentsController.SaveAllUnsavedForPeriod(901));
                Assert.Single(server.Requests);
                Assert.True(comment.IsWorkbookCommentModified);
            }
            finally
            {
                CommentsController.LoadedLibraries.Remove(901);
                server.Dispose();
                settings.LoadSettings(true);
            }
        }
    }
}
