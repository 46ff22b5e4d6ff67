// Stand-in for the System.Net.Http.Extensions.Compression.Client package: only the members RenveFen calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net.Http.Extensions.Compression.Client
{
    /// <summary>
    /// Message handler that offers the given content codings in Accept-Encoding and decompresses
    /// a response whose Content-Encoding is one of them.
    /// </summary>
    public class ClientCompressionHandler : DelegatingHandler
    {
        private readonly List<ICompressor> _compressors;

        public ClientCompressionHandler(params ICompressor[] compressors)
            : this(new HttpClientHandler(), compressors)
        {
        }

        public ClientCompressionHandler(HttpMessageHandler innerHandler, params ICompressor[] compressors)
            : base(innerHandler)
        {
            _compressors = (compressors ?? new ICompressor[0]).Where(c => c != null).ToList();
        }

        /// <summary>
        /// Request content is sent uncompressed here, unlike the package's handler, which also
        /// compresses it.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            foreach (var compressor in _compressors)
            {
                if (!request.Headers.AcceptEncoding.Any(x => string.Equals(x.Value, compressor.EncodingType, StringComparison.OrdinalIgnoreCase)))
                    request.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue(compressor.EncodingType));
            }

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            var content = response.Content;
            var encoding = content?.Headers.ContentEncoding.FirstOrDefault();
            if (encoding == null)
                return response;

            var matching = _compressors.FirstOrDefault(c => string.Equals(c.EncodingType, encoding, StringComparison.OrdinalIgnoreCase));
            if (matching == null)
                return response;

            var decompressed = new MemoryStream();
            using (var compressedStream = await content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                await matching.Decompress(compressedStream, decompressed).ConfigureAwait(false);
            }
            decompressed.Position = 0;

            var newContent = new StreamContent(decompressed);
            foreach (var header in content.Headers)
            {
                // The coding is removed and the length is that of the decompressed body.
                if (string.Equals(header.Key, "Content-Encoding", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                    continue;
                newContent.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            newContent.Headers.ContentLength = decompressed.Length;
            content.Dispose();
            response.Content = newContent;
            return response;
        }
    }
}
