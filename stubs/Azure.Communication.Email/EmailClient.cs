// Stand-in for the Azure.Communication.Email package: only the members RenveFen calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using Azure.Core;

namespace Azure.Communication.Email
{
    /// <summary>
    /// Sends messages through the Communication Services email REST endpoint
    /// (POST {endpoint}/emails:send), signing each request with the resource's access key.
    /// </summary>
    public class EmailClient
    {
        internal const string ApiVersion = "2023-03-31";
        private static readonly HttpClient SharedHttpClient = new HttpClient();

        private readonly Uri _endpoint;
        private readonly byte[] _accessKey;

        /// <summary>
        /// Takes a connection string of the form "endpoint=https://...;accesskey=...".
        /// </summary>
        public EmailClient(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) throw new ArgumentNullException(nameof(connectionString));
            var parts = connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            if (!parts.TryGetValue("endpoint", out var endpoint) || !parts.TryGetValue("accesskey", out var accessKey))
                throw new ArgumentException("The connection string needs both endpoint and accesskey.", nameof(connectionString));
            _endpoint = new Uri(endpoint);
            try
            {
                _accessKey = Convert.FromBase64String(accessKey);
            }
            catch (FormatException)
            {
                // A key that is not Base64 is used as its text bytes; the service will refuse the signature.
                _accessKey = Encoding.UTF8.GetBytes(accessKey);
            }
        }

        /// <summary>
        /// Queues the message. With WaitUntil.Completed the call polls until the service reports a
        /// final status.
        /// </summary>
        public virtual EmailSendOperation Send(WaitUntil wait, EmailMessage message, CancellationToken cancellationToken = default)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            var body = JsonSerializer.Serialize(ToPayload(message));
            var uri = new Uri(_endpoint, "emails:send?api-version=" + ApiVersion);
            var request = CreateSignedRequest(HttpMethod.Post, uri, body);
            request.Headers.TryAddWithoutValidation("Operation-Id", Guid.NewGuid().ToString());
            // The request is sent once with no retry in this stub, while the Azure SDK client
            // pipeline retries transient failures by default.
            var httpResponse = SharedHttpClient.SendAsync(request, cancellationToken).GetAwaiter().GetResult();
            var response = new HttpResponse(httpResponse);
            if ((int)httpResponse.StatusCode >= 400)
                throw new RequestFailedException(response);

            string operationLocation = httpResponse.Headers.TryGetValues("Operation-Location", out var values) ? values.FirstOrDefault() : null;
            var (id, status) = EmailSendOperation.ReadStatus(response.Content);
            var operation = new EmailSendOperation(this, id, operationLocation, status, response);
            if (wait == WaitUntil.Completed)
                operation.WaitForCompletion(cancellationToken);
            return operation;
        }

        internal HttpResponse GetStatus(string operationLocation, CancellationToken cancellationToken)
        {
            var request = CreateSignedRequest(HttpMethod.Get, new Uri(operationLocation), string.Empty);
            var httpResponse = SharedHttpClient.SendAsync(request, cancellationToken).GetAwaiter().GetResult();
            return new HttpResponse(httpResponse);
        }

        private static object ToPayload(EmailMessage message)
        {
            object Addresses(IEnumerable<EmailAddress> list) =>
                list.Select(a => new Dictionary<string, string> { { "address", a.Address }, { "displayName", a.DisplayName } }).ToList();

            var content = new Dictionary<string, object> { { "subject", message.Content.Subject } };
            if (message.Content.PlainText != null) content["plainText"] = message.Content.PlainText;
            if (message.Content.Html != null) content["html"] = message.Content.Html;

            return new Dictionary<string, object>
            {
                { "senderAddress", message.SenderAddress },
                { "recipients", new Dictionary<string, object>
                    {
                        { "to", Addresses(message.Recipients.To) },
                        { "cc", Addresses(message.Recipients.CC) },
                        { "bcc", Addresses(message.Recipients.BCC) }
                    }
                },
                { "content", content }
            };
        }

        /// <summary>
        /// HMAC-SHA256 signature over verb, path and query, date, host and content hash.
        /// </summary>
        private HttpRequestMessage CreateSignedRequest(HttpMethod method, Uri uri, string body)
        {
            var request = new HttpRequestMessage(method, uri);
            var bodyBytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            string contentHash;
            using (var sha = SHA256.Create())
                contentHash = Convert.ToBase64String(sha.ComputeHash(bodyBytes));
            var date = DateTimeOffset.UtcNow.ToString("r", CultureInfo.InvariantCulture);
            var host = uri.Authority;
            var stringToSign = method.Method.ToUpperInvariant() + "\n" + uri.PathAndQuery + "\n" + date + ";" + host + ";" + contentHash;
            string signature;
            using (var hmac = new HMACSHA256(_accessKey))
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));

            request.Headers.TryAddWithoutValidation("x-ms-date", date);
            request.Headers.TryAddWithoutValidation("x-ms-content-sha256", contentHash);
            request.Headers.TryAddWithoutValidation("Authorization", "HMAC-SHA256 SignedHeaders=x-ms-date;host;x-ms-content-sha256&Signature=" + signature);
            if (method != HttpMethod.Get)
                request.Content = new ByteArrayContent(bodyBytes) { Headers = { { "Content-Type", "application/json" } } };
            return request;
        }
    }
}
