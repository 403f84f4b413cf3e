/*
 * Produces MD5 digests as 32 lowercase hex characters, from a file's bytes streamed off disk or
 * from a string's UTF-8 bytes; both paths go through ToHex.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyvaZa.util
{
    public static class FileUtil
    {
        public static string CalculateMD5(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder();
            foreach (var b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
