/*
 * Returns the MD5 of a string's default-code-page bytes as 32 uppercase hex digits, with
 * BitConverter's dashes removed.
 */
using System.Security.Cryptography;
using System.Text;

namespace MCHash
{
    class HashMD5
    {
        public static string GetMD5Str(string sInputString)
        {
            byte[] buffer = Encoding.Default.GetBytes(sInputString);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            return System.BitConverter.ToString(md5.ComputeHash(buffer)).Replace("-", "");
        }
    }
}
