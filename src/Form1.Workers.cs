/*
 * Joins the erase engine and the background workers to the window. The engine reports from its
 * own thread, so each report is posted to the UI thread. Listing walks and FillAndErase touch the
 * lists in bulk, which Mono's Windows Forms does not survive from a worker thread, so the workers
 * run them on the UI thread; the entire-drive fill and the browser search run on the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace SharpWipe
{
    public partial class Form1
    {
        private void OnUiThread(MethodInvoker action)
        {
            try { BeginInvoke(action); }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Any text but "File erased" or "Error" makes timer1 and timer4 wait for the file in hand.
        /// </summary>
        private void wipe_PassInfoEvent(string file, int currentPass, int totalPasses)
        {
            OnUiThread(delegate { lblInfo.Text = "Pass " + currentPass + " of " + totalPasses; });
        }

        /// <summary>
        /// A queued file ends through WipeDone; the single file of buttWipe is not in the queue
        /// and leaves it as it is.
        /// </summary>
        private void wipe_WipeDoneEvent(string file)
        {
            OnUiThread(delegate
            {
                if (listBox1.Items.Contains(file)) WipeDone();
                else lblInfo.Text = "File erased";
            });
        }

        private void wipe_WipeErrorEvent(string file, Exception error)
        {
            OnUiThread(delegate
            {
                txtErrors.Text += file + ": " + error.Message + Environment.NewLine;
                if (!listBox1.Items.Contains(file))
                {
                    lblInfo.Text = "Error";
                    return;
                }
                txtErrFiles.Text += file + Environment.NewLine;
                WipeDone(true);
            });
        }

        /// <summary>
        /// Erases listBox1 in order, one file after the other, on the worker thread.
        /// </summary>
        private void NormalErase_DoWork(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < FilesToDelete; i++)
            {
                filesStarted = i + 1;
                wipe.WipeFile(listBox1.Items[i].ToString(), trackBar1.Value);
            }
        }

        private void bwAddFromFolder_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new MethodInvoker(AddFilesToListFolder));
        }

        private void bwAddFromDrive_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new MethodInvoker(AddFilesToListDrive2));
        }

        /// <summary>
        /// Walks each folder of one drop, handed in as the argument, as a picked folder.
        /// </summary>
        private void bwAddFromDrag_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new MethodInvoker(delegate
            {
                foreach (string folder in (List<string>)e.Argument)
                {
                    fb1.SelectedPath = folder;
                    AddFilesToListFolder();
                }
            }));
        }

        private void listing_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            tabControl1.Enabled = true;
        }

        private void EraseDriveAll_DoWork(object sender, DoWorkEventArgs e)
        {
            Invoke(new MethodInvoker(FillAndErase));
        }

        private void EraseDriveAll_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EraseFiles2();
        }

        /// <summary>
        /// Deletes every file and folder on the drive in comboBox4, then fills its free space in
        /// tmpSecErase by the checked method; each DoD round is counted in dodRoundNo.
        /// </summary>
        private void EraseEntireDrive_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            string drive = comboBox4.Text;
            foreach (string file in Directory.GetFiles(drive))
            {
                try { File.Delete(file); }
                catch { }
            }
            foreach (string dir in Directory.GetDirectories(drive))
            {
                try { Directory.Delete(dir, true); }
                catch { }
            }
            Directory.CreateDirectory(drive + "\\tmpSecErase");
            string path = drive + "\\tmpSecErase\\~tmpFileSecErase";

            Action<string, BackgroundWorker>[] rounds;
            if (dodThreeRounds)
                rounds = new Action<string, BackgroundWorker>[] { WriteFileSeq0, WriteFileSeq1, WriteFileSeq };
            else if (dodSevenRounds)
                rounds = new Action<string, BackgroundWorker>[] { WriteFileSeq0, WriteFileSeq1, WriteFileSeq, WriteFileSeqSingle, WriteFileSeq0, WriteFileSeq1, WriteFileSeq };
            else if (zeros)
                rounds = new Action<string, BackgroundWorker>[] { WriteFileSeq0 };
            else
                rounds = new Action<string, BackgroundWorker>[] { WriteFileSeq };
            for (int round = 0; round < rounds.Length && !worker.CancellationPending; round++)
            {
                dodRoundNo = round + 1;
                rounds[round](path, worker);
                createdFile.Dispose();
            }
        }

        private void EraseEntireDrive_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AfterErase();
        }

        /// <summary>
        /// Finds the files that the flag set by button13, button14 or button15 asks for.
        /// </summary>
        private void EraseBrowserCookies_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> found = new List<string>();
            if (eraseTemp)
                found.AddRange(FilesUnder(Path.GetTempPath()));
            if (eraseTIF)
                found.AddRange(FilesUnder(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
            if (eraseCookies)
            {
                found.AddRange(FilesUnder(Environment.GetFolderPath(Environment.SpecialFolder.Cookies)));
                string chrome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Google", "Chrome", "User Data", "Default", "Cookies");
                if (File.Exists(chrome)) found.Add(chrome);
                string profiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Mozilla", "Firefox", "Profiles");
                if (Directory.Exists(profiles))
                    foreach (string profile in Directory.GetDirectories(profiles))
                        if (File.Exists(Path.Combine(profile, "cookies.sqlite")))
                            found.Add(Path.Combine(profile, "cookies.sqlite"));
            }
            e.Result = found;
        }

        private static string[] FilesUnder(string folder)
        {
            try { return Directory.GetFiles(folder, "*", SearchOption.AllDirectories); }
            catch { return new string[0]; }
        }

        /// <summary>
        /// Queues what was found. Found cookies turn button14 into the erase button; with nothing
        /// found, button17 has nothing of the browser jobs to erase.
        /// </summary>
        private void EraseBrowserCookies_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            List<string> found = (List<string>)e.Result;
            foreach (string file in found)
            {
                if (!listBox1.Items.Contains(file))
                    listBox1.Items.Add(file);
                if (!listBox2.Items.Contains(file))
                    listBox2.Items.Add(file);
            }
            lblLeft.Text = listBox1.Items.Count + " files";
            if (found.Count == 0)
                tempFilesAdded = false;
            else if (eraseCookies)
            {
                button14.Text = "Erase";
                button14.Enabled = true;
            }
        }
    }
}
