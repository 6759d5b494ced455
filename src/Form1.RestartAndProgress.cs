/*
 * Handles the main window's events for system details, erasing, erase-at-logon and restarting with
 * administrator rights. A one-shot timer appends processor, memory, board and CPU maker text to
 * txtSysInfo. Radio buttons set exactly one of four method flags, and a progress timer reads that
 * flag to turn the drive's shrinking free space into a percentage for the bar and the taskbar. The
 * elevation buttons save the form's text and lists to files in the working directory, relaunch the
 * executable through the runas verb and exit; if the launch fails they delete those files and stay
 * open. The actual erase work is handed to EraseFiles and FillAndErase.
 */
namespace SharpWipe
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Web;
    using System.Windows.Forms;
    using Microsoft.WindowsAPICodePack.Taskbar;
    using Microsoft.Win32;
    using XCoolForm;

    public partial class Form1 : XCoolForm
    {
        /// <summary>
        /// Runs once, because the timer disables itself at the end, and appends each hardware
        /// detail separated by blank lines.
        /// </summary>
        private void tmrAddInfo_Tick(object sender, EventArgs e)
        {
            // Each detail has its own try, so one failed lookup prints "Unknown" for that line
            // only and the later lookups still run.
            try
            {
                var cpuKey = Registry.LocalMachine.OpenSubKey("Hardware\\Description\\System\\CentralProcessor\\0", RegistryKeyPermissionCheck.ReadSubTree);
                // If the registry key is absent, OpenSubKey returns null and this line throws,
                // which the catch turns into "Processor : Unknown".
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + cpuKey.GetValue("ProcessorNameString");
            }
            catch
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Processor : Unknown";
            }
            try
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Physical memory : " + HardwareInfo.GetPhysicalMemory();
            }
            catch
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Physical memory : Unknown";
            }
            try
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Company : " + HardwareInfo.GetBoardMaker();
            }
            catch
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Company : Unknown";
            }
            try
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "CPU : " + HardwareInfo.GetCPUManufacturer();
            }
            catch
            {
                this.txtSysInfo.Text = this.txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "CPU : Unknown";
            }
            // Stops the timer so the details are appended only once and not repeated on every
            // tick.
            this.tmrAddInfo.Enabled = false;
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void button17_Click(object sender, EventArgs e)
        {
            // The flag is reset before EraseFiles runs, so timer5 turns this button off on its
            // next tick until something sets the flag again.
            this.lblInfo.Text = "";
            this.button14.Enabled = false;
            this.tempFilesAdded = false;
            this.EraseFiles();
        }

        private void timer5_Tick(object sender, EventArgs e)
        {
            // Polled each tick, so button17 is enabled only while tempFilesAdded is true.
            if (this.tempFilesAdded)
                this.button17.Enabled = true;
            else
                this.button17.Enabled = false;
        }

        private void button18_Click(object sender, EventArgs e)
        {
            this.FillAndErase();
        }

        private void listBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void button19_Click(object sender, EventArgs e)
        {
            this.txtErrors.Text = "";
        }

        private void eraseOnRestart_CheckedChanged(object sender, EventArgs e)
        {
            // The per-user Run key makes Windows start the program at this user's next logon; the
            // key is opened writable so the value can be added or removed.
            RegistryKey runKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (this.eraseOnRestart.Checked)
            {
                // StreamWriter with only a path overwrites the file, so the list always holds only
                // the current contents of txtErrFiles.
                StreamWriter streamWriter = new StreamWriter(this.pathFilesToErase);
                streamWriter.WriteLine(this.txtErrFiles.Text);
                streamWriter.Close();
                // The value holds the full executable path, so the program launches from where it
                // is installed, whatever directory is current at logon.
                runKey.SetValue("SecErase", Application.ExecutablePath);
            }
            else
            {
                // Unchecking removes both the saved list and the Run entry, so nothing runs at the
                // next logon.
                File.Delete(this.pathFilesToErase);
                runKey.DeleteValue("SecErase");
            }
            runKey.Close();
        }

        private void SaveFormData()
        {
            // These relative file names resolve against the current directory, which is why the
            // elevation handlers pass Environment.CurrentDirectory as the new process's working
            // directory.
            StreamWriter dataF = new StreamWriter("4736-9586-0948-3284-3382.secerase");
            dataF.WriteLine(this.txtErrFiles.Text);
            dataF.Close();
            string erasedData = "";

            // Items are written one per line, with a trailing newline after each, including the
            // last.
            foreach (var item in listBox1.Items)
            {
                erasedData += item.ToString() + Environment.NewLine;
            }

            string errorredData = "";

            foreach (var item in listBox2.Items)
            {
                errorredData += item.ToString() + Environment.NewLine;
            }

            // listBox1, listBox2 and txtErrors each go to a separate file, so each can be read
            // back on its own.
            StreamWriter streamWriter = new StreamWriter("1265-9865-5542-1126.secerase");
            streamWriter.WriteLine(erasedData);
            streamWriter.Close();
            StreamWriter streamWriter2 = new StreamWriter("1265-9861-5542-1126.secerase");
            streamWriter2.WriteLine(errorredData);
            streamWriter2.Close();
            StreamWriter streamWriter3 = new StreamWriter("1245-9865-5542-1126.secerase");
            streamWriter3.WriteLine(this.txtErrors.Text);
            streamWriter3.Close();
        }

        private void label14_Click(object sender, EventArgs e)
        {
        }

        private void tabPage7_Click(object sender, EventArgs e)
        {
        }

        private void butElev1_Click(object sender, EventArgs e)
        {
            // UseShellExecute must be true for the runas verb to take effect; it starts the same
            // executable through the Windows elevation prompt.
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.WorkingDirectory = Environment.CurrentDirectory;
            info.FileName = Application.ExecutablePath;
            info.Verb = "runas";

            try
            {
                // Saving happens before the launch so the elevated instance can find the files
                // when it starts.
                this.SaveFormData();
                Process.Start(info);
            }
            catch
            {
                // Reached when saving or launching throws, including a declined elevation prompt;
                // the saved files are removed and this instance keeps running with its data in
                // place.
                File.Delete("4736-9586-0948-3284-3382.secerase");
                File.Delete("1265-9865-5542-1126.secerase");
                File.Delete("1265-9861-5542-1126.secerase");
                File.Delete("1245-9865-5542-1126.secerase");
                // The user refused the elevation.
                // Do nothing and return directly ...
                return;
            }

            // Only reached after Process.Start succeeds, so the old instance closes only once the
            // elevated one has been started.
            Application.Exit();  // Quit itself
        }

        private void butElev2_Click(object sender, EventArgs e)
        {
            // Identical to butElev1_Click: save, relaunch with runas, exit on success, clean up
            // and stay open on failure.
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.WorkingDirectory = Environment.CurrentDirectory;
            info.FileName = Application.ExecutablePath;
            info.Verb = "runas";

            try
            {
                this.SaveFormData();
                Process.Start(info);
            }
            catch
            {
                File.Delete("4736-9586-0948-3284-3382.secerase");
                File.Delete("1265-9865-5542-1126.secerase");
                File.Delete("1265-9861-5542-1126.secerase");
                File.Delete("1245-9865-5542-1126.secerase");
                // The user refused the elevation.
                // Do nothing and return directly ...
                return;
            }

            Application.Exit();  // Quit itself
        }

        private void butElev3_Click(object sender, EventArgs e)
        {
            // Identical to butElev1_Click: save, relaunch with runas, exit on success, clean up
            // and stay open on failure.
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.WorkingDirectory = Environment.CurrentDirectory;
            info.FileName = Application.ExecutablePath;
            info.Verb = "runas";

            try
            {
                this.SaveFormData();
                Process.Start(info);
            }
            catch
            {
                File.Delete("4736-9586-0948-3284-3382.secerase");
                File.Delete("1265-9865-5542-1126.secerase");
                File.Delete("1265-9861-5542-1126.secerase");
                File.Delete("1245-9865-5542-1126.secerase");
                // The user refused the elevation.
                // Do nothing and return directly ...
                return;
            }

            Application.Exit();  // Quit itself
        }

        private void tmrDriveProgress_Tick(object sender, EventArgs e)
        {
            // Free space is re-read from the drive named in comboBox3 on every tick and compared
            // with freeSpaceInBytes as the baseline.
            DriveInfo driveInfo = new DriveInfo(this.comboBox3.Text);
            double driveFreeSpace = driveInfo.TotalFreeSpace;
            int num;

            if (this.pseudoRandom)
            {
                // Progress is the share of the baseline free space now used. With a baseline of
                // 1000 and 400 free, that is 600/1000*100 = 60; when eraseED is set, 2 is reserved
                // and the rest is scaled to 98, giving 2 + 58 = 60.
                if (!this.eraseED)
                    num = (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 100.0);
                else
                    num = 2 + (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 98.0);
                // If a bar value outside the control's range or the taskbar call throws, the catch
                // skips the rest of this update without reporting it.
                try
                {
                    this.pb1.Value = num;
                    var taskbar = TaskbarManager.Instance;
                    taskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    taskbar.SetProgressValue(num, 100);
                }
                catch
                {
                }
            }
            if (this.zeros)
            {
                // Same formula as the random-data case.
                if (!this.eraseED)
                    num = (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 100.0);
                else
                    num = 2 + (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 98.0);
                try
                {
                    this.pb1.Value = num;
                    var taskbar = TaskbarManager.Instance;
                    taskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    taskbar.SetProgressValue(num, 100);
                }
                catch
                {
                }
            }
            if (this.dodThreeRounds)
            {
                // Each of three rounds covers 33 points after a start of 1. In round 2 at half
                // full that is 1 + 33 + 16 = 50, and a full round 3 reaches 1 + 66 + 33 = 100.
                num = 1 + 33 * (this.dodRoundNo - 1) + (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 33.0);
                try
                {
                    this.pb1.Value = num;
                    var taskbar = TaskbarManager.Instance;
                    taskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    taskbar.SetProgressValue(num, 100);
                }
                catch
                {
                }
            }
            if (this.dodSevenRounds)
            {
                // Each of seven rounds covers 14 points after a start of 2. In round 3 at half
                // full that is 2 + 28 + 7 = 37, and a full round 7 reaches 2 + 84 + 14 = 100.
                num = 2 + 14 * (this.dodRoundNo - 1) + (int)((this.freeSpaceInBytes - driveFreeSpace) / this.freeSpaceInBytes * 14.0);
                try
                {
                    this.pb1.Value = num;
                    var taskbar = TaskbarManager.Instance;
                    taskbar.SetProgressState(TaskbarProgressBarState.Normal);
                    taskbar.SetProgressValue(num, 100);
                }
                catch
                {
                }
            }
        }

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            // Each method handler acts only when its button becomes checked and clears the other
            // three flags, so at most one progress branch runs per tick.
            if (this.radioButton3.Checked)
            {
                this.pseudoRandom = true;
                this.dodThreeRounds = false;
                this.dodSevenRounds = false;
                this.zeros = false;
            }
        }

        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButton4.Checked)
            {
                this.pseudoRandom = false;
                this.dodThreeRounds = true;
                this.dodSevenRounds = false;
                this.zeros = false;
            }
        }

        private void radioButton6_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButton6.Checked)
            {
                this.pseudoRandom = false;
                this.dodThreeRounds = false;
                this.dodSevenRounds = false;
                this.zeros = true;
            }
        }

        private void radioButton5_CheckedChanged(object sender, EventArgs e)
        {
            // This handler reads the checked state from the sender, so it does nothing if the
            // sender is not a RadioButton.
            RadioButton radio = sender as RadioButton;
            if (radio != null && radio.Checked)
            {
                this.pseudoRandom = false;
                this.dodThreeRounds = false;
                this.dodSevenRounds = true;
                this.zeros = false;
            }
        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit dispose, not during finalization.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
