/*
 * Error dialog that can show an exception's text in a read-only box. The Details button is a
 * toggle. When it is on, the dialog switches to the ErrorDialog.png art and reveals the box. When
 * it is off, the dialog goes back to DialogLarge.png and hides the box. The dialog is resized to
 * the chosen bitmap each time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	public class ErrorDialog : Dialog
  {
    private PlainButton cmdDetails;
    private TextBox detailsBox = new TextBox();
    private Font labelFont = new Font("Tahoma", 14, FontStyle.Regular);

    public ErrorDialog() : base("DialogLarge.png")
    {
      Modal = true;
      MessageIcon = MessageBoxIcon.Hand;
      cmdDetails = CreateButton(20, false, labelFont, "Details", new EventHandler(cmdDetails_Action));
      // The button is not momentary, so each press flips its State, and that State decides whether
      // the details are shown.
      cmdDetails.Momentary = false;
      CreateDetailsBox();
    }

    private void CreateDetailsBox()
    {
      // The box is placed just below the dialog's height as it is during construction.
      this.detailsBox.Location = new System.Drawing.Point(10, this.Height);
      this.detailsBox.Multiline = true;
      this.detailsBox.Size = new System.Drawing.Size(this.Width - 20, 150);
      this.detailsBox.Font = new Font("Tahoma", 10, FontStyle.Regular);
      this.detailsBox.WordWrap = false;
      this.detailsBox.ScrollBars = ScrollBars.Horizontal;
      this.Controls.Add(this.detailsBox);
      this.detailsBox.BringToFront();
      this.detailsBox.ReadOnly = true;
      this.detailsBox.Visible = false;
    }

    public void Show(string title, string message, Exception exception)
    {
      MessageIcon = MessageBoxIcon.Hand;
      Show(title, message, DialogButtons.OK, new EventHandler(ErrorDialog_Action));
      BuildDetailsText(exception);
    }

    public void BuildDetailsText(Exception exception)
    {
      // Uses the exception's full ToString, which includes its type, message and stack trace.
      this.detailsBox.Text = exception.ToString();
    }

    private void cmdDetails_Action(object sender, System.EventArgs e)
    {
      ShowDetails(((TouchButton)sender).State);
    }

    private void ShowDetails(bool details)
    {
      if (details) 
      {
        dialogArtBmp = new Bitmap(Resource.ResourceImage("ErrorDialog.png"));
        detailsBox.Visible = true;
      }
      else 
      {
        dialogArtBmp = new Bitmap(Resource.ResourceImage("DialogLarge.png"));
        detailsBox.Visible = false;
      }
      // Resizing to the bitmap is what brings the box at the old bottom edge into view or pushes
      // it out again.
      Size = dialogArtBmp.Size;
      Refresh();
    }
    
    private void ErrorDialog_Action(object sender, System.EventArgs e)
    {
      DialogResult test = DialogResult;
      switch (DialogResult)
      {
        case DialogResult.OK :
        default :
          break;
      }
    }

	}
}
