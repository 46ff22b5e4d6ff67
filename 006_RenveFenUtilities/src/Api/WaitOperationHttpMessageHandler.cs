using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Utilities.Api
{
    /// <summary>
    /// Client-side handler of the API clients: when a wait operation is active on the calling
    /// context, its id travels with the request in the wait-operation header so the server can
    /// report progress to it.
    /// </summary>
    public class WaitOperationHttpMessageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var waitOperationId = WaitOperationUpdateChannel.GetWaitOperationId();
            if (waitOperationId.HasValue)
            {
                request.Headers.Remove(WaitOperationUpdateChannel.WAIT_OPERATION_ID_HTTP_HEADER_NAME);
                request.Headers.Add(WaitOperationUpdateChannel.WAIT_OPERATION_ID_HTTP_HEADER_NAME, waitOperationId.Value.ToString());
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
