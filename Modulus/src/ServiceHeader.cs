/*
 * Grey header strip on the service screen that shows the current long date on the left and long
 * time on the right. A Windows Forms timer refreshes both labels once a second while Display(true)
 * is in effect. Presses that do not end sleep mode play the miss sound.
 */
using Microsoft.Win32;

using System;
using System.Drawing;
using System.Windows.Forms;

using Beltetro.Instrument;
using UIControls;

namespace Modulus
{
  public class ServiceHeader : Panel {
    private const int dateTimeLabelTop = 15;

    private Timer dateTimeTimer;
    private TouchLabel dateLabel, timeLabel;

    public ServiceHeader(Control parent, int left, int top) {
      Parent = parent;
      Location = new Point(left, top);
      Size = new Size(640, 47);
      BackColor = Color.FromArgb(149, 149, 149);
      CreateDateTimeLabel();
      dateTimeTimer = new Timer();
      dateTimeTimer.Tick += new EventHandler(dateTimeTimer_Tick);
      // Ticks every second; it stays off until Display enables it.
      dateTimeTimer.Interval = 1000;
      MouseDown += new MouseEventHandler(ResultsHeader_MouseDown);
    }

    private void CreateDateTimeLabel() {
      dateLabel = new TouchLabel();
      dateLabel.Font = new Font("Tahoma", 16, FontStyle.Regular);
      dateLabel.Size = new Size(400, 25);
      dateLabel.Location = new Point(20, 10);
      Controls.Add(dateLabel);

      timeLabel = new TouchLabel();
      timeLabel.Font = new Font("Tahoma", 16, FontStyle.Regular);
      timeLabel.Size = new Size(140, 25);
      timeLabel.Location = new Point(480, 10);
      timeLabel.TextAlign = ContentAlignment.TopRight;
      Controls.Add(timeLabel);
    }

    private void dateTimeTimer_Tick(object sender, EventArgs e) {
      UpdateDateTimeLabel();
    }

    /// <summary>
    /// Lets other screens refresh the labels at once, the same way a timer tick does.
    /// </summary>
    internal void UpdateDateTimeLabel() {
      BuildDateTimeStrings();
    }

    private void BuildDateTimeStrings() {
      DateTime dt = DateTime.Now;
      dateLabel.Text = dt.ToLongDateString();
      timeLabel.Text = dt.ToLongTimeString();
    }

    /// <summary>
    /// Passing false stops the ticking but still refreshes the labels once, so they show the time
    /// at the moment of the call.
    /// </summary>
    public void Display(bool state) {
      dateTimeTimer.Enabled = state;
      UpdateDateTimeLabel();
    }

    private void ResultsHeader_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      // if showing sleep timer, forget the press
      if (Sleep.EndSleepMode()) {
        return;
      }
      Sounds snd = new Sounds();
      snd.Miss();
    }

  }
}
