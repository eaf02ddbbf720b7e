/*
 * Pad that lays out ten pairs of name and value labels down the panel, one pair per row. The value
 * labels are public fields that callers fill in, or clear with ClearAll. Name labels are white on
 * a slate colour at the left, and value labels are black on white to their right. Closing raises
 * ClosedAction before the base close runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
  /// <summary>
  /// GloMax Multi+ serial number pad.
  /// </summary>
  public class SerialNoPad : EditPad
  {
    #region Settings

    private const int textTop = 26;
    private const int nameLeft = 20;
    private const int nameWidth = 140;
    private const int entryHeight = 21;
    private const int entryOffset = 24;
    private const int valueLeft = 165;
    private const int valueWidth = 290;

    #endregion

    #region Form controls

    public Label ModulusValue;
    public Label UIValue;
    public Label LLCValue;
    public Label FWValue;
    public Label FPGAValue;
    public Label NVRAMValue;
    public Label LumValue;
    public Label FluoValue;
    public Label FilterValue;
    public Label AbsValue;

    #endregion

    #region Events

    public event EventHandler ClosedAction;

    #endregion

    #region Instance Fields

    /// <summary>
    /// Holds the top of the next row. Only AddValue advances it, so each AddLabel must come before
    /// its AddValue for both to share a row.
    /// </summary>
    private int currentTextTop = textTop;
    private Font nameFont = new Font("Tahoma", 9, FontStyle.Bold);
    private Font valueFont = new Font("Tahoma", 9, FontStyle.Regular);

    #endregion

    #region Construction

    public SerialNoPad()
    {
      Initialize("SerialNoPadNormal.png", "", true);
      // Rows are built in this order from y = 26 in steps of 24, so the tenth row starts at 26 + 9
      // × 24 = 242.
      AddLabel("GloMax® Multi Plus", ContentAlignment.TopLeft);
      ModulusValue = AddValue();
      AddLabel("User Interface", ContentAlignment.TopLeft);
      UIValue = AddValue();
      AddLabel("Controller (LLC)", ContentAlignment.TopLeft);
      LLCValue = AddValue();
      AddLabel("Firmware", ContentAlignment.TopRight);
      FWValue = AddValue();
      AddLabel("FPGA", ContentAlignment.TopRight);
      FPGAValue = AddValue();
      AddLabel("NVRAM", ContentAlignment.TopRight);
      NVRAMValue = AddValue();
      AddLabel("PMT Luminometer", ContentAlignment.TopLeft);
      LumValue = AddValue();
      AddLabel("Fluorometer", ContentAlignment.TopLeft);
      FluoValue = AddValue();
      AddLabel("Optical Kit", ContentAlignment.TopRight);
      FilterValue = AddValue();
      AddLabel("Absorbance", ContentAlignment.TopLeft);
      AbsValue = AddValue();
    }

    private Label AddValue()
    {
      Label valueLabel = new Label();
      valueLabel.Location = new System.Drawing.Point(valueLeft, currentTextTop);
      // The value column starts at x = 165, just past the name column, which ends at 20 + 140 =
      // 160.
      valueLabel.Size = new System.Drawing.Size(valueWidth, entryHeight);
      valueLabel.Font = valueFont;
      valueLabel.Text = "";
      valueLabel.ForeColor = Color.Black;
      valueLabel.BackColor = Color.White;
      this.Controls.Add(valueLabel);
      valueLabel.BringToFront();
      // Moves 24 pixels down for labels that are 21 pixels high, leaving a 3-pixel gap between
      // rows.
      currentTextTop += entryOffset;
      return valueLabel;
    }
    
    private Label AddLabel(string text, ContentAlignment align)
    {
      Label nameLabel = new Label();
      nameLabel.Location = new System.Drawing.Point(nameLeft, currentTextTop);
      nameLabel.Size = new System.Drawing.Size(nameWidth, entryHeight);
      nameLabel.Font = nameFont;
      nameLabel.Text = text;
      // Alignment is given per row, so some names sit right-aligned within their 140-pixel column.
      nameLabel.TextAlign = align;
      nameLabel.ForeColor = Color.White;
      nameLabel.BackColor = Color.FromArgb(112, 133, 149);
      this.Controls.Add(nameLabel);
      nameLabel.BringToFront();
      return nameLabel;
    }
 
    public override void Close()
    {
      if (ClosedAction != null)
      {
        ClosedAction(this, null);
      }
      base.Close();
    }

    #endregion

    public void ClearAll()
    {
      // Only the value labels are cleared; the name labels keep their text.
      ModulusValue.Text = "";
      UIValue.Text = "";
      LLCValue.Text = "";
      FWValue.Text = "";
      FPGAValue.Text = "";
      NVRAMValue.Text = "";
      LumValue.Text = "";
      FluoValue.Text = "";
      FilterValue.Text = "";
      AbsValue.Text = "";
    }
	}
}
