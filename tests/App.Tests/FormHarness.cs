/*
 * Drives one Form1 instance for a test. The constructor creates a temporary folder and makes it
 * the current directory. It then starts a 50 ms timer that closes Form2 windows and answers
 * message boxes, and shows the form. Get, Set and Call reach private members by reflection, while
 * Click and Check bring the owning tab forward first. Pump and PumpUntil run the message loop,
 * because the form's work completes through events. Dispose stops the timer, closes the form,
 * restores the directory and removes the folder, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SharpWipe;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Builds Form1 as Program does, in a temporary working folder, and drives it: controls by
    /// name, clicks on the page that holds them, message pumping until a deadline, and answers to
    /// message boxes.
    /// </summary>
    public sealed class FormHarness : IDisposable
    {
        public readonly Form1 Form;
        public readonly string Dir;
        /// <summary>
        /// Texts of each Form2 title and message box the timer handled, in the order handled; tests
        /// search it for expected messages.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Result given to each message box; defaults to Yes.
        /// </summary>
        public DialogResult Answer = DialogResult.Yes;
        /// <summary>
        /// Captured at construction so Dispose can put it back.
        /// </summary>
        private readonly string previousDir = Environment.CurrentDirectory;
        private readonly System.Windows.Forms.Timer dismisser = new System.Windows.Forms.Timer();

        public FormHarness(string dir = null)
        {
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "wipe-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // Form1 is created after this, so any relative path it uses resolves inside Dir, and a
            // second harness given the same dir sees the first one's files.
            Environment.CurrentDirectory = Dir;
            dismisser.Interval = 50;
            dismisser.Tick += delegate
            {
                // Handles at most one window per tick, breaking after the first visible Form2 or
                // message box.
                foreach (Form open in Application.OpenForms)
                {
                    if (open is Form2 && open.Visible)
                    {
                        Messages.Add(open.Text);
                        open.Close();
                        break;
                    }
                    // Message boxes are recognized by runtime type name and their text is read
                    // from the private field msgbox_text. Setting DialogResult ends the modal box
                    // with Answer.
                    if (open.GetType().Name != "MessageBoxForm" || !open.Visible) continue;
                    Messages.Add((string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open));
                    open.DialogResult = Answer;
                    break;
                }
            };
            dismisser.Enabled = true;
            Form = new Form1();
            Form.Show();
            // Gives Form1's load work 300 ms of message processing before the test continues.
            Pump(300);
        }

        public T Get<T>(string name)
        {
            // Matches public or private instance fields; GetField returns null for an unknown
            // name, so the call then throws.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        public void Call(string method, params object[] args)
        {
            typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(Form, args);
        }

        /// <summary>Shows the tab page that holds the control, so it can take a click.</summary>
        public void Reveal(Control control)
        {
            // Walks up from the control and selects every enclosing TabPage, so the outermost one
            // is selected last.
            for (Control parent = control; parent != null; parent = parent.Parent)
                if (parent is TabPage)
                    Get<TabControl>("tabControl1").SelectedTab = (TabPage)parent;
            Pump(50);
        }

        public void Click(string name)
        {
            Button button = Get<Button>(name);
            Reveal(button);
            // PerformClick does not raise Click on a disabled button, so this assert makes that
            // case fail with the button's name.
            Assert.True(button.Enabled, name + " is disabled");
            button.PerformClick();
            Pump(50);
        }

        public void Check(string name, bool value = true)
        {
            ButtonBase box = Get<ButtonBase>(name);
            Reveal(box);
            // Anything that is not a CheckBox is cast to RadioButton, so any other button type
            // throws here.
            if (box is CheckBox) ((CheckBox)box).Checked = value;
            else ((RadioButton)box).Checked = value;
            Pump(50);
        }

        /// <summary>
        /// Sleeping 5 ms between DoEvents calls lets timers and background callbacks reach the UI
        /// thread without a busy spin.
        /// </summary>
        public void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// The condition is checked before each pump. The extra 100 ms after it holds lets
        /// follow-up events settle before the asserts.
        /// </summary>
        public void PumpUntil(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Pump(100);
        }

        /// <summary>
        /// Creates any folders named in name first; for example, "sub/b.txt" makes Dir/sub and then
        /// writes size bytes of 0x41.
        /// </summary>
        public string File(string name, int size = 5000)
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, Filled(size, 0x41));
            return path;
        }

        public static byte[] Filled(int size, byte value)
        {
            byte[] data = new byte[size];
            for (int i = 0; i < size; i++) data[i] = value;
            return data;
        }

        /// <summary>Queues paths as a drop on the window does.</summary>
        public void Drop(string handler, params string[] paths)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, paths);
            // Invokes the named handler with the form as sender and a FileDrop payload holding the
            // paths.
            Call(handler, Form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
            Pump(50);
        }

        public int Count(string list)
        {
            return Get<ListBox>(list).Items.Count;
        }

        public void Dispose()
        {
            // The timer is stopped before the form closes. The directory is restored before the
            // folder is deleted, and a failed delete is ignored.
            dismisser.Enabled = false;
            Form.Close();
            Form.Dispose();
            Pump(50);
            Environment.CurrentDirectory = previousDir;
            try { Directory.Delete(Dir, true); }
            catch { }
        }
    }
}
