using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	/// <summary>
	/// Latching button that opens its EditPad when switched on and completes the edit when switched
	/// off.
	/// </summary>
	public class SettingControl : TouchButton
	{
		#region IButtonManager Members
		// number of pixels at top of label box

		private const int labelTop = 5;

		private EditPad editPad;
		private bool firstKey;
		private bool firstDecimal;
		private bool closePadOnEdit=true;
		
		#region delegates and event handlers
		protected LimitsEventArgs limitArgs;
		public class LimitsEventArgs : EventArgs
		{
			public bool OutOfLimits;
			public float EditValue;
			public float ReplaceValue;
			public LimitsEventArgs(bool outOfLimits, float editValue, float replaceValue)
			{
				OutOfLimits = outOfLimits;
				EditValue = editValue;
				ReplaceValue = replaceValue;
			}
		}			
		public delegate void EditedEventHandler(object sender, LimitsEventArgs le);
		public event EditedEventHandler EditedAction;
		/// <summary>
		/// Falls back to "not out of limits" when no limits were set, then clears them so they
		/// apply to one edit only.
		/// </summary>
		protected void RaiseEditedAction() 
		{
			if (limitArgs == null)
			{
				limitArgs = new LimitsEventArgs(false, 0, 0);
			}
			if (EditedAction != null)
			{
				EditedAction(this, limitArgs);
			}
			limitArgs = null;
		}

		public class KeyEventArgs : EventArgs
		{
			public float EditValue;
			public KeyEventArgs(float editValue)
			{
				EditValue = editValue;
			}
		}
		public delegate void KeyEventHandler(object sender, KeyEventArgs ke);
		public event KeyEventHandler KeyAction;
		protected void RaiseKeyAction(KeyEventArgs keyArgs) 
		{
			if (KeyAction != null)
			{
				KeyAction(this, keyArgs);
			}
		}    
		#endregion

		#endregion

		public SettingControl(EditPad editPad, Point location, 
			string preLabel, string postLabel, 
			string normalArt, string downArt)
		{		
			this.editPad = editPad;

			this.PreLabel = preLabel;
			this.PostLabel = postLabel;
			this.CenterLabelHoriz = true;
			this.CenterLabelVert = false;
			this.LabelLocation = new Point(0, labelTop);

			InitSetting(location);
			Art = new TouchButtonArt(normalArt, downArt);
		}

		public EditPad EditPad
		{
			get {return this.editPad;}
			set {this.editPad = value;}
		}

		public bool Editing
		{
			get {return this.State;}
			set
			{
				// Setting Editing to any value, including false, turns the control on and shows
				// the pad.
				this.State = true;
				ShowPad();
			}
		}

		public bool FirstDecimal
		{
			get {return firstDecimal;}
			set {firstDecimal = value;}
		}

		public bool FirstKey
		{
			get {return firstKey;}
			set {firstKey = value;}
		}
		// we could have multiple parameters on one page
		// each parameter has an edit pad that is shown when the 
		// setting control is clicked
		public bool ClosePadOnEdit
		{
			get {return closePadOnEdit;}
			set {closePadOnEdit = value;}
		}

		private void InitSetting(Point location)
		{	
			// short beep when a value is adjusted
			this.Activation = TouchButton.ActivationState.OnPress;
			this.Momentary = false;
			this.BackColor = Color.Silver;
			this.UseBackColor = true;
			// sets the control location and this location is 
			// adjusted to compensate for the label locations
			this.SettingLocation = location;
			SetActionHandler();
		}

		protected virtual void SetActionHandler()
		{
			this.Action += new System.EventHandler(cmdSetting_Action);
		}

		private void cmdSetting_Action(object sender, System.EventArgs e)
		{
			if (((TouchButton) sender).State)
			{
				ShowPad();
			}
			else
			{
				EditComplete();
			}
		}

		protected virtual void ShowPad()
		{
			// Flags reset so the first key typed replaces the existing value.
			firstKey = true;
			firstDecimal = true;
			if (editPad != null) editPad.ShowPad(this);
		}

		// triggered by pressing keys on the edit pad
		public virtual void OnKey(int keyIndex, Keys keyChar, string keyString) {}

		// triggered by pressing done on the edit pad OR closing it
		public virtual bool EditComplete()
		{
			// With ClosePadOnEdit off, the pad stays open and State is left as is, but
			// EditedAction is still raised.
			if (editPad != null && ClosePadOnEdit)
			{
				this.State = false;
				if (editPad.Visible) 
				{
					editPad.Close();
					RaiseEditedAction();
				}
			} else 
			{
				Invalidate();
				RaiseEditedAction();
			}
			return true;
		}
		#region IButtonManager Members

		public override bool NextButtonPressed()
		{
			bool allow = true;
			// only run this if the current setting control is a modal control
			// setting controls are only modal when they are on the edit pad
			if (this.Modal && State)
			{
				return false;
			}

			if (editPad != null && editPad.Visible)
			{
				allow = EditComplete();
			}
			return allow;
		}

		#endregion
	}
}
