/*
 * Encrypts and decrypts strings with Windows DPAPI bound to the current user. Text becomes UTF-16
 * bytes, is protected, then Base64-encoded, and Unprotect reverses those steps. The public string
 * methods wrap private byte-array helpers that trace a CryptographicException and return null.
 * Null or empty input yields an empty string while any failure yields null, so callers can tell
 * the two apart.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Valmebex.Diagnostics.Tracing;

namespace Valmebex.Security
{
    public class DataProtection
    {
        public string Protect(string data)
        {
            string protectedData = null;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    protectedData = string.Empty;
                }
                else
                {
                    byte[] temp = Encoding.Unicode.GetBytes(data);
                    // If this returns null, Convert.ToBase64String throws ArgumentNullException,
                    // which the catch below turns into a null result.
                    byte[] encryptedData = Protect(temp);
                    protectedData = Convert.ToBase64String(encryptedData);
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return protectedData;
        }

        private byte[] Protect(byte[] data)
        {
            byte[] encryptedData = null;
            try
            {
                // No extra entropy is passed, so any process running as the same Windows user can
                // decrypt the output.
                encryptedData = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return encryptedData;
        }

        public string Unprotect(string data)
        {
            string unprotectedData=null;
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    unprotectedData = string.Empty;
                }
                else
                {
                    // Input that is not valid Base64 throws FormatException here, and the method
                    // then returns null.
                    byte[] temp = Convert.FromBase64String(data);
                    byte[] decryptedData = Unprotect(temp);
                    if (decryptedData != null)
                    {
                        unprotectedData = Encoding.Unicode.GetString(decryptedData);
                    }
                }
            }
            catch (Exception e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return unprotectedData;
        }

        private byte[] Unprotect(byte[] data)
        {
            byte[] decryptedData = null;
            try
            {
                // Data protected under a different user account fails here and comes back as null.
                decryptedData = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException e)
            {
                Tm.TraceException(Tm.TraceFm, e);
            }
            return decryptedData;
        }
    }
}
