/*
 * Draws and drives a touch-screen button made of an optional image with a label before it, a label
 * after it and centered text. Mouse down, move and up work together through the latched `state`,
 * the drawn `pressed` look and the `pressedInActive` guard. They decide whether `Action` fires on
 * press or on release, and whether the button toggles or springs back. A held `Repeat` button
 * raises `Action` again from a timer. Changes to labels, text or location only set `recalcSize`,
 * and `OnPaint` redoes the layout, because measuring needs a `Graphics`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace UIControls
{
	public class TouchButton : System.Windows.Forms.Control
	{
		public enum ActivationState { OnPress, OnRelease };
		/// <summary>
		/// The timer waits this many milliseconds before the first repeat, then `repeatTimer_Tick`
		/// drops to `repeatInterval`. So an OnPress button held down fires at 0, 500, 600, 700 ms
		/// and so on.
		/// </summary>
		private const int repeatGuardTime = 500;
		private const int repeatInterval = 100;

		private ActivationState mActivation;

		private bool momentary;
		private bool pressed;
		/// <summary>
		/// `state` is the latched toggle value, while `pressed` is only how the button is drawn.
		/// The two differ during a momentary press or while dragging an OnRelease button.
		/// </summary>
		private bool state;
		private bool repeat;
		private bool modal;
		private int buttonIndex;

		private TouchButtonArt art;

		public event System.EventHandler Draw;
		public event System.EventHandler Action;

		private bool inActive;
		private bool debugInfo;


		private string preLabel;
		private string postLabel;
		private bool notify = true;
		/// <summary>
		/// Starts true so that a mouse-up or mouse-move with no accepted mouse-down before it is
		/// ignored. It is cleared only when `OnMouseDown` accepts a press.
		/// </summary>
		private bool pressedInActive = true;

		private System.Drawing.Point artLocation;
		private System.Drawing.Point preLabelLocation;
		private System.Drawing.Point postLabelLocation;
		private int labelGap = 2;

		private System.Drawing.Point textLocation;
		private System.Drawing.Font textFont = new Font("Tahoma", 14, FontStyle.Regular);

		// setting control: location of setting control
		private System.Drawing.Point settingLocation;

		// tool bar button control: location of offset for the down state image and colour
		private System.Drawing.Point textDownOffset;

		private bool useBackColor;

		protected Brush mLabelDown;
		protected Brush mLabelUp;

		private bool recalcSize = true;
		private System.Drawing.Point labelLocation;
		private bool centerLabelVert = true;
		private bool centerLabelHoriz = true;
		private System.Drawing.Font labelFont = new Font("Tahoma", 14, FontStyle.Regular);

		private System.Drawing.Point labelCenterOffset;


		private System.Windows.Forms.Timer repeatTimer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Used only on WinCE, in `OnMouseUp`.
		/// </summary>
		[DllImport("coredll.dll")] static extern bool SetCursorPos(int X, int Y);

		public TouchButton()
		{
			NormalTextColor = Color.Black;             
			DownTextColor = Color.White;

			repeatTimer.Tick += new EventHandler(repeatTimer_Tick);
			repeatTimer.Interval = repeatInterval;
		}

		public void SetFont(System.Drawing.Font newFont)
		{
			textFont = newFont;
		}

		public void SetLabelFont(System.Drawing.Font newFont)
		{
			labelFont = newFont;
		}

		public System.Drawing.Font TextFont
		{
			get {return textFont;}
			set {textFont = value;}
		}

		public TouchButtonArt Art 
		{
			get {return art;}
			set 
			{
				art = value;
				// The control takes the image's size here. `CalculateButtonLayout` later widens it
				// by the label widths.
				this.Size = art.Size;
			}
		}

		public Color NormalTextColor 
		{
			set
			{
				mLabelUp = new SolidBrush(value);
			}
		}

		public Color DownTextColor 
		{
			set
			{
				mLabelDown = new SolidBrush(value);
			}
		}

		public bool Momentary 
		{
			get {return momentary;}
			set {momentary = value;}
		}

		public bool Repeat 
		{
			get {return repeat;}
			set {repeat = value;}
		}

		public bool InActive 
		{
			get {return inActive;}
			set 
			{
				inActive = value;
				Refresh();
			}
		}

		public bool UseBackColor 
		{
			get {return useBackColor;}
			set { useBackColor = value;	}
		}

		public bool Notify 
		{
			get {return notify;}
			set {notify = value;}
		}

		public bool CenterLabelVert 
		{
			get {return centerLabelVert;}
			set {centerLabelVert = value;}
		}

		public bool CenterLabelHoriz 
		{
			get {return centerLabelHoriz;}
			set {centerLabelHoriz = value;}
		}

		public System.Drawing.Point LabelLocation
		{
			get {return labelLocation;}
			set {labelLocation = value;}
		}

		public System.Drawing.Point LabelCenterOffset
		{
			get {return labelCenterOffset;}
			set {labelCenterOffset = value;}
		}

		public System.Drawing.Point TextDownOffset
		{
			get {return textDownOffset;}
			set {textDownOffset = value;}
		}

		public bool Modal
		{
			get {return modal;}
			set {modal = value;}
		}

		public System.Drawing.Point SettingLocation
		{
			get {return settingLocation;}
			set
			{
				settingLocation = value;
				// The control moves here at once. After the next layout it is shifted left by
				// `artLocation.X`, so the image, not the pre label, sits at this point.
				this.Location = value;
				recalcSize = true;
			}
		}

		public string PreLabel
		{
			get {return preLabel;}
			set
			{
				preLabel = value;
				recalcSize = true;
			}
		}

		public string PostLabel
		{
			get {return postLabel;}
			set
			{
				postLabel = value;
				recalcSize = true;
			}
		}

		public override string Text 
		{
			get {return base.Text;}
			set 
			{
				base.Text = value;
				recalcSize = true;
			}
		}

		public System.Drawing.Point ArtLocation 
		{
			get {return artLocation;}
			set {artLocation = value;}
		}

		public int ArtCenter
		{
			get 
			{
				// Returns 0 with no image; otherwise the X center of the image inside the control.
				if (art == null) return 0;
				return artLocation.X + (art.Size.Width / 2);
			}
		}

		public int ButtonIndex
		{
			get {return buttonIndex;}
			set {buttonIndex = value;}
		}

		public bool State
		{
			get {return state;}
			set 
			{
				state = value;
				// Keeps the drawn look in step with the latched value and forces a repaint.
				this.Pressed = state;
			}
		}

		public bool Pressed
		{
			get {return pressed;}
			set 
			{
				pressed = value;
				this.Invalidate();
			}
		}

		public bool DebugInfo 
		{
			get {return debugInfo;}
			set 
			{
				debugInfo = value;
				Invalidate();
			}
		}

		public ActivationState Activation 
		{
			get {return mActivation;}
			set {mActivation = value;}
		}

		protected override void OnPaintBackground(PaintEventArgs e) 
		{
			if (useBackColor) 
			{
				// With `useBackColor` off, no background is painted, and the image and text draw
				// over whatever is there.
				base.OnPaintBackground(e);
			}
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			try
			{
				System.Drawing.Graphics g = e.Graphics;

				// Layout is deferred to painting because it needs `Graphics.MeasureString`.
				if (recalcSize) CalculateButtonLayout(g);

				if (art != null) art.Draw(this, e);

				if (Draw != null) Draw(this, e);

				DrawLabel(g, preLabel, preLabelLocation);

				DrawLabel(g, postLabel, postLabelLocation);

				DrawText(g);

				if (DebugInfo)
				{
					// The debug overlay covers the whole control in violet while the right button
					// is held; `OnMouseUp` clears it.
					SolidBrush b = new SolidBrush (Color.BlueViolet);    
					g.FillRectangle(b, 0, 0, Width, Height);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Onpaint error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
		}

		private void DrawText(System.Drawing.Graphics g) 
		{
			// draw centered text
			if (Text == "") return;
			// Each '\r' is drawn as a line break too; `KeySettingControl` inserts '\r' as a wrap
			// point.
			string drawStr = Text.Replace('\r','\n');
		
			// move position down and right if pressed
			if (Pressed) 
			{
				g.DrawString(drawStr, textFont, 
					mLabelDown, 
					textLocation.X + textDownOffset.X,
					textLocation.Y + textDownOffset.Y);
			}
			else 
			{
				g.DrawString(drawStr, textFont, mLabelUp, textLocation.X, textLocation.Y);
			}
		}

		// shows the debug info or turns off sleep mode
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// if we are sleeping, just wake up and do nothing
			if (Sleep.EndSleepMode())
			{
				// A touch that ends sleep mode does nothing else. Its mouse-up also returns early,
				// since `pressedInActive` is still true from the last release.
				return;
			}
			if (e.Button == MouseButtons.Right)
			{
				DebugInfo = true;
			} 
			else if (InActive || PreviousModal())
			{
				// The press is refused because the button is inactive or `PreviousModal` reports
				// another holder. `pressedInActive` makes the later move and up events be ignored.
				Sounds s = new Sounds();
				s.Miss();
				pressedInActive = true;
			}
			else
			{
				pressedInActive = false;
				// OnPress acts at once. OnRelease only shows the pressed look and leaves the
				// action to a release inside the bounds.
				if (Activation == ActivationState.OnPress)
				{
					if (momentary)
					{
						Pressed = true;
					} 
					else
					{
						// A toggle flips on each press: false becomes true, then true becomes
						// false on the next press.
						state = !state;
						Pressed = state;
					}				
					DoAction();
				} 
				else
				{
					Sounds s = new Sounds();
					s.Hit();
					Pressed = true;
				}
				if (repeat)
				{
					repeatTimer.Interval = repeatGuardTime;
					repeatTimer.Enabled = true;
				}
			}
			MouseCursor.Reset();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			MouseCursor.Reset();

			// Any release stops auto-repeat, even one outside the button.
			repeatTimer.Enabled = false;
			if (debugInfo)
			{
				DebugInfo = false;
				return;
			}
			if (pressedInActive)
			{
				return;
			}
			
			// Moves after this release are ignored until the next accepted press.
			pressedInActive = true;	
			
			if (Activation == ActivationState.OnRelease)
			{
				// Releasing outside the bounds cancels the press: the look returns to the latched
				// state and no action fires.
				if (MouseInButton(e))
				{									
					if (momentary)
					{
						Pressed = false;
					} 
					else
					{
						state = !state;
						Pressed = state;
					}					
					DoAction();
				} 
				else
				{
					Sounds s = new Sounds();
					s.Miss();
					Pressed = state;
				}
							
			}
			else if (momentary)
			{
				Pressed = false;
			}
			else
			{
				Pressed = state;
			}
			MouseCursor.Reset();

			// move mouse cursor out of the way for TouchScreens
			if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				// Moves the cursor to a fixed spot after each handled release.
				SetCursorPos(640, 200);
			}
		}


		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (pressedInActive)
			{
				return;
			}

			// While an OnRelease button is held, sliding out of it unpresses it and pauses repeat,
			// and sliding back in resumes both.
			if (e.Button == System.Windows.Forms.MouseButtons.Left && 
				Activation == ActivationState.OnRelease)
			{
				if (MouseInButton(e))
				{
					Pressed = true;
					if (repeat)
					{
						repeatTimer.Enabled = true;
					}					
				} 
				else
				{
					Pressed = false;
					repeatTimer.Enabled = false;
				}
			}		
		}

		private void repeatTimer_Tick(object sender, EventArgs e)
		{
			// reset to repeat interval and do action
			repeatTimer.Interval = repeatInterval;
			// Raises `Action` directly, without the sound and `Update` that `DoAction` adds.
			if (Action != null) Action(this, new EventArgs());		
		}

		protected void DoMouseClick() 
		{
			// The synthetic click is at (0,0), which `MouseInButton` counts as inside, so
			// OnRelease buttons act too.
			MouseEventArgs dummy = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);		

			OnMouseDown(dummy);
			OnMouseUp(dummy);
		}

		protected void DoAction()
		{
			Sounds sound = new Sounds();
			sound.Action();
			Update();
			if (Action != null) Action(this, new EventArgs());
		}

		private bool PreviousModal()
		{
			// True only when `notify` is on and `ButtonManager.NotifyCurrentButton` refuses; with
			// `notify` off the check is skipped.
			return (notify && !ButtonManager.NotifyCurrentButton(this));
		}

		private bool MouseInButton(MouseEventArgs e)
		{
			// The bounds are inclusive: X equal to `Width` still counts as inside.
			if (e.X >= 0 && e.X <= this.Width
				&& e.Y >= 0 && e.Y <= this.Height)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private Color BackgroundImageColor(Image image)
		{
			Bitmap bitmap = new Bitmap(image);
			// return upper left corner color
			return (bitmap.GetPixel(0, 0));
		}

		private void CalculateButtonLayout(System.Drawing.Graphics g)
		{
			// With no image the size is left as it is, and only the text is placed within it.
			if (art == null) {
				PositionText(g);
				recalcSize = false;
				return;
			}

			int preLabelWidth = StringWidth(g, preLabel);
			int postLabelWidth = StringWidth(g, postLabel);
			// `StringWidth` already adds `labelGap`. Example: pre label 60, image 200, post label
			// 40 gives width 300 and the image at X 60, with the post label at 60+200+2 = 262.
			this.Width = preLabelWidth + art.Size.Width + postLabelWidth;
			this.Height = art.Size.Height;
			artLocation.X = preLabelWidth;
			artLocation.Y = 0;			
			int labelHeight;
			// Labels are centered vertically using the height of "H" in `labelFont`: an image 60
			// high with "H" 22 high gives Y 19.
			labelHeight = (art.Size.Height - (int)(g.MeasureString("H", labelFont)).Height) / 2;
			preLabelLocation = new Point(0, labelHeight);
			postLabelLocation = new Point(preLabelWidth + art.Size.Width + labelGap, labelHeight);
			
			// position text based on alignment centering the text in the
			// middle of the image

			string drawStr = Text.Replace('\r','\n');
			SizeF size = g.MeasureString(drawStr, textFont);
			if (centerLabelVert)
			{
				// The text is centered on the image, not the whole control, plus
				// `labelCenterOffset`.
				textLocation.Y = labelCenterOffset.Y + ((art.Size.Height - (int)size.Height) / 2);
			}
			else
			{
				textLocation.Y = labelLocation.Y;
			}

			if (centerLabelHoriz)
			{
				// Example: image at X 60 and 200 wide with text 80 wide gives X = 0 + 60 + 60 =
				// 120.
				textLocation.X = labelCenterOffset.X + artLocation.X + ((art.Size.Width - (int)size.Width) / 2);
			}
			else
			{
				textLocation.X = labelLocation.X;
			}

			// With `settingLocation` (100,50) and a pre label 60 wide, the control is placed at
			// (40,50), so the image starts at X 100.
			this.Location = new Point(settingLocation.X - artLocation.X, settingLocation.Y);
			recalcSize = false;
		}

		private void PositionText(System.Drawing.Graphics g)
		{
			// Unlike `CalculateButtonLayout`, this measures the raw `Text` and centers it in the
			// current `Width` and `Height`.
			SizeF size = g.MeasureString(Text, textFont);
			if (centerLabelHoriz)
			{
				textLocation.X = labelCenterOffset.X + ((Width - (int)size.Width) / 2);
			}
			else
			{
				textLocation.X = labelLocation.X;
			}

			if (centerLabelVert)
			{
				textLocation.Y = labelCenterOffset.Y + ((Height - (int)size.Height) / 2);
			}
			else
			{
				textLocation.Y = labelLocation.Y;
			}
		}

		protected int StringWidth(System.Drawing.Graphics g, string str)
		{
			if (str == null || str == "") return 0;
			// Line breaks are stripped so multi-line text measures as one line. The measure uses
			// `labelFont`, not `textFont`, and adds `labelGap`; `KeySettingControl` compares the
			// result with `MaxWidth`.
			RemoveNewLineChars(ref str);
			return (int) (g.MeasureString(str, labelFont)).Width + labelGap;
		}

		public int RemoveNewLineChars(ref string str)
		{
			char[] newlineSplitter = {'\n', '\r'};
			int newlines = 0;
			// Removes each '\n' and '\r' one at a time and counts them: "a\r\nb" becomes "ab" and
			// returns 2.
			int newlinePos = str.IndexOfAny(newlineSplitter);
			while (newlinePos != -1)
			{
				newlines++;
				str = str.Remove(newlinePos, 1);
				newlinePos = str.IndexOfAny(newlineSplitter);
			}
			return newlines;
		}

		private void DrawLabel(System.Drawing.Graphics g, string label, System.Drawing.Point location) 
		{
			if (label != null)
			{
				// Labels always use the up brush, whether the button is pressed or not.
				g.DrawString(label, labelFont, mLabelUp, location.X, location.Y);
			}
		}
		
		#region IButtonManager Members

		/// <summary>
		/// Controls with no edit pad never block moving to the next button.
		/// </summary>
		public virtual bool NextButtonPressed()
		{
			// no edit pad
			return true;
		}

		#endregion
	}
}
