/*
 * Derives 8-byte DES keys by hashing a fixed word joined to the caller's key, so one key string
 * yields three unrelated byte arrays through the Year, Hour and Minite methods.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// DES 密钥
    /// </summary>
    public class SecurityDES
    {
        public static byte[] GetYearBytes(string key)
        {
            return GetKeyBytes("Year", key);
        }

        public static byte[] GetHourBytes(string key)
        {
            return GetKeyBytes("Hour", key);
        }

        public static byte[] GetMiniteBytes(string key)
        {
            return GetKeyBytes("Minite", key);
        }

        //MD5 的前 8 个字节
        private static byte[] GetKeyBytes(string word, string key)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = new byte[8];
                // MD5 gives 16 bytes, and only the first 8 are kept because DES needs an 8-byte
                // key. For example, GetHourBytes("x") hashes the UTF-8 text "Hourx".
                Array.Copy(md5.ComputeHash(Encoding.UTF8.GetBytes(word + key)), bytes, 8);
                return bytes;
            }
        }
    }
}
