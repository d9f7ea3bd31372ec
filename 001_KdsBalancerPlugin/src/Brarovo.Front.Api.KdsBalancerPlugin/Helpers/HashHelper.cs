/*
 * Computes the MD5 digest of a string's UTF-8 bytes and returns it as uppercase hexadecimal text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Helpers
{
    internal static class HashHelper
    {
        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // X2 writes each byte as two uppercase hex digits, for example 10 becomes
                    // "0A", so the 16-byte digest becomes a 32-character string.
                    sb.Append(hashBytes[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }
    }
}
