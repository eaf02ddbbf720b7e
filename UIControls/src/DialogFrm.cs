/*
 * Borderless form that hosts a Dialog control and shows it either modally through Show or without
 * blocking through ShowOnTop. Initialize sizes the form to the control, makes the control its
 * child and hooks the control's action and resize events. When the dialog acts, the form closes
 * and then calls the caller's optional dialogAction handler. DialogResult is read from the hosted
 * control, and the doorClosed event relabels the yes button when it is raised from another thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UIControls
{
	public class DialogFrm : System.Windows.Forms.Form
	{
    protected Dialog dialogControl;
    
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

    /// <summary>
    /// This is the caller's handler for the current showing. Each Show or ShowOnTop call replaces
    /// it, and Close_Handler invokes it after closing.
    /// </summary>
    private event EventHandler dialogAction;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // DialogFrm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ClientSize = new System.Drawing.Size(420, 172);
      this.ControlBox = false;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DialogFrm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "DialogFrm";
      this.ResumeLayout(false);

    }
    #endregion

    public event EventHandler doorClosed;

    public DialogFrm()
    {
      InitializeComponent();
      dialogControl = new Dialog("DialogLarge.png");
      // Only this constructor subscribes to doorClosed, so the relabel applies only to forms built
      // with the default dialog.
      doorClosed += new EventHandler(DialogFrm_doorClosed);
      Initialize();
    }

    public void OnDoorClosed()
    {
      if (doorClosed != null)
      {
        doorClosed(new object(), null);
      }
    }

    private void DialogFrm_doorClosed(object sender, System.EventArgs e)
    {
      // The relabel is marshalled to the UI thread with BeginInvoke, so a raise that comes from
      // the UI thread itself changes nothing.
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new EventHandler(UpdateYesButton));
      }
    }

    private void UpdateYesButton(object sender, System.EventArgs e)
    {
      if (dialogControl != null)
      {
        dialogControl.YesLabel = "Open Door";
        dialogControl.Refresh();
      }
    }

    public Dialog DialogControl
    {
      get
      {
        return dialogControl;
      }
    }

    public DialogFrm(Dialog dialogControl)
    {
      InitializeComponent();
      this.dialogControl = dialogControl;
      Initialize();
    }


    private void Initialize()
    {
      BackColor = Color.Black;
      // Centres the form on a 640-pixel-wide screen at a fixed top of 94. Width is still the
      // designer value of 420 at this point, so X is (640 - 420) / 2 = 110.
      Location = new Point((640 - Width) / 2, 94);
      Visible = false;
      Size = dialogControl.Size;
      dialogControl.SetParent(this);
      dialogControl.Location = new Point(0, 0);
      dialogControl.Modal = true;
      dialogControl.DialogAction += new EventHandler(Close_Handler);
      dialogControl.Resize += new EventHandler(dialogControl_Resize);
    }

    protected virtual void dialogControl_Resize(object sender, EventArgs e)
    {
      Size = dialogControl.Size;
    }


    public void Show(string title, string message, int helpKey = -1, DialogButtons dialogButtons = DialogButtons.OK, EventHandler dialogAction = null)
    {
      this.dialogAction = dialogAction;
      dialogControl.Show(title, message, helpKey, dialogButtons, new EventHandler(Close_Handler));
      TopMost = true;
      ShowDialog();
    }

    public void ShowOnTop(string title, string message, int helpKey, DialogButtons dialogButtons, EventHandler dialogAction)
    {
      this.dialogAction = dialogAction;
      dialogControl.Show(title, message, helpKey, dialogButtons, new EventHandler(Close_Handler));
      TopMost = true;
      Show();
    }

    public void Show(string title, string message, Exception exception)
    {
      ((ErrorDialog)dialogControl).BuildDetailsText(exception);
      Show(title, message, -1, DialogButtons.OK, null);
    }

    public MessageBoxIcon MessageIcon
    {
      set
      {
        dialogControl.MessageIcon = value;      
      }
    }

    private void Close_Handler(object sender, EventArgs args)
    {
      // The form is closed before the caller's handler runs.
      Close();
      if (dialogAction != null)
      {
        dialogAction(this, null);
      }
    }
    
    public DialogResult DialogResult
    {
      get
      {
        return dialogControl.DialogResult;
      }
    }
	}
}
