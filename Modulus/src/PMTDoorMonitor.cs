using System;
using System.Timers;
using System.Windows.Forms;
using System.Threading;

using UIControls;
using Beltetro.Instrument;

namespace Modulus {
  /// <summary>
  /// This class monitors door states.
  /// </summary>

  internal class PMTDoorMonitor {
    /// <summary>
    /// Watches the detector door and, after a quiet minute, counts down a further minute before
    /// switching the PMT off.
    /// </summary>
    private PMTDoorOpenDialog doorDialog;
    /// <summary>
    /// Set while a door-open episode is being tracked, so repeated checks do not restart the clock.
    /// </summary>
    private bool handled = false;
    private bool manual;
    private DateTime doorOpened;
    Form1 form1;
    TimeSpan quietTime = new TimeSpan(0, 1, 0);
    TimeSpan maxDoorTime = new TimeSpan(0, 1, 0);
    System.Windows.Forms.Timer doorTimer = new System.Windows.Forms.Timer();
    public PMTDoorMonitor(Form1 form1) {
      this.form1 = form1;
      doorTimer.Tick += new System.EventHandler(doorTimer_handler);
      doorTimer.Interval = 1000;
    }

    /// <summary>
    /// Look to see if the door is open, and if it is, set up to check if the
    /// door is closed after quietMinutes. If the door is not closed after quietMinutes
    /// have passed, start a dialog counting down to PMT deactivation.
    /// </summary>
    public void TestDoorState() {
      // don't keep checking if we've had a door close.
      if (handled || Instrument.Status.PMTState == PMTState.Deactivated || Instrument.Busy) {
        return;
      }
      Instrument.DoorState state = Instrument.DoorClosedSensor();
      if (state != Instrument.DoorState.Closed) {
        manual = (state == Instrument.DoorState.OpenManual);
        handled = true;
        doorOpened = System.DateTime.Now;
        doorTimer.Enabled = true;
      }
    }

    private void doorTimer_handler(object sender, System.EventArgs e) {
      // Guards a tick queued just before the timer was disabled.
      if (!doorTimer.Enabled) {
        return;
      }
      if (Instrument.DoorClosedSensor() == Instrument.DoorState.Closed) {
        doorTimer.Enabled = false;
        if (doorDialog != null) {
          doorDialog.ForceClose();
        }
        handled = false;
        return;
      }
      TimeSpan ts = System.DateTime.Now.Subtract(doorOpened);
      if (ts >= quietTime) {
        if (doorDialog == null) {
          doorDialog = new PMTDoorOpenDialog((int) maxDoorTime.TotalSeconds);
          // Mono does not tick a timer again while its handler waits in a modal dialog, so the
          // dialog opens after this tick and the countdown below runs while it is shown; the
          // timer stops once the dialog closes.
          form1.BeginInvoke(new MethodInvoker(delegate {
            doorDialog.Start(new EventHandler(cmdPMTDoorOpen_Action), manual);
            doorTimer.Enabled = false;
          }));
          return;
        }
        // Elapsed seconds past the quiet minute; e.g. 95 s open gives 95 - 60 = 35 on the bar.
        int secondsIntoDialog = (int) ts.TotalSeconds - (int) quietTime.TotalSeconds;
        // Past the bar maximum, the PMT is switched off as if Deactivate were pressed.
        if (secondsIntoDialog > doorDialog.progressBar.Maximum) {
          Sounds closingAlarm = new Sounds();
          closingAlarm.Sleep();
          Instrument.ActivatePMT(false);
          form1.UpdateStartButton();
          doorDialog.ForceClose();
          return;
        }
        Sounds openWarning = new Sounds();
        openWarning.Warning();
        doorDialog.progressBar.Value = secondsIntoDialog;
      }
    }

    private void cmdPMTDoorOpen_Action(object sender, System.EventArgs e) {
      doorTimer.Enabled = false; // should just get disposed anyway
      // Yes is Deactivate; No is Close, which records the door as closed.
      switch (doorDialog.DialogResult) {
        case DialogResult.Yes:
          Sounds snd = new Sounds();
          snd.Sleep();
          Instrument.ActivatePMT(false);
          form1.UpdateStartButton();
          break;
        case DialogResult.No:
          Instrument.CloseDoor(true);
          Instrument.OnDoorClosed();
          break;
      }
      // Clearing both lets the next open door start a fresh episode and dialog.
      doorDialog = null;
      handled = false;
    }

  }
}
