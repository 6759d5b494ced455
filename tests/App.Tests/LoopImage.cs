/*
 * Creates a 64 MiB zero-filled image with dd, formats it as ext4 and loop-mounts it on a new
 * temporary folder. It then checks that the mount point appears among the logical drives. Run
 * executes each command and fails the test with its stderr on a nonzero exit. Dispose lazily
 * unmounts, then removes the folder and the image, ignoring errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// A 64 MiB ext4 image loop-mounted for one test: this machine's stand-in for a drive. The
    /// drive jobs run only against it. A test that cannot mount it fails, saying why.
    /// </summary>
    public sealed class LoopImage : IDisposable
    {
        public readonly string Root;
        private readonly string image;

        public LoopImage()
        {
            string name = "wipe-drive-" + Guid.NewGuid().ToString("N");
            image = Path.Combine(Path.GetTempPath(), name + ".img");
            Root = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(Root);
            // Steps run in order, and a failing step stops the constructor through Run's assert,
            // so no later step runs on a partial image.
            Run("dd", "if=/dev/zero of=" + image + " bs=1M count=64 status=none");
            Run("mkfs.ext4", "-q -F " + image);
            Run("mount", "-o loop " + image + " " + Root);
            Assert.Contains(Root, Environment.GetLogicalDrives());
        }

        private static void Run(string command, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(command, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                // stderr is read to its end before waiting, so a full pipe cannot block the child
                // process.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "cannot make the loop-mounted drive (" + command + " needs root): " + error);
            }
        }

        public long Free
        {
            // Free space reported for the mounted filesystem.
            get { return new DriveInfo(Root).AvailableFreeSpace; }
        }

        public void Dispose()
        {
            // umount -l detaches even while files are open. Both cleanup steps swallow failures,
            // so Dispose does not throw.
            try { Run("umount", "-l " + Root); }
            catch { }
            try { Directory.Delete(Root); File.Delete(image); }
            catch { }
        }
    }
}
