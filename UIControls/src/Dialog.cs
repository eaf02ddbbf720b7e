/*
 * A pop-up message box drawn over a fixed background bitmap, with a title, an optional icon, a
 * message label and a chosen set of buttons. Show stores the texts, rebuilds the buttons, lays out
 * the label, makes the control modal through ButtonManager and takes focus. A button press,
 * Enter/Escape or ForceClose records a DialogResult and runs CloseDialog, which releases the modal
 * state, resets some labels and the icon, hides the dialog (except for Browse) and then raises
 * DialogAction. Derived classes hook in through the virtual Modal, SetParent, Show and
 * CloseDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    public class Dialog : System.Windows.Forms.Control
    {
        /// <summary>
        /// Layout constants in pixels; the button row and button columns are derived from these and
        /// the bitmap size in Initialize.
        /// </summary>
        private const int dialogBtnFromBottom = 50;
        private const int rightBtnFromRight = 109;
        private const int buttonWidth = 97;
        private const int iconLeft = 10;
        private const int iconTop = 35;
        private const int titleTop = 2;
        private const int messageGap = 15;
        private int messageTop = 30;
        private int dialogBtnTop;
        private int rightBtnLeft;
        private int leftBtnLeft;
        /// <summary>
        /// Protected so derived classes can place their own buttons in the middle column.
        /// </summary>
        protected int middleBtnLeft;
        private string okLabel = "OK";
        private string yesLabel = "Yes";
        private string noLabel = "No";
        private string cancelLabel = "Cancel";
        private string browseLabel = "Browse";
        private Font labelFont = new Font("Tahoma", 16, FontStyle.Regular);
        private Font buttonFont = new Font("Tahoma", 14, FontStyle.Regular);
        private Font messageFont = new Font("Tahoma", 15, FontStyle.Regular);
        private Brush messageBrush = new SolidBrush(Color.Black);
        private Brush titleBrush = new SolidBrush(Color.White);
        /// <summary>
        /// Same colour as the message label background, so filling with it erases the icon in
        /// ToggleIcon.
        /// </summary>
        private Brush iconBrush = new SolidBrush(Color.FromArgb(224, 228, 226));

        /// <summary>
        /// Each button stays null until CreateButtons builds the ones the current DialogButtons
        /// value asks for; the key handler tests these for null to decide which action Enter or
        /// Escape runs.
        /// </summary>
        private PlainButton cmdOK = null;
        private PlainButton cmdYes = null;
        private PlainButton cmdNo = null;
        private PlainButton cmdCancel = null;
        private PlainButton cmdBrowse = null;

        /// <summary>
        /// Sets the control size in Initialize and is painted as the whole background.
        /// </summary>
        protected Bitmap dialogArtBmp;

        private string title;
        private string message;
        private DialogButtons dialogButtons;
        private DialogResult dialogResult;
        private Bitmap dialogIcon = null;
        private bool iconVisible = true;
        private TouchLabel messageLabel = null;

        /// <summary>
        /// Passed to ButtonManager.ModalControl on each Show.
        /// </summary>
        protected bool modal = false;
        /// <summary>
        /// When true, the Yes button uses the long button art.
        /// </summary>
        protected bool LongYes = false;
        protected bool NoVisible = true;		// make No button available to derived classes;
        public int HelpKey = -1;			// used to set help topic

        public event EventHandler DialogAction;

        public TouchLabel MessageLabel { get { return messageLabel; } set { messageLabel = value; } }
        public ContentAlignment MessageAlign { get { return messageLabel.TextAlign; } set { messageLabel.TextAlign = value; } }

        /// <summary>
        /// Only stored; the OK button reads it when CreateButtons next runs, and CloseDialog resets
        /// it to "OK".
        /// </summary>
        public string OKLabel
        {
            get { return okLabel; }
            set { okLabel = value; }
        }
        /// <summary>
        /// Unlike the other label setters, this also relabels a Yes button that already exists.
        /// </summary>
        public string YesLabel
        {
            get { return yesLabel; }
            set { yesLabel = value; if (cmdYes != null) cmdYes.Text = value;  }
        }
        public string NoLabel
        {
            get { return noLabel; }
            set { noLabel = value; }
        }
        public string CancelLabel
        {
            get { return cancelLabel; }
            set { cancelLabel = value; }
        }
        public string BrowseLabel
        {
            get { return browseLabel; }
            set { browseLabel = value; }
        }
        public int LeftBtnLeft
        {
            get { return leftBtnLeft; }
            set { leftBtnLeft = value; }
        }
        /// <summary>
        /// Write-only; CreateLabel reads it at the next Show to set the label's top and height.
        /// </summary>
        public int MessageTop
        {
            set { messageTop = value; }
        }
        public Font MessageFont
        {
            set { messageFont = value; }
        }
        public Font ButtonFont
        {
            set { buttonFont = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        /// <summary>
        /// An empty string clears the icon; any other value is loaded as a resource image. The icon
        /// width feeds the label layout in CreateLabel, so set it before Show.
        /// </summary>
        public string DialogIcon
        {
            set
            {
                if (value == "")
                    this.dialogIcon = null;
                else
                    LoadDialogIcon(value);
            }
        }

        /// <summary>
        /// Question and Asterisk share one image; None and any other value clear the icon.
        /// </summary>
        public MessageBoxIcon MessageIcon
        {
            set
            {
                switch (value)
                {
                    case MessageBoxIcon.Asterisk:		DialogIcon = "Information.png"; break;
                    case MessageBoxIcon.Exclamation:	DialogIcon = "Warning.png"; break;
                    case MessageBoxIcon.Hand:			DialogIcon = "Stop.png"; break;
                    case MessageBoxIcon.None:			DialogIcon = ""; break;
                    case MessageBoxIcon.Question:		DialogIcon = "Information.png"; break;
                    default: DialogIcon = ""; break;
                }
            }
        }

        /// <summary>
        /// Flips iconVisible and draws straight onto the control, outside OnPaint: the icon is
        /// redrawn when the flag turns true, or covered with the face colour when it turns false.
        /// Does nothing while no icon is loaded.
        /// </summary>
        public void ToggleIcon()
        {
            Graphics g = CreateGraphics();

            if (dialogIcon != null)
            {
                if (iconVisible = !iconVisible)
                    g.DrawImage(dialogIcon, iconLeft, iconTop);
                else
                    g.FillRectangle(iconBrush, iconLeft, iconTop, dialogIcon.Width, dialogIcon.Height);
            }
            g.Dispose();
        }

        /// <summary>
        /// On failure a message box reports the error and the previous icon and iconVisible stay as
        /// they were.
        /// </summary>
        private void LoadDialogIcon(string resourceString)
        {
            try
            {
                dialogIcon = new Bitmap(Resource.ResourceImage(resourceString));
                iconVisible = true;
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "DialogIcon", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                if(messageLabel != null) messageLabel.Text = message;
            }
        }

        public DialogButtons DialogButtons
        {
            get { return dialogButtons; }
            set { dialogButtons = value; }
        }

        /// <summary>
        /// Read-only; the button handlers and ForceClose set it just before CloseDialog, so a
        /// DialogAction handler can read it.
        /// </summary>
        public DialogResult DialogResult
        {
            get { return dialogResult; }
        }

        public virtual bool Modal
        {
            get { return modal; }
            set { modal = value; }
        }

        /// <summary>
        /// Both constructors load the background art first, because Initialize sizes the control
        /// from it.
        /// </summary>
        public Dialog()
        {
            this.dialogArtBmp = new Bitmap(Resource.ResourceImage("Dialog.png"));
            Initialize();
        }

        public Dialog(string dialogArtResource)
        {
            this.dialogArtBmp = new Bitmap(Resource.ResourceImage(dialogArtResource));
            Initialize();
        }

        /// <summary>
        /// Example: a 400x200 bitmap gives X = (640-400)/2 = 120, dialogBtnTop = 150, rightBtnLeft
        /// = 291, middleBtnLeft = 194 and leftBtnLeft = 97, so the three button columns sit side by
        /// side one buttonWidth apart.
        /// </summary>
        private void Initialize()
        {
            Visible = false;
            this.Size = dialogArtBmp.Size;
            Location = new Point((640-this.Width)/2, 94);

            dialogBtnTop = this.Height - dialogBtnFromBottom;
            rightBtnLeft = this.Width - rightBtnFromRight;
            middleBtnLeft = rightBtnLeft - buttonWidth;
            leftBtnLeft = middleBtnLeft - buttonWidth;

            // The message label is made once here and reused; Show only moves, resizes and refills
            // it.
            messageLabel = new TouchLabel();
            messageLabel.Text = message;
            messageLabel.TextAlign = ContentAlignment.TopCenter;
            messageLabel.BackColor = Color.FromArgb(224, 228, 226);
            this.Controls.Add(messageLabel);

            MouseDown += new MouseEventHandler(Dialog_MouseDown);
            KeyPress += new KeyPressEventHandler(Dialog_KeyPress);
        }

        /// <summary>
        /// Enter triggers OK, else Yes, else Cancel, whichever exists first. Escape triggers
        /// Cancel, or OK when the set is OK only. The handlers ignore sender and args, so null is
        /// passed.
        /// </summary>
        private void Dialog_KeyPress(Object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                if (cmdOK != null)
                    cmdOK_Action(null, null);
					
                else if (cmdYes != null)
                    cmdYes_Action(null, null);

                else if (cmdCancel != null)
                    cmdCancel_Action(null, null);

            }

            if (e.KeyChar == 27)
            {
                if (cmdCancel != null)
                    cmdCancel_Action(null, null);
                else if (DialogButtons == DialogButtons.OK)
                {
                    if (cmdOK != null)
                        cmdOK_Action(null, null);
                }
            }
        }

        /// <summary>
        /// Virtual so derived dialogs can also attach their own helpers to the same parent.
        /// </summary>
        public virtual void SetParent(Control parent)
        {
            parent.Controls.Add(this);
        }

        /// <summary>
        /// Passes -1 as HelpKey, the same default the field starts with.
        /// </summary>
        public virtual void Show(string title, string message, DialogButtons dialogButtons, EventHandler dialogAction)
        {
            Show(title, message, -1, dialogButtons, dialogAction);
        }

        /// <summary>
        /// The order matters: DialogButtons must be set before CreateButtons, the icon must be set
        /// before CreateLabel sizes the label, and Focus comes last so Enter and Escape reach
        /// Dialog_KeyPress. Assigning DialogAction inside the class replaces any handler left from
        /// an earlier Show.
        /// </summary>
        public virtual void Show(string title, string message, int helpKey, DialogButtons dialogButtons, EventHandler dialogAction)
        {
            this.HelpKey = helpKey;
            Title = title;
            Message = message;
            this.DialogButtons = dialogButtons;
            this.DialogAction = dialogAction;
            CreateButtons();
            CreateLabel();
            ButtonManager.ModalControl(this, modal);
            this.BringToFront();
            Visible = true;
            Focus();
        }

        /// <summary>
        /// Example: Width 400 with a 48-pixel icon gives X = 48+15 = 63 and width 400-48-10-10+2 =
        /// 334; with dialogBtnTop 150 and messageTop 30 the height is 120, so the label ends at the
        /// button row.
        /// </summary>
        private void CreateLabel()
        {
            int iconWidth = dialogIcon == null ? 0 : dialogIcon.Width;
            int messageWidth = Width - iconWidth - iconLeft - iconLeft + 2;
            int messageHeight = dialogBtnTop - messageTop;
            messageLabel.Location = new Point(iconWidth + messageGap, messageTop);
            messageLabel.Size = new Size(messageWidth, messageHeight);
            messageLabel.Font = messageFont;
            messageLabel.Text = message;

        }

        private void CreateButtons()
        {
            // Buttons from a previous Show are disposed so a reused dialog never keeps stale
            // buttons.
            if(cmdOK != null)
            {
                cmdOK.Dispose(); cmdOK = null;
            }
            if(cmdYes != null)
            {
                cmdYes.Dispose(); cmdYes = null;
            }
            if(cmdNo != null)
            {
                cmdNo.Dispose(); cmdNo = null;
            }
            if(cmdCancel != null)
            {
                cmdCancel.Dispose(); cmdCancel = null;
            }
            if(cmdBrowse != null)
            {
                cmdBrowse.Dispose(); cmdBrowse = null;
            }

            // Buttons fill from the right: OK alone sits at rightBtnLeft, OKCancel puts OK in the
            // middle and Cancel on the right, YesNoCancel uses all three columns. OKCancelBrowse
            // reads the LeftBtnLeft property, so a caller can move Browse. Any other value creates
            // no buttons.
            switch (DialogButtons)
            {
                case DialogButtons.YesNoCancel:
                    CreateYesButton(leftBtnLeft);
                    CreateNoButton(middleBtnLeft);
                    CreateCancelButton(rightBtnLeft);
                    break;
                case DialogButtons.YesNo:
                    CreateYesButton(middleBtnLeft);
                    CreateNoButton(rightBtnLeft);
                    break;
                case DialogButtons.OK:              CreateOKButton(rightBtnLeft); break;
                case DialogButtons.Cancel:          CreateCancelButton(rightBtnLeft); break;
                case DialogButtons.OKCancel:		CreateOKButton(middleBtnLeft); CreateCancelButton(rightBtnLeft); break;
                case DialogButtons.OKCancelBrowse:	CreateOKButton(middleBtnLeft); CreateCancelButton(rightBtnLeft); CreateBrowseButton(LeftBtnLeft); break;
			
            }
        }

        private void CreateOKButton(int leftLocation)
        {
            cmdOK = CreateButton(leftLocation, false, buttonFont, okLabel, new EventHandler(cmdOK_Action));
        }

        private void CreateYesButton(int leftLocation)
        {
            cmdYes = CreateButton(leftLocation, LongYes, buttonFont, yesLabel, new EventHandler(cmdYes_Action));
        }

        private void CreateNoButton(int leftLocation)
        {
            cmdNo = CreateButton(leftLocation, false, buttonFont, noLabel, new EventHandler(cmdNo_Action));
            // NoVisible lets a derived dialog keep the No button's slot while hiding it.
            cmdNo.Visible = NoVisible;
        }

        private void CreateCancelButton(int leftLocation)
        {
            cmdCancel = CreateButton(leftLocation, false, buttonFont, cancelLabel, new EventHandler(cmdCancel_Action));
        }

        private void CreateBrowseButton(int leftLocation)
        {
            cmdBrowse = CreateButton(leftLocation, false, buttonFont, browseLabel, new EventHandler(cmdBrowse_Action));
        }

        /// <summary>
        /// The long variant is built without the font argument. BringToFront keeps the button above
        /// the message label, which can overlap the button row.
        /// </summary>
        protected PlainButton CreateButton(int leftLocation, bool longBtn, Font buttonFont, string label, EventHandler action)
        {
            PlainButton btn;
            Point btnLoc = new Point(leftLocation, dialogBtnTop);

            if (longBtn)
                btn = new PlainButton(btnLoc, "DialogBtnLongNormal.png", "DialogBtnLongDown.png", label, action);
            else
                btn = new PlainButton(btnLoc, buttonFont,  "DialogBtnNormal.png", "DialogBtnDown.png", label, action);

            this.Controls.Add(btn);
            btn.BringToFront();

            return btn;
        }

        private void cmdOK_Action(Object sender, EventArgs e)
        {
            dialogResult = DialogResult.OK;
            CloseDialog();
        }

        private void cmdYes_Action(Object sender, EventArgs e)
        {
            dialogResult = DialogResult.Yes;
            CloseDialog();
        }

        private void cmdNo_Action(Object sender, EventArgs e)
        {
            dialogResult = DialogResult.No;
            CloseDialog();
        }

        private void cmdCancel_Action(Object sender, EventArgs e)
        {
            dialogResult = DialogResult.Cancel;
            CloseDialog();
        }

        /// <summary>
        /// Browse records Ignore, which CloseDialog treats as the one result that keeps the dialog
        /// visible.
        /// </summary>
        private void cmdBrowse_Action(Object sender, EventArgs e)
        {
            dialogResult = DialogResult.Ignore;
            CloseDialog();
        }


        /// <summary>
        /// Closes as if Cancel had been pressed, so DialogAction still fires with Cancel.
        /// </summary>
        public void ForceClose()
        {
            dialogResult = DialogResult.Cancel;
            CloseDialog();
        }


        // CloseDialog - called before dialogAction 

        protected virtual void CloseDialog()
        {
            // Modal state is released before DialogAction runs, so the handler can show another
            // dialog or use other controls.
            ButtonManager.ModalControl(this, false);

            // OK, Yes and No labels and the icon go back to their defaults, so the next Show
            // starts clean unless they are set again; Cancel and Browse labels are kept.
            okLabel = "OK";
            yesLabel = "Yes";
            noLabel = "No";

            dialogIcon = null;

            if (dialogResult == DialogResult.Ignore)
                this.Visible = true;
            else
                this.Visible = false;

            // Raised last, after the result, labels and visibility are final.
            if (DialogAction != null)
                DialogAction(this, null);
        }

        /// <summary>
        /// The icon is drawn here on every repaint, so ToggleIcon's hidden state does not last
        /// through a repaint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if(dialogIcon != null)
                e.Graphics.DrawImage(dialogIcon, iconLeft, iconTop);

            if(title != "")
                e.Graphics.DrawString(title, labelFont, titleBrush, CenterText(0, title, e.Graphics, labelFont), titleTop);
        }

        /// <summary>
        /// Returns the X that centres text in the span from offset to the right edge; for Width
        /// 400, offset 0 and text 100 wide, (400-0-100)/2 = 150.
        /// </summary>
        private int CenterText(int offset, string text, Graphics g, Font font)
        {
            SizeF size = g.MeasureString(text, font);
            return (int)(offset + (Width - offset - size.Width)/2);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.DrawImage(dialogArtBmp, 0, 0);

        }

        /// <summary>
        /// Runs on every press on the dialog face; when Sleep.EndSleepMode returns false, a miss
        /// sound plays.
        /// </summary>
        protected void Dialog_MouseDown(System.Object sender,System.Windows.Forms.MouseEventArgs e)
        {
            if (!Sleep.EndSleepMode())
            {
                Sounds sounds = new Sounds();
                sounds.Miss();
            }
        }

    }
}
