/*
 * xUnit tests for the free-space erase and the entire-drive erase, run against a LoopImage drive
 * and driven through FormHarness. They check that files which should survive do, that the
 * temporary fill folder is removed, and that free space comes back afterwards.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace App.Tests
{
    public class DriveTests
    {
        private static void AssertFreeSpaceBack(LoopImage drive, long before)
        {
            // Allows 1 MiB either way, so small allocations made by the filesystem during the
            // erase do not fail the check.
            Assert.InRange(drive.Free, before - 1024 * 1024, before + 1024 * 1024);
        }

        [Fact]
        public void FreeSpaceEraseKeepsTheDrivesFilesAndCleansUp()
        {
            using (LoopImage drive = new LoopImage())
            {
                string kept = Path.Combine(drive.Root, "kept.txt");
                File.WriteAllText(kept, "stays");
                long before = drive.Free;
                using (FormHarness h = new FormHarness())
                {
                    h.Call("pictureBox1_Click", h.Form, System.EventArgs.Empty);
                    h.Check("checkBox2");
                    h.Get<ComboBox>("comboBox2").SelectedItem = drive.Root;
                    h.Click("button8");
                    h.PumpUntil(() => !h.Get<bool>("eraseFreeDrive"), 120);

                    // The first message must be the whole number of 5242880-byte blocks free
                    // before the erase: 104857600 bytes free gives "20".
                    Assert.Equal((before / 5242880).ToString(), h.Messages[0]);
                    Assert.Equal("stays", File.ReadAllText(kept));
                    // The fill folder made during the erase must be gone afterwards.
                    Assert.False(Directory.Exists(Path.Combine(drive.Root, "tmpSecErase")));
                    Assert.False(h.Get<Timer>("tmrDriveProgress").Enabled);
                    Assert.False(h.Get<Label>("lblShowDriveOp").Visible);
                    Assert.True(h.Get<TabControl>("tabControl1").Enabled);
                    AssertFreeSpaceBack(drive, before);
                }
            }
        }

        [Fact]
        public void EntireDriveEraseByDodThreeRoundsLeavesItEmpty()
        {
            using (LoopImage drive = new LoopImage())
            {
                Directory.CreateDirectory(Path.Combine(drive.Root, "docs", "old"));
                File.WriteAllText(Path.Combine(drive.Root, "docs", "old", "a.txt"), "gone");
                File.WriteAllText(Path.Combine(drive.Root, "b.txt"), "gone");
                using (FormHarness h = new FormHarness())
                {
                    h.Check("chkDrive");
                    h.Get<ComboBox>("comboBox4").SelectedItem = drive.Root;
                    // The test expects radioButton4 to select the three-round set, as the round
                    // count checked below shows.
                    h.Check("radioButton4");
                    h.Click("button12");
                    // Checked before any pumping, so the progress timer must already be running
                    // when the click returns.
                    Assert.True(h.Get<Timer>("tmrDriveProgress").Enabled, "progress");
                    h.PumpUntil(() => !h.Get<bool>("eraseAllDrive"), 180);

                    // The last round number written is 3, so all three rounds ran.
                    Assert.Equal(3, h.Get<int>("dodRoundNo"));
                    // Any entry left at the root fails the test except one ending in lost+found.
                    Assert.DoesNotContain(Directory.GetFileSystemEntries(drive.Root), e => !e.EndsWith("lost+found"));
                    Assert.False(h.Get<Timer>("tmrDriveProgress").Enabled);
                    // The error box text is added to the failure message so a failed fill explains
                    // itself.
                    Assert.True(drive.Free > 40 * 1024 * 1024, "free " + drive.Free + h.Get<TextBox>("txtErrors").Text);
                }
            }
        }

        [Fact]
        public void EntireDriveEraseAnsweredNoLeavesTheDriveShownAndUntouched()
        {
            using (LoopImage drive = new LoopImage())
            using (FormHarness h = new FormHarness())
            {
                File.WriteAllText(Path.Combine(drive.Root, "b.txt"), "stays");
                // The harness answers the confirmation with No.
                h.Answer = DialogResult.No;
                h.Check("chkDrive");
                h.Get<ComboBox>("comboBox4").SelectedItem = drive.Root;
                // The letter a pick of "E:\" leaves there, one that HideDrive hides.
                h.Get<ComboBox>("comboBox3").Text = "E";
                h.Click("button12");
                h.Pump(300);

                // Only the confirmation is shown; no further message follows a No.
                Assert.Equal("Erase entire drive ?", h.Messages.Single());
                // A missing key or a missing NoDrives value both count as no drive having been
                // hidden.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer"))
                    Assert.Null(key == null ? null : key.GetValue("NoDrives"));
                Assert.Equal("stays", File.ReadAllText(Path.Combine(drive.Root, "b.txt")));
                Assert.True(h.Get<TabControl>("tabControl1").Enabled);
            }
        }
    }
}
