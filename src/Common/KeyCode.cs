/*
 * Derives the machine code and the expected registration code from MD5 hashes, and reads
 * DES-encrypted activation files. IsRegisterCode builds on GetCodes: it hashes the machine code
 * again, so a registration code is tied to the machine name. Both codes go through HashHex, which
 * keeps a fixed number of hash bytes as uppercase hex.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// 机器码、注册码与激活文件
    /// </summary>
    public class KeyCode
    {
        /// <summary>
        /// 机器序列号：12 位十六进制
        /// </summary>
        public static string GetCodes(int key)
        {
            // The key is appended as decimal text to the machine name before hashing, and 6 bytes
            // give 12 hex characters.
            return HashHex(Encoding.UTF8.GetBytes(Environment.MachineName + key), 6);
        }

        /// <summary>
        /// 读取激活文件：DES 解密后反序列化
        /// </summary>
        public static object ConvertFile(string fileName, byte[] key, byte[] iv)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(key, iv), CryptoStreamMode.Read))
            {
                // Whatever object graph the decrypted stream holds is returned, and the caller
                // must cast it; a wrong key, IV or corrupt file makes decryption or
                // deserialization throw to the caller.
                return new BinaryFormatter().Deserialize(cs);
            }
        }

        /// <summary>
        /// 是否本机的注册码（XXXX-XXXX-XXXX-XXXX）
        /// </summary>
        public bool IsRegisterCode(string code)
        {
            // Null or empty input is refused before any hashing.
            if (string.IsNullOrEmpty(code))
                return false;
            // 8 bytes give 16 hex characters, which the next line splits into four groups of four.
            string hex = HashHex(Encoding.UTF8.GetBytes(GetCodes(90909)), 8);
            // The comparison is exact and case-sensitive, so lowercase hex or other separators
            // fail.
            return code == string.Format("{0}-{1}-{2}-{3}", hex.Substring(0, 4), hex.Substring(4, 4), hex.Substring(8, 4), hex.Substring(12, 4));
        }

        //MD5 的前 count 个字节，大写十六进制
        private static string HashHex(byte[] data, int count)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter.ToString gives pairs joined by dashes, such as "AB-CD", so removing
                // the dashes leaves 2 × count characters.
                return BitConverter.ToString(md5.ComputeHash(data), 0, count).Replace("-", "");
            }
        }
    }
}
