/*
 * Computes SHA-1 as 40 lowercase hex digits, either over a file's bytes or over a byte array.
 */
using System;
using System.Security.Cryptography;

namespace MCHash
{
    class MCHashSHA1
    {

        public static String HashSHA1File(String _file)
        {
            // A missing file yields an empty string rather than an exception.
            if (System.IO.File.Exists(_file))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(_file))
                {
                    SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
                    // Hashes the underlying stream directly, so the reader's text decoding plays
                    // no part.
                    String hash_str = BitConverter.ToString(sha.ComputeHash(reader.BaseStream));
                    reader.Close();
                    return hash_str.ToLower().Replace("-", "");
                }
            }
            return "";
        }

        public static String HashSHA1(Byte[] _data)
        {
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            return BitConverter.ToString(sha.ComputeHash(_data)).ToLower().Replace("-", "");
        }
    }
}
