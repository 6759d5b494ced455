/*
 * Runs the queue erase and the single-file wipe through FormHarness. Files are queued by calling
 * the drop handler, button4 starts the erase, and the test pumps messages until button1 and
 * tabControl1 are enabled again, which these tests take as the end of a batch. Results are read
 * from listBox2 (the queue), txtErrors, txtErrFiles and the message-box texts the harness
 * collects. Each test makes its own harness, so every test gets its own form and temporary folder.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace App.Tests
{
    public class EraseTests
    {
        /// <summary>
        /// Creates files of 5000, 200000 and 10 bytes, one of them in a subfolder, and drops all
        /// three at once. The count check makes a queueing failure show up here rather than later
        /// as an erase failure.
        /// </summary>
        private static string[] QueueThree(FormHarness h)
        {
            string[] files = { h.File("a.txt"), h.File("sub/b.txt", 200000), h.File("c.txt", 10) };
            h.Drop("Form1_DragDrop", files);
            Assert.Equal(3, h.Count("listBox2"));
            return files;
        }

        /// <summary>
        /// Waits on both controls because their re-enabling is the signal that the erase finished.
        /// PumpUntil fails the test after 30 seconds.
        /// </summary>
        private static void EraseAndWait(FormHarness h)
        {
            h.Click("button4");
            h.PumpUntil(() => h.Get<Button>("button1").Enabled && h.Get<TabControl>("tabControl1").Enabled);
        }

        [Fact]
        public void SecureModeOverwritesThenDeletesEachFile()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] files = QueueThree(h);
                // A hard link made with ln shares the data of files[1], so after that name is
                // deleted its bytes can still be read to see whether they were overwritten.
                string link = Path.Combine(h.Dir, "link");
                Process.Start("ln", files[1] + " " + link).WaitForExit();
                h.Check("radioButton2");
                EraseAndWait(h);

                Assert.All(files, f => Assert.False(File.Exists(f)));
                Assert.Equal(0, h.Count("listBox2"));
                Assert.Equal("", h.Get<TextBox>("txtErrors").Text);
                byte[] left = File.ReadAllBytes(link);
                Assert.Equal(200000, left.Length);
                // Files are filled with 0x41, so fewer than 10000 such bytes out of 200000 shows
                // the content changed before the delete.
                Assert.True(left.Count(b => b == 0x41) < 10000, "the bytes were not overwritten");
            }
        }

        [Fact]
        public void NormalModeErasesTheQueueInOneWorker()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] files = QueueThree(h);
                h.Check("radioButton1");
                EraseAndWait(h);

                Assert.All(files, f => Assert.False(File.Exists(f)));
                Assert.Equal(0, h.Count("listBox2"));
            }
        }

        [Fact]
        public void MissingLastFileFailsAndStaysQueuedWhileTheBatchEnds()
        {
            using (FormHarness h = new FormHarness())
            {
                string[] files = QueueThree(h);
                // Deleting the last queued file makes its erase fail while the first two succeed,
                // which gives the summary of 2 erased and 1 failed checked below.
                File.Delete(files[2]);
                h.Check("chkStatus");
                EraseAndWait(h);

                Assert.False(File.Exists(files[0]));
                Assert.Equal(new object[] { files[2] }, h.Get<ListBox>("listBox2").Items.Cast<object>().ToArray());
                Assert.Equal(files[2], h.Get<TextBox>("txtErrFiles").Text.Trim());
                Assert.StartsWith(files[2] + ": ", h.Get<TextBox>("txtErrors").Text);
                // The summary text comes from the message box that the harness dismissed.
                Assert.Contains("Erased : 2 files" + System.Environment.NewLine + "Failed : 1 files", h.Messages);
            }
        }

        [Fact]
        public void EmptyQueueEraseDoesNothing()
        {
            using (FormHarness h = new FormHarness())
            {
                // Calls EraseFiles directly with nothing queued: button1 must stay enabled and
                // timer1 must not start.
                h.Call("EraseFiles");
                Assert.True(h.Get<Button>("button1").Enabled);
                Assert.False(h.Get<System.Windows.Forms.Timer>("timer1").Enabled);
            }
        }

        [Fact]
        public void OneFileEraseLeavesTheQueueAlone()
        {
            using (FormHarness h = new FormHarness())
            {
                string queued = h.File("queued.txt");
                h.Drop("Form1_DragDrop", queued);
                string single = h.File("single.txt");
                // Sets Form1's filename field directly, so buttWipe wipes that one file; the
                // queued file and both list boxes must be left as they were.
                h.Set("filename", single);
                h.Click("buttWipe");
                h.PumpUntil(() => !File.Exists(single));

                Assert.Equal("File erased", h.Get<Label>("lblInfo").Text);
                Assert.True(File.Exists(queued));
                Assert.Equal(1, h.Count("listBox2"));
                Assert.Equal(1, h.Count("listBox1"));
            }
        }
    }
}
