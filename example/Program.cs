/*
 * Shows the registration dialog modally, then prints the run flag after it closes, so the output
 * reflects what the dialog left set.
 */
using System;
using System.Windows.Forms;
using CalmeVik.GBMMS.Common;
using CalmeVik.GBMMS.Register;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// 示例：显示注册激活对话框，然后输出产品运行标志
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            new RegisterCodeFrm().ShowDialog();
            Console.WriteLine("DataBaseInfo.IsRegister = " + DataBaseInfo.IsRegister);
        }
    }
}
