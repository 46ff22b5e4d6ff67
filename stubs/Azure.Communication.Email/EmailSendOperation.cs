// Stand-in for the Azure.Communication.Email package: only the members RenveFen calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;

namespace Azure.Communication.Email
{
    /// <summary>
    /// Tracks a queued send. Value holds the id and status once the service reports a final
    /// status (Succeeded, Failed or Canceled).
    /// </summary>
    public class EmailSendOperation : Operation<EmailSendResult>
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private readonly EmailClient _client;
        private readonly string _operationLocation;
        private EmailSendStatus _status;
        private Response _rawResponse;

        internal EmailSendOperation(EmailClient client, string id, string operationLocation, EmailSendStatus status, Response rawResponse)
        {
            _client = client;
            Id = id;
            _operationLocation = operationLocation;
            _status = status;
            _rawResponse = rawResponse;
        }

        public override string Id { get; }

        public override bool HasCompleted =>
            _status == EmailSendStatus.Succeeded || _status == EmailSendStatus.Failed || _status == EmailSendStatus.Canceled;

        public override bool HasValue => HasCompleted;

        public override EmailSendResult Value
        {
            get
            {
                if (!HasCompleted) throw new InvalidOperationException("The operation has not completed yet.");
                // A Failed status still yields a result that carries it. In the Azure SDK a failed
                // send makes Value and WaitForCompletion throw RequestFailedException.
                return new EmailSendResult(Id, _status);
            }
        }

        public override Response GetRawResponse() => _rawResponse;

        public override Response UpdateStatus(CancellationToken cancellationToken = default)
        {
            if (HasCompleted || string.IsNullOrEmpty(_operationLocation))
                return _rawResponse;
            var response = _client.GetStatus(_operationLocation, cancellationToken);
            _rawResponse = response;
            if (response.Status >= 400)
                throw new RequestFailedException(response);
            var (id, status) = ReadStatus(response.Content);
            _status = status;
            return response;
        }

        public override ValueTask<Response> UpdateStatusAsync(CancellationToken cancellationToken = default)
        {
            return new ValueTask<Response>(Task.Run(() => UpdateStatus(cancellationToken), cancellationToken));
        }

        public override Response<EmailSendResult> WaitForCompletion(CancellationToken cancellationToken = default)
        {
            while (!HasCompleted)
            {
                if (string.IsNullOrEmpty(_operationLocation))
                    throw new InvalidOperationException("The service gave no operation location to poll.");
                // This polls once a second and ignores any Retry-After header on the status
                // response, unlike the Azure SDK poller, which waits as long as such a header
                // asks. The first wait also comes before the first status check.
                Thread.Sleep(PollInterval);
                cancellationToken.ThrowIfCancellationRequested();
                UpdateStatus(cancellationToken);
            }
            return Response.FromValue(Value, _rawResponse);
        }

        internal static (string id, EmailSendStatus status) ReadStatus(BinaryData content)
        {
            try
            {
                using (var document = JsonDocument.Parse(content.ToMemory()))
                {
                    var root = document.RootElement;
                    string id = root.TryGetProperty("id", out var idElement) ? idElement.GetString() : null;
                    string status = root.TryGetProperty("status", out var statusElement) ? statusElement.GetString() : null;
                    return (id, new EmailSendStatus(status ?? "NotStarted"));
                }
            }
            catch (JsonException)
            {
                return (null, EmailSendStatus.NotStarted);
            }
        }
    }

    /// <summary>Response over a buffered HttpResponseMessage.</summary>
    internal class HttpResponse : Response
    {
        private readonly HttpResponseMessage _message;
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public HttpResponse(HttpResponseMessage message)
        {
            _message = message;
            foreach (var header in message.Headers.Concat(message.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>()))
                _headers[header.Key] = header.Value.ToList();
            var bytes = message.Content == null ? new byte[0] : message.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            ContentStream = new MemoryStream(bytes);
        }

        public override int Status => (int)_message.StatusCode;
        public override string ReasonPhrase => _message.ReasonPhrase;
        public override Stream ContentStream { get; set; }
        public override string ClientRequestId { get; set; }

        public override void Dispose()
        {
            ContentStream?.Dispose();
            _message.Dispose();
        }

        protected override bool ContainsHeader(string name) => _headers.ContainsKey(name);

        protected override IEnumerable<HttpHeader> EnumerateHeaders() =>
            _headers.Select(h => new HttpHeader(h.Key, string.Join(",", h.Value)));

        protected override bool TryGetHeader(string name, out string value)
        {
            value = _headers.TryGetValue(name, out var values) ? string.Join(",", values) : null;
            return value != null;
        }

        protected override bool TryGetHeaderValues(string name, out IEnumerable<string> values)
        {
            values = _headers.TryGetValue(name, out var list) ? list : null;
            return values != null;
        }
    }
}
