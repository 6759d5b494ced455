/*
 * Checks what Form1 fills in at load. All three drive combo boxes must list
 * Environment.GetLogicalDrives in order. adminMode and checkBox2's enabled state must follow
 * whether the user is root. txtSysInfo must show the OS name from /etc/os-release and a memory
 * line once its CPU line appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadFillsDrivePickersAdminModeAndSystemDetails()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] drives = Environment.GetLogicalDrives();
                foreach (string name in new[] { "comboBox1", "comboBox2", "comboBox4" })
                    Assert.Equal(drives, h.Get<ComboBox>(name).Items.Cast<string>().ToArray());

                bool root = Environment.UserName == "root";
                Assert.Equal(root, h.Get<bool>("adminMode"));
                Assert.Equal(root, h.Get<CheckBox>("checkBox2").Enabled);

                // For a line PRETTY_NAME="…", Substring(12) drops the key and its equals sign, and
                // Trim removes the quotes.
                string os = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
                // System details arrive after load, so the test waits for the CPU line before
                // reading the text.
                h.PumpUntil(() => h.Get<TextBox>("txtSysInfo").Text.Contains("CPU : "));
                string info = h.Get<TextBox>("txtSysInfo").Text;
                Assert.Contains("Operating System : " + os, info);
                Assert.Contains("Physical memory : ", info);
            }
        }
    }
}
