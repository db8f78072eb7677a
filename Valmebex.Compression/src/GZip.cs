using Valmebex.Diagnostics.Tracing;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Valmebex.Compression
{
    /// <summary>
    /// This class contains utility methods to use the GZip compression algorithms.
    /// </summary>
    public class GZip
    {
        /// <summary>
        /// Compress uncompressed string, trace lengths before and after.
        /// </summary>
        public static string CompressCount(string uncompressed)
        {
            string compressed = null;
            long start = 0;
            long end = 0;
            try
            {
                compressed = Compress(uncompressed);
                // Lengths are taken after compressing. With null input, Compress returns an empty
                // string and uncompressed.Length then throws; the trace records it and the empty
                // string is still returned.
                start = uncompressed.Length;
                end = compressed.Length;
                
                Tm.TraceInformation(Tm.TraceFm, "Compressed. Start: {0}, End: {1}", start, end);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return compressed;
        }

        /// <summary>
        /// Compress uncompressed string.
        /// </summary>
        public static string Compress(string uncompressed)
        {
            // Returns null only when an exception was caught. Null or empty input gives an empty
            // string.
            string compressed = null;
            try
            {
                if (String.IsNullOrEmpty(uncompressed))
                {
                    compressed = String.Empty;
                }
                else
                {
                    // UTF-16 little-endian, two bytes per char, so "abc" becomes 6 bytes.
                    // DeCompress must decode with the same encoding.
                    byte[] uncompressedBuffer = Encoding.Unicode.GetBytes(uncompressed);
                    byte[] compressedBuffer = Compress(uncompressedBuffer);
                    // Base64 turns every 3 bytes into 4 chars, so 30 compressed bytes become 40
                    // chars.
                    compressed = Convert.ToBase64String(compressedBuffer);
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return compressed;
        }

        /// <summary>
        /// Decompress compressed string, trace lengths before and after.
        /// </summary>
        public static string DeCompressCount(string compressed)
        {
            string uncompressed = null;
            long start = 0;
            long end = 0;
            try
            {
                // Lengths are taken after decompressing. If DeCompress returned null,
                // uncompressed.Length throws and only the trace records it.
                uncompressed = DeCompress(compressed);
                start = compressed.Length;
                end = uncompressed.Length;

                Tm.TraceInformation(Tm.TraceFm, "DeCompressed. Start: {0}, End: {1}", start, end);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return uncompressed;
        }

        /// <summary>
        /// Decompress compressed string.
        /// </summary>
        public static string DeCompress(string compressed)
        {
            string uncompressed = null;
            try
            {
                if (String.IsNullOrEmpty(compressed))
                {
                    uncompressed = String.Empty;
                }
                else
                {
                    // Input that is not valid base64 throws FormatException here, and the method
                    // then returns null.
                    byte[] compressedBuffer = Convert.FromBase64String(compressed);
                    byte[] uncompressedBuffer = Decompress(compressedBuffer);
                    uncompressed = Encoding.Unicode.GetString(uncompressedBuffer);
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            return uncompressed;
        }


        /// <summary>
        /// Compress buffer using gzip compression algorithm.
        /// <param name="uncompressedBuffer">buffer to be compressed.</param>
        /// <returns>buffer compressed.</returns>
        /// </summary>
        public static byte[] Compress(byte[] uncompressedBuffer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Passing true leaves ms open after gs is disposed. Disposing gs is what writes
                // the final block and gzip footer, so the bytes must be read after this block
                // ends, not inside it.
                using (GZipStream gs = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    gs.Write(uncompressedBuffer, 0, uncompressedBuffer.Length);
                }
                // Read only after gs is disposed, so the buffer holds a complete gzip stream that
                // Decompress can read.
                byte[] buffer = ms.ToArray();
                return buffer;
            }
        }

        /// <summary>
        /// Decompress compressed buffer using gzip compression algorithm.
        /// <param name="compressedBuffer">compressed buffer.</param>
        /// <returns>buffer decompressed.</returns>
        /// </summary>
        public static byte[] Decompress(byte[] compressedBuffer)
        {
            // Not in its own using block; disposing gs also disposes ms, because leaveOpen
            // defaults to false.
            MemoryStream ms = new MemoryStream(compressedBuffer);
            using (GZipStream gs = new GZipStream(ms, CompressionMode.Decompress))
            {
                byte[] buffer = ReadAllBytes(gs);
                return buffer;
            }
        }

        /// <summary>
        /// Returns the contents of a stream as a byte array.
        /// </summary>
        /// <param name="stream">a stream.</param>
        /// <returns>byte array.</returns>
        static byte[] ReadAllBytes(Stream stream)
        {
            byte[] buffer = new byte[4096];

            using (MemoryStream ms = new MemoryStream())
            {
                int count = 0;
                do
                {
                    // Read may return fewer bytes than asked before the end. Only 0 marks the end,
                    // so the loop must not stop on a short read.
                    count = stream.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                    {
                        ms.Write(buffer, 0, count);
                    }
                } while (count > 0);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Compress and copy an uncompressed source file to a compressed file
        /// using the <a href="System.IO.Compression.html#T:System.IO.Compression.GZipStream">GZip</a>
        /// class.
        /// </summary>
        /// <param name="srcFilename">
        /// Uncompressed source file.
        /// </param>
        /// <param name="dstFilename">
        /// Compressed destintion file.
        /// </param>
        public static Boolean CompressAndCopyFile(String srcFilename, String dstFilename)
        {
            Boolean exceptionThrown = false;
            Boolean fileCompressed = false;
            // attempt to compress source directly
            try
            {
                // Any exception leads to the retry from a copy, not only a lock. The first trace
                // entry is written before the retry is tried.
                fileCompressed = CompressFile(srcFilename, dstFilename);
            }
            catch (Exception exception)
            {
                exceptionThrown = true;
                Tm.TraceInformation(Tm.TraceFm,
                    "Error: File {0} could not copy compressed file. Reason: {1}\n", srcFilename, exception.Message);
                Tm.TraceException(Tm.TraceFm, exception);
            }
            // if source file is locked, copy source file to another file,
            // then attempt to compress file copy
            if (exceptionThrown)
            {
                Boolean overwrite = true;
                // The GUID is appended straight onto the full name, with no separator, so the copy
                // sits in the same folder under a name that is unique per call.
                String lockedFilename = srcFilename + Guid.NewGuid();
                try
                {
                    File.Copy(srcFilename, lockedFilename, overwrite);
                    fileCompressed = CompressFile(lockedFilename, dstFilename);
                }
                catch (Exception exception)
                {
                    Tm.TraceInformation(Tm.TraceFm,
                        "Error: File {0} could not copy locked compressed file. Reason: {1}\n", lockedFilename, exception.Message);
                    Tm.TraceException(Tm.TraceFm, exception);
                }
                finally
                {
                    // delete file copy
                    try
                    {
                        // Runs in finally, so the temporary copy is removed whether or not the
                        // second compression succeeded. A failed delete is only traced.
                        if (File.Exists(lockedFilename))
                            File.Delete(lockedFilename);
                    }
                    catch (Exception exception)
                    {
                        Tm.TraceInformation(Tm.TraceFm,
                            "Error: File {0} could not be deleted. Reason: {1}\n", lockedFilename, exception.Message);
                        Tm.TraceException(Tm.TraceFm, exception);
                    }
                }
            }
            return fileCompressed;
        }

        /// <summary>
        /// Copy the contents of the named file to the end of a compressed file
        /// using the <a href="System.IO.Compression.html#T:System.IO.Compression.GZipStream">GZip</a>
        /// class.
        /// </summary>
        /// <param name="srcFilename">
        /// The uncompressed source filename.
        /// </param>
        /// <param name="dstFilename">
        /// The destination filename.
        /// </param>
        /// <returns>
        /// Returns a value indicating success.
        /// </returns>
        static Boolean CompressFile(String srcFilename, String dstFilename)
        {
            Boolean fileCompressed = false;
            // This constructor asks for read access and lets others only read, so it
            // fails on a file another process has open for writing. CompressAndCopyFile then
            // retries from a copy.
            using (FileStream srcFile = new FileStream(srcFilename, FileMode.Open, FileAccess.Read))
            using (FileStream dstFile = new FileStream(dstFilename, FileMode.Create))
            {
                // Passing true keeps dstFile open after the gzip stream is disposed, so its length
                // can still be read for the trace below.
                using (GZipStream gzDstFile = new GZipStream(dstFile, CompressionMode.Compress, true))
                {
                    int length;
                    byte[] buffer = new byte[4096];
                    while (true)
                    {
                        length = srcFile.Read(buffer, 0, 4096);
                        if (length <= 0)
                        {
                            // Success is set only once the source has been read to its end. An
                            // exception propagates to the caller instead of returning false.
                            fileCompressed = true;
                            break;
                        }
                        gzDstFile.Write(buffer, 0, length);
                    }
                }
                // This runs after the gzip stream is disposed, so dstFile.Length includes the
                // flushed final block and footer.
                Tm.TraceInformation(Tm.TraceFm,
                    "compressed {0} - {1} bytes => {2} - {3} bytes",
                    srcFilename, srcFile.Length, dstFilename, dstFile.Length);
            }
            return fileCompressed;
        }

        /// <summary>
        /// Unpack the contents of a compressed file and
        /// append to an uncompressed file
        /// using the <a href="System.IO.Compression.html#T:System.IO.Compression.GZipStream">GZip</a>
        /// class.
        /// </summary>
        /// <param name="cmpFilename">
        /// The compressed source filename.
        /// </param>
        /// <param name="ucmpFilename">
        /// The uncompressed destination filename.
        /// </param>
        /// <returns>
        /// Returns a value indicating success.
        /// </returns>
        public static Boolean UnCompressFile(String cmpFilename, String ucmpFilename)
        {
            Boolean fileDecompressed = false;
            // The destination is created or truncated, so any earlier contents are replaced.
            // Failures throw rather than return false.
            using (FileStream cmpFile = new FileStream(cmpFilename, FileMode.Open, FileAccess.Read))
            using (FileStream ucmpFile = new FileStream(ucmpFilename, FileMode.Create))
            using (GZipStream gzCmpFile = new GZipStream(cmpFile, CompressionMode.Decompress, false))
            {
                // Reads the gzip data to its end. Data that is not valid gzip throws
                // InvalidDataException to the caller.
                gzCmpFile.CopyTo(ucmpFile);
                fileDecompressed = true;
            }
            return fileDecompressed;
        }
    }
}
