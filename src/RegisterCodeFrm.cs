/*
 * Collects a user's registration details and registers or activates the install, either online
 * through a service client or from a local activation file. Load sets the service credentials,
 * shows the machine code and builds the paths of two files under the system path. ShowData copies
 * those files into the static RegisterInfo and MakeFile holders and into the text boxes, and it
 * decides which buttons are usable from the length of the archive number. The online handlers
 * validate with CheckValue and copy the fields into both a ClientInfo request and RegisterInfo.
 * They then call the service, write both files back and call ShowData again. The three handlers
 * share errCount.
 */
using System;
using System.Windows.Forms;
using CalmeVik.GBMMS.Common;
using CalmeVik.GBMMS.Register.CalmeVikClient;
using System.Diagnostics;
using System.IO;
using System.Drawing;

namespace CalmeVik.GBMMS.Register
{
    public partial class RegisterCodeFrm : Form
    {
        /// <summary>
        /// Name of the file that holds the registration details. Load appends it to the system
        /// path; RegisterInfo.Write and RegisterInfo.Read use the result.
        /// </summary>
        const string fileRegisterInfo = "DiskDrive.dll";
        /// <summary>
        /// Name of the file that holds the archive number, state and validity date. Load appends it
        /// to the system path, and it is always read and written through MakeFile with key bytes
        /// from SecurityDES.GetYearBytes.
        /// </summary>
        const string verificationFile = "WinActive.dll";
        /// <summary>
        /// Failed attempts, counted by register, activate and file-activate together and never
        /// reset on success. When the total reaches 5 it is zeroed, the form closes and the
        /// application exits.
        /// </summary>
        int errCount = 0;
        /// <summary>
        /// Full paths, set only in Load. ShowData guards each read with File.Exists, so a missing
        /// file simply leaves the boxes as they are.
        /// </summary>
        string fileName = "", validFile = "";

        /// <summary>
        /// Credentials attached to every service client before a call; they are created in Load.
        /// </summary>
        private Credentials calmevikCred;

        public RegisterCodeFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The paths must be set before ShowData runs, because ShowData reads both files through
        /// them.
        /// </summary>
        private void RegisterCodeFrm_Load(object sender, EventArgs e)
        {
            calmevikCred = new Credentials();
            calmevikCred.AccountID = "ACCOUNT_ID_PLACEHOLDER";
            calmevikCred.PIN = "PIN_PLACEHOLDER";
            // Machine code shown read-only; both online handlers send it as clientInfo.ID.
            txtDiskCode.Text = KeyCode.GetCodes(90909);
            fileName = DataBaseInfo.GetSysPath() + fileRegisterInfo;
            validFile = DataBaseInfo.GetSysPath() + verificationFile;
            ShowData(); //刷新数据
        }

        /// <summary>
        /// Clears any earlier error icons, then stops at the first failed rule and marks only that
        /// box. User, store name, address, identity number and postal code are required in that
        /// order; phone is optional. For example, an empty address and a 16-character identity
        /// number report only the address.
        /// </summary>
        private bool CheckValue()
        {
            errMsg.Clear();
            if (txtRegisterUser.Text == "")
            {
                errMsg.SetError(txtRegisterUser, "未填写");
                return false;
            }
            if (txtRegisterDrugstore.Text == "")
            {
                errMsg.SetError(txtRegisterDrugstore, "未填写");
                return false;
            }
            if (txtRegisterAddress.Text == "")
            {
                errMsg.SetError(txtRegisterAddress, "未填写");
                return false;
            }
            if (txtIdentityNo.Text == "")
            {
                errMsg.SetError(txtIdentityNo, "未填写");
                return false;
            }
            if (txtRegisterMailCode.Text == "")
            {
                errMsg.SetError(txtRegisterMailCode, "未填写");
                return false;
            }
            // The length must be exactly 15 or 18. A 16-character value makes both comparisons
            // true and is rejected.
            if (txtIdentityNo.Text.Length != 15 & txtIdentityNo.Text.Length != 18)
            {
                errMsg.SetError(txtIdentityNo, "位数不正确！");
                return false;
            }
            // Postal code must be exactly 6 characters; the box's MaxLength of 6 stops longer
            // input, so this rejects shorter values.
            if (txtRegisterMailCode.Text.Length != 6)
            {
                errMsg.SetError(txtRegisterMailCode, "邮政编码不正确！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registers the entered details as a booking. On a reply it writes both files and,
        /// depending on the returned key code and archive number, either closes the form or keeps
        /// it open.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckValue()) return;
                // Choosing Cancel returns before anything is sent or written.
                if (MessageBox.Show("注册订购会将当前信息提交到注册中心。\n确定注册订购吗？", "提示",
                       MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                {
                    return;
                }
                lblMsg.Text = "正在提交，请稍后......";
                // Lets the label repaint before the blocking service call.
                Application.DoEvents();

                CalmeVikServer server = new CalmeVikServer();
                ClientInfo clientInfo = new ClientInfo();
                server.CredentialsValue = calmevikCred;

                clientInfo.SoftType = DataBaseInfo.GetVerType();
                // Each chained assignment fills the request and the static RegisterInfo together.
                // RegisterInfo therefore holds the typed values even if the call fails, although
                // it is written to disk only on a reply.
                clientInfo.Name = RegisterInfo.User = txtRegisterUser.Text;
                clientInfo.Title = RegisterInfo.Drugstore = txtRegisterDrugstore.Text;
                clientInfo.Adress = RegisterInfo.Address = txtRegisterAddress.Text;
                clientInfo.MailNo = RegisterInfo.MailCode = txtRegisterMailCode.Text;
                clientInfo.Phone = RegisterInfo.Phone = txtRegisterPhone.Text;
                clientInfo.IdentityNo = RegisterInfo.IdentityNo = txtIdentityNo.Text;
                clientInfo.State = VerifiState.Book;
                clientInfo.ID = txtDiskCode.Text;
                clientInfo.BookID = txtArchivesID.Text;
                // With no stored validity date, it proposes today plus 15 days as a date without
                // time; otherwise the stored yyyy-MM-dd string is parsed.
                if (MakeFile.ValidDate == "")
                    clientInfo.ValidDate = DateTime.Now.AddDays(15).Date;
                else
                    clientInfo.ValidDate = DateTime.Parse(MakeFile.ValidDate);

                //计算机码
                KeyCode register = new KeyCode();
                // Joins the four code boxes as XXXX-XXXX-XXXX-XXXX; a reply's key code replaces
                // this before anything is written.
                RegisterInfo.Code = string.Format("{0}-{1}-{2}-{3}", txtCode1.Text, txtCode2.Text, txtCode3.Text, txtCode4.Text);

                VerificationInfo info = null;
                try
                {
                    // Any exception from the call is replaced by a connection message, which the
                    // outer catch shows in a box.
                    info = server.RegBook(clientInfo);
                }
                catch (Exception)
                {
                    lblMsg.Text = "";
                    throw new Exception("请检查Internet连接是否正常！");
                }

                if (info != null)
                {
                    // The server's key code replaces the local one so that the file stores what
                    // the server issued.
                    RegisterInfo.Code = info.KeyCode;
                    RegisterInfo.Write(fileName);

                    MakeFile.ArchivesID = info.ArchivesID;
                    MakeFile.State = info.State.ToString();
                    // Stored as yyyy-MM-dd so the next attempt can parse it back into the request
                    // date.
                    MakeFile.ValidDate = info.ValidDate.ToString("yyyy-MM-dd");
                    MakeFile.Write(validFile, SecurityDES.GetYearBytes(""));

                    // Re-reads the files just written, refreshing the boxes and the button states.
                    ShowData(); //刷新数据

                    if (register.IsRegisterCode(info.KeyCode))
                    {
                        DataBaseInfo.IsRegister = true;
                        // With a valid key code, an archive number longer than 9 characters that
                        // starts with X is time-limited, and one that starts with Z is permanent.
                        // An expired X keeps the form open. An unexpired X or a Z closes it. Any
                        // other number falls through to the plain success message. IsRegister is
                        // already true in every one of these cases.
                        if (MakeFile.ArchivesID.Length > 9)
                        {
                            if (MakeFile.ArchivesID.IndexOf("X") == 0)
                            {
                                if (info.ValidDate <= DateTime.Now.Date)
                                {
                                    lblMsg.Text = "";
                                    MessageBox.Show("已是正式用户。使用期限已到，请续费后[激活]再使用！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    return;
                                }
                                else
                                {
                                    lblMsg.Text = "";
                                    MessageBox.Show("已是正式用户。使用期限将到" + info.ValidDate.ToString("yyyy-MM-dd") + "！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    DataBaseInfo.IsRegister = true;
                                    Close();
                                    return;
                                }
                            }
                            else if (MakeFile.ArchivesID.IndexOf("Z") == 0)
                            {
                                lblMsg.Text = "";
                                MessageBox.Show("已是正式用户！仍可永久使用。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                DataBaseInfo.IsRegister = true;
                                Close();
                                return;
                            }
                        }
                    }
                    lblMsg.Text = "";
                    MessageBox.Show("注册订购成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // A null reply counts as a failure; the fifth counted failure exits the
                    // application.
                    errCount++;
                    lblMsg.Text = "";
                    MessageBox.Show("注册订购失败！请检查Internet连接是否正常。", "失败", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (errCount == 5)
                    {
                        errCount = 0;
                        Close();
                        Application.Exit();
                    };
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Draws two etched separators, each a 2-pixel white line under a slightly shorter 1-pixel
        /// shadow line. One lies 10 pixels below the logo: with Top 32 and Height 38 that is y =
        /// 80. The other lies 10 pixels above the register button.
        /// </summary>
        private void RegisterCodeFrm_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(new Pen(Color.White, 2), new System.Drawing.Point(20, picCalmeVik.Top + picCalmeVik.Height + 10), new System.Drawing.Point(this.Width - 25, picCalmeVik.Top + picCalmeVik.Height + 10));
            e.Graphics.DrawLine(new Pen(SystemColors.ButtonShadow), new System.Drawing.Point(20, picCalmeVik.Top + picCalmeVik.Height + 10), new System.Drawing.Point(this.Width - 27, picCalmeVik.Top + picCalmeVik.Height + 10));
            e.Graphics.DrawLine(new Pen(Color.White, 2), new System.Drawing.Point(20, btnRegister.Top - 10), new System.Drawing.Point(this.Width - 25, btnRegister.Top - 10));
            e.Graphics.DrawLine(new Pen(SystemColors.ButtonShadow), new System.Drawing.Point(20, btnRegister.Top - 10), new System.Drawing.Point(this.Width - 27, btnRegister.Top - 10));
        }
        
        private void btnHelp_Click(object sender, EventArgs e)
        {
            // The help file name is relative, so it is resolved against the process's current
            // directory.
            helpProvider.HelpNamespace = "GBMMSHelp.chm";
            Help.ShowHelp(this, helpProvider.HelpNamespace, "RegsvrWay.htm");
        }
        
        /// <summary>
        /// Activates online. It follows the same steps as register but asks for no confirmation,
        /// leaves the request State unset and calls ActivateProduct. It writes MakeFile before
        /// RegisterInfo.
        /// </summary>
        private void btnActivation_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CheckValue()) return;
                lblMsg.Text = "正在激活，请稍后......";
                Application.DoEvents();

                #region 在线激活
                CalmeVikServer server = new CalmeVikServer();
                ClientInfo clientInfo = new ClientInfo();

                server.CredentialsValue = calmevikCred;

                clientInfo.SoftType = DataBaseInfo.GetVerType();
                clientInfo.Name = RegisterInfo.User = txtRegisterUser.Text;
                clientInfo.Title = RegisterInfo.Drugstore = txtRegisterDrugstore.Text;
                clientInfo.Adress = RegisterInfo.Address = txtRegisterAddress.Text;
                clientInfo.MailNo = RegisterInfo.MailCode = txtRegisterMailCode.Text;
                clientInfo.Phone = RegisterInfo.Phone = txtRegisterPhone.Text;
                clientInfo.IdentityNo = RegisterInfo.IdentityNo = txtIdentityNo.Text;
                clientInfo.ID = txtDiskCode.Text;
                clientInfo.BookID = txtArchivesID.Text;
                if (MakeFile.ValidDate == "")
                    clientInfo.ValidDate = DateTime.Now.AddDays(15).Date;
                else
                    clientInfo.ValidDate = DateTime.Parse(MakeFile.ValidDate);

                //计算机码
                KeyCode register = new KeyCode();
                RegisterInfo.Code = string.Format("{0}-{1}-{2}-{3}", txtCode1.Text, txtCode2.Text, txtCode3.Text, txtCode4.Text);

                VerificationInfo info = null;
                try
                {
                    info = server.ActivateProduct(clientInfo);
                }
                catch (Exception)
                {
                    lblMsg.Text = "";
                    throw new Exception("请检查Internet连接是否正常！");
                }
                if (info != null)
                {
                    RegisterInfo.Code = info.KeyCode;
                    MakeFile.ArchivesID = info.ArchivesID;
                    MakeFile.State = info.State.ToString();
                    MakeFile.ValidDate = info.ValidDate.ToString("yyyy-MM-dd");
                    MakeFile.Write(validFile, SecurityDES.GetYearBytes(""));
                    RegisterInfo.Write(fileName);

                    ShowData(); //刷新数据

                    if (register.IsRegisterCode(info.KeyCode))
                    {

                        DataBaseInfo.IsRegister = true;

                        // Unlike register, an expired time-limited archive number closes the form
                        // here.
                        if ((MakeFile.ArchivesID.Length > 9) && (MakeFile.ArchivesID.IndexOf("X") == 0))
                        {
                            if (info.ValidDate <= DateTime.Now.Date)
                            {
                                lblMsg.Text = "";
                                MessageBox.Show("使用期限已到，请及时续费后再[激活]使用！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Close();
                                return;
                            }
                        }
                        // Only when Alike equals 4 does a success message appear and the form
                        // close. Any other value leaves the form open and the progress text in the
                        // label.
                        if (info.Alike == 4)
                        {
                            string Msg = "";
                            // A Z prefix reports permanent use; any other prefix reports the
                            // expiry date returned by the server.
                            if (MakeFile.ArchivesID.IndexOf("Z") == 0)
                                Msg = "感谢使用龙脑通软件，现在可永久使用";
                            else
                                Msg = "感谢使用龙脑通软件，使用期限将到：" + info.ValidDate.ToString("yyyy-MM-dd");
                            lblMsg.Text = "";
                            MessageBox.Show("激活成功！" + Msg + "。", "成功", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            DataBaseInfo.IsRegister = true;
                            Close();
                        }
                    }
                    else
                    {
                        // The server replied, but its key code fails the local check. This does
                        // not count toward errCount.
                        lblMsg.Text = "";
                        MessageBox.Show("激活失败！请确定已付费。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    errCount++;
                    lblMsg.Text = "";
                    MessageBox.Show("激活失败！请检查Internet连接是否正常。", "失败", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (errCount == 5)
                    {
                        errCount = 0;
                        Close();
                        Application.Exit();
                    };
                }
                #endregion

            }
            catch (Exception ex)
            {
                lblMsg.Text = "";
                MessageBox.Show(ex.Message, "异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 读取验证文件
        /// </summary>
        private void ShowData()
        {
            //显示信息
            if (File.Exists(this.fileName))
            {
                // Fills the static RegisterInfo from the file, then copies it into the boxes.
                RegisterInfo.Read(fileName);
                //显示注册信息
                txtRegisterUser.Text = RegisterInfo.User;
                txtRegisterDrugstore.Text = RegisterInfo.Drugstore;
                txtRegisterAddress.Text = RegisterInfo.Address;
                txtRegisterMailCode.Text = RegisterInfo.MailCode;
                txtRegisterPhone.Text = RegisterInfo.Phone;
                txtIdentityNo.Text = RegisterInfo.IdentityNo;

                string[] RC;
                RC = RegisterInfo.Code.Split('-');
                // The code fills the four boxes only when it splits into at least four parts. For
                // example, A-B-C leaves the boxes unchanged.
                if (RC.Length > 3)
                {
                    txtCode1.Text = RC[0];
                    txtCode2.Text = RC[1];
                    txtCode3.Text = RC[2];
                    txtCode4.Text = RC[3];
                }
            }
            //档案号、状态
            if (File.Exists(this.validFile))
            {
                MakeFile.Read(validFile, SecurityDES.GetYearBytes(""));
                txtArchivesID.Text = MakeFile.ArchivesID;
                // State text is mapped through ToState; the length check below may override it
                // with the trial label.
                txtState.Text = this.ToState(MakeFile.State);
            }
            // Button rules use the trimmed archive number length. Length 12 hides register and,
            // through the final branch, enables activation. Length 5 shows register, disables
            // activation and sets the trial state. Length 9 matches neither of the first two
            // tests, so register visibility stays as it was and activation is enabled.
            if (txtArchivesID.Text.Trim().Length > 9)
            {
                btnRegister.Visible = false;
            }
            if (txtArchivesID.Text.Trim().Length < 9)
            {
                btnRegister.Visible = true;
                btnActivation.Enabled = false;
                txtState.Text = "试用";
            }
            else if (txtArchivesID.Text.Trim().Length > 7)
            {
                btnActivation.Enabled = true;
            }
        }

        /// <summary>
        /// Maps state names, as produced by info.State.ToString() and stored in MakeFile, to
        /// display labels; any unknown name gives the "other" label.
        /// </summary>
        private string ToState(string state)
        {
            switch (state)
            {
                case "Normal":
                    return "正常";
                case "Overdue":
                    return "过期";
                case "Wait":
                    return "续费";
                case "Book":
                    return "预订";
                case "Stop":
                    return "停用";
                case "Anomalous":
                    return "异常";
                default:
                    return "其他";
            }
        }

        /// <summary>
        /// Activates from a file chosen by the user. The file is decoded with key bytes from
        /// GetHourBytes and GetMiniteBytes and cast to UserPK; a failed cast or decode ends up in
        /// the outer catch.
        /// </summary>
        private void btnFileActive_Click(object sender, EventArgs e)
        {
            try
            {
                //对话框 
                OpenFileDialog op = new OpenFileDialog();
                op.FileName = "CalmeVikCodeKey.RCK";
                op.Filter = "激活文件 (*.RCK)|*.RCK|所有文件 (*.*)|*.*";
                op.FilterIndex = 1;
                op.Title = "激活文件";
                //设置不保存文件上次访问的文件目录 
                op.RestoreDirectory = true;
                // Cancelling the dialog does nothing and does not count as a failure.
                if (op.ShowDialog() == DialogResult.OK)
                {
                    UserPK user = (UserPK)KeyCode.ConvertFile(op.FileName, SecurityDES.GetHourBytes(""), SecurityDES.GetMiniteBytes(""));
                    KeyCode register = new KeyCode();
                    if (register.IsRegisterCode(user.Code))
                    {
                        string Msg = "";
                        // A Z prefix is permanent. Any other prefix parses ValidDate, and a date
                        // on or before today closes the form without writing either file.
                        if (user.ArchivesID.IndexOf("Z") == 0)
                            Msg = "感谢使用龙脑通软件，现在可永久使用。";
                        else
                        {
                            if (DateTime.Parse(user.ValidDate).Date <= DateTime.Now.Date)
                            {
                                lblMsg.Text = "";
                                MessageBox.Show("使用期限已到，请及时续费后再[激活]使用！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                Close();
                                return;
                            }
                            Msg = "感谢使用龙脑通软件，使用期限将到：" + user.ValidDate;
                        }
                        lblMsg.Text = "";
                        MessageBox.Show("激活成功！" + Msg + "。", "成功", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        // The success message is shown before the files are written, so a write
                        // failure after the message ends in the outer catch.
                        DataBaseInfo.IsRegister = true;  //赋予产品运行标志
                        RegisterInfo.Address = user.Address;
                        RegisterInfo.Code = user.Code;
                        RegisterInfo.Drugstore = user.Drugstore;
                        RegisterInfo.IdentityNo = user.IdentityNo;
                        RegisterInfo.MailCode = user.MailCode;
                        RegisterInfo.Phone = user.Phone;
                        RegisterInfo.User = user.User;
                        // Both files are rewritten from the decoded record before the form closes.
                        RegisterInfo.Write(this.fileName);

                        MakeFile.ArchivesID = user.ArchivesID;
                        MakeFile.State = user.State;
                        MakeFile.ValidDate = user.ValidDate;
                        MakeFile.Write(this.validFile, SecurityDES.GetYearBytes(""));
                        Close();
                    }
                    else
                    {
                        // An invalid key code in the file counts toward the shared limit of 5.
                        errCount++;
                        lblMsg.Text = "";
                        MessageBox.Show("激活失败！该文件无效，确定本计算机已注册！", "失败", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (errCount == 5)
                        {
                            errCount = 0;
                            Close();
                            Application.Exit();
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                lblMsg.Text = "";
                MessageBox.Show(ex.Message, "异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        
        }

        private void txtCode4_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtCode1_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtCode2_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtCode3_TextChanged(object sender, EventArgs e)
        {

        }

        private void lklCalmeVik_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "http://" + lklCalmeVik.Text);
            else
                Process.Start(lklCalmeVik.Text);
        }
    }
}
