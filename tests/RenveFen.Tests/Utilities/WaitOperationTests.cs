using System;
using System.Windows.Forms;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.WaitOperations;
using Xunit;

namespace RenveFen.Tests.Utilities
{
    [Collection("GlobalState")]
    public class WaitOperationTests
    {
        // A blocking wait operation (each sign-in's first server call runs in one, on the client's wait form) ends
        // cleanly: the wait form takes the manager's end command, and the job's result, or the error it raised, reaches
        // the caller.
        [Fact]
        public void BlockingWaitOperationEndsWithTheJobsOutcome()
        {
            WaitOperationManager.SetWaitFormType(typeof(RenveFenWaitForm));
            WaitOperationManager.UseSignalRUpdates(false);
            try
            {
                using (var parent = new Form())
                {
                    parent.Show();
                    var manager = WaitOperationManager.Instance;

                    var result = manager.StartBlockingWaitOperation(parent, new IndeterminateWaitOperationTask("Initialising RenveFen", "Attempting to contact"), controller => 42);
                    var error = Assert.Throws<ServerException>(() => manager.StartBlockingWaitOperation<int>(parent,
                        new IndeterminateWaitOperationTask("Initialising RenveFen", "Attempting to contact"), controller => throw new ServerException("Unable to contact server(s):")));

                    Assert.Equal(42, result);
                    Assert.Equal("Unable to contact server(s):", error.Message);
                }
            }
            finally
            {
                WaitOperationManager.UseSignalRUpdates(true);
            }
        }
    }
}
