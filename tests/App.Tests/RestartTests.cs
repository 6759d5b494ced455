/*
 * Covers behavior across starts of the program. Two harnesses on one Dir act as two starts: an
 * erase-on-restart list and its Run registry value are consumed by the next start, and saved form
 * data is restored by it. Also covers the error tab's buttons, Form2's shutdown countdown and
 * Form1.DeleteCookie. The tests read and write the SecErase value under the current user's Run
 * key, so they depend on the harness's non-parallel collection setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using SharpWipe;
using Xunit;

namespace App.Tests
{
    public class RestartTests
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// CreateSubKey opens the key, creating it if absent; GetValue returns null while SecErase
        /// is unset.
        /// </summary>
        private static object RunValue()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
                return key.GetValue("SecErase");
        }

        [Fact]
        public void EraseOnRestartListIsErasedAtTheNextStart()
        {
            string[] files;
            string list;
            using (FormHarness h = new FormHarness())
            {
                files = new[] { h.File("left1.txt"), h.File("left2.txt") };
                // pathFilesToErase is a Form1 field and must be absolute, so the next start finds
                // the list whatever its current directory.
                list = h.Get<string>("pathFilesToErase");
                Assert.True(Path.IsPathRooted(list));
                h.Get<TextBox>("txtErrFiles").Text = string.Join(Environment.NewLine, files) + Environment.NewLine;
                h.Get<TextBox>("txtErrors").Text = files[0] + ": failed";
                // Gives the form time to react to the new error text; eraseOnRestart is only
                // visible while the errors box has text.
                h.Pump(700);
                // Checking and then unchecking must leave no list file and no Run value; checking
                // again must register the executable path under SecErase.
                h.Check("eraseOnRestart");
                h.Check("eraseOnRestart", false);
                Assert.False(File.Exists(list));
                Assert.Null(RunValue());
                h.Check("eraseOnRestart");
                Assert.Equal(Application.ExecutablePath, RunValue());

                // The second harness on the same Dir must erase the listed files, then remove the
                // list file and the Run value.
                using (FormHarness next = new FormHarness(h.Dir))
                {
                    next.PumpUntil(() => files.All(f => !File.Exists(f)) && next.Get<Button>("button1").Enabled);
                    Assert.False(File.Exists(list));
                    Assert.Null(RunValue());
                }
            }
        }

        [Fact]
        public void SavedFormDataIsRestoredByAnAdministratorStart()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] files = { h.File("q1.txt"), h.File("q2.txt") };
                h.Drop("Form1_DragDrop", files);
                h.Get<TextBox>("txtErrors").Text = files[1] + ": failed";
                // The next harness must be in admin mode. It must restore the error text and both
                // lists but not txtErrFiles, and leave no *.secerase file in Dir.
                h.Call("SaveFormData");
                using (FormHarness admin = new FormHarness(h.Dir))
                {
                    Assert.True(admin.Get<bool>("adminMode"));
                    Assert.Equal(files[1] + ": failed", admin.Get<TextBox>("txtErrors").Text.Trim());
                    Assert.Equal("", admin.Get<TextBox>("txtErrFiles").Text);
                    foreach (string name in new[] { "listBox1", "listBox2" })
                        Assert.Equal(files, admin.Get<ListBox>(name).Items.Cast<string>());
                    Assert.Empty(Directory.GetFiles(h.Dir, "*.secerase"));
                }
            }
        }

        [Fact]
        public void ErrorsTabShowsItsButtonsOnlyWhileThereAreErrors()
        {
            using (FormHarness h = new FormHarness())
            {
                Button clear = h.Get<Button>("button19");
                h.Reveal(clear);
                h.Get<TextBox>("txtErrors").Text = "x: failed";
                // The buttons appear in response to the text change, so the test pumps until clear
                // is visible.
                h.PumpUntil(() => clear.Visible);
                Assert.True(h.Get<CheckBox>("eraseOnRestart").Visible);
                h.Click("button19");
                h.PumpUntil(() => !clear.Visible);
                Assert.Equal("", h.Get<TextBox>("txtErrors").Text);
                Assert.False(h.Get<CheckBox>("eraseOnRestart").Visible);
            }
        }

        [Fact]
        public void CountdownRunsShutdownAndCancelBringsTheWindowBack()
        {
            // The log path is passed through SHUTDOWN_LOG; the test expects Form2 with one second
            // left to write its shutdown arguments there within 10 seconds.
            string log = Path.Combine(Path.GetTempPath(), "shutdown-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", log);
            Form2 countdown = new Form2();
            countdown.SecondsLeft = 1;
            countdown.Show();
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!File.Exists(log) && DateTime.Now < end)
                Application.DoEvents();
            Assert.Equal("/s /f /t 0", File.ReadAllText(log).Trim());
            File.Delete(log);

            using (FormHarness h = new FormHarness())
            {
                h.Drop("Form1_DragDrop", h.File("last.txt"));
                // With chkShutdown checked, the erase must show Form2 titled "Shutdown after
                // Erase". The dismisser closes it, which must bring Form1 back and write no log.
                h.Check("chkShutdown");
                h.Click("button4");
                h.PumpUntil(() => h.Messages.Contains("Shutdown after Erase"));
                h.PumpUntil(() => h.Form.Visible);
                Assert.False(File.Exists(log));
            }
        }

        [Fact]
        public void DeleteCookieExpiresOnlyACookieTheRequestCarries()
        {
            // The request carries only sid. Deleting "other" must add nothing to the response,
            // while deleting "sid" adds a sid cookie whose expiry is already past.
            HttpRequest request = new HttpRequest("", "http://localhost/", "");
            request.Cookies.Add(new HttpCookie("sid", "1"));
            HttpResponse response = new HttpResponse(new StringWriter());
            Form1.DeleteCookie(request, response, "other");
            Assert.Empty(response.Cookies.AllKeys);
            Form1.DeleteCookie(request, response, "sid");
            Assert.Equal(new[] { "sid" }, response.Cookies.AllKeys);
            Assert.True(response.Cookies["sid"].Expires < DateTime.Now);
        }
    }
}
