/*
 * Checks how folders, dropped folders and a mounted drive are expanded into file lists. Each test
 * builds trees of four files in three folders. It hands a root to the form through the folder
 * dialog, a drop on listBox2 or the drive combo box, then waits for tabControl1 to be enabled
 * again. It then compares listBox1, listBox2 and lstFolders. File order is ignored, while the
 * order of lstFolders is checked exactly.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace App.Tests
{
    public class ListingTests
    {
        /// <summary>
        /// Each file's content is its own relative path; returns the full paths in the same order.
        /// </summary>
        private static string[] MakeTree(string root)
        {
            string[] files = { "top.txt", "sub/mid.txt", "sub/deeper/low.txt", "sub/deeper/low2.txt" };
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
                File.WriteAllText(Path.Combine(root, file), file);
            }
            return files.Select(f => Path.Combine(root, f)).ToArray();
        }

        private static void AssertListed(FormHarness h, string root, string[] files)
        {
            foreach (string list in new[] { "listBox1", "listBox2" })
                Assert.Equal(files.OrderBy(f => f), h.Get<ListBox>(list).Items.Cast<string>().OrderBy(f => f));
            // lstFolders must hold the root, then sub, then sub/deeper, in exactly that order.
            Assert.Equal(new[] { root, Path.Combine(root, "sub"), Path.Combine(root, "sub", "deeper") },
                h.Get<ListBox>("lstFolders").Items.Cast<string>());
            Assert.True(h.Get<TabControl>("tabControl1").Enabled);
        }

        [Fact]
        public void FolderIsListedThenErasedWithItsFolders()
        {
            using (FormHarness h = new FormHarness())
            {
                string root = Path.Combine(h.Dir, "tree");
                string[] files = MakeTree(root);
                // Opens the folder page and sets the dialog's SelectedPath as if it were chosen.
                // button9 is then enabled by hand, since the dialog itself is not shown.
                h.Call("pictureBox1_Click", h.Form, System.EventArgs.Empty);
                h.Get<FolderBrowserDialog>("fb1").SelectedPath = root;
                h.Get<Button>("button9").Enabled = true;
                h.Click("button9");
                h.PumpUntil(() => h.Get<TabControl>("tabControl1").Enabled);
                AssertListed(h, root, files);

                // After the listing, button5 then button4 must erase the files and their folders,
                // so the root itself is gone.
                h.Click("button5");
                h.Click("button4");
                h.PumpUntil(() => h.Count("listBox2") == 0 && h.Get<Button>("button1").Enabled);
                Assert.False(Directory.Exists(root));
            }
        }

        [Fact]
        public void DroppedFolderIsListedAndDroppedFileQueued()
        {
            using (FormHarness h = new FormHarness())
            {
                // The root name contains a dot; it must still be listed as a folder.
                string root = Path.Combine(h.Dir, "dropped.v1");
                string[] files = MakeTree(root);
                h.Drop("listBox2_DragDrop", root);
                h.PumpUntil(() => h.Count("listBox2") == files.Length);
                AssertListed(h, root, files);

                string single = h.File("single");
                // A single dropped file goes to listBox1 but not to lstFolders.
                h.Drop("listBox2_DragDrop", single);
                Assert.Contains(single, h.Get<ListBox>("listBox1").Items.Cast<string>());
                Assert.DoesNotContain(single, h.Get<ListBox>("lstFolders").Items.Cast<string>());
            }
        }

        [Fact]
        public void FoldersDroppedTogetherAreAllListed()
        {
            using (FormHarness h = new FormHarness())
            {
                // Two trees dropped in one call must both be expanded, giving eight files in
                // listBox1.
                string[] files = MakeTree(Path.Combine(h.Dir, "one")).Concat(MakeTree(Path.Combine(h.Dir, "two"))).ToArray();
                h.Drop("listBox2_DragDrop", Path.Combine(h.Dir, "one"), Path.Combine(h.Dir, "two"));
                h.PumpUntil(() => h.Count("listBox2") == files.Length);
                Assert.Equal(files.OrderBy(f => f), h.Get<ListBox>("listBox1").Items.Cast<string>().OrderBy(f => f));
            }
        }

        [Fact]
        public void DriveIsListed()
        {
            // mkfs.ext4 creates lost+found on the new filesystem, so the folder list must include
            // it even though MakeTree did not make it.
            using (LoopImage drive = new LoopImage())
            {
                string[] files = MakeTree(drive.Root);
                using (FormHarness h = new FormHarness())
                {
                    h.Call("pictureBox1_Click", h.Form, System.EventArgs.Empty);
                    // checkBox1 is checked before the drive root is chosen in comboBox1 and
                    // button6 starts the listing.
                    h.Check("checkBox1");
                    h.Get<ComboBox>("comboBox1").SelectedItem = drive.Root;
                    h.Click("button6");
                    h.PumpUntil(() => h.Get<TabControl>("tabControl1").Enabled);
                    Assert.Equal(files.OrderBy(f => f), h.Get<ListBox>("listBox2").Items.Cast<string>().OrderBy(f => f));
                    Assert.Contains(Path.Combine(drive.Root, "lost+found"), h.Get<ListBox>("lstFolders").Items.Cast<string>());
                }
            }
        }
    }
}
