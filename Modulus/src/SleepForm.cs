using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using UIControls;
using Beltetro;
using Beltetro.Instrument;

namespace Modulus
{
  /// <summary>
  /// Summary description for SleepForm.
  /// </summary>
  public class SleepForm : System.Windows.Forms.Form {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public SleepForm() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Any tap ends sleep mode and hides the cover form.
    /// </summary>
    private void SleepForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
      Sleep.EndSleepMode();
      this.Visible = false;
    }
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.SuspendLayout();
      //
      // SleepForm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(638, 455);
      this.ControlBox = false;
      this.ForeColor = System.Drawing.Color.Fuchsia;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SleepForm";
      this.Text = "SleepForm";
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SleepForm_MouseDown);
      this.ResumeLayout(false);

    }
    #endregion


  }
}
