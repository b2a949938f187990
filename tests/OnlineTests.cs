/*
 * Tests online registration against the stub server, which records a booking but never issues a
 * registration code. The tests cover saving and reloading a booking, refusing bad fields, and
 * refusing activation without a key.
 */
using System.IO;
using System.Windows.Forms;
using CalmeVik.GBMMS.Common;
using Xunit;

namespace CalmeVik.GBMMS.Register.Tests
{
    public class OnlineTests : DialogDriver
    {
        [Fact]
        public void RegisterSavesBookingAndReopenShowsIt()
        {
            Dialog.Show();
            // A valid 18-digit ID and 6-digit postal code, so every field check passes.
            Fill("张三", "110101199001011234", "100000");
            // Both data files are written by this one click.
            Assert.Equal(new[] { "提示", "提示" }, Click("btnRegister"));
            Assert.True(File.Exists(RegisterFile));
            Assert.True(File.Exists(ValidFile));

            // A second dialog built after the save must show the stored booking, so it reads both
            // files back.
            using (RegisterCodeFrm reopened = new RegisterCodeFrm())
            {
                reopened.Show();
                Assert.Equal("张三", ((TextBox)reopened.Controls.Find("txtRegisterUser", true)[0]).Text);
                // The stub uses the client ID as the archive ID, which the test expects to be the
                // machine code.
                Assert.Equal(KeyCode.GetCodes(90909), reopened.Controls.Find("txtArchivesID", true)[0].Text);
                // "预订" is what the dialog shows for the Book state returned by the stub.
                Assert.Equal("预订", reopened.Controls.Find("txtState", true)[0].Text);
                Assert.False(reopened.Controls.Find("btnRegister", true)[0].Visible);
                Assert.True(reopened.Controls.Find("btnActivation", true)[0].Enabled);
            }
            // The stub returns an empty KeyCode, so the product stays unregistered.
            Assert.False(DataBaseInfo.IsRegister);
        }

        /// <summary>
        /// Each row breaks one field and names the control expected to carry the error: empty user,
        /// 10-digit ID, 5-digit postal code.
        /// </summary>
        [Theory]
        [InlineData("", "110101199001011234", "100000", "txtRegisterUser")]
        [InlineData("张三", "1101011990", "100000", "txtIdentityNo")]
        [InlineData("张三", "110101900101123", "10000", "txtRegisterMailCode")]
        public void FieldCheckMarksFieldAndSendsNothing(string user, string identityNo, string mailCode, string field)
        {
            Dialog.Show();
            Fill(user, identityNo, mailCode);
            // A failed check must neither show a popup nor send or save anything.
            Assert.Empty(Click("btnRegister"));
            // errMsg is private, so it is read through reflection.
            ErrorProvider errMsg = (ErrorProvider)typeof(RegisterCodeFrm).GetField("errMsg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Dialog);
            Assert.NotEqual("", errMsg.GetError(Find<TextBox>(field)));
            Assert.False(File.Exists(RegisterFile));
            Assert.False(File.Exists(ValidFile));
        }

        [Fact]
        public void ActivationWithoutKeyIsRefusedAndKeepsArchive()
        {
            // A validation file for this machine in Book state is written first, with the key
            // derived from an empty key string.
            MakeFile.ArchivesID = KeyCode.GetCodes(90909);
            MakeFile.State = "Book";
            MakeFile.ValidDate = "2030-01-01";
            MakeFile.Write(ValidFile, SecurityDES.GetYearBytes(""));
            Dialog.Show();
            Fill("张三", "110101199001011234", "100000");
            // One message and no registration, because the stub gives no key.
            Assert.Equal(new[] { "提示" }, Click("btnActivation"));
            Assert.False(DataBaseInfo.IsRegister);
            Assert.Equal(KeyCode.GetCodes(90909), Find<Label>("txtArchivesID").Text);
        }
    }
}
