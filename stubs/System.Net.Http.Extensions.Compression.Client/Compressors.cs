// Stand-in for the System.Net.Http.Extensions.Compression.Core package: only the members RenveFen calls.
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Net.Http.Extensions.Compression.Core.Interfaces;

namespace System.Net.Http.Extensions.Compression.Core.Interfaces
{
    /// <summary>
    /// A content coding (the Content-Encoding / Accept-Encoding token) with its compress and
    /// decompress operations.
    /// </summary>
    public interface ICompressor
    {
        string EncodingType { get; }

        /// <summary>Compresses source into destination and returns the number of bytes written.</summary>
        Task<long> Compress(Stream source, Stream destination);

        Task Decompress(Stream source, Stream destination);
    }
}

namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
    /// <summary>Shared compress and decompress logic over a System.IO.Compression stream.</summary>
    public abstract class BaseCompressor : ICompressor
    {
        public abstract string EncodingType { get; }

        protected abstract Stream CreateCompressionStream(Stream output);

        protected abstract Stream CreateDecompressionStream(Stream input);

        public virtual async Task<long> Compress(Stream source, Stream destination)
        {
            var counting = new MemoryStream();
            using (var compressionStream = CreateCompressionStream(counting))
            {
                await source.CopyToAsync(compressionStream).ConfigureAwait(false);
            }
            var bytes = counting.ToArray();
            await destination.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            return bytes.Length;
        }

        public virtual async Task Decompress(Stream source, Stream destination)
        {
            using (var decompressionStream = CreateDecompressionStream(source))
            {
                await decompressionStream.CopyToAsync(destination).ConfigureAwait(false);
            }
        }
    }

    /// <summary>The "gzip" content coding.</summary>
    public class GZipCompressor : BaseCompressor
    {
        public override string EncodingType => "gzip";

        protected override Stream CreateCompressionStream(Stream output) => new GZipStream(output, CompressionMode.Compress, true);

        protected override Stream CreateDecompressionStream(Stream input) => new GZipStream(input, CompressionMode.Decompress, true);
    }

    /// <summary>The "deflate" content coding.</summary>
    public class DeflateCompressor : BaseCompressor
    {
        public override string EncodingType => "deflate";

        protected override Stream CreateCompressionStream(Stream output) => new DeflateStream(output, CompressionMode.Compress, true);

        protected override Stream CreateDecompressionStream(Stream input) => new DeflateStream(input, CompressionMode.Decompress, true);
    }
}
