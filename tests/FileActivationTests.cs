/*
 * Tests activation from a file. The tests write an activation file into the current directory,
 * open it through the file dialog, and check the result message, the flag and the validation file.
 * A direct test of IsRegisterCode is included.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using CalmeVik.GBMMS.Common;
using Xunit;

namespace CalmeVik.GBMMS.Register.Tests
{
    public class FileActivationTests : DialogDriver
    {
        /// <summary>
        /// Created in the current directory, which OpenCurrentFolder makes the file dialog browse.
        /// </summary>
        const string KeyFile = "CalmeVikCodeKey.RCK";

        [Fact]
        public void ForeignRegisterCodeIsRefused()
        {
            UserPK user = new UserPK();
            user.Code = "0000-0000-0000-0000";
            user.ArchivesID = "Z00000000001";
            user.ValidDate = "2030-01-01";
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (FileStream fs = new FileStream(KeyFile, FileMode.Create))
            using (CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(SecurityDES.GetHourBytes(""), SecurityDES.GetMiniteBytes("")), CryptoStreamMode.Write))
            {
                // The object is written through DES the same way ConvertFile reads it: Hour key,
                // Minite IV, both from an empty key string.
                new BinaryFormatter().Serialize(cs, user);
            }
            Dialog.Show();
            // The first title is the file dialog's and the second the result message.
            Assert.Equal(new[] { "激活文件", "失败" }, Click("btnFileActive"));
            Assert.False(DataBaseInfo.IsRegister);
            Assert.False(File.Exists(ValidFile));
        }

        [Fact]
        public void DamagedFileShowsError()
        {
            // Plain text is not a valid DES stream, so reading it fails and a different message is
            // expected.
            File.WriteAllText(KeyFile, "damaged");
            Dialog.Show();
            Assert.Equal(new[] { "激活文件", "异常" }, Click("btnFileActive"));
            Assert.False(DataBaseInfo.IsRegister);
        }

        [Fact]
        public void RegisterCodeCheckRefusesOthers()
        {
            KeyCode register = new KeyCode();
            Assert.False(register.IsRegisterCode(null));
            Assert.False(register.IsRegisterCode(""));
            Assert.False(register.IsRegisterCode("0000-0000-0000-0000"));
        }
    }
}
