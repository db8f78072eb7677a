/*
 * Computes a hash of a file's whole contents when constructed and keeps it as text in Hash, which
 * stays empty if the file cannot be opened or read.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
    public class FileHash
    {
        public string Hash { get; set; }

        public FileHash(string filename)
        {
            Hash = string.Empty;

            try
            {
                // Create() with no name returns the framework's default hash algorithm.
                using(HashAlgorithm hashAlg = HashAlgorithm.Create())
                using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] hashVal = hashAlg.ComputeHash(stream);

                    // Gives uppercase hex pairs joined by hyphens; bytes 0x0A and 0xFF become
                    // "0A-FF".
                    Hash = BitConverter.ToString(hashVal);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
        }
    }
}
