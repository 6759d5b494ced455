/*
 * Builds the list of files to erase, starts the folder, drive, free-space and browser jobs, and
 * restores the window when a job ends. Every queued path goes into listBox1, and also into
 * listBox2, which AfterErase counts as the files that failed. Button handlers set shared flags
 * such as eraseAllDrive, eraseFreeDrive, eraseCookies, eraseTIF and tempFilesAdded before starting
 * a background worker, and AfterErase reads and clears them. Drive jobs hide the target letter by
 * writing the Explorer NoDrives policy value and ending Explorer processes; UnhideDrive deletes
 * that value again. Timers poll label text and list counts to start the next step and to enable or
 * disable buttons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Web;
using Microsoft.WindowsAPICodePack.Taskbar;
using XCoolForm;

namespace SharpWipe
{    
    public  partial class Form1 : XCoolForm.XCoolForm
    {        
        /// <summary>
        /// Walks the tree under fb1.SelectedPath breadth first. Each file is added to listBox1 and
        /// listBox2 unless it is already there, and each subfolder is queued and recorded in
        /// lstFolders. Because the walk is breadth first, every folder appears in lstFolders after
        /// its parent, which AfterErase relies on when it deletes them in reverse.
        /// </summary>
        void AddFilesToListFolder()
        {
            // Counting starts from the files already listed, so the label shows a running total
            // across several additions. For example, 12 files listed plus 3 new ones shows "15
            // files".
            long count = listBox2.Items.Count;

            Queue<string> queue = new Queue<string>();

            queue.Enqueue(fb1.SelectedPath);

            while (queue.Count > 0)
            {
                string dir = queue.Dequeue();

                try
                {
                    string[] fileNames = Directory.GetFiles(dir);

                    for (int i = 0; i < fileNames.Length; i++) 
                    { 
                        string filename = fileNames[i];
                        
                        // Contains scans the whole list, so each add costs time in proportion to
                        // the files already listed. A path that is already present is neither
                        // added again nor counted twice in listBox2.
                        if (!listBox1.Items.Contains(filename))
                            listBox1.Items.Add(filename);
                        if (!listBox2.Items.Contains(filename))
                            listBox2.Items.Add(filename);

                        count += 1;
                        lblInfo.Text = "Listing files...";
                        lblLeft.Text = count + " files";
                    }

                    string[] subDirs = Directory.GetDirectories(dir);

                    for (int i = 0; i < subDirs.Length; i++)
                    {
                        string subDir = subDirs[i];
                      
                        // Subfolders go into lstFolders so they can be removed once their files
                        // are erased. The root was already added by button9_Click before this walk
                        // starts.
                        lstFolders.Items.Add(subDir);
                        txtErrFolders.Text += subDir + Environment.NewLine;

                        queue.Enqueue(subDir);
                    }
                }
                catch (Exception)
                {
                }

                // Runs once per folder taken from the queue and replaces the running count with
                // the true size of listBox2.
                lblLeft.Visible = true;
                lblLeft.Text = listBox2.Items.Count + " files";
                lblInfo.Text = "";

                if (chkErase.Checked == true)
                {
                    CloseOpt();
                }
            }
        }
        /// <summary>
        /// Does the same breadth-first walk as AddFilesToListFolder, but starts at the drive root
        /// typed or chosen in comboBox1, so the whole drive ends up in listBox1, listBox2 and
        /// lstFolders.
        /// </summary>
        void AddFilesToListDrive2()
        {
            long count = listBox2.Items.Count;

            Queue<string> queue = new Queue<string>();

            queue.Enqueue(comboBox1.Text);

            while (queue.Count > 0)
            {
                string dir = queue.Dequeue();

                try
                {
                    string[] fileNames = Directory.GetFiles(dir);

                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        string filename = fileNames[i];

                        if (!listBox1.Items.Contains(filename))
                            listBox1.Items.Add(filename);
                        if (!listBox2.Items.Contains(filename))
                            listBox2.Items.Add(filename);

                        count += 1;
                        lblInfo.Text = "Listing files...";
                        lblLeft.Text = count + " files";
                    }

                    string[] subDirs = Directory.GetDirectories(dir);

                    for (int i = 0; i < subDirs.Length; i++)
                    {
                        string subDir = subDirs[i];

                        lstFolders.Items.Add(subDir);
                        txtErrFolders.Text += subDir + Environment.NewLine;

                        queue.Enqueue(subDir);
                    }
                }
                catch (Exception)
                {
                }

                lblLeft.Visible = true;
                lblLeft.Text = listBox2.Items.Count + " files";
                lblInfo.Text = "";

                if (chkErase.Checked == true)
                {
                    CloseOpt();
                }
            }
        }
        /// <summary>
        /// Restores the form after any erase job. It first resets the controls and temporary folder
        /// for whichever drive job was flagged, then removes emptied folders and clears the browser
        /// flags. Last, it either opens Form2, shows a result summary, or just resets, depending on
        /// the option check boxes.
        /// </summary>
        void AfterErase()
        {
            TaskbarManager instance = TaskbarManager.Instance;

            tabControl1.Enabled = true;
            //TabPage Advanced

            if (eraseAllDrive == true)
            {
                string drive = comboBox4.Text;
                tmrDriveProgress.Enabled = false;
                lblShowDriveOp.Visible = false;
                checkBox2.Checked = false;
                checkBox2.Enabled = true;
                chkErase.Enabled = true;
                checkBox1.Enabled = true;
                trackBar1.Enabled = true;
                button5.Visible = true;
                lblLeft.Text = "";
                lblLeft.Visible = true;
                label2.Text = "";
                label2.Visible = true;
                eraseAllDrive = false;
                comboBox4.SelectedIndex = -1;

                // FillAndErase builds its path as the drive text plus a backslash, so a root such
                // as "C:\" gives a doubled separator. The delete is therefore tried with both
                // spellings of the drive read before the resets above cleared it, each on its own,
                // and any failure is ignored.
                try { Directory.Delete(drive + "tmpSecErase", true); }
                catch { }
                try { Directory.Delete(drive + "\\tmpSecErase", true); }
                catch { }

                // Clears the NoDrives value set by HideDrive when the drive job started, so the
                // drive shows in Explorer again.
                UnhideDrive();
            }

            //TabPage Folder

            try
            {
                // Goes from the last entry to the first, so deeper folders, which the
                // breadth-first walk added later, are removed before their parents.
                // Directory.Delete without the recursive flag throws on a folder that is not
                // empty, and the catch leaves such a folder in place.
                for (int i = lstFolders.Items.Count - 1; i >= 0; i--)
                {
                    try { Directory.Delete(lstFolders.Items[i].ToString()); }
                    catch
                    {
                    }
                }

                lstFolders.Items.Clear();
            }
            catch { }

            //TabPage Advanced

            if (eraseFreeDrive == true)
            {
                string drive = comboBox2.Text;
                tmrDriveProgress.Enabled = false;
                lblShowDriveOp.Visible = false;
                checkBox2.Checked = false;
                checkBox2.Enabled = true;
                chkErase.Enabled = true;
                checkBox1.Enabled = true;
                trackBar1.Enabled = true;
                button5.Visible = true;
                lblLeft.Text = "";
                lblLeft.Visible = true;
                label2.Text = "";
                label2.Visible = true;
                eraseFreeDrive = false;
                comboBox2.SelectedIndex = -1;

                try { Directory.Delete(drive + "tmpSecErase", true); }
                catch { }
                try { Directory.Delete(drive + "\\tmpSecErase", true); }
                catch { }

                UnhideDrive();
            }

            //TabPage Browsers

            if (eraseCookies == true)
            {
                eraseCookies = false;
                checkBox4.Checked = false;
                button14.Enabled = false;
            }
            if (eraseTIF == true)
            {
                eraseTIF = false;
                checkBox5.Checked = false;
                button15.Enabled = false;
            }
            if (tempFilesAdded == true)
            {
                tempFilesAdded = false;
                button17.Enabled = false;
            }

            //Options

            if (chkShutdown.Checked == true)
            {
                instance.SetProgressState(TaskbarProgressBarState.NoProgress);

                pb1.Value = 0;
                lblLeft.Text = "";
                lblInfo.Text = "";

                // Shrinks the window back to the 412x440 layout. The drive jobs enlarge it to 470
                // to show lblShowDriveOp. Pinning the minimum and maximum sizes to the same value
                // stops the user from resizing it.
                this.Size = new System.Drawing.Size(412, 440);
                this.MaximumSize = new System.Drawing.Size(412, 440);
                this.MinimumSize = new System.Drawing.Size(412, 440);
                             
                timer1.Enabled = false;                   
                timer2.Enabled = false;                   

                this.Visible = false;

                // ShowDialog blocks here until Form2 closes, while this form stays hidden; a
                // cancelled countdown brings it back.
                Form2 frm2 = new Form2();
                frm2.ShowDialog();
                this.Visible = true;
            }
            else
                if(chkStatus.Checked == true)
                {
                    instance.SetProgressState(TaskbarProgressBarState.NoProgress);

                    pb1.Value = 0;

                    this.Size = new System.Drawing.Size(412, 440);
                    this.MaximumSize = new System.Drawing.Size(412, 440);
                    this.MinimumSize = new System.Drawing.Size(412, 440);

                    timer1.Enabled = false;
                    timer2.Enabled = false;                   

                    // Erased is the total queued minus what is left in listBox2, and Failed is
                    // what is left. For example, 10 queued with 2 remaining shows "Erased : 8
                    // files" and "Failed : 2 files".
                    MessageBox.Show("Erased : " + (listBox1.Items.Count - listBox2.Items.Count) + " files" + Environment.NewLine + "Failed : " + listBox2.Items.Count + " files", "SecErase", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    lblLeft.Text = "";
                    lblInfo.Text = "";
                }
            else
            {
                instance.SetProgressState(TaskbarProgressBarState.NoProgress);

                pb1.Value = 0;

                lblLeft.Text = "";
                lblInfo.Text = "";

                this.Size = new System.Drawing.Size(412, 440);
                this.MaximumSize = new System.Drawing.Size(412, 440);
                this.MinimumSize = new System.Drawing.Size(412, 440);
                
                timer1.Enabled = false;                    
                timer2.Enabled = false;                    
            }
        }
        /// <summary>
        /// Fills the free space of the drive in comboBox2 with 5 MiB files (5242880 = 5 × 1024 ×
        /// 1024 bytes) in a tmpSecErase folder. Each path is added to both lists so the normal
        /// erase run overwrites and deletes it. GetFreeSpace returns the number of whole 5 MiB
        /// chunks, so the loop makes that many files.
        /// </summary>
        void FillAndErase()
        {
            double freeChunks;
            string tempName = "~tmpFileSecErase";

            // Strips ":\" so that "D:\" becomes "D", the form GetFreeSpace passes to DriveInfo. A
            // result of -1 means the drive could not be read, and then the loop below runs zero
            // times.
            freeChunks = GetFreeSpace(comboBox2.Text.Replace(":\\", ""));

            MessageBox.Show(freeChunks + "");

            string tempPath;

            if (!Directory.Exists(comboBox2.Text + "\\tmpSecErase"))
                Directory.CreateDirectory(comboBox2.Text + "\\tmpSecErase");
                        
            for (double x = 0; x < freeChunks; x++)
            {
                // The loop counter is a double, so the file names carry its text form, for example
                // "~tmpFileSecErase0", "~tmpFileSecErase1" and so on.
                tempPath = comboBox2.Text + "\\tmpSecErase\\" + tempName + x;
                try
                {
                    using (FileStream tempFile = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // SetLength sets the file's size to 5242880 bytes without writing data
                        // here. A file that cannot be created, for example because the disk is
                        // already full, is skipped silently by the catch.
                        tempFile.SetLength(5242880);

                        if (!listBox1.Items.Contains(tempPath))
                            listBox1.Items.Add(tempPath);
                        if (!listBox2.Items.Contains(tempPath))
                            listBox2.Items.Add(tempPath);
                    }
                }
                catch { }
            }
        }

        private void button7_Click(object sender, EventArgs e)
        {
            // Writes the same NoDrives value that HideDrive writes for drive "D", but does not end
            // Explorer afterwards.
            string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
            Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
            hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("8", 16), Microsoft.Win32.RegistryValueKind.DWord);
            hidedrivescurrentuserkey.Close();
        }
        /// <summary>
        /// Returns the available free space as a count of whole 5 MiB chunks, or -1 if DriveInfo
        /// throws. For example, 1073741824 free bytes / 5242880 = 204.8, which truncates to 204.
        /// </summary>
        private double GetFreeSpace(string drive)
        {
            try
            {
                DriveInfo driveInfo = new DriveInfo(drive);

                double freeSpace = driveInfo.AvailableFreeSpace;
                return Math.Truncate(freeSpace / 5242880);
            }
            catch { return -1; }

        }

        /// <summary>
        /// Picking a drive enables the drive-listing button (button6) and disables the folder one
        /// (button9); butFolder_Click does the reverse, so only one source is active at a time.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            button6.Enabled = true;
            button9.Enabled = false;    
        }
        private void butFolder_Click(object sender, EventArgs e)
        {
            button6.Enabled = false;
            button9.Enabled = true;
            fb1.ShowDialog();
        }
        /// <summary>
        /// delMode 0 marks a file/folder run, while button8_Click sets 1 for free space. The root
        /// folder is recorded in lstFolders before the worker walks it, so AfterErase can remove
        /// the root last. The tab control stays disabled until the listing ends.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            delMode = 0;
            lblInfo.Visible = true;
            lblInfo.Text = "Listing files...";
            lstFolders.Items.Add(fb1.SelectedPath);
            bwAddFromFolder.RunWorkerAsync();
            button9.Enabled = false;
            butFolder.Enabled = false;
            checkBox1.Checked = false;
            tabControl1.Enabled = false;
        }
        /// <summary>
        /// Keeps shutdown and status mutually exclusive. Checking one unchecks the other, which in
        /// turn runs that box's handler.
        /// </summary>
        private void chkShutdown_CheckedChanged(object sender, EventArgs e)
        {
            if (chkShutdown.Checked == true)
            {
                chkStatus.Checked = false;
            }
            ChangeSymbol();
        }
        private void chkStatus_CheckedChanged(object sender, EventArgs e)
        {
            if (chkStatus.Checked == true) chkShutdown.Checked = false;
            ChangeSymbol();
        }
        /// <summary>
        /// Acts as a one-shot trigger: on its first tick it disables itself whether or not
        /// EraseFiles ran.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            if (runEraser == true)
            {
                EraseFiles();
                timer3.Enabled = false;
            }
            else
            {
                MessageBox.Show("no");
                timer3.Enabled = false;
            }
        }
     
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            lblPass.Text = "[" + trackBar1.Value + "]";
        }
        /// <summary>
        /// Free-space erase and whole-drive erase exclude each other. Choosing free space drops the
        /// pass count to 1, and unchecking restores the default of 5; chkDrive_CheckedChanged does
        /// the same for the other mode.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox2.Checked == true)
            {
                comboBox2.Enabled = true;
                button8.Enabled = true;
                chkDrive.Checked = false;
                trackBar1.Value = 1;
                lblPass.Text = "[1]";
                eraseAllDrive = false;  
            }
            else
            {
                comboBox2.SelectedIndex = -1;
                comboBox2.Enabled = false;
                button8.Enabled = false;
                trackBar1.Value = 5;
                lblPass.Text = "[5]";  
            }          
        }
        /// <summary>
        /// Starts the free-space erase for the drive in comboBox2. The sequence is: flag the job,
        /// lock the controls, read the free bytes of the letter held in comboBox3, start the
        /// EraseDriveAll worker, enlarge the window, start the progress timer, then hide the drive.
        /// AfterErase undoes the locks when eraseFreeDrive is set.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            if (comboBox2.Text != "")
            {
                delMode = 1;
                done = 0;
                checkBox2.Enabled = false;
                comboBox2.Enabled = false;
                chkErase.Enabled = false;
                checkBox1.Enabled = false;
                trackBar1.Enabled = false;
                button8.Enabled = false;
                button5.Visible = false;
                lblLeft.Visible = false;
                label2.Visible = false;
                lblInfo.Text = "";
                lblInfo.Visible = true;
                tabControl1.Enabled = false;

                eraseFreeDrive = true;

                // comboBox3 holds the bare letter that comboBox2_SelectedIndexChanged stripped
                // from the selection, so it must have been filled before this runs.
                DriveInfo driveInfo = new DriveInfo(comboBox3.Text); 
                freeSpaceInBytes = driveInfo.TotalFreeSpace;  

                lblShowDriveOp.Text = "Erasing free space from " + comboBox2.Text + "...";
                lblShowDriveOp.Visible = true;

                EraseDriveAll.RunWorkerAsync();
                this.Size = new System.Drawing.Size(412, 470);
                this.MaximumSize = new System.Drawing.Size(412, 470);
                this.MinimumSize = new System.Drawing.Size(412, 470);

                tmrDriveProgress.Enabled = true;

                HideDrive();
            }
            else
                MessageBox.Show("No drive selected", "SecErase");
        }
        /// <summary>
        /// Steps through listBox1 one file per tick, using lblInfo text as the result of the
        /// previous wipe thread. "File erased" starts StartWipeFile2, "Error" starts StartWipeFile,
        /// and any other text waits. The shared filename field is set before the thread starts, so
        /// the thread reads the path chosen here.
        /// </summary>
        private void timer4_Tick(object sender, EventArgs e)
        {
            try
            {
                
                // The single & evaluates both sides. The index check keeps filesStarted within the
                // FilesToDelete files; once filesStarted reaches FilesToDelete, only the final branch
                // runs.
                if (lblInfo.Text == "File erased" & filesStarted < FilesToDelete) 
                {
                    filename = listBox1.Items[filesStarted].ToString();
                    label2.Text = "Deleting " + filename;
                    Thread T = new Thread(StartWipeFile2);
                    T.Start();                    
                    // Remaining count after this file starts. For example, FilesToDelete 10 and
                    // filesStarted 3 shows "6 files left", and filesStarted then becomes 4.
                    lblLeft.Text = (FilesToDelete - filesStarted - 1) + " files left";  
                    filesStarted += 1;
                    timer2.Enabled = true;
                }
                else
                {
                    // On an error the next file still starts, but the files-left label is not
                    // updated.
                    if (lblInfo.Text == "Error" & filesStarted < FilesToDelete)
                    {
                        filename = listBox1.Items[filesStarted].ToString();
                        label2.Text = "Deleting " + filename;
                        Thread T = new Thread(StartWipeFile);
                        T.Start(); 
                        filesStarted += 1;
                        timer2.Enabled = true;
                    }
                    else
                    {
                        timer2.Enabled = true;
                    }
                }
            }
            catch { }
        }
        private void button10_Click(object sender, EventArgs e)
        {
            UnhideDrive();
        }
        /// <summary>
        /// Hides the letter held in comboBox3 by writing a NoDrives DWORD under the current user's
        /// Explorer policies key, then ends Explorer. Each letter's hex value is double the
        /// previous one ("4", "8", "10" = 16, "20" = 32 ...), so each letter has its own bit. A
        /// letter outside C–K that is not "All Drive" writes nothing.
        /// </summary>
        void HideDrive()
        {
            try
            {
                if (comboBox3.Text == "C")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("4", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "D")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("8", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "E")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("10", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "F")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("20", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "G")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("40", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "H")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("80", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "I")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("100", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "J")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("200", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "K")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("400", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
                if (comboBox3.Text == "All Drive")
                {
                    string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                    Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                    hidedrivescurrentuserkey.SetValue("NoDrives", Convert.ToInt32("3ffffff", 16), Microsoft.Win32.RegistryValueKind.DWord);
                    hidedrivescurrentuserkey.Close();

                    RestartExplorer();
                }
            }
            catch
            {
                MessageBox.Show("Drive not hidden", "SecErase", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } 
        }
        /// <summary>
        /// Ends every running process whose name is "explorer". Processes that have already exited
        /// between the listing and Kill throw, and callers catch that.
        /// </summary>
        private void RestartExplorer()
        {
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                Process thisProcess = processes[i];
                if (thisProcess.ProcessName == "explorer") thisProcess.Kill();
            }
        }
        /// <summary>
        /// Removes the NoDrives value so every drive letter is shown again, then ends Explorer.
        /// DeleteValue throws when the value is absent, and the empty catch then skips the Explorer
        /// step as well.
        /// </summary>
        private void UnhideDrive()
        {
            try
            {
                string skey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";
                Microsoft.Win32.RegistryKey hidedrivescurrentuserkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(skey);
                hidedrivescurrentuserkey.DeleteValue("NoDrives");
                hidedrivescurrentuserkey.Close();

                RestartExplorer();
                RestartExplorer();
            }
            catch { } 
        }

        private void button11_Click(object sender, EventArgs e)
        {
            UnhideDrive();
        }
        /// <summary>
        /// Copies the selected root to comboBox3 as a bare letter, so "E:\" becomes "E". HideDrive
        /// and the DriveInfo call in button8_Click both read that form.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBox3.Text = comboBox2.Text.Replace(":\\", "");
        }
        /// <summary>
        /// Fires only when lblLeft shows exactly "0". It then restores the drive controls and
        /// unhides the drive, and turns itself off so this happens once.
        /// </summary>
        private void tmrToUnhide_Tick(object sender, EventArgs e)
        {
            try
            {
                if (lblLeft.Text == "0")
                {
                    checkBox2.Enabled = true;
                    button5.Visible = true;
                    lblLeft.Text = "";
                    lblLeft.Visible = true;
                    label2.Text = "";
                    label2.Visible = true;
                    UnhideDrive();
                    tmrToUnhide.Enabled = false;
                }
            }
            catch { }
        }
        private void tabPage1_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Starts the whole-drive erase after a Yes/No prompt. It flags eraseAllDrive and eraseED,
        /// reads the free bytes of the letter in comboBox3, starts the EraseEntireDrive worker and
        /// enlarges the window. AfterErase clears eraseAllDrive and removes tmpSecErase from the
        /// drive root.
        /// </summary>
        private void button12_Click(object sender, EventArgs e)
        {
            if (comboBox4.Text != "")
            {
                done = 0;
                DialogResult res = MessageBox.Show("Erase entire drive ?", "SecErase", MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes)
                {
                    eraseAllDrive = true;
                    eraseED = true;
                    lblInfo.Text = "";
                    lblInfo.Visible = true;
                    tabControl1.Enabled = false;

                    DriveInfo driveInfo = new DriveInfo(comboBox3.Text);
                    freeSpaceInBytes = driveInfo.TotalFreeSpace;  

                    lblShowDriveOp.Text = "      Erasing drive " + comboBox4.Text + "...";
                    lblShowDriveOp.Visible = true;
                    EraseEntireDrive.RunWorkerAsync();
                    tmrDriveProgress.Enabled = true;
                    this.Size = new System.Drawing.Size(412, 470);
                    this.MaximumSize = new System.Drawing.Size(412, 470);
                    this.MinimumSize = new System.Drawing.Size(412, 470);

                    HideDrive();
                }
            }
            else
                MessageBox.Show("No drive selected", "SecErase");  
        }

        /// <summary>
        /// Mirrors checkBox2_CheckedChanged for the whole-drive mode: checking it unchecks
        /// free-space mode and sets 1 pass, and unchecking it restores 5 passes.
        /// </summary>
        private void chkDrive_CheckedChanged(object sender, EventArgs e)
        {
            if (chkDrive.Checked == true)
            {
                comboBox4.Enabled = true;
                button12.Enabled = true;
                checkBox2.Checked = false;
                trackBar1.Value = 1;
                lblPass.Text = "[1]";
                eraseFreeDrive = false;  
            }
            else
            {
                comboBox4.SelectedIndex = -1;
                comboBox4.Enabled = false;
                button12.Enabled = false;
                trackBar1.Value = 5;
                lblPass.Text = "[5]";  
            }
        }
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBox3.Text = comboBox4.Text.Replace(":\\", "");
        }

        /// <summary>
        /// Polling timer that keeps buttons in step with the lists. It is not event driven, so
        /// changes show up only on the next tick.
        /// </summary>
        private void tmrEnDis_Tick(object sender, EventArgs e)
        {
            // With nothing pending, the remove and erase buttons are disabled, and outside admin
            // mode the drop picture is shown in place of the list.
            if (listBox2.Items.Count == 0)
            {
                button2.Enabled = false;
                button3.Enabled = false;
                button4.Enabled = false;

                if(adminMode == false)
                    pbDrop.Visible = true;

                lblLeft.Text = "";
                lblInfo.Text = "";
            }
            else
            {
                if (listBox2.SelectedIndex != -1)
                    button2.Enabled = true;
                else
                    button2.Enabled = false;

                button3.Enabled = true;
                button4.Enabled = true;
                pbDrop.Visible = false;
            }

            if (txtErrors.Text == "")
            {
                button19.Visible = false;
                eraseOnRestart.Visible = false;
                butElev3.Visible = false;
            }
            else
            {
                button19.Visible = true;
                eraseOnRestart.Visible = true;
                butElev3.Visible = true;

                // Reads filesMoreThan20 before this tick recomputes it below, so this part follows
                // the value from the previous tick.
                if (adminMode == false && filesMoreThan20 == false)
                    picEraseFiles3.Visible = false;
                else
                    if (adminMode == false && filesMoreThan20 == true)
                        picEraseFiles3.Visible = true;  
            }

            // The flag is set once either list holds 20 or more items; below 20 in both it is
            // cleared.
            if (listBox1.Items.Count < 20 && listBox2.Items.Count < 20)
                filesMoreThan20 = false;
            else
                filesMoreThan20 = true;

            // Only non-admin mode changes these controls. In admin mode the elevate buttons and
            // pictures keep whatever state they last had.
            if (adminMode == false && filesMoreThan20 == false)
            {
                butElev1.Enabled = true;
                picRemoveFiles1.Visible = false;
                butElev2.Enabled = true;
                picEraseFiles2.Visible = false;
                butElev3.Enabled = true;                
            }
            else
                if (adminMode == false && filesMoreThan20 == true)
                {
                    butElev1.Enabled = false;
                    picRemoveFiles1.Visible = true;  
                    butElev2.Enabled = false;
                    picEraseFiles2.Visible = true;  
                    butElev3.Enabled = false;                
                }

            if (tabControl1.Enabled == true)
                tabControl1.Cursor = Cursors.Default;
            else
                tabControl1.Cursor = Cursors.WaitCursor;               
        }
        /// <summary>
        /// Starts a temp-file run on the shared EraseBrowserCookies worker. The worker's job is
        /// selected by the three flags, so exactly one of eraseTemp, eraseCookies and eraseTIF is
        /// set true before it starts.
        /// </summary>
        private void button13_Click(object sender, EventArgs e)
        {
            tempFilesAdded = true;
            checkBox3.Enabled = false;
            checkBox4.Enabled = false;
            checkBox5.Enabled = false;
            done = 0;
            eraseTemp = true;
            eraseCookies = false;
            eraseTIF = false;
            button13.Enabled = false;
            checkBox3.Checked = false;

            EraseBrowserCookies.RunWorkerAsync();
        }
        /// <summary>
        /// Expires a cookie in an ASP.NET response by sending a cookie with the same name dated one
        /// day in the past. Nothing is sent unless the request carries that cookie.
        /// </summary>
        public static void DeleteCookie(HttpRequest request, HttpResponse response, string name)
        {
            // instruct the requestor's browser to remove the cookie 
            if (request.Cookies[name] != null)
            {
                HttpCookie myCookie = new HttpCookie(name);
                myCookie.Expires = DateTime.Now.AddDays(-1d); response.Cookies.Add(myCookie);
            }
        }
        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox3.Checked == true)
                button13.Enabled = true;
            else
                button13.Enabled = false;
        }
        /// <summary>
        /// When the button reads "Add", it looks for running browser processes by name, offers to
        /// end them all, then starts the cookie run. The worker starts whether the user answered
        /// Yes or No. Any other button text resets it to "Add" and starts EraseFiles at once.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            if (button14.Text == "Add")
            {
                done = 0;
                eraseCookies = true;
                eraseTIF = false;
                eraseTemp = false;
                runningBrowser = false;
                tempFilesAdded = true;
                checkBox3.Enabled = false;
                checkBox4.Enabled = false;
                checkBox5.Enabled = false;

                if (Process.GetProcessesByName("chrome").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }
                if (Process.GetProcessesByName("firefox").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }
                if (Process.GetProcessesByName("iexplore").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }
                if (Process.GetProcessesByName("safari").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }
                if (Process.GetProcessesByName("opera").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }

                Process[] processRunning;

                // If the user agrees, every process with one of the five names is killed without
                // any request to close, so unsaved work in those browsers is lost.
                if (runningBrowser == true)
                {
                    DialogResult res = MessageBox.Show("One or more browsers is currently running\nDo you wish to close it ?", "SecErase", MessageBoxButtons.YesNo);

                    if (res == DialogResult.Yes)
                    {
                        processRunning = Process.GetProcessesByName("iexplore");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                        processRunning = Process.GetProcessesByName("chrome");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                        processRunning = Process.GetProcessesByName("firefox");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                        processRunning = Process.GetProcessesByName("safari");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                        processRunning = Process.GetProcessesByName("opera");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                    }
                }

                // Cleared before the worker starts, so the next click begins its browser check
                // from false.
                runningBrowser = false;
                EraseBrowserCookies.RunWorkerAsync();

                checkBox4.Checked = false;
                button14.Enabled = false;
            }
            else
            {
                lblInfo.Text = "";
                button14.Text = "Add";
                EraseFiles();
            }
        }
        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox4.Checked == true)
                button14.Enabled = true;
            else
                button14.Enabled = false;  
        }
        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox5.Checked == true)
                button15.Enabled = true;
            else
                button15.Enabled = false; 
        }
        /// <summary>
        /// Same pattern as button14_Click but only checks Internet Explorer, and sets eraseTIF as
        /// the worker's sole job. As with cookies, the worker starts whatever the user answers.
        /// </summary>
        private void button15_Click(object sender, EventArgs e)
        {
            if (button15.Text == "Add")
            {
                tempFilesAdded = true;
                checkBox3.Enabled = false;
                checkBox4.Enabled = false;
                checkBox5.Enabled = false;
                runningBrowser = false;
                done = 0;
                
                if (Process.GetProcessesByName("iexplore").Length == 0)
                {
                }
                else
                {
                    runningBrowser = true;
                }

                Process[] processRunning;

                if (runningBrowser == true)
                {
                    DialogResult res = MessageBox.Show("Internet Explorer is currently running\nDo you wish to close it ?", "SecErase", MessageBoxButtons.YesNo);

                    if (res == DialogResult.Yes)
                    {
                        processRunning = Process.GetProcessesByName("iexplore");

                        foreach (Process process in processRunning)
                        {
                            try { process.Kill(); }
                            catch (InvalidOperationException) { }
                        }
                    }
                }
                
                eraseTemp = false;
                eraseCookies = false;
                eraseTIF = true;
                checkBox5.Checked = false;
                button15.Enabled = false;
                
                EraseBrowserCookies.RunWorkerAsync();
                
            }
        }

        private void button16_Click(object sender, EventArgs e)
        {
            Form2 frm = new Form2();
            frm.ShowDialog();
        }

        /// <summary>
        /// modeSec selects the mode in which the pass count is user-adjustable, so the pass track
        /// bar is enabled only while radioButton2 is checked and disabled again by radioButton1.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton2.Checked == true)
            {
                modeSec = true;

                trackBar1.Enabled = true;
            }
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked == true)
            {
                modeSec = false;

                trackBar1.Enabled = false;
            }
        }
       
        
    }
}
