/*
 * Stores and loads three validation strings (archive ID, state, valid date) in shared static
 * fields, as DES-encrypted UTF-8 text one value per line. Write saves the current fields; Read
 * overwrites all three from the file, so the same key must be used both ways.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// 验证文件：档案号、状态、有效期，DES 加密
    /// </summary>
    public class MakeFile
    {
        /// <summary>
        /// These fields are static, so every caller shares one copy and Read replaces them for
        /// everyone.
        /// </summary>
        public static string ArchivesID = "";
        public static string State = "";
        public static string ValidDate = "";

        public static void Write(string file, byte[] key)
        {
            // The same 8-byte key serves as both DES key and IV. Disposing the writer chain
            // flushes and closes the CryptoStream, which writes the final padded block.
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (FileStream fs = new FileStream(file, FileMode.Create))
            using (CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(key, key), CryptoStreamMode.Write))
            using (StreamWriter sw = new StreamWriter(cs, Encoding.UTF8))
            {
                // The line order is the file format, and Read expects exactly this order.
                sw.WriteLine(ArchivesID);
                sw.WriteLine(State);
                sw.WriteLine(ValidDate);
            }
        }

        public static void Read(string file, byte[] key)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            using (CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(key, key), CryptoStreamMode.Read))
            using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
            {
                // ReadLine gives null for any line missing from the file, so a short file leaves
                // the later fields null.
                ArchivesID = sr.ReadLine();
                State = sr.ReadLine();
                ValidDate = sr.ReadLine();
            }
        }
    }
}
