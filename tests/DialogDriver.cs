/*
 * Base class for dialog tests. The constructor deletes both data files and resets the shared
 * static fields, so each test starts unregistered with a new dialog. Click presses a button while
 * a timer answers every popup with its accept button and records popup titles. Test
 * parallelization is disabled because the tests share these static fields and files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CalmeVik.GBMMS.Common;
using CalmeVik.GBMMS.Register;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalmeVik.GBMMS.Register.Tests
{
    /// <summary>
    /// 像用户一样操作对话框：点击按钮，按确定回答弹出的窗体
    /// </summary>
    public abstract class DialogDriver : IDisposable
    {
        protected readonly RegisterCodeFrm Dialog;
        /// <summary>
        /// Both paths point into the program directory returned by GetSysPath, which ends with a
        /// separator.
        /// </summary>
        protected readonly string RegisterFile = DataBaseInfo.GetSysPath() + "DiskDrive.dll";
        protected readonly string ValidFile = DataBaseInfo.GetSysPath() + "WinActive.dll";

        protected DialogDriver()
        {
            // File.Delete does not throw when the file is absent, so a clean start needs no
            // existence check.
            File.Delete(RegisterFile);
            File.Delete(ValidFile);
            // Static fields outlive each test instance in the same process, so they are reset
            // here.
            RegisterInfo.User = RegisterInfo.Drugstore = RegisterInfo.Address = RegisterInfo.MailCode = "";
            RegisterInfo.Phone = RegisterInfo.IdentityNo = RegisterInfo.Code = "";
            MakeFile.ArchivesID = MakeFile.State = MakeFile.ValidDate = "";
            DataBaseInfo.IsRegister = false;
            Dialog = new RegisterCodeFrm();
        }

        protected T Find<T>(string name) where T : Control
        {
            // The search covers all nested controls and takes the first match; an unknown name
            // throws IndexOutOfRangeException.
            return (T)Dialog.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Drugstore and address are fixed; only the three fields under test vary.
        /// </summary>
        protected void Fill(string user, string identityNo, string mailCode)
        {
            Find<TextBox>("txtRegisterUser").Text = user;
            Find<TextBox>("txtRegisterDrugstore").Text = "仁和药店";
            Find<TextBox>("txtRegisterAddress").Text = "长江路 1 号";
            Find<TextBox>("txtIdentityNo").Text = identityNo;
            Find<TextBox>("txtRegisterMailCode").Text = mailCode;
        }

        /// <summary>
        /// 点击按钮，返回期间弹出的窗体的标题
        /// </summary>
        protected List<string> Click(string button)
        {
            List<string> captions = new List<string>();
            // This Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // loop of any popup while PerformClick blocks.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Only one popup is handled per tick because of the break below; the next is
                    // answered 200 ms later.
                    if (form != Dialog && form.Visible)
                    {
                        captions.Add(form.Text);
                        OpenCurrentFolder(form, form);
                        // Each popup must have an AcceptButton, or this line throws.
                        form.AcceptButton.PerformClick();
                        break;
                    }
                }
            };
            timer.Start();
            Find<Button>(button).PerformClick();
            // Stopping here keeps later ticks from answering windows that belong to another click.
            timer.Stop();
            // Titles come in the order the popups appeared, and the list is empty when none
            // appeared.
            return captions;
        }

        //文件对话框：像用户一样先键入当前目录并打开，不论它从哪个目录开始
        static void OpenCurrentFolder(Form dialog, Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                // A combo box whose text ends in ".RCK" is taken as the file-name box of an
                // open-file dialog.
                if (control is ComboBox && control.Text.EndsWith(".RCK"))
                {
                    string file = control.Text;
                    control.Text = Environment.CurrentDirectory;
                    // Accepting with a directory in the box moves the dialog there; the name is
                    // then restored so the later accept opens that file.
                    dialog.AcceptButton.PerformClick();
                    control.Text = file;
                }
                OpenCurrentFolder(dialog, control);
            }
        }

        public void Dispose()
        {
            Dialog.Dispose();
        }
    }
}
