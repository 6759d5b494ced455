/*
 * xUnit tests that drive Form1 through FormHarness: temp files and browser cookie files are made,
 * found by the search buttons, queued in listBox1 and listBox2, then erased. Each test waits by
 * pumping the window's messages until a control's state shows the background work has ended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// test.runsettings points TMPDIR and the XDG folders behind ApplicationData and
    /// LocalApplicationData at folders of the tests.
    /// </summary>
    public class BrowserTests
    {
        /// <summary>
        /// Creates any missing parent folders before writing, and returns the path so the result
        /// can go straight into an array of expected files.
        /// </summary>
        private static string Make(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "cookie");
            return path;
        }

        private static string[] MakeCookies()
        {
            string data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Fails before any file is written if the redirect of the user folders is not in
            // force.
            Assert.StartsWith("/tmp/wipe-tests/", data);
            // A profile file with a different name, which must not be queued, so the exact-list
            // check below shows that only cookies.sqlite is picked from the profile.
            Make(Path.Combine(config, "Mozilla", "Firefox", "Profiles", "x1.default", "places.sqlite"));
            return new[]
            {
                Make(Path.Combine(data, "Google", "Chrome", "User Data", "Default", "Cookies")),
                Make(Path.Combine(config, "Mozilla", "Firefox", "Profiles", "x1.default", "cookies.sqlite")),
            };
        }

        /// <summary>
        /// Deletes both redirected folders with everything in them, so the next test starts with no
        /// browser data.
        /// </summary>
        private static void RemoveBrowserFolders()
        {
            foreach (Environment.SpecialFolder folder in new[] { Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.ApplicationData })
            {
                string path = Environment.GetFolderPath(folder);
                if (Directory.Exists(path)) Directory.Delete(path, true);
            }
        }

        [Fact]
        public void TempFilesAreQueuedAndErased()
        {
            using (FormHarness h = new FormHarness())
            {
                Assert.StartsWith("/tmp/wipe-tests/", h.Dir);
                string[] files = { h.File("a.tmp"), h.File("cache/b.tmp") };
                h.Check("checkBox3");
                h.Click("button13");
                // listBox2 having items and button17 being enabled together show that the search
                // has completed.
                h.PumpUntil(() => h.Count("listBox2") > 0 && h.Get<Button>("button17").Enabled);
                // The test host keeps shadow copies of its assemblies in the same temp folder:
                // they are taken off the queue before the erase.
                foreach (string list in new[] { "listBox1", "listBox2" })
                {
                    ListBox.ObjectCollection items = h.Get<ListBox>(list).Items;
                    // Subset takes the superset first, so both made files must be among the queued
                    // items.
                    Assert.Subset(new HashSet<string>(items.Cast<string>()), new HashSet<string>(files));
                    // ToArray takes a snapshot first, since removing items while enumerating the
                    // same collection would fail.
                    foreach (string item in items.Cast<string>().Except(files).ToArray())
                        items.Remove(item);
                }

                h.Click("button17");
                // button1 becoming enabled again is taken as the end of the erase.
                h.PumpUntil(() => h.Get<Button>("button1").Enabled);
                Assert.All(files, f => Assert.False(File.Exists(f)));
            }
        }

        [Fact]
        public void CookiesOfTwoBrowsersAreQueuedThenErasedBySecondClick()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] files = MakeCookies();
                try
                {
                    h.Check("checkBox4");
                    h.Click("button14");
                    Button button14 = h.Get<Button>("button14");
                    // The completed search changes button14's text from "Add" and enables it.
                    h.PumpUntil(() => button14.Text != "Add" && button14.Enabled);
                    // Both lists are sorted, so queue order does not matter, but the count must be
                    // exactly two.
                    Assert.Equal(files.OrderBy(f => f), h.Get<ListBox>("listBox2").Items.Cast<string>().OrderBy(f => f));

                    // The second click on the same button now erases instead of searching.
                    h.Click("button14");
                    h.PumpUntil(() => h.Count("listBox2") == 0 && h.Get<Button>("button1").Enabled);
                    Assert.All(files, f => Assert.False(File.Exists(f)));
                    Assert.Equal("Add", button14.Text);
                    Assert.False(h.Get<CheckBox>("checkBox4").Checked);
                }
                finally { RemoveBrowserFolders(); }
            }
        }

        [Fact]
        public void NothingFoundQueuesAndErasesNothing()
        {
            // Run before the form exists, so the cookie search finds nothing.
            RemoveBrowserFolders();
            using (FormHarness h = new FormHarness())
            {
                string queued = h.File("queued.txt");
                // One dropped file puts something in the queue, so the checks below can show it is
                // neither erased nor joined by anything.
                h.Drop("Form1_DragDrop", queued);
                h.Check("checkBox4");
                h.Click("button14");
                // A fixed wait, since when nothing is found no control changes that could be
                // waited for.
                h.Pump(1500);
                Assert.Equal("Add", h.Get<Button>("button14").Text);
                Assert.False(h.Get<Button>("button17").Enabled);
                Assert.Equal(1, h.Count("listBox2"));
                Assert.True(File.Exists(queued));
            }
        }
    }
}
