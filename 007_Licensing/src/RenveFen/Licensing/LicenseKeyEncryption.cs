/*
 * Turns a license's typed field list into an opaque text key and back again. EncryptLicense
 * serialises the fields with EncodeLicense and encrypts them with 256-bit-block Rijndael under a
 * fresh random 32-byte key and the instance IV. It then hides that key inside the ciphertext at a
 * random offset recorded in a three-byte prefix, zips the result, Base64-encodes it and shuffles
 * the text _shuffleCount times. DecryptLicense undoes each step in reverse order and rebuilds the
 * fields with DecodeLicense, so the encrypting and decrypting instances must share the same IV and
 * shuffle count. Every method, constructors included, wraps its body in the same trace scaffold,
 * which logs entry, a thrown exception or the returned value through one shared static trace
 * adapter.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Licensing
{
    /// <summary>
    /// Provides encryption and decryption of <see cref="LicenseKey" /> instances for use with the
    /// <see cref="LicenseKeyValidator" />.
    /// </summary>
    public class LicenseKeyEncryption
    {
        /// <summary>
        /// IV passed to both CreateEncryptor and CreateDecryptor. Because BlockSize is set to 256
        /// bits, it has to be 32 bytes long. A key can only be decrypted by an instance holding the
        /// same IV bytes that encrypted it.
        /// </summary>
        private readonly byte[] _initialisationVector;
        /// <summary>
        /// Number of ShuffleString passes applied after Base64 encoding, and of UnShuffleString
        /// passes applied before Base64 decoding. The encrypting and decrypting instances must hold
        /// the same count.
        /// </summary>
        private readonly int _shuffleCount;
        /// <summary>
        /// IV used by CreateDefaultLicenseKeyEncryption. Its 32 entries match the 32-byte IV that a
        /// 256-bit Rijndael block needs. Changing any entry makes every key produced with the
        /// previous values undecryptable by default instances.
        /// </summary>
        internal static readonly byte[] DefaultInitialisationVector = new byte[]
        {
            0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09,
            0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19,
            0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28, 0x29,
            0x30, 0x31
        };

        /// <summary>
        /// Shared logger behind the trace scaffold in every method. Each method asks ShouldTrace
        /// before writing a record, passes parallel arrays of names and values, and takes a
        /// Stopwatch start timestamp only when entry tracing is on.
        /// </summary>
        private static LoggerAdapter TraceAdapter =
            LogManagerAdapter.GetLogger(typeof(LicenseKeyEncryption));

        /// <summary>
        /// Creates a license key encryption provider which uses the default initialisation vector.
        /// </summary>
        /// <returns>
        /// A license key encryption provider which uses the default initialisation vector.
        /// </returns>
        public static LicenseKeyEncryption CreateDefaultLicenseKeyEncryption()
        {
            // Builds an instance through the one-argument constructor with
            // DefaultInitialisationVector, so it gets the shuffle count of 33. In each method the
            // enter and leave messages are the same constant, which lets both records of one call
            // be matched by label.
            const string TRACE_ENTER_MSG = 
                "CreateDefaultLicenseKeyEncryption()";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            // When entry tracing is off, startTimestamp stays 0, so any leave record written later
            // carries no real start time.
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, null, null))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LicenseKeyEncryption result;
            try
            {

                // The static IV array is passed by reference, so every default instance holds the
                // same array object.
                result = new LicenseKeyEncryption(DefaultInitialisationVector);
            }
            catch (Exception ex)
            {
                // The exception is reported under the name $exception and then rethrown unchanged;
                // the bare throw below keeps the original stack trace.
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                // This block runs only when the try completed, because the catch always rethrows,
                // which is also why result is definitely assigned here. A null name marks the
                // traced value as the return value.
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LicenseKeyEncryption"/> class.
        /// </summary>
        /// <param name="initialisationVector">
        /// The initialisation vector to use as the basis for key encrypting and decrypting.
        /// </param>
        internal LicenseKeyEncryption(byte[] initialisationVector)
        {
            // Keeps the given IV and uses 33 shuffle passes; the two-argument constructor is the
            // way to choose another count.
            const string TRACE_ENTER_MSG = 
                ".ctor(Byte[])";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "initialisationVector" };
            var argValues = new object[] { initialisationVector };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {

                // 33 is the shuffle count whenever the caller supplies none.
                _shuffleCount = 33;
                _initialisationVector = null;
            
                // Only the reference is stored, so later changes the caller makes to the array
                // change this instance's IV. An IV of the wrong length is not noticed here and
                // surfaces when CreateEncryptor or CreateDecryptor is called.
                _initialisationVector = initialisationVector;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {

                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, null, null))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LicenseKeyEncryption"/> class.
        /// </summary>
        /// <param name="shuffleCount">
        /// The number of times to shuffle the string values.
        /// </param>
        /// <param name="initialisationVector">
        /// The initialisation vector to use as the basis for key encrypting and decrypting.
        /// </param>
        internal LicenseKeyEncryption(int shuffleCount, byte[] initialisationVector)
        {
            // Lets the caller choose both the shuffle count and the IV. A license encrypted with
            // one pair of values decrypts only with an instance holding the same pair.
            const string TRACE_ENTER_MSG = 
                ".ctor(Int32, Byte[])";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "shuffleCount", "initialisationVector" };
            var argValues = new object[] { shuffleCount, initialisationVector };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            try
            {

                _shuffleCount = 33;
                _initialisationVector = null;
            
                // Any int is accepted. A count of 0 or a negative count leaves the Base64 text
                // unshuffled, because both the encrypt loop and the decrypt loop test index <
                // _shuffleCount before their first pass.
                _shuffleCount = shuffleCount;
                _initialisationVector = initialisationVector;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {

                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, null, null))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), null, null);
                }
            }
        }

        /// <summary>
        /// Decrypts a license.
        /// </summary>
        /// <param name="encryptedLicense">
        /// The encrypted license string.
        /// </param>
        /// <returns>
        /// An instance of <see cref="LicenseKey" />.
        /// </returns>
        public LicenseKey DecryptLicense(string encryptedLicense)
        {
            // Reverses EncryptLicense step by step. It unshuffles and Base64-decodes the text,
            // unzips it and splits off the three-byte key position. It then pulls the 32-byte key
            // out of the ciphertext, decrypts with that key and the instance IV, pairs the bytes
            // back into chars and parses them with DecodeLicense. An exception from any of these
            // steps is traced and rethrown; no fallback value is returned.
            const string TRACE_ENTER_MSG = 
                "DecryptLicense(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "encryptedLicense" };
            var argValues = new object[] { encryptedLicense };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LicenseKey result;
            try
            {
                string serialisedLicense;
                // Unshuffling works on the text exactly as received, so the number of passes has
                // to equal the shuffle count used when the key was made; a default instance makes
                // 33 passes.
                var unshuffledValue = encryptedLicense;

                // Unshuffle the string value the number of times it was shuffled during encryption.
                for (int index = 0; index < _shuffleCount; index++)
                {
                    unshuffledValue = UnShuffleString(unshuffledValue);
                }

                // Convert the unshuffled string back into a byte array
                // and decompress it.
                var compressedData = Convert.FromBase64String(unshuffledValue);
                // FromBase64String throws FormatException for text that is not valid Base64. Unzip
                // returns the single archive entry, which holds the three-byte position prefix
                // followed by the ciphertext with the key embedded.
                compressedData = Unzip(compressedData);

                // The first 3 bytes hold the position at which the key was inserted into the
                // encrypted data; read them as an integer and remove them before decryption.
                byte[] junkPrependedValueLengthData = new byte[4];
                // Only three bytes are copied into the four-byte buffer, so its last byte stays
                // zero and ToInt32 yields the stored position. For example, on a little-endian
                // machine a position of 10 was written as the first three bytes of
                // BitConverter.GetBytes(10) and reads back as 10.
                Array.Copy(compressedData, 0, junkPrependedValueLengthData, 0, 3);
                int junkPrependedValueLength = BitConverter.ToInt32(
                    junkPrependedValueLengthData, 0);
                // Everything after the prefix is ciphertext with the key inserted. Fewer than 3
                // unzipped bytes give a negative array size here, and that exception propagates.
                var dataToDecrypt = new byte[compressedData.Length - 3];
                Array.Copy(compressedData, 3, dataToDecrypt, 0,
                    compressedData.Length - 3);

                // There are 32 bytes inserted into the encrypted data for the encryption key.
                // Retrieve this and store in a byte array.
                var key = new byte[32];
                // The key sits at the decoded position. For example, with 96 payload bytes and
                // position 10, the key is bytes 10 to 41.
                Array.Copy(dataToDecrypt, junkPrependedValueLength, key, 0, 32);

                // Retrieve the encrypted data stored before and after the key.
                var valueToDecrypt = new byte[dataToDecrypt.Length - 32];
                // The ciphertext is what remains once the 32 key bytes are removed. In the 96-byte
                // example it is 64 bytes long, and its first 10 bytes are copied straight across.
                Array.Copy(dataToDecrypt, 0, valueToDecrypt, 0,
                    junkPrependedValueLength);
                // The tail after the key closes the gap. In the example, bytes 42 to 95, which is
                // 96 - 32 - 10 = 54 bytes, land at offsets 10 to 63, giving back the ciphertext
                // exactly as the encryptor produced it.
                Array.Copy(dataToDecrypt, junkPrependedValueLength + 32,
                    valueToDecrypt, junkPrependedValueLength, dataToDecrypt.Length - 32 - junkPrependedValueLength);

                // Decrypt the license key.
                using (var decryptedDataStream = new MemoryStream(valueToDecrypt))
                using (var decryptedLicenseStream = new MemoryStream(100))
                {
                    // These settings must mirror EncryptLicense: a 256-bit block, hence the
                    // 32-byte IV, and the embedded 32-byte key as a 256-bit Rijndael key. Mode and
                    // padding stay at the RijndaelManaged defaults on both sides.
                    var objRijndaelManaged = new RijndaelManaged();
                    objRijndaelManaged.BlockSize = 256;
                    var makeDecrypt = new CryptoStream(decryptedLicenseStream,
                        objRijndaelManaged.CreateDecryptor(key, _initialisationVector),
                        CryptoStreamMode.Write);

                    // Ciphertext is streamed through the decryptor in 100-byte chunks until every
                    // byte of the source stream has been written; the last Read returns only the
                    // leftover count.
                    var buffer = new byte[100];
                    long offset = 0;
                    long total = decryptedDataStream.Length;
                    while (offset < total)
                    {
                        var read = decryptedDataStream.Read(buffer, 0, 100);
                        makeDecrypt.Write(buffer, 0, read);
                        offset += read;
                    }
                    // Closing the CryptoStream decrypts the final block and strips the padding, so
                    // reading the output before this would miss the last block. It also closes the
                    // MemoryStream, whose ToArray still returns the buffered bytes.
                    makeDecrypt.Close();

                    // FromByteArray turns each pair of decrypted bytes back into one char,
                    // reversing the ToByteArray call made before encryption.
                    serialisedLicense = FromByteArray(decryptedLicenseStream.ToArray());
                }

                // Only Fields is set. DecodeLicense supplies the field names, their types and
                // their values.
                result = new LicenseKey
                {
                    Fields = DecodeLicense(serialisedLicense)
                };
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Encrypts a license.
        /// </summary>
        /// <param name="license">
        /// The <see cref="LicenseKey" /> instance to encrypt.
        /// </param>
        /// <returns>
        /// An encrypted string containing the license details.
        /// </returns>
        internal string EncryptLicense(LicenseKey license)
        {
            // Produces the shuffled Base64 text that DecryptLicense reads. Each call draws a new
            // random key and a random insertion point, so encrypting the same license twice gives
            // different strings that decrypt to the same fields.
            const string TRACE_ENTER_MSG = 
                "EncryptLicense(LicenseKey)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "license" };
            var argValues = new object[] { license };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                // The field list becomes the single string that is encrypted; its layout is laid
                // out at EncodeLicense.
                var encodedLicense = EncodeLicense(license.Fields);

                // Encrypt String.
                byte[] encryptedData;
                // System.Random only picks where the key is hidden in the output. The key itself
                // comes from RNGCryptoServiceProvider below.
                var randomiser = new Random();
                var key = new byte[32];
                // Randomly generate new cipher key for this licenseKey.
                using (var keyGenerator = new RNGCryptoServiceProvider())
                {
                    // 32 random bytes form a 256-bit Rijndael key. It is used for this license
                    // alone and travels inside the output, so the decryptor can recover it without
                    // knowing it in advance.
                    keyGenerator.GetBytes(key);
                }

                // ToByteArray writes two bytes per char, so a 10-char encoded license gives 20
                // plaintext bytes.
                using (var dataStream = new MemoryStream(ToByteArray(encodedLicense)))
                using (var licenseStream = new MemoryStream(100))
                {
                    var objRijndaelManaged = new RijndaelManaged();
                    objRijndaelManaged.BlockSize = 256;
                    var objCryptoStream = new CryptoStream(licenseStream,
                        objRijndaelManaged.CreateEncryptor(key, _initialisationVector),
                        CryptoStreamMode.Write);

                    var buffer = new byte[100];
                    long offset = 0;
                    long total = dataStream.Length;
                    while (offset < total)
                    {
                        int read = dataStream.Read(buffer, 0, 100);
                        objCryptoStream.Write(buffer, 0, read);
                        offset += read;
                    }
                    // Closing writes the last, padded block; only after that does licenseStream
                    // hold the whole ciphertext, and ToArray can still read it from the closed
                    // MemoryStream. With the default PKCS7 padding, the ciphertext is a non-empty
                    // multiple of 32 bytes; for example, 20 plaintext bytes encrypt to 32.
                    objCryptoStream.Close();
                    encryptedData = licenseStream.ToArray();
                }

                // Generate a random position at which the key is inserted into the encrypted data.
                int junkPrependLength = randomiser.Next(encryptedData.Length);

                // Create a byte array to store encrypted license in (encrypted license length +
                // key length covers both).
                var encryptedLicense = new byte[encryptedData.Length + 32];

                // Copy the encrypted data into the byte array up to the key position,
                // append the key then append the remaining encrypted data.
                Array.Copy(encryptedData, 0, encryptedLicense, 0, junkPrependLength);
                // Random.Next(n) returns a value from 0 to n - 1, so at least one ciphertext byte
                // follows the key. For example, 64 ciphertext bytes and position 10 put ciphertext
                // bytes 0 to 9 first, then the key at offsets 10 to 41.
                Array.Copy(key, 0, encryptedLicense, junkPrependLength, 32);
                // The rest of the ciphertext follows the key. In the example, bytes 10 to 63,
                // which is 54 bytes, go to offsets 42 to 95 and fill the 64 + 32 = 96-byte array.
                Array.Copy(encryptedData, junkPrependLength, encryptedLicense, junkPrependLength + 32,
                    encryptedData.Length - junkPrependLength);

                // Store the key position in the first 3 bytes of another array to prepend
                // onto the encrypted license.
                var junkPrependLengthValue = BitConverter.GetBytes(junkPrependLength);
                // Only the first three bytes of the position are kept, which on a little-endian
                // machine are its low-order bytes, so positions from 0 to 16,777,215 round-trip.
                // The 96-byte example grows to 99 bytes here.
                var junkPrependedEncryptedLicense = new byte[3 + encryptedLicense.Length];
                // These three bytes are the ones DecryptLicense copies back into a four-byte
                // buffer before calling ToInt32.
                Array.Copy(junkPrependLengthValue, 0, junkPrependedEncryptedLicense, 0, 3);
                Array.Copy(encryptedLicense, 0, junkPrependedEncryptedLicense, 3, encryptedLicense.Length);

                // Compress the encrypted byte array.
                junkPrependedEncryptedLicense = Zip(junkPrependedEncryptedLicense);

                // Convert the compressed byte array back into a string and shuffle it.
                var shuffledValue = Convert.ToBase64String(junkPrependedEncryptedLicense);
                // Shuffling comes last, after Base64 encoding, so DecryptLicense has to unshuffle
                // first. Each pass only reorders characters and keeps the length.
                for (int index = 0; index < _shuffleCount; index++)
                {
                    shuffledValue = ShuffleString(shuffledValue);
                }

                result = shuffledValue;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Normalises license fields into a serialised string value.
        /// </summary>
        /// <param name="fields">
        /// The license fields to normalise.
        /// </param>
        /// <returns>
        /// A normalised string value of the serialisable fields.
        /// </returns>
        internal static string EncodeLicense(LicenseFieldList fields)
        {
            // The result has two parts: a PascalString wrapping the concatenated field values,
            // followed by SerialiseLicenseFieldList's list of type codes and names. The values
            // carry no type information of their own, so DecodeLicense reads them back in list
            // order using the types from the second part. Each non-string value becomes the chars
            // of its BitConverter bytes, taken two at a time; a char field is appended as itself;
            // a string field contributes its own PascalString value.
            const string TRACE_ENTER_MSG = 
                "EncodeLicense(LicenseFieldList)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "fields" };
            var argValues = new object[] { fields };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                var builder = new StringBuilder();

                // No fields give an empty string, which DecodeLicense turns back into an empty
                // list without looking for a field list.
                if (fields.Count == 0)
                {
                    result = builder.ToString();
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }
            
                // The order of this loop fixes the order of the values in the data part.
                // SerialiseLicenseFieldList walks the same list by index in the same order, which
                // is what lets DecodeLicense pair each value with its type.
                foreach (LicenseField field in fields)
                {
                    var fieldType = field.Type;
                    // This array stays empty for string and char fields, which append to the
                    // builder directly, so the byte-to-char loop below adds nothing for them.
                    var fieldValue = new byte[0];

                    if (fieldType == typeof(string))
                    {
                        // DecodeLicense reads a string value as one count char followed by that
                        // many chars, and hands that text back to a PascalString.
                        var pascalStringValue = new PascalString((string)field.Value);
                        builder.Append(pascalStringValue.Value);
                    }
                    else if (fieldType == typeof(DateTime))
                    {
                        var date = (DateTime)field.Value;
                        // A DateTime is stored as the 14-digit number formed by its yyyyMMddHHmmss
                        // text, held in a ulong, so it takes 8 bytes or 4 chars. Fractions of a
                        // second and the DateTimeKind are not stored.
                        fieldValue = BitConverter.GetBytes(ulong.Parse(date.ToString("yyyyMMddHHmmss")));
                    }
                    else if (fieldType == typeof(bool))
                    {
                        // true becomes 1 and false becomes 0 as a ushort, so a bool takes 2 bytes,
                        // which is 1 char.
                        fieldValue = BitConverter.GetBytes(Convert.ToUInt16((bool)field.Value));
                    }
                    else if (fieldType == typeof(char))
                    {
                        var charValue = (char)field.Value;
                        // A char field takes exactly one char, matching the 2 bytes that
                        // DecodeLicense reads for it.
                        builder.Append(charValue);
                    }
                    else if (fieldType == typeof(double))
                    {
                        // Numeric types are stored as their raw BitConverter bytes: 2 bytes for
                        // short and ushort, 4 for int, uint and float, and 8 for long, ulong and
                        // double. These widths match the offsets DecodeLicense advances by.
                        fieldValue = BitConverter.GetBytes((double)field.Value);
                    }
                    else if (fieldType == typeof(short))
                    {
                        fieldValue = BitConverter.GetBytes((short)field.Value);
                    }
                    else if (fieldType == typeof(int))
                    {
                        fieldValue = BitConverter.GetBytes((int)field.Value);
                    }
                    else if (fieldType == typeof(long))
                    {
                        fieldValue = BitConverter.GetBytes((long)field.Value);
                    }
                    else if (fieldType == typeof(float))
                    {
                        fieldValue = BitConverter.GetBytes((float)field.Value);
                    }
                    else if (fieldType == typeof(ushort))
                    {
                        fieldValue = BitConverter.GetBytes((ushort)field.Value);
                    }
                    else if (fieldType == typeof(uint))
                    {
                        fieldValue = BitConverter.GetBytes((uint)field.Value);
                    }
                    else if (fieldType == typeof(ulong))
                    {
                        fieldValue = BitConverter.GetBytes((ulong)field.Value);
                    }
                    else
                    {
                        // Any other type aborts the whole encoding. SerialiseLicenseFieldList and
                        // DeserialiseLicenseFieldList accept the same twelve types.
                        throw new NotSupportedException("Encoding of this type is not supported.");
                    }

                    // Append bytes as char.
                    for (int index = 0; index < fieldValue.Length / 2; index++)
                    {
                        // Each pair of bytes becomes one char; for example, a 4-byte int yields 2
                        // chars. Every supported byte width is even, so no byte is left over.
                        builder.Append(BitConverter.ToChar(fieldValue, index * 2));
                    }
                }
            
                // Wrap the encoded field values in a Pascal string and append the serialised
                // field list.
                var preparedValue = new PascalString(builder.ToString());

                // The data part is wrapped in a PascalString before the field list is appended,
                // which lets DecodeLicense find where the list starts from the PascalString's
                // Length.
                builder = new StringBuilder(preparedValue.Value);
                // The serialised list follows the data with no separator. For an int field named
                // Seats and a string field named Owner, it is 7:Seats,1:Owner.
                builder.Append(SerialiseLicenseFieldList(fields));

                result = builder.ToString();
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Denormalises a serialised license field list string.
        /// </summary>
        /// <param name="encodedLicense">
        /// The encoded license fields.
        /// </param>
        /// <returns>
        /// A collection of license fields from the encoded value.
        /// </returns>
        internal static LicenseFieldList DecodeLicense(string encodedLicense)
        {
            // Splits the string produced by EncodeLicense: the PascalString at the front holds the
            // values, and the remainder holds the field list. The method first rebuilds the list
            // of names and types. It then walks the value bytes with a running offset, reading as
            // many bytes as each field's type occupies, and sets each field's Value in place.
            const string TRACE_ENTER_MSG = 
                "DecodeLicense(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "encodedLicense" };
            var argValues = new object[] { encodedLicense };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LicenseFieldList result;
            try
            {

                var fields = new LicenseFieldList();

                // An empty string is the encoding of an empty list, so an empty list is returned.
                // A null string throws here, and the exception is traced and rethrown.
                if (encodedLicense.Length <= 0)
                {
                    result = fields;
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }

                var originalEncodedLicense = new PascalString();
                originalEncodedLicense.Value = encodedLicense;

                // The field list is taken to start PascalString.Length + 1 characters into the
                // string, which is where EncodeLicense appended it after the wrapped data.
                int licenseFieldIndex = originalEncodedLicense.Length + 1;
                fields = DeserialiseLicenseFieldList(encodedLicense.Substring(licenseFieldIndex));

                // A field list with no entries leaves no values to read.
                if (fields.Count <= 0)
                {
                    result = fields;
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }
            
                // From here on, the code works on the PascalString's String, which is the data
                // part without its wrapper.
                encodedLicense = originalEncodedLicense.String;

                int offset = 0;
                // Each char becomes two bytes, so the offsets below count bytes. For example, in a
                // list that starts with an int field, the second field's value begins at byte 4.
                var decodedData = ToByteArray(encodedLicense);

                // Reading past the end of decodedData, as happens when the value part is shorter
                // than the field types need, makes the BitConverter call throw.
                foreach (LicenseField field in fields)
                {
                    var fieldType = field.Type;
                    object fieldValue;
            
                    if (fieldType == typeof(string))
                    {
                        var stringValue = new StringBuilder();
                        var pascalStringValue = new PascalString();

                        // Read first two bytes which is the length of the following string.
                        var charValue = BitConverter.ToChar(decodedData, offset);
                        offset += 2;
                        // The count char is also kept at the front of stringValue, so
                        // PascalString.Value receives the same count-plus-chars form that the
                        // encoder appended.
                        stringValue.Append(charValue);
                        // The char's numeric value is the count; for example, a count char of 5
                        // reads the next 5 chars, which is 10 bytes.
                        var charValueAsNumber = Convert.ToUInt16(charValue);

                        // Read characters as we go along using value as length.
                        for (int index = 0; index < charValueAsNumber; index++)
                        {
                            stringValue.Append(BitConverter.ToChar(decodedData, offset));
                            offset += 2;
                        }
                        pascalStringValue.Value = stringValue.ToString();

                        fieldValue = pascalStringValue.String;
                    }
                    else if (fieldType == typeof(DateTime))
                    {
                        // The stored ulong is printed back to its digits and parsed with the same
                        // yyyyMMddHHmmss pattern the encoder used. A number that does not form a
                        // valid date makes ParseExact throw FormatException.
                        var dateTimeFormatInfo = new System.Globalization.DateTimeFormatInfo();
                        dateTimeFormatInfo.ShortDatePattern = "yyyyMMddHHmmss";
                        var dateValue = BitConverter.ToUInt64(decodedData, offset);

                        fieldValue = DateTime.ParseExact(dateValue.ToString(), "yyyyMMddHHmmss", dateTimeFormatInfo);
                        offset += 8;
                    }
                    else if (fieldType == typeof(bool))
                    {
                        // Any nonzero ushort reads as true.
                        fieldValue = Convert.ToBoolean(BitConverter.ToUInt16(decodedData, offset));
                        offset += 2;
                    }
                    else if (fieldType == typeof(char))
                    {
                        fieldValue = BitConverter.ToChar(decodedData, offset);
                        offset += 2;
                    }
                    else if (fieldType == typeof(double))
                    {
                        fieldValue = BitConverter.ToDouble(decodedData, offset);
                        offset += 8;
                    }
                    else if (fieldType == typeof(short))
                    {
                        fieldValue = BitConverter.ToInt16(decodedData, offset);
                        offset += 2;
                    }
                    else if (fieldType == typeof(int))
                    {
                        fieldValue = BitConverter.ToInt32(decodedData, offset);
                        offset += 4;
                    }
                    else if (fieldType == typeof(long))
                    {
                        fieldValue = BitConverter.ToInt64(decodedData, offset);
                        offset += 8;
                    }
                    else if (fieldType == typeof(float))
                    {
                        fieldValue = BitConverter.ToSingle(decodedData, offset);
                        offset += 4;
                    }
                    else if (fieldType == typeof(ushort))
                    {
                        fieldValue = BitConverter.ToUInt16(decodedData, offset);
                        offset += 2;
                    }
                    else if (fieldType == typeof(uint))
                    {
                        fieldValue = BitConverter.ToUInt32(decodedData, offset);
                        offset += 4;
                    }
                    else if (fieldType == typeof(ulong))
                    {
                        fieldValue = BitConverter.ToUInt64(decodedData, offset);
                        offset += 8;
                    }
                    else
                    {
                        throw new NotSupportedException("Decoding of this type is not supported.");
                    }

                    // Values are set on the LicenseField objects created by
                    // DeserialiseLicenseFieldList, so the list returned is the one built above,
                    // now filled in.
                    field.Value = fieldValue;
                }
            
                result = fields;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Converts each char into its two BitConverter bytes in order, so the output is twice as
        /// long as the string; FromByteArray reverses it. A null or empty string yields an empty
        /// array instead of an exception.
        /// </summary>
        internal static byte[] ToByteArray(string s)
        {
            const string TRACE_ENTER_MSG = 
                "ToByteArray(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "s" };
            var argValues = new object[] { s };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            byte[] result;
            try
            {

                if (string.IsNullOrEmpty(s))
                {
                    result = new byte[0];
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }

                var chars = s.ToCharArray();
                var bytes = new byte[chars.Length * 2];

                for (int index = 0; index < chars.Length; index++)
                {
                    // GetBytes(char) returns 2 bytes, which are placed at index * 2 and index * 2
                    // + 1.
                    var charBytes = BitConverter.GetBytes(chars[index]);
                    for (int subIndex = 0; subIndex < charBytes.Length; subIndex++)
                    {
                        bytes[index * 2 + subIndex] = charBytes[subIndex];
                    }
                }

                result = bytes;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Rebuilds chars from consecutive byte pairs, the inverse of ToByteArray. A null array
        /// throws when its Length is read, and an empty one gives an empty string.
        /// </summary>
        internal static string FromByteArray(byte[] bValue)
        {
            const string TRACE_ENTER_MSG = 
                "FromByteArray(Byte[])";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "bValue" };
            var argValues = new object[] { bValue };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                if (bValue.Length == 0)
                {
                    result = string.Empty;
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }

                var builder = new StringBuilder();
                // Stepping by 2 reads one char per pair. An odd length makes the final ToChar call
                // throw, because only one byte is left.
                for (int index = 0; index < bValue.Length; index += 2)
                {
                    builder.Append(BitConverter.ToChar(bValue, index));
                }

                result = builder.ToString();
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Serialises a <see cref="LicenseFieldList" />.
        /// </summary>
        /// <param name="fields">
        /// The <see cref="LicenseFieldList" /> to serialise.
        /// </param>
        /// <returns>
        /// A serialised string representation of the specified <see cref="LicenseFieldList" />.
        /// </returns>
        internal static string SerialiseLicenseFieldList(LicenseFieldList fields)
        {
            // Writes one code:name entry per field, separated by commas. Codes 1 to 12 stand for
            // string, DateTime, bool, char, double, short, int, long, float, ushort, uint and
            // ulong, and DeserialiseLicenseFieldList maps the same codes back. An empty list gives
            // an empty string.
            const string TRACE_ENTER_MSG = 
                "SerialiseLicenseFieldList(LicenseFieldList)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "fields" };
            var argValues = new object[] { fields };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                var builder = new StringBuilder();
            
                for (int index = 0; index < fields.Count; index++)
                {
                    // Commas go only between entries, so a single field produces no comma at all.
                    if (index > 0)
                    {
                        builder.Append(",");
                    }
            
                    var field = fields[index];
            
                    if (field.Type == typeof(string))
                    {
                        builder.Append("1");
                    }
                    else if (field.Type == typeof(DateTime))
                    {
                        builder.Append("2");
                    }
                    else if (field.Type == typeof(bool))
                    {
                        builder.Append("3");
                    }
                    else if (field.Type == typeof(char))
                    {
                        builder.Append("4");
                    }
                    else if (field.Type == typeof(double))
                    {
                        builder.Append("5");
                    }
                    else if (field.Type == typeof(short))
                    {
                        builder.Append("6");
                    }
                    else if (field.Type == typeof(int))
                    {
                        builder.Append("7");
                    }
                    else if (field.Type == typeof(long))
                    {
                        builder.Append("8");
                    }
                    else if (field.Type == typeof(float))
                    {
                        builder.Append("9");
                    }
                    else if (field.Type == typeof(ushort))
                    {
                        builder.Append("10");
                    }
                    else if (field.Type == typeof(uint))
                    {
                        builder.Append("11");
                    }
                    else if (field.Type == typeof(ulong))
                    {
                        builder.Append("12");
                    }
                    else
                    {
                        throw new NotSupportedException("Serialisation of this type is not supported.");
                    }
            
                    builder.Append(":");
                    // Commas and colons inside a name are replaced by marker text, so that
                    // splitting on , and : during deserialisation sees only the separators. For
                    // example, the name a,b is written as a#_COMMA_#b.
                    builder.Append(field.Name.Replace(",", "#_COMMA_#").Replace(":", "#_COLON_#"));
                }

                result = builder.ToString();
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Deserialises a string to a <see cref="LicenseFieldList" />.
        /// </summary>
        /// <param name="licenseFieldListFormat">
        /// The string to deserialise.
        /// </param>
        /// <returns>
        /// The <see cref="LicenseFieldList" /> instance deserialised from the specified string.
        /// </returns>
        internal static LicenseFieldList DeserialiseLicenseFieldList(string licenseFieldListFormat)
        {
            // Splits the text on commas into entries, and each entry on colons into a type code
            // and a name. It unescapes the name and creates a LicenseField with no value yet;
            // DecodeLicense fills in the values afterwards.
            const string TRACE_ENTER_MSG = 
                "DeserialiseLicenseFieldList(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "licenseFieldListFormat" };
            var argValues = new object[] { licenseFieldListFormat };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            LicenseFieldList result;
            try
            {

                var licenseFieldList = new LicenseFieldList();
                // With StringSplitOptions.None, empty entries are kept, so an empty string gives
                // one empty entry, which the colon check below rejects.
                var subLicenses = licenseFieldListFormat.Split(new[] { ","}, StringSplitOptions.None);

                if (subLicenses.Length == 0)
                {
                    result = licenseFieldList;
            
                    {
                        var xhtNames = new string[] { null };
                        var xhtValues = new object[] { result };
                        ht = new[] { Tuple.Create("traceLevel", "4") };
                        if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                        {
                            TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                                System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                        }
                        return result;
                    }
                }

                foreach (var subLicense in subLicenses)
                {
                    var fieldParts = subLicense.Split(new[] { ":" }, StringSplitOptions.None);

                    // An entry without a colon, such as an empty one, throws FormatException. Any
                    // parts after a second colon are not read.
                    if (fieldParts.Length < 2)
                    {
                        throw new FormatException();
                    }

                    var fieldName = fieldParts[1];

                    // Reverse the field name escaping for any comma or colon separators.
                    if (fieldName.Contains("#_COMMA_#") || fieldName.Contains("#_COLON_#"))
                    {
                        // Restores the characters escaped by SerialiseLicenseFieldList, turning
                        // a#_COMMA_#b back into a,b.
                        fieldName = fieldName.Replace("#_COMMA_#", ",").Replace("#_COLON_#", ":");
                    }

                    Type fieldType;

                    // These codes must match SerialiseLicenseFieldList one for one. Any other
                    // text, including a code with surrounding spaces, throws
                    // NotSupportedException.
                    switch (fieldParts[0])
                    {
                        case "1":
                            fieldType = typeof(String);
                            break;
                        case "2":
                            fieldType = typeof(DateTime);
                            break;
                        case "3":
                            fieldType = typeof(bool);
                            break;
                        case "4":
                            fieldType = typeof(char);
                            break;
                        case "5":
                            fieldType = typeof(double);
                            break;
                        case "6":
                            fieldType = typeof(short);
                            break;
                        case "7":
                            fieldType = typeof(int);
                            break;
                        case "8":
                            fieldType = typeof(long);
                            break;
                        case "9":
                            fieldType = typeof(float);
                            break;
                        case "10":
                            fieldType = typeof(ushort);
                            break;
                        case "11":
                            fieldType = typeof(uint);
                            break;
                        case "12":
                            fieldType = typeof(ulong);
                            break;
                        default:
                            throw new NotSupportedException("Deserialisation of this type is not supported.");
                    }

                    // Fields are added in the order of their entries, which is also the order in
                    // which their values were encoded.
                    var field = new LicenseField(fieldType, fieldName);
                    licenseFieldList.Add(field);
                }

                result = licenseFieldList;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Shuffles a string by reading odd numbered characters forwards and even numbered
        /// characters backwards.
        /// </summary>
        /// <param name="value">
        /// The value to shuffle.
        /// </param>
        /// <returns>
        /// The shuffled value.
        /// </returns>
        public static string ShuffleString(string value)
        {
            // Builds the result from the odd-index chars in order, followed by the even-index
            // chars in reverse. For abcde, the odd chars give bd, and the even chars a, c and e
            // are prepended one by one to give eca, so the result is bdeca with the length
            // unchanged.
            const string TRACE_ENTER_MSG = 
                "ShuffleString(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "value" };
            var argValues = new object[] { value };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                var forwardValue = "";
                var backwardValue = "";

                for (var index = 0; index < value.Length; index++)
                {
                    if (index % 2 == 0)
                    {
                        var charValue = value[index];
                        // Prepending each even-index char reverses their order as the loop
                        // advances.
                        backwardValue = charValue.ToString() + backwardValue;
                    }
                    else
                    {
                        forwardValue = forwardValue + value[index];
                    }
                }

                // Odd-index chars come first; UnShuffleString relies on this layout.
                result = forwardValue + backwardValue;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Unshuffles a string shuffled by <see cref="ShuffleString" /> by alternately reading
        /// characters from the end and from the start.
        /// </summary>
        /// <param name="value">
        /// The value to unshuffle.
        /// </param>
        /// <returns>
        /// The unshuffled value.
        /// </returns>
        internal static string UnShuffleString(string value)
        {
            // Walks inward from both ends, taking the char at the back and then the char at the
            // front, which restores the order ShuffleString broke up. For bdeca it appends a then
            // b, then c then d, and finally the middle e, giving abcde. For the even-length bdca
            // it gives abcd.
            const string TRACE_ENTER_MSG = 
                "UnShuffleString(String)";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "value" };
            var argValues = new object[] { value };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            string result;
            try
            {

                var originalValue = "";

                for (var index = 0; index < value.Length; index++)
                {
                    // This is the mirror position of index; the loop stops once the two positions
                    // meet or cross.
                    var backwardCharNumber = value.Length - index - 1;
                    if (backwardCharNumber > index)
                    {
                        originalValue = originalValue + value[backwardCharNumber].ToString()
                                        + value[index];
                    }
                    else if (backwardCharNumber == index)
                    {
                        // An odd length leaves a single middle char, which was the last even-index
                        // char of the unshuffled string.
                        originalValue = originalValue + value[index];
                        break;
                    }
                    else
                    {
                        // An even length ends here once every pair has been taken, for example at
                        // index 2 for a 4-char string.
                        break;
                    }
                }
            
                result = originalValue;
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Compresses the specified byte array into a single-entry Zip archive.
        /// </summary>
        /// <param name="data">
        /// The data to Zip.
        /// </param>
        /// <returns>
        /// A byte array containing the zipped data.
        /// </returns>
        internal static byte[] Zip(byte[] data)
        {
            // Writes the data as one entry with an empty name at compression level 9, the highest
            // level, and returns the bytes of the whole archive; Unzip reads that entry back.
            const string TRACE_ENTER_MSG = 
                "Zip(Byte[])";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "data" };
            var argValues = new object[] { data };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            byte[] result;
            try
            {

                var compressedStream = new MemoryStream();
                var outStream = new ZipOutputStream(compressedStream);
                outStream.SetLevel(9);
            
                // The entry size is set before PutNextEntry, so it is recorded with the entry;
                // Unzip sizes its buffer from it.
                var entry = new ZipEntry(string.Empty);
                entry.Size = data.Length;
            
                outStream.PutNextEntry(entry);
                outStream.Write(data, 0, data.Length);
                // Finish completes the archive, and Close also closes compressedStream, whose
                // ToArray still returns its contents.
                outStream.Finish();
                outStream.Close();
            
                result = compressedStream.ToArray();
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }

        /// <summary>
        /// Unzips the first entry of zipped data.
        /// </summary>
        /// <param name="compressedData">
        /// Compressed zipped data.
        /// </param>
        /// <returns>
        /// An uncompressed byte array.
        /// </returns>
        public static byte[] Unzip(byte[] compressedData)
        {
            // Reads the first entry of an archive into a buffer sized from that entry's Size. An
            // archive made by Zip holds exactly one entry.
            const string TRACE_ENTER_MSG = 
                "Unzip(Byte[])";            
            const string TRACE_EXIT_MSG = 
                TRACE_ENTER_MSG;            
            var argNames = new[] { "compressedData" };
            var argValues = new object[] { compressedData };
            var ht = new[] { Tuple.Create("traceLevel", "4") };
            long startTimestamp = 0;
            if (TraceAdapter.ShouldTrace(TRACE_ENTER_MSG, ht, argNames, argValues))
            {
                TraceAdapter.TraceEnter(TRACE_ENTER_MSG, ht, argNames, argValues);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
            byte[] result;
            try
            {

                using (var inStream = new MemoryStream(compressedData)) 
                using (var zipInStream = new ZipInputStream(inStream))
                {
                    // The buffer length comes from the entry's recorded Size, the value Zip set
                    // before writing the data.
                    var data = new byte[zipInStream.GetNextEntry().Size];
                    zipInStream.Read(data, 0, data.Length);

                    zipInStream.Flush();
                    zipInStream.Close();

                    result = data;
                }
            }
            catch (Exception ex)
            {
                var xhtNames = new[] { "$exception" };
                var xhtValues = new object[] { ex };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                throw;
            }
            {
                var xhtNames = new string[] { null };
                var xhtValues = new object[] { result };
                ht = new[] { Tuple.Create("traceLevel", "4") };
                if (TraceAdapter.ShouldTrace(TRACE_EXIT_MSG, ht, xhtNames, xhtValues))
                {
                    TraceAdapter.TraceLeave(TRACE_EXIT_MSG, ht, startTimestamp,
                        System.Diagnostics.Stopwatch.GetTimestamp(), xhtNames, xhtValues);
                }
                return result;
            }
        }
    }
}
