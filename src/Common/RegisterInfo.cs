/*
 * Keeps the registrant's details in static fields and saves them to or loads them from a plain
 * UTF-8 text file, one field per line in a fixed order.
 */
using System.IO;
using System.Text;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// 注册信息
    /// </summary>
    public class RegisterInfo
    {
        public static string User = "";
        public static string Drugstore = "";
        public static string Address = "";
        public static string MailCode = "";
        public static string Phone = "";
        public static string IdentityNo = "";
        public static string Code = "";

        public static void Write(string file)
        {
            // The seven-line order here is the format, and Read assigns the lines by position in
            // this same order.
            File.WriteAllLines(file, new string[] { User, Drugstore, Address, MailCode, Phone, IdentityNo, Code }, Encoding.UTF8);
        }

        public static void Read(string file)
        {
            string[] lines = File.ReadAllLines(file, Encoding.UTF8);
            // A file with fewer than seven lines throws IndexOutOfRangeException, and any extra
            // lines are ignored.
            User = lines[0];
            Drugstore = lines[1];
            Address = lines[2];
            MailCode = lines[3];
            Phone = lines[4];
            IdentityNo = lines[5];
            Code = lines[6];
        }
    }
}
