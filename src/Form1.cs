/*
 * Runs a window that queues files, erases them one at a time and cleans up afterwards. listBox2 is
 * the visible queue the user edits, listBox1 is a hidden working copy that is erased in order by
 * index filesStarted, and listBox3 counts finished files. Files arrive by drag-and-drop, by file
 * dialog or through a breadth-first drive walk, and every path adds to both lists while skipping
 * duplicates.
 * EraseFiles locks the UI and either starts the NormalErase worker or starts timer1, which
 * launches one StartWipeFile thread per tick, while timer2 updates progress and re-arms timer1 or
 * timer4. WipeDone records each finished file, and once all are done it deletes collected folders,
 * clears saved resume state and unlocks the UI.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;
using System.Security.Principal;
using Microsoft.WindowsAPICodePack.Taskbar;

using System.IO;
using System.Runtime.InteropServices;
using XCoolForm;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace SharpWipe
{
    public partial class Form1 : XCoolForm.XCoolForm
    {
        int IndexToRemove, FilesToDelete, filesStarted, done, delMode, pb, dodRoundNo;
        bool prevUnerasedFiles, modeSec = true, firstTime = true, adminMode, eraseFreeDrive,
            eraseAllDrive, eraseED, eraseCookies, eraseTIF, eraseTemp, tempFilesAdded,
            runningBrowser, runEraser, filesMoreThan20, pseudoRandom = true, zeros, dodThreeRounds,
            dodSevenRounds;
        double freeSpaceInBytes;
        string filename, draggedFolder, CurFile, prevlblLeft;
        // Absolute, because the Run key starts the program from any folder.
        string pathFilesToErase = Path.Combine(Application.StartupPath, "FilesToErase.lst");
        byte[] fillBuffer = new byte[16777216];
        Wipe wipe = new Wipe();

        const int BCM_SETSHIELD = 0x160C;

        [DllImport("user32")]
        static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, IntPtr lParam);

        // The stream behind the last CreateFile handle. Mono's FileStream does not close a handle
        // it is given, so the drive fill closes this one after each round to free its space.
        FileStream createdFile;

        /// <summary>
        /// Opens path as kernel32's CreateFile would, through a managed FileStream (Mono has no
        /// CreateFile). The stream is kept from finalizing, so the handle stays open for its
        /// caller, which wraps it in a FileStream of its own.
        /// </summary>
        SafeFileHandle CreateFile(string path, FileAccess access, FileShare share,
            IntPtr securityAttributes, FileMode mode, int flags, IntPtr template)
        {
            createdFile = new FileStream(path, mode, access, share, 1, (FileOptions)flags);
            GC.SuppressFinalize(createdFile);
            return createdFile.SafeFileHandle;
        }

        public Form1()
        {
            InitializeComponent();
            wipe.PassInfoEvent += new PassInfoEventHandler(wipe_PassInfoEvent);
            wipe.WipeDoneEvent += new WipeDoneEventHandler(wipe_WipeDoneEvent);
            wipe.WipeErrorEvent += new WipeErrorEventHandler(wipe_WipeErrorEvent);
        }


        /// <summary>
        /// Records one finished file by removing the entry at IndexToRemove from the visible queue
        /// and adding a placeholder to listBox3. The count of listBox3 is the completion counter,
        /// and the batch-end block runs only when it equals listBox1's count.
        /// </summary>
        private void WipeDone(bool failed = false)
        {
            // A failed file stays in the visible queue, so the next removal index steps past it.
            lblInfo.Text = failed ? "Error" : "File erased";
            if (failed) IndexToRemove++;
            else listBox2.Items.RemoveAt(IndexToRemove);
            listBox3.Items.Add("S");
            // Example: with FilesToDelete 10 and filesStarted at 4, the label reads "6 files left".
            lblLeft.Text = FilesToDelete - filesStarted + " files left";
            
          
            // Completion is judged by finished wipes, not by threads started, because timer1
            // advances filesStarted as soon as it launches a thread.
            if (listBox1.Items.Count == listBox3.Items.Count)
            {
                // done = 1 makes timer2 clear the taskbar progress and shrink the window back to
                // its normal height.
                done = 1;
                lblInfo.Text = "Done";
                label2.Text = "";


                button17.Enabled = false;
                
                // A missing resume file or Run value throws here and is swallowed, so folder
                // cleanup and UI reset still run.
                try
                {
                    // The saved list and the Run-key value named SecErase are removed only when
                    // this batch was reloaded from an unfinished run and no errors were recorded.
                    // Removing the value means the Run key no longer starts the program at logon.
                    if ((prevUnerasedFiles == true))
                    {
                        if (txtErrors.Text == "")
                        {
                            System.IO.File.Delete(pathFilesToErase);
                            RegistryKey rk2 = Registry.CurrentUser.OpenSubKey
                            ("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                            rk2.DeleteValue("SecErase");
                            rk2.Close();

                        }
                        
                         
                        
                    }
               
                }
                catch (Exception)
                {

                }
               
                
                try
                {
                    // Walks lstFolders from the end backward. Drive listing adds parents before
                    // children, so the deepest folders are deleted before their parents.
                    // Directory.Delete without the recursive flag removes only empty folders, so a
                    // folder that still holds files throws, and the inner catch skips it.
                    for (int y = lstFolders.Items.Count - 1; y >= 0; y--)
                    {
                        try
                        {
                            System.IO.Directory.Delete(lstFolders.Items[y].ToString());
                            
                            
                        }
                        catch (Exception)
                        {

                         

                        }
                    }
                    lstFolders.Items.Clear();
                }
                catch (Exception)
                {

               
                }
                AfterErase();
               
                // Rebuilds the working list from whatever remains in the visible queue, so
                // listBox1 again mirrors listBox2 for the next run.
                listBox1.Items.Clear();

                // Stopping the timers ends thread launching and progress updates. Otherwise
                // timer2 would keep re-arming timer1 or timer4. The completion counter is
                // cleared for the next batch, whichever button starts it.
                timer1.Enabled = false;
                timer2.Enabled = false;
                timer4.Enabled = false;
                listBox3.Items.Clear();
                foreach(object obj in listBox2.Items)
                {
                    if (listBox1.Items.Contains(obj) == false)
                        listBox1.Items.Add(obj);
                }
                // Resetting the index and the removal position makes the next batch start at the
                // first entry.
                filesStarted = 0;
                IndexToRemove=0;
                button1.Enabled = true;
                button2.Enabled = true;
                button3.Enabled = true;
                button4.Enabled = true;
               
            }
        }

        /// <summary>
        /// Erases the single file picked in buttOpenFile_Click on a separate thread so the window
        /// stays responsive.
        /// </summary>
        private void buttWipe_Click(object sender, EventArgs e)
        {
           Thread thr = new Thread(StartWipeFile);
           thr.Start();

           

        }
 
        

        /// <summary>
        /// Thread entry point that passes the shared filename field and the current trackBar1 value
        /// to wipe.WipeFile. Because filename is a field, it must be set before the thread starts,
        /// which is why timer1 assigns it just before launching.
        /// </summary>
        private void StartWipeFile()
        {

            wipe.WipeFile(filename, trackBar1.Value);
        }


        /// <summary>
        /// Makes the same call as StartWipeFile.
        /// </summary>
        private void StartWipeFile2()
        {


            wipe.WipeFile(filename, trackBar1.Value);
        }

        /// <summary>
        /// Accepts the drag only when it carries a file list. For any other data the effect is left
        /// unchanged.
        /// </summary>
        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == true)
                e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Every dropped path, whether file or folder, goes into both lists with duplicates
        /// skipped, which keeps the hidden and visible queues in step. Any failure, such as data
        /// that is not a string array, is ignored.
        /// </summary>
        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

                for (int i = 0; i < files.Length; i++)
                {
                    
                        if (!listBox1.Items.Contains(files[i]))
                            listBox1.Items.Add(files[i]);
                        if (!listBox2.Items.Contains(files[i]))
                            listBox2.Items.Add(files[i]);
                    

                }
                pbDrop.Visible = true;
                lblLeft.Text = listBox1.Items.Count + " files";
            }
            catch
            {

            }

        }

        /// <summary>
        /// Picks one file for buttWipe_Click. Cancelling the dialog leaves filename unchanged.
        /// </summary>
        private void buttOpenFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            if (DialogResult.OK == openFileDialog1.ShowDialog())
            {
                filename = openFileDialog1.FileName;
                txtFileName.Text = filename;

            }
        }


        /// <summary>
        /// Runs on the UI thread, invoked from the thread that button1_Click starts after the
        /// dialog has closed, so ofd.FileNames already holds the selection. Duplicates are checked
        /// in each list separately.
        /// </summary>
        private void AddFilesToListButton()
        {

            string[] files = ofd.FileNames;

            foreach (string file in files)
            {
                if (!listBox1.Items.Contains(file))
                    listBox1.Items.Add(file);
                if (!listBox2.Items.Contains(file))
                    listBox2.Items.Add(file);

            }
            lblLeft.Text = listBox1.Items.Count + " files";

        }
        /// <summary>
        /// Multiselect lets several files be chosen at once. InitialDirectory is reset on every
        /// open.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            lblLeft.Visible = true;
            ofd.InitialDirectory = "";
            ofd.Multiselect = true;
            DialogResult dr = ofd.ShowDialog();
            if (DialogResult.OK == dr)
            {

                Thread thr1 = new Thread(() => Invoke(new MethodInvoker(AddFilesToListButton)));
                thr1.Start();

            }

        }

        /// <summary>
        /// Removes the selected entry from the visible queue, then rebuilds listBox1 from listBox2
        /// so the working copy matches. With no selection the index is -1, so nothing is removed,
        /// but the rebuild still runs.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (listBox2.SelectedIndex >= 0)
                listBox2.Items.RemoveAt(listBox2.SelectedIndex);

            listBox1.Items.Clear();
            foreach (object obj in listBox2.Items)
            {
                listBox1.Items.Add(obj);
            }
            // Any nonzero count shows "N files". An empty queue clears the label instead of
            // showing "0 files".
            if (listBox1.Items.Count + " files" != "0 files")
                lblLeft.Text = listBox1.Items.Count + " files";
            else
                lblLeft.Text = "";
        }

        /// <summary>
        /// Empties both queues. lstFolders and listBox3 are left as they are.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            listBox1.Items.Clear();
            listBox2.Items.Clear();
            lblLeft.Text = "";
        }
        /// <summary>
        /// Starts a batch only if something is queued. It records the batch size, fixes the window
        /// at 412×470 (timer2 later sets 412×440) and disables the tabs and list buttons. It sets
        /// lblInfo to "File erased" because timer1_Tick launches the next file only while the label
        /// reads that text. modeSec chooses between the NormalErase worker and the timer-driven,
        /// one-thread-per-file path.
        /// </summary>
        private void EraseFiles()
        {
            if (listBox1.Items.Count > 0)
            {
                
                FilesToDelete = listBox1.Items.Count;
                done = 0;
                this.Size = new Size(412, 470);
                this.MaximumSize = new Size(412, 470);
                this.MinimumSize = new Size(412, 470);
                tabControl1.Enabled = false;
                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;
                button4.Enabled = false;
                lblInfo.Text = "File erased";
                if (modeSec == false) NormalErase.RunWorkerAsync();
                else timer1.Enabled = true;
                lblInfo.Visible = true;
                
                
   

            }
        }
        /// <summary>
        /// Same start-up as EraseFiles, except it disables the drive controls and hides several
        /// labels instead of the tabs. In the timer path it starts timer4, which timer2 re-arms
        /// only when delMode is nonzero.
        /// </summary>
        private void EraseFiles2()
        {
            if (listBox1.Items.Count > 0)
            {
                FilesToDelete = listBox1.Items.Count;
                done = 0;
                this.Size = new Size(412, 470);
                this.MaximumSize = new Size(412, 470);
                this.MinimumSize = new Size(412, 470);
                comboBox2.Enabled = false;
                button8.Enabled = false;
                button5.Visible = false;
                lblLeft.Visible = false;
                label2.Visible = false;

                button1.Enabled = false;
                button2.Enabled = false;
                button3.Enabled = false;
                button4.Enabled = false;
                lblInfo.Text = "File erased";
                if (modeSec == false) NormalErase.RunWorkerAsync();
                else timer4.Enabled = true;
                lblInfo.Visible = true;
                
            }
        }
        /// <summary>
        /// Clears the completion counter and error boxes before a run. WipeDone compares listBox3
        /// against listBox1, so leftover placeholders would end a new batch at the wrong point.
        /// delMode 0 makes timer2 keep re-arming timer1.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            listBox3.Items.Clear();
            done = 0;
            delMode = 0;
            txtErrFiles.Text = "";
            txtErrFolders.Text = "";
            EraseFiles();
            if (modeSec == false) done = 0;
        }

        private void txtFileName_TextChanged(object sender, EventArgs e)
        {
            label2.Text = "Deleting "+txtFileName.Text;
        }


        /// <summary>
        /// Shows one icon for the after-erase action. Shutdown wins if both boxes are checked, and
        /// with neither checked the icon is hidden.
        /// </summary>
        private void ChangeSymbol()
        {
            if (chkShutdown.Checked == true)
            {
                pictureBox2.Image = picShut.Image;
                toolTip1.SetToolTip(pictureBox2,"Shutdown after Erase");
                pictureBox2.Visible = true;
            }
            else if (chkStatus.Checked == true)
            {
                pictureBox2.Image = picStatus.Image;
                toolTip1.SetToolTip(pictureBox2, "Show Status after Erase");
                pictureBox2.Visible = true;
            }
            else pictureBox2.Visible = false;
        }
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        /// <summary>
        /// True when the current Windows identity is in the built-in Administrators role. It is
        /// evaluated fresh on every read, and under UAC a non-elevated token does not report that
        /// role.
        /// </summary>
        public bool IsElevated
        {
            get
            {
                WindowsIdentity id = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(id);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Hides the drop hint and stops tmrEnDis while a drag hovers over the list. The drop
        /// handler or leaving the list turns the timer back on.
        /// </summary>
        private void listBox2_DragEnter(object sender, DragEventArgs e)
        {
            tmrEnDis.Enabled = false;
            pbDrop.Visible = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// A path that is not a folder is treated as a file and queued in both lists. A folder is
        /// recorded in lstFolders for later deletion, and all the dropped folders are handed to
        /// bwAddFromDrag at once, after the loop. Example: "C:\docs\a.txt" is queued, while
        /// "C:\docs\old" goes to the worker.
        /// </summary>
        private void listBox2_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                List<string> folders = new List<string>();

                for (int i = 0; i < files.Length; i++)
                {
                    if (!Directory.Exists(files[i]))
                    {
                        if (!listBox1.Items.Contains(files[i]))
                            listBox1.Items.Add(files[i]);
                        if (!listBox2.Items.Contains(files[i]))
                            listBox2.Items.Add(files[i]);
                    }

                    else
                    {
                        draggedFolder = files[i];
                        lstFolders.Items.Add(draggedFolder);

                        folders.Add(draggedFolder);
                        
                    }

                   


                }
                if (folders.Count > 0)
                    bwAddFromDrag.RunWorkerAsync(folders);
                    
                tmrEnDis.Enabled = true;
                lblLeft.Text = listBox1.Items.Count + " files";
            }
            catch
            {

            }

        }

        /// <summary>
        /// Leaving the list re-enables tmrEnDis and clears draggedFolder, the last folder dropped.
        /// </summary>
        private void listBox2_MouseLeave(object sender, EventArgs e)
        {
            tmrEnDis.Enabled = true;
            draggedFolder = "";
        }

       

        private void Form1_Load(object sender, EventArgs e)
        {

           
            // listBox2 takes on listBox1's look and size and becomes the only visible queue.
            // listBox1 stays hidden as the working copy.
            listBox2.BackColor = listBox1.BackColor;
            label14.Parent = eraseOnRestart;
            listBox2.Size = listBox1.Size;
            listBox1.Visible = false;
            
         
            
            eraseFreeDrive = false;


            // If preventing sleep fails, the error is ignored and loading continues.
            try
            {
                NativeMethods.PreventSleep();
            }
            catch
            {

            }

            pictureBox2.Image = picStatus.Image;

           
            // Each WMI property is read in its own try, so a missing or null value, such as
            // CSDVersion on a system without a service pack, appends an "Unknown" line instead of
            // stopping the rest.
            try
            {
                ManagementObjectSearcher query1 = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                ManagementObjectSearcher query2 = new ManagementObjectSearcher("SELECT * FROM Win32_DisplayConfiguration");
                try
                {
                    foreach (ManagementObject mo in query1.Get())
                    {
                        try
                        {
                            txtSysInfo.Text = txtSysInfo.Text + Environment.NewLine + Environment.NewLine + "Operating System : " + mo["Caption"].ToString();
                        }
                        catch { txtSysInfo.Text += Environment.NewLine + Environment.NewLine + "Operating System : " + "Unknown"; }
                        try
                        {
                            txtSysInfo.Text += Environment.NewLine + Environment.NewLine + mo["OSArchitecture"].ToString();
                        }
                        catch { txtSysInfo.Text += Environment.NewLine + Environment.NewLine + "Architecture : Unknown"; }
                        try
                        {
                            txtSysInfo.Text += Environment.NewLine + Environment.NewLine + mo["CSDVersion"].ToString();
                        }
                        catch { txtSysInfo.Text += Environment.NewLine + Environment.NewLine + "Operating System Service Pack : Unknown" ; }
                    }
                    tmrAddInfo.Enabled = true;
                    // Only the Description of each display configuration is appended, as the
                    // graphics card name.
                    foreach (ManagementObject mo in query2.Get())
                    {
                        foreach (PropertyData prop in mo.Properties)
                        {
                            if (prop.Name == "Description")
                            {
                                txtSysInfo.Text += Environment.NewLine + Environment.NewLine + "Graphic card : " + prop.Value.ToString();
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            catch { }

            // Without elevation, the drive, free-space and erase-on-restart options are disabled
            // and adminMode is false. With elevation, they are enabled, the shield buttons are
            // disabled and saved form data from an earlier run is reloaded. If the role check
            // itself throws, only checkBox2 and chkDrive are disabled.
            try
            {
                if (IsElevated != true)
                {
                    checkBox2.Enabled = false;
                    checkBox3.Enabled = false;
                    checkBox4.Enabled = false;
                    checkBox5.Enabled = false;
                    chkDrive.Enabled = false;
                    groupBox2.Enabled = false;
                    eraseOnRestart.Enabled = false;
                    label14.Visible = true;
                    adminMode = false;
                }
                else
                {
                    checkBox2.Enabled = true;
                    checkBox3.Enabled = true;
                    checkBox4.Enabled = true;
                    checkBox5.Enabled = true;
                    chkDrive.Enabled = true;
                    eraseOnRestart.Enabled = true;
                    label14.Visible = false;
                    butElev1.Enabled = false;
                    butElev2.Enabled = false;
                    butElev3.Enabled = false;
                    groupBox2.Enabled = true;
                    pbDrop.Visible = false;
                    adminMode = true;
                    label15.Visible = true;

                    ReadFormData();


                }
            }
            catch { checkBox2.Enabled = false; chkDrive.Enabled = false; }

            // Each logical drive root, such as "C:\", is added to all three drive pickers.
            string[] drives = Environment.GetLogicalDrives();

            for (int i = 0; i < drives.Length; i++)
            {
                comboBox1.Items.Add(drives[i]);
                comboBox2.Items.Add(drives[i]);
                comboBox4.Items.Add(drives[i]);
            }
            // Reloads the saved unerased list into both queues and drops the last line read from
            // each. Success sets prevUnerasedFiles so that WipeDone later removes the saved list
            // and the Run value. A missing file throws before the flag is set.
            try
            {
                string[] saved = File.ReadAllLines(pathFilesToErase);
                if (!this.listBox1.Items.Contains(saved)) this.listBox1.Items.AddRange(saved);
                if (!this.listBox2.Items.Contains(saved)) this.listBox2.Items.AddRange(saved);
                listBox1.Items.RemoveAt(listBox1.Items.Count - 1);
                listBox2.Items.RemoveAt(listBox2.Items.Count - 1);
                prevUnerasedFiles = true;
                runEraser = true;
                timer3.Enabled = true;

            }
            catch (Exception) { }
            // BCM_SETSHIELD sent through SendMessage draws the elevation shield on these buttons,
            // and the native button draws it only with FlatStyle.System.
            butElev1.FlatStyle = FlatStyle.System;
            SendMessage(butElev1.Handle, BCM_SETSHIELD, 0, (IntPtr)1);
            butElev2.FlatStyle = FlatStyle.System;
            SendMessage(butElev2.Handle, BCM_SETSHIELD, 0, (IntPtr)1);
            butElev3.FlatStyle = FlatStyle.System;
            SendMessage(butElev3.Handle, BCM_SETSHIELD, 0, (IntPtr)1);
            button2.FlatStyle = FlatStyle.System;
            button1.FlatStyle = FlatStyle.System;
            button3.FlatStyle = FlatStyle.System;
            button4.FlatStyle = FlatStyle.System;
            button8.FlatStyle = FlatStyle.System;
            button12.FlatStyle = FlatStyle.System;
            button13.FlatStyle = FlatStyle.System;
            button14.FlatStyle = FlatStyle.System;
            button15.FlatStyle = FlatStyle.System;
            button17.FlatStyle = FlatStyle.System;
            butFolder.FlatStyle = FlatStyle.System;
            button6.FlatStyle = FlatStyle.System;
            button9.FlatStyle = FlatStyle.System;
            comboBox1.FlatStyle = FlatStyle.System;
            // Re-applies the two admin-only check boxes from adminMode after the rest of the
            // setup.
            if (adminMode == true)
            {
                checkBox2.Enabled = true;
                chkDrive.Enabled = true;
            }
            else
            {
                checkBox2.Enabled = false;
                chkDrive.Enabled = false;
            }
           
        }

        /// <summary>
        /// Creates a file at path and writes a 16 MiB buffer of random bytes into it repeatedly
        /// until a write fails or the worker asks to cancel, then deletes the file. Any existing
        /// file is deleted first because CreateNew fails when the path exists. The same buffer is
        /// reused for every write, so the content repeats every 16777216 bytes.
        /// </summary>
        private void WriteFileSeq(string path, BackgroundWorker worker)
        {


            new FileInfo(path).Delete();

            Random random = new Random();
            for (int i = 0; i < fillBuffer.Length; i++)
            {
                fillBuffer[i] = (byte)random.Next(0, 255);
            }

            // Opens through CreateFile to obtain a SafeFileHandle with no sharing, so no other
            // handle can open the file while it is being filled.
            SafeFileHandle fileHandle = CreateFile(
   path,
   FileAccess.ReadWrite,
   FileShare.None,
   IntPtr.Zero,
   FileMode.CreateNew,
   0x60000000,
   IntPtr.Zero);

            if (fileHandle.IsInvalid)
            {
                // Throw an exception with the Win32 error code
                throw new IOException("SecErase could not open file stream",
                    new System.ComponentModel.Win32Exception());
            }

            // Wraps the handle in a FileStream with a 16777216-byte buffer, opened for
            // asynchronous use.
            var writeFs = new FileStream(fileHandle, FileAccess.ReadWrite,
    fillBuffer.Length, true);
            bool shouldContinue = true;
            // Cancellation is checked before each write, but the write in that same pass still
            // runs, so one more block is written after a cancel request. A failing write, such as
            // one on a full disk, is the normal way out through the catch.
            while (shouldContinue == true)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {

                        shouldContinue = false;

                    }
                    writeFs.Write(fillBuffer, 0, fillBuffer.Length);
                }
                catch
                {
                    shouldContinue = false;


                }
            }
            // The stream is flushed and closed before the delete, because the open handle shares
            // nothing and would block the deletion.
            writeFs.Flush();
            writeFs.Close();

            new FileInfo(path).Delete();
          
        }

        /// <summary>
        /// Same sequence as WriteFileSeq, but the buffer is filled with zero bytes.
        /// </summary>
        private void WriteFileSeq0(string path, BackgroundWorker worker)
        {


            new FileInfo(path).Delete();

            for (int i = 0; i < fillBuffer.Length; i++)
            {
                fillBuffer[i] = 0;
            }

            SafeFileHandle fileHandle = CreateFile(
   path,
   FileAccess.ReadWrite,
   FileShare.None,
   IntPtr.Zero,
   FileMode.CreateNew,
   0x60000000,
   IntPtr.Zero);

            if (fileHandle.IsInvalid)
            {
                // Throw an exception with the Win32 error code
                throw new IOException("SecErase could not open file stream",
                    new System.ComponentModel.Win32Exception());
            }

            var writeFs = new FileStream(fileHandle, FileAccess.ReadWrite,
    fillBuffer.Length, true);
            bool shouldContinue = true;
            while (shouldContinue == true)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {

                        shouldContinue = false;

                    }
                    writeFs.Write(fillBuffer, 0, fillBuffer.Length);
                }
                catch
                {
                    shouldContinue = false;


                }
            }
            writeFs.Flush();
            writeFs.Close();

            new FileInfo(path).Delete();


        }

        /// <summary>
        /// Same sequence as WriteFileSeq, but every buffer byte is 0x05.
        /// </summary>
        private void WriteFileSeqSingle(string path, BackgroundWorker worker)
        {


            new FileInfo(path).Delete();

            for (int i = 0; i < fillBuffer.Length; i++)
            {
                fillBuffer[i] = 0x05;
            }

            SafeFileHandle fileHandle = CreateFile(
   path,
   FileAccess.ReadWrite,
   FileShare.None,
   IntPtr.Zero,
   FileMode.CreateNew,
   0x60000000,
   IntPtr.Zero);

            if (fileHandle.IsInvalid)
            {
                // Throw an exception with the Win32 error code
                throw new IOException("SecErase could not open file stream",
                    new System.ComponentModel.Win32Exception());
            }

            var writeFs = new FileStream(fileHandle, FileAccess.ReadWrite,
    fillBuffer.Length, true);
            bool shouldContinue = true;
            while (shouldContinue == true)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {

                        shouldContinue = false;

                    }
                    writeFs.Write(fillBuffer, 0, fillBuffer.Length);
                }
                catch
                {
                    shouldContinue = false;


                }
            }
            writeFs.Flush();
            writeFs.Close();

            new FileInfo(path).Delete();


        }

        /// <summary>
        /// Same sequence as WriteFileSeq, but every buffer byte is 0x01.
        /// </summary>
        private void WriteFileSeq1(string path, BackgroundWorker worker)
        {


            new FileInfo(path).Delete();

            for (int i = 0; i < fillBuffer.Length; i++)
            {
                fillBuffer[i] = 0x1;
            }

            SafeFileHandle fileHandle = CreateFile(
   path,
   FileAccess.ReadWrite,
   FileShare.None,
   IntPtr.Zero,
   FileMode.CreateNew,
   0x60000000,
   IntPtr.Zero);

            if (fileHandle.IsInvalid)
            {
                // Throw an exception with the Win32 error code
                throw new IOException("SecErase could not open file stream",
                    new System.ComponentModel.Win32Exception());
            }

            var writeFs = new FileStream(fileHandle, FileAccess.ReadWrite,
    fillBuffer.Length, true);
            bool shouldContinue = true;
            while (shouldContinue == true)
            {
                try
                {
                    if (worker.CancellationPending == true)
                    {

                        shouldContinue = false;

                    }
                    writeFs.Write(fillBuffer, 0, fillBuffer.Length);
                }
                catch
                {
                    shouldContinue = false;


                }
            }
            writeFs.Flush();
            writeFs.Close();

            new FileInfo(path).Delete();


        }

        /// <summary>
        /// Restores state from four fixed files in the working directory and then deletes them. The
        /// first fills both queues and also supplies txtErrFiles, the next two add to listBox1 and
        /// listBox2 separately, and the last supplies txtErrors. Any missing file throws into the
        /// empty catch, so the deletions at the end run only when all four were read.
        /// </summary>
        private void ReadFormData()
        {
            try
            {



                string[] saved = File.ReadAllLines("4736-9586-0948-3284-3382.secerase");


                if (!this.listBox1.Items.Contains(saved)) this.listBox1.Items.AddRange(saved);
                if (!this.listBox2.Items.Contains(saved)) this.listBox2.Items.AddRange(saved);
                // Drops the last line read from each list.
                listBox1.Items.RemoveAt(listBox1.Items.Count - 1);
                listBox2.Items.RemoveAt(listBox2.Items.Count - 1);



                string errFiles;

                using (var reader = new StreamReader("4736-9586-0948-3284-3382.secerase", Encoding.UTF8))
                {
                    errFiles = reader.ReadToEnd();
                }

                // Drops the final line break that WriteLine added; for example "a\r\nb\r\n"
                // becomes "a\r\nb" on Windows, and an empty list "\n" becomes "" elsewhere.
                txtErrFiles.Text = errFiles.Substring(0, errFiles.Length - Environment.NewLine.Length);



                string[] saved1 = File.ReadAllLines("1265-9865-5542-1126.secerase");

                if (!this.listBox1.Items.Contains(saved1)) this.listBox1.Items.AddRange(saved1);
                this.listBox1.Items.RemoveAt(listBox1.Items.Count - 1);

                string[] saved2 = File.ReadAllLines("1265-9861-5542-1126.secerase");

                if (!this.listBox2.Items.Contains(saved2)) this.listBox2.Items.AddRange(saved2);
                this.listBox2.Items.RemoveAt(listBox2.Items.Count - 1);
                var objReader = new System.IO.StreamReader("1245-9865-5542-1126.secerase");
                string errors = objReader.ReadToEnd();
                objReader.Close();

                txtErrors.Text = errors;

                // Text of two characters or fewer, such as a lone line break, counts as no errors.
                // That lets WipeDone's empty check pass later.
                if (txtErrors.Text.Length <= 2)
                {
                    txtErrors.Text = "";
                }

                lblLeft.Text = listBox1.Items.Count + " files";

                System.IO.File.Delete("4736-9586-0948-3284-3382.secerase");
                System.IO.File.Delete("1265-9865-5542-1126.secerase");
                System.IO.File.Delete("1265-9861-5542-1126.secerase");
                System.IO.File.Delete("1245-9865-5542-1126.secerase");




            }
            catch
            {



            }

        }



        /// <summary>
        /// Launches at most one wipe thread per tick. While lblInfo reads "File erased" or "Error"
        /// and filesStarted is below FilesToDelete, it takes listBox1 entry filesStarted, sets
        /// filename, starts StartWipeFile, advances filesStarted and enables timer2. Example: with 3
        /// files and filesStarted at 0, file 0 starts, the label reads "2 files left" and
        /// filesStarted becomes 1. Any other label text only enables timer2.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (lblInfo.Text == "File erased" && filesStarted < FilesToDelete)
                {
                    filename = listBox1.Items[filesStarted].ToString();
                    label2.Text = "Deleting " + filename;
                    Thread thr = new Thread(StartWipeFile);
                    thr.Start();
                    lblLeft.Text = FilesToDelete - filesStarted - 1 + " files left";
                    filesStarted = filesStarted + 1;
                    timer2.Enabled = true;
                }
                else if (lblInfo.Text == "Error" && filesStarted < FilesToDelete)
                {
                    // The error branch advances without updating the files-left label.
                    filename = listBox1.Items[filesStarted].ToString();
                    label2.Text = "Deleting " + filename;
                    Thread thr = new Thread(StartWipeFile);
                    thr.Start();
                    filesStarted = filesStarted + 1;
                    timer2.Enabled = true;
                }
                else
                {
                    timer2.Enabled = true;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Computes an integer percentage from files started. Example: filesStarted 3 of 8 gives
        /// 300/8 = 37.
        /// While done is 0 it shows that value on the taskbar and the progress bar; once done, it
        /// clears both and restores the 412×440 size.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
           
            
            pb = filesStarted * 100 / FilesToDelete;

            TaskbarManager tbm = TaskbarManager.Instance;
                
            if (done == 0)
            {
                tbm.SetProgressState(TaskbarProgressBarState.Normal);
                tbm.SetProgressValue(pb, 100);
                pb1.Value = pb;
            }
            else
            {
                tbm.SetProgressState(TaskbarProgressBarState.NoProgress);
                pb1.Value = 0;
                this.Size = new Size(412, 440);
                this.MaximumSize = new Size(412, 440);
                this.MinimumSize = new Size(412, 440);
            }

           
            try
            {
                // filesStarted - 1 is the file most recently launched, and at filesStarted 0 the first
                // entry is used.
                // An empty list throws here, which skips re-arming either timer.
                if (filesStarted > 0)
                    CurFile = listBox1.Items[filesStarted - 1].ToString();
                else
                    CurFile = listBox1.Items[filesStarted].ToString();

                // delMode picks which timer continues the loop: 0 re-arms timer1, and any other
                // value re-arms timer4.
                if (delMode == 0)
                    timer1.Enabled = true;
                else
                    timer4.Enabled = true;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Swaps the list view for the options group and saves the files-left text in prevlblLeft.
        /// The elevation message appears only on the first opening, and firstTime is cleared
        /// afterwards.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            checkBox1.Checked = false;
            fb1.SelectedPath = "";
            comboBox1.SelectedIndex = -1;
            listBox1.Visible = false;
            listBox2.Visible = false;
            button1.Visible = false;
            button2.Visible = false;
            button3.Visible = false;
            button4.Visible = false;
            label1.Visible = false;
            lblInfo.Visible = false;
            prevlblLeft = lblLeft.Text;
            lblLeft.Text = "";
            groupBox1.Visible = true;
            pictureBox1.Visible = false;

            
            try
            {
                if (firstTime == true)
                {
                    if (IsElevated == false)
                    {
                        MessageBox.Show("Run program as admin for \nErasing free space \nfrom drive", "SecErase");
                        checkBox2.Enabled = false;
                    }
                    else
                        checkBox2.Enabled = true;
                    firstTime = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void button5_Click(object sender, EventArgs e)
        {
            CloseOpt();
        }
        /// <summary>
        /// Restores the list view, disables button6 and button9 and shows the queue size when it is
        /// nonzero. Otherwise lblLeft keeps the empty text set when the options opened.
        /// </summary>
        private void CloseOpt()
        {
            listBox1.Visible = true;
            listBox2.Visible = true;
            button1.Visible = true;
            button2.Visible = true;
            button3.Visible = true;
            button4.Visible = true;
            label1.Visible = true;
            lblInfo.Visible = true;
            lblLeft.Visible = true;
            groupBox1.Visible = false;
            button6.Enabled = false;
            button9.Enabled = false;
            pictureBox1.Visible = true;
            if (listBox2.Items.Count != 0) lblLeft.Text = listBox2.Items.Count + " files";
        }

        /// <summary>
        /// Flips comboBox1 and butFolder based on comboBox1's current Enabled state, not on the
        /// check box value.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (comboBox1.Enabled == true)
            {
                comboBox1.Enabled = false;
                this.butFolder.Enabled = false;
            }
            else {  comboBox1.Enabled = true; this.butFolder.Enabled = true; }
        }

        /// <summary>
        /// Starts listing the selected drive on bwAddFromDrive, with delMode 0 so later erasing
        /// follows the timer1 path. Setting checkBox1 to false raises checkBox1_CheckedChanged if
        /// it was checked.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            delMode = 0;
            
            lblInfo.Visible = true;
            lblInfo.Text = "Listing files...";
            comboBox1.Enabled = false;
            bwAddFromDrive.RunWorkerAsync();

            button6.Enabled = false;
            comboBox1.Enabled = false;
            checkBox1.Checked = false;
            tabControl1.Enabled = false; 
        }

        /// <summary>
        /// Walks the tree under comboBox1.Text breadth-first with a queue. Each folder's files go
        /// into both queues, and each subfolder goes into lstFolders and txtErrFolders and
        /// is enqueued. Because parents are dequeued before children, lstFolders lists shallower
        /// folders first, which WipeDone's backward deletion relies on. The counter starts at the
        /// existing queue size, so the label continues from there.
        /// </summary>
        private void AddFilesToListDrive()
        {

            long i = listBox2.Items.Count;
            Queue<string> que = new Queue<string>();

            que.Enqueue(comboBox1.Text);
            while (que.Count > 0)
            {

                string dir = que.Dequeue();


                try
                {


                    String[] files = System.IO.Directory.GetFiles(dir);

                    foreach (String file in files)
                    {
                        if (!listBox1.Items.Contains(file))
                            listBox1.Items.Add(file);
                        if (!listBox2.Items.Contains(file))
                            listBox2.Items.Add(file);
                        i++;
                        lblInfo.Text = "Listing files...";
                        lblLeft.Text = i + " files";
                    }
                    String[] subDirs = System.IO.Directory.GetDirectories(dir);
                    foreach (String subDir in subDirs)
                    {
                        lstFolders.Items.Add(subDir);
                        txtErrFolders.Text = txtErrFolders.Text + subDir + Environment.NewLine;
                        // A folder that cannot be read throws into the catch below, so only that
                        // folder is skipped and the walk continues.
                        que.Enqueue(subDir); // <- Enqueue new folders. This way all(!) subfolders will be searched.
                    }
                }
                catch (Exception)
                {
                }

                // After each folder the label is refreshed to the visible queue's actual count.
                lblLeft.Visible = true;
                lblInfo.Text = "";
                lblLeft.Text = listBox2.Items.Count + " files";
            }
        }
    }
}
