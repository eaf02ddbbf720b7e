/*
 * Read tab panel for fluorescence, with an "Optical Kit" setting backed by a filter pad and a
 * plate selection panel. Choosing a pad entry sets the setting's text and the protocol's
 * FluoroFilter, then asks the parent ReadTabPanel to refresh its fluorescence button. Update works
 * the other way, loading a protocol into the plate panel and selecting the matching pad entry. The
 * file also defines PMTDoorOpenDialog, a countdown progress dialog whose maximum is the given
 * number of seconds, with Deactivate and Close buttons.
 */
using Beltetro.Instrument;
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using UIControls;

namespace Modulus {
  public class ReadFluorBody : Control {
    private const int filterLeftX = 230, filterTopY = 60;
    private const int panelWidth = 520, panelHeight = 220;
    private const int plateSelectionBodyLextX = 0, plateSelectionBodyTopY = 5;

    private SettingControl filterSetting;
    private PlateSelectionPanel plateSelectionPanel;

    /// <summary>
    /// The pad is created with the field but is attached to this control's grandparent in
    /// CreateFilterSetting.
    /// </summary>
    private FilterPad filterPad = new FilterPad();

    public bool SelectingFilter {
      get { return filterPad.Visible; }
    }

    public ReadFluorBody(Control parent, int left, int top) {
      // The panel joins its parent before CreateFilterSetting runs, because that method reaches
      // Parent.Parent.
      parent.Controls.Add(this);
      Top = top;
      Left = left;
      Size = new Size(panelWidth, panelHeight);
      CreateFilterSetting();
      plateSelectionPanel = new PlateSelectionPanel(this, plateSelectionBodyLextX, plateSelectionBodyTopY, UIManager.Instance().PlatePadCurveFit);
      MouseDown += new MouseEventHandler(ReadFluorBody_MouseDown);
    }

    private void CreateFilterSetting() {
      filterPad.SetParent(Parent.Parent);
      filterSetting = new SettingControl(filterPad, new Point(filterLeftX, filterTopY), "Optical Kit", "", "MediumEnumNormal.png", "MediumEnumDown.png");
      filterSetting.EditedAction += new SettingControl.EditedEventHandler(filterSetting_Action);
      Controls.Add(filterSetting);
      filterSetting.BringToFront();
    }

    /// <summary>
    /// Pad indexes 0 to 3 map to UV, Blue, Green and Red; index 4 shows "AFC" and stores
    /// FluorometerFP.None.
    /// </summary>
    private void filterSetting_Action(object sender, UIControls.SettingControl.LimitsEventArgs le) {
      Protocol prot = Instrument.CurrentProtocol;
      switch (filterPad.ActiveIndex) {
        case 0:
          filterSetting.Text = "UV";
          prot.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.UV;
          break;
        case 1:
          filterSetting.Text = "Blue";
          prot.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Blue;
          break;
        case 2:
          filterSetting.Text = "Green";
          prot.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Green;
          break;
        case 3:
          filterSetting.Text = "Red";
          prot.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.Red;
          break;
        case 4:
          filterSetting.Text = "AFC";
          prot.GetCurrProtocolSerobj().FluoroFilter = FluorometerFP.None;
          break;
      }
      ((ReadTabPanel)Parent).UpdateFluoBtn(prot);
    }

    public bool InActive {
      set {
        filterSetting.InActive = value;
        plateSelectionPanel.InActive = value;
      }
    }

    public void Update(Protocol protocol) {

      plateSelectionPanel.UpdatePlateBtn(protocol, false);
      plateSelectionPanel.UpdatepFormatSelectionButton();
      plateSelectionPanel.UpdateScanningSettings(protocol);
      Visible = true;
      SetFilterPadSelection(protocol.GetCurrProtocolSerobj().FluoroFilter);
      filterSetting.Text = protocol.GetCurrProtocolSerobj().FluoroFilter.ToString();
      Invalidate();
    }

    /// <summary>
    /// Does the reverse of the pad handler; any value not listed selects index 0.
    /// </summary>
    private void SetFilterPadSelection(FluorometerFP filterEnum) {
      int idx = 0;
      switch (filterEnum) {
        case FluorometerFP.UV: idx = 0; break;
        case FluorometerFP.Blue: idx = 1; break;
        case FluorometerFP.Green: idx = 2; break;
        case FluorometerFP.Red: idx = 3; break;
        case FluorometerFP.None: idx = 4; break;
      }
      filterPad.ActivateRadio(idx);
    }

    /// <summary>
    /// A press on the panel's background that ends sleep mode is swallowed; otherwise it plays the
    /// miss sound.
    /// </summary>
    private void ReadFluorBody_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      // if showing sleep timer, forget the press
      if (Sleep.EndSleepMode()) {
        return;
      }
      Sounds snd = new Sounds();
      snd.Miss();
    }
  }

  internal class PMTDoorOpenDialog : ProgressDialog {
    private const int deactivateLeft = 20;
    public PMTDoorOpenDialog(int maxTime) : base("DialogLarge.png") {
      Location = new Point(158, 145);
      progressBar.Minimum = 0;
      // The maximum is in seconds, so each bar step is one second of the countdown.
      progressBar.Maximum = maxTime;
    }
    /// <summary>
    /// Resets the bar, sets the button labels, and passes dialogAction to DialogFrm.Show so it gets
    /// the chosen result.
    /// </summary>
    public void Start(EventHandler dialogAction, bool manual) {
      progressBar.Value = progressBar.Minimum;
      MessageIcon = MessageBoxIcon.Exclamation;
      LongYes = true;
      YesLabel = "Deactivate";
      NoLabel = "Close";
      middleBtnLeft = deactivateLeft;
      // For a manual door, the Close button is hidden and only Deactivate is offered.
      NoVisible = !manual;
      DialogFrm frm = new DialogFrm(this);
      frm.Show("PMT Active", "Close Door, or PMT will deactivate", 0, DialogButtons.YesNo, dialogAction);
    }

    private delegate void ShowDialogHandler(string title, string message, int helpKey, DialogButtons dialogButtons, EventHandler dialogAction);
  }
}
