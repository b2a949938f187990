/*
 * Tests the help button and the web link by replacing the help viewer and browser with shell
 * scripts that write their first argument to a file, then reading that file back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CalmeVik.GBMMS.Register.Tests
{
    /// <summary>
    /// 帮助与网址：由记录参数的脚本代替查看器和浏览器
    /// </summary>
    public class ShellTests : DialogDriver
    {
        readonly string record = Path.GetFullPath("argument.txt");

        string Recorder(string name)
        {
            string script = Path.GetFullPath(name);
            // The script overwrites the record with its first argument, quoted so spaces survive.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > '" + record + "'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            // The old record is removed so Recorded waits for this test's output.
            File.Delete(record);
            return script;
        }

        string Recorded()
        {
            // Polling runs up to 50 × 100 ms, 5 seconds; a missing record then makes ReadAllText
            // throw.
            for (int i = 0; i < 50 && !File.Exists(record); i++)
                Thread.Sleep(100);
            // The extra wait lets the script finish writing after the file first appears.
            Thread.Sleep(100);
            return File.ReadAllText(record).Trim();
        }

        [Fact]
        public void HelpOpensRegisterPage()
        {
            // The viewer is chosen through this environment variable, so the dialog's help call
            // runs the recorder.
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Recorder("viewer"));
            Dialog.Show();
            Click("btnHelp");
            Assert.Equal("GBMMSHelp.chm::/RegsvrWay.htm", Recorded());
            // The help file must really contain the page that was opened.
            Assert.Contains("/RegsvrWay.htm", Encoding.ASCII.GetString(File.ReadAllBytes("GBMMSHelp.chm")));
        }

        [Fact]
        public void LinkOpensAddressInBrowser()
        {
            Directory.CreateDirectory("bin");
            Recorder(Path.Combine("bin", "xdg-open"));
            string path = Environment.GetEnvironmentVariable("PATH");
            // The bin folder is put first on PATH so a command named xdg-open finds the recorder.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("bin") + ":" + path);
            try
            {
                Dialog.Show();
                LinkLabel link = Find<LinkLabel>("lklCalmeVik");
                // OnLinkClicked is protected, so reflection raises the click for the first link.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                Assert.Equal("http://" + link.Text, Recorded());
            }
            finally
            {
                // The original PATH is restored even when an assertion fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
