/*
 * A borderless form that runs the external touch screen calibration program and then offers to
 * keep the result. On load it records the current calibration data and runs the program, waiting
 * for it to exit; if the data changed, a one-second timer counts down from restartDelay while the
 * Save button is available, and at zero the program runs again. If the data did not change, the
 * form closes; Save stores the data and closes, and closing stops the timer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    public class TouchScreenForm : Form
    {
        private const int restartDelay = 10;
        private const string calibrationApp = "hcecal.exe";

        private System.ComponentModel.IContainer components;
        private Label calibrateLabel;
        private Button saveButton;
        private Label restartLabel;
        private Label countDownLabel;
        private Label secondsLabel;
        private Timer countDownTimer;
        /// <summary>
        /// Captured once on Load, so every rerun is compared against the data from before the first
        /// run.
        /// </summary>
        private string calibrationData;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.calibrateLabel = new System.Windows.Forms.Label();
            this.saveButton = new System.Windows.Forms.Button();
            this.restartLabel = new System.Windows.Forms.Label();
            this.countDownLabel = new System.Windows.Forms.Label();
            this.secondsLabel = new System.Windows.Forms.Label();
            this.countDownTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // calibrateLabel
            // 
            this.calibrateLabel.Font = new System.Drawing.Font("Tahoma", 14.5F, System.Drawing.FontStyle.Regular);
            this.calibrateLabel.Location = new System.Drawing.Point(24, 91);
            this.calibrateLabel.Name = "calibrateLabel";
            this.calibrateLabel.Size = new System.Drawing.Size(593, 49);
            this.calibrateLabel.Text = "Press the button below to finish calibrating the touch screen:";
            this.calibrateLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.saveButton.Font = new System.Drawing.Font("Tahoma", 14.5F, System.Drawing.FontStyle.Regular);
            this.saveButton.Location = new System.Drawing.Point(193, 147);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(253, 56);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "Save Calibration";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // restartLabel
            // 
            this.restartLabel.Font = new System.Drawing.Font("Tahoma", 14.5F, System.Drawing.FontStyle.Regular);
            this.restartLabel.Location = new System.Drawing.Point(24, 291);
            this.restartLabel.Name = "restartLabel";
            this.restartLabel.Size = new System.Drawing.Size(594, 49);
            this.restartLabel.Text = "To restart touch screen calibration, wait...";
            this.restartLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // countDownLabel
            // 
            this.countDownLabel.Font = new System.Drawing.Font("Tahoma", 14.5F, System.Drawing.FontStyle.Regular);
            this.countDownLabel.Location = new System.Drawing.Point(227, 342);
            this.countDownLabel.Name = "countDownLabel";
            this.countDownLabel.Size = new System.Drawing.Size(65, 26);
            this.countDownLabel.Text = "0";
            this.countDownLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // secondsLabel
            // 
            this.secondsLabel.Font = new System.Drawing.Font("Tahoma", 14.5F, System.Drawing.FontStyle.Regular);
            this.secondsLabel.Location = new System.Drawing.Point(298, 342);
            this.secondsLabel.Name = "secondsLabel";
            this.secondsLabel.Size = new System.Drawing.Size(245, 26);
            this.secondsLabel.Text = "Seconds";
            // 
            // countDownTimer
            // 
            this.countDownTimer.Interval = 1000;
            this.countDownTimer.Tick += new System.EventHandler(this.countDownTimer_Tick);
            // 
            // TouchScreenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this.secondsLabel);
            this.Controls.Add(this.countDownLabel);
            this.Controls.Add(this.restartLabel);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.calibrateLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TouchScreenForm";
            this.Text = "Calibrate Touch Screen";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TouchScreenForm_Closing);
            this.Load += new System.EventHandler(this.TouchScreenForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        public TouchScreenForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WaitForExit blocks the UI thread until the program exits. A failure to start or wait is
        /// ignored and falls through to the data comparison.
        /// </summary>
        private void PerformCalibration()
        {
            countDownTimer.Enabled = false;
            countDownLabel.Text = restartDelay.ToString();

            try
            {
                Process touchScreenProcess = Process.Start(calibrationApp, string.Empty);
                touchScreenProcess.WaitForExit();
            }
            catch
            {
                // do nothing
            }

            if (calibrationData != TouchScreen.CalibrationData)		// calibration changed, offer to save
                countDownTimer.Enabled = true;
            else
                this.Close();
        }

        private void TouchScreenForm_Load(object sender, System.EventArgs e)
        {
            calibrationData = TouchScreen.CalibrationData;
            PerformCalibration();
        }

        private void saveButton_Click(object sender, System.EventArgs e)
        {
            TouchScreen.SaveCalibrationData();
            Close();
        }

        /// <summary>
        /// The label text is the countdown state: from 10 it steps down once per second to 0, and
        /// the following tick reruns calibration, about 11 seconds in all.
        /// </summary>
        private void countDownTimer_Tick(object sender, EventArgs e)
        {
            int count = int.Parse(countDownLabel.Text);

            if (count > 0)
                countDownLabel.Text = (--count).ToString();
            else
                PerformCalibration();
        }

        private void TouchScreenForm_Closing(object sender, CancelEventArgs e)
        {
            countDownTimer.Enabled = false;
        }
    }
}
