/*
 * The "Shutdown after Erase" dialog: counts down, then runs Windows' shutdown.exe. Cancel stops
 * the countdown and closes the dialog, so the main window can come back.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SharpWipe
{
    public class Form2 : Form
    {
        /// <summary>
        /// Public so the caller can set the start before showing the dialog; the label shows this
        /// value on Load, and each tick lowers it by one, so 30 gives 30 ticks, the last one
        /// showing 0.
        /// </summary>
        public int SecondsLeft = 30;
        private Label lblCountdown;
        private Button butCancel;
        private Timer tmrCountdown;

        public Form2()
        {
            lblCountdown = new Label();
            lblCountdown.Location = new Point(12, 15);
            lblCountdown.Size = new Size(270, 40);
            butCancel = new Button();
            butCancel.Text = "Cancel";
            butCancel.Location = new Point(105, 62);
            butCancel.Click += new EventHandler(butCancel_Click);
            tmrCountdown = new Timer();
            tmrCountdown.Interval = 1000;
            tmrCountdown.Tick += new EventHandler(tmrCountdown_Tick);
            Controls.Add(lblCountdown);
            Controls.Add(butCancel);
            Text = "Shutdown after Erase";
            ClientSize = new Size(294, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Esc runs butCancel_Click, so it also stops the countdown.
            CancelButton = butCancel;
            // The timer starts only once the dialog is loaded, so the first second is counted from
            // when it appears.
            Load += delegate { ShowCountdown(); tmrCountdown.Enabled = true; };
        }

        private void ShowCountdown()
        {
            lblCountdown.Text = "The computer shuts down in " + SecondsLeft + " seconds.";
        }

        private void tmrCountdown_Tick(object sender, EventArgs e)
        {
            SecondsLeft--;
            ShowCountdown();
            // Every tick before zero only redraws the label.
            if (SecondsLeft > 0) return;
            // Stopped before the launch, since the error box below pumps messages and a live timer
            // would keep ticking into negative seconds and start shutdown again.
            tmrCountdown.Enabled = false;
            try
            {
                // /s shuts down, /f closes running programs without asking, and /t 0 leaves no
                // further delay.
                ProcessStartInfo info = new ProcessStartInfo("shutdown.exe", "/s /f /t 0");
                info.UseShellExecute = false;
                Process.Start(info);
            }
            catch (Exception ex)
            {
                // A failed launch is only shown; the dialog still closes.
                MessageBox.Show(ex.Message, "SecErase");
            }
            Close();
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            // The timer is stopped before closing so no tick can start shutdown afterwards.
            tmrCountdown.Enabled = false;
            Close();
        }
    }
}
