/*
 * Wizard page that picks the absorbance wavelength for the left injector in the current protocol,
 * with one sub page per wavelength when the protocol uses two. The choice list holds up to four
 * wavelengths taken from the instrument's filter list, plus two custom entries "A" and "B".
 * Choosing a custom entry shows a number control, and that control writes its value into the
 * protocol's wavelength array. SaveSetting stores the chosen entry as wavelength 1 or 2 according
 * to the sub page index. SubPageChanged reads it back to set the list position and the result
 * text, and the one-or-two wavelength count decides subtitles, sub page count and sub values.
 */
using Beltetro.Instrument;
using System;
using System.Drawing;
using System.Windows.Forms;


using UIControls;

namespace Modulus {
  public class AbsWavePage : WizardComplexPage {
    private const int settingLeft = 190;
    private const int settingTop = 10;
    private EnumSettingControl cmdWavelength;
    private NumberSettingControl wavelengthA, wavelengthB;
    /// <summary>
    /// Slots 0 to 3 are filled from the instrument filter list by CreateFilters, and any slot left
    /// as "" marks the end of the list for FilterIndex. Slots 4 and 5 are the fixed custom entries,
    /// so index 4 means "A" and index 5 means "B".
    /// </summary>
    private string[] absorbanceFilters = { "", "", "", "", "A", "B" };

    public AbsWavePage(Control parent, string title):base(parent, title) {
      // Make sure pad has the latest settings.
      CreateFilters();
      cmdWavelength = new EnumSettingControl(Guide.GuideEnumPad, new Point(settingLeft, settingTop), Guide.Resources.GetString("wavelength"), Guide.Resources.GetString("nanometer"));
      cmdWavelength.ValueArray = absorbanceFilters;
      cmdWavelength.UseBackColor = true;
      cmdWavelength.BackColor = Guide.WizBackColor;
      // Because the pad stays open after an edit, SaveSetting hides it itself.
      cmdWavelength.ClosePadOnEdit = false;
      cmdWavelength.InActive = true;
      this.Controls.Add(cmdWavelength);
      cmdWavelength.BringToFront();
      // The edit handler only switches the custom controls' visibility; the chosen entry reaches
      // the protocol later, in SaveSetting.
      cmdWavelength.EditedAction += new SettingControl.EditedEventHandler(cmdWavelength_EditedAction);
      // The custom controls are created after cmdWavelength; their visibility is set later by the
      // edit handler or by DisplayWavelength.
      wavelengthA = CreateWavelengthA();
      wavelengthB = CreateWavelengthB();
    }

    /// <summary>
    /// Shows at most one custom control: A's for "A", B's for "B", and neither when a filter
    /// wavelength is chosen.
    /// </summary>
    private void cmdWavelength_EditedAction(object sender, UIControls.SettingControl.LimitsEventArgs e) {
      if (cmdWavelength.CurrentValue == "A") {
        wavelengthA.Visible = true;
      }
      else {
        wavelengthA.Visible = false;
      }
      if (cmdWavelength.CurrentValue == "B") {
        wavelengthB.Visible = true;
      }
      else {
        wavelengthB.Visible = false;
      }
    }

    private void CreateFilters() {
      string[] filterList = Beltetro.Instrument.Instrument.GetFilterList();
      // Copies at most four entries. With a two-entry list, slots 2 and 3 keep "", and any entries
      // past the fourth are ignored.
      int N = Math.Min(4, filterList.Length);
      for (int i = 0; i < N; i++) {
        absorbanceFilters[i] = filterList[i];
      }
    }

    private NumberSettingControl CreateWavelengthA() {
      Point loc = new Point(settingLeft, 140);
      // Sets the field and also returns it, and the constructor assigns the same object again.
      wavelengthA = new NumberSettingControl(Guide.GuideNumPadWithOk, loc, "A", "nm");
      wavelengthA.EditedAction += new SettingControl.EditedEventHandler(wavelengthA_Action);
      // Starts at 450 nm and can be set from 200 to 1100 in steps of 1.
      wavelengthA.CurrentValue = 450;
      wavelengthA.MinValue = 200;
      wavelengthA.MaxValue = 1100;
      wavelengthA.StepValue = 1;
      Controls.Add(wavelengthA);
      wavelengthA.BringToFront();
      return wavelengthA;
    }

    private void wavelengthA_Action(object sender, UIControls.SettingControl.LimitsEventArgs e) {
      UIManager ui = UIManager.Instance();
      // A custom value is kept as text in element 1 of the wavelength it is chosen for (sub page 0:
      // WaveLength1, sub page 1: WaveLength2), where the Read tab looks for it; B the same way.
      (SubPageIndex == 0 ? RunWizard.Protocol.GetCurrProtocolSerobj().WaveLength1 : RunWizard.Protocol.GetCurrProtocolSerobj().WaveLength2)[1] = wavelengthA.CurrentValue.ToString();
      ui.wavelengthLimitMessage(e);
    }

    private NumberSettingControl CreateWavelengthB() {
      // B sits 130 pixels to the right of A, on the same row.
      Point loc = new Point(settingLeft + 130, 140);
      wavelengthB = new NumberSettingControl(Guide.GuideNumPadWithOk, loc, "B", "nm");
      wavelengthB.CurrentValue = 450;
      wavelengthB.MinValue = 200;
      wavelengthB.MaxValue = 1100;
      wavelengthB.StepValue = 1;
      wavelengthB.EditedAction += new SettingControl.EditedEventHandler(wavelengthB_Action);
      Controls.Add(wavelengthB);
      wavelengthB.BringToFront();
      return wavelengthB;
    }
    /// <summary>
    /// Writes B's value into the same element that A's handler uses, chosen by sub page; unlike A's
    /// handler, it makes no call to the UI manager.
    /// </summary>
    private void wavelengthB_Action(object sender, UIControls.SettingControl.LimitsEventArgs e) {
      (SubPageIndex == 0 ? RunWizard.Protocol.GetCurrProtocolSerobj().WaveLength1 : RunWizard.Protocol.GetCurrProtocolSerobj().WaveLength2)[1] = wavelengthB.CurrentValue.ToString();
    }

    /// <summary>
    /// Index 0 stores wavelength 1 and any other index stores wavelength 2. The stored value is the
    /// list's current entry text, which is either a filter value or "A"/"B".
    /// </summary>
    protected override bool SaveSetting(int index) {
      string wavelength = cmdWavelength.CurrentValue;
      if (index == 0) {
        RunWizard.Protocol.GetCurrProtocolSerobj().SetWavelength1(InjectorID.Left, wavelength);
      }
      else {
        RunWizard.Protocol.GetCurrProtocolSerobj().SetWavelength2(InjectorID.Left, wavelength);
      }
      Guide.GuideEnumPad.Visible = false;
      return true;
    }

    protected override void SubPageChanged() {
      // SubPageChanged is called before Active is set true,
      // but a kinetic reads happens sometimes before Active
      // is true.
      if (Active) {
        DisplayWavelength();
      }
      // With one wavelength, Result is a single line such as "wavelength 450 nanometer"; otherwise
      // SetResultStrings builds per-wavelength labels.
      if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) == 1) {
        Result = Guide.Resources.GetString("wavelength");
        Result += " " + cmdWavelength.CurrentValue.ToString() + " " + Guide.Resources.GetString("nanometer");
      }
      else {
        SetResultStrings();
      }
    }

    /// <summary>
    /// Loads the current sub page's stored wavelength, sets the label and custom control visibility
    /// to match it, then selects the nearest list entry.
    /// </summary>
    private void DisplayWavelength() {
      string filterValue;
      if (SubPageIndex == 0) {
        cmdWavelength.PreLabel = "Wavelength 1";
        filterValue = RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left);
      }
      else {
        cmdWavelength.PreLabel = "Wavelength 2";
        filterValue = RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left);
      }

      if (filterValue == "A") {
        wavelengthA.Visible = true;
      }
      else {
        wavelengthA.Visible = false;
      }
      if (filterValue == "B") {
        wavelengthB.Visible = true;
      }
      else {
        wavelengthB.Visible = false;
      }

      cmdWavelength.Editing = true;  // hack to make it display "edited" text.
      // For example, stored "470" with filters 405, 450, 490 and 630 selects index 2.
      cmdWavelength.CurrentValueIndex = FilterIndex(filterValue);
      cmdWavelength.Invalidate();
    }

    /// <summary>
    /// Maps a stored wavelength to a list index. "A" and "B" map to 4 and 5; a number walks the
    /// filter slots while the distance keeps shrinking. Example with 470 and filters 405, 450, 490,
    /// 630: the distances are 65, 20, 20 and then 160. Since 160 exceeds 20, the result is 2, so a
    /// tie goes to the later filter.
    /// </summary>
    private int FilterIndex(string wavelength) {
      if (wavelength == "A") { return 4; }
      if (wavelength == "B") { return 5; }

      int minDist = int.MaxValue;
      int wave = int.Parse(wavelength);
      for (int i = 0; i < 4; i++) {
        // An empty slot ends the list, so the previous slot wins; if slot 0 itself is empty, the
        // result is 0.
        if (absorbanceFilters[i] == "") {
          return Math.Max(0, i - 1);
        }
        int filter = int.Parse(absorbanceFilters[i]);
        if (filter == wave) {
          return i;
        }
        int dist = System.Math.Abs(filter - wave);
        // The distance rose, so the slot before was the closest.
        if (dist > minDist) {
          return i - 1;
        }
        minDist = dist;
      }
      // All four slots were checked without the distance rising, so the last slot is the closest.
      return 3;
    }

    /// <summary>
    /// One wavelength means no sub pages and a single result line; two wavelengths means one "dual"
    /// subtitle over two sub pages.
    /// </summary>
    protected override void SetSubTitles() {
      if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) == 1) {
        Result = Guide.Resources.GetString("wavelength");
        Result += " " + cmdWavelength.CurrentValue.ToString() + " " + Guide.Resources.GetString("nanometer");
        subPageCount = 0;
      }
      else {
        subTitles = new string[1];
        subTitles[0] = Guide.Resources.GetString("dual");
        subPageCount = 2;
      }
    }

    public override string GetMainSubTitle() {
      if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) == 1) {
        return "";
      }
      else {
        return "Dual";
      }
    }

    /// <summary>
    /// With two wavelengths, there is one row holding the two labels that SetResultStrings extends.
    /// </summary>
    protected override void SetSubValues() {
      if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) == 1) {
        subValues = null;
      }
      else {
        subValues = new string[1][];
        subValues[0] = new string[2];
        subValues[0][0] = Guide.Resources.GetString("wave1");
        subValues[0][1] = Guide.Resources.GetString("wave2");
      }
    }

    /// <summary>
    /// SetSubValues rebuilds the labels first, so appends from earlier calls do not pile up. From
    /// sub page 1 on, label 1 gets wavelength 1's value; label 2 gets wavelength 2's value only
    /// while the page is also not Active.
    /// </summary>
    private void SetResultStrings() {
      SetSubValues();
      if (SubPageIndex >= 1) {
        subValues[0][0] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left).ToString();
        subValues[0][0] += " " + Guide.Resources.GetString("nanometer");
      }
      if (SubPageIndex >= 1 && !Active) {
        subValues[0][1] += " " + RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left).ToString();
        subValues[0][1] += " " + Guide.Resources.GetString("nanometer");
      }
    }

    public override string[] GetSubTitles(bool preActive) {
      if (RunWizard.Protocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) == 1) {
        return base.GetSubTitles(preActive);
      }
      else {
        return subTitles;
      }
    }
  }
}
