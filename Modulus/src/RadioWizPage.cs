/*
 * Builds a wizard page that shows a text block, a prompt line and a set of image buttons that act
 * as a mutually exclusive radio group. Each added button gets its position in radioBtns as its
 * ButtonIndex. That index sets its default place in the layout and is what ActivateRadio matches
 * on. Pressing a button goes through cmdRadio_Action to ActivateRadio. ActivateRadio turns that
 * button on, marks it InActive so it cannot be pressed again, and turns all the others off and
 * pressable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using UIControls;

namespace Modulus
{
	public class RadioWizPage : WizardPage
	{
		#region Data Area
		//=========================================================================================
		private const int bodyTextLeft = 20;
		private const int bodyTextTop = 20;
		private const int bodyTextWidth = 420;
		private const int bodyTextHeight = 284;
		
		private const int radioLeft = 40;
		private const int radioTop = 120;	
		private const int radioHeight = 45;
		
		private const int pressTextTop = 304;
		private const int pressTextHeight = 40;

		/// <summary>
		/// Both labels are created in the constructor, and the BodyText and PressText properties
		/// only write into them; neither can be read back.
		/// </summary>
		TouchLabel bodyText;
		TouchLabel pressText;
		
		/// <summary>
		/// These art names are read when each radio is created, so changing them later only affects
		/// radios added afterwards.
		/// </summary>
		public string RadioNormalArt;
		public string RadioDownArt;
		
		/// <summary>
		/// Holds the index last passed to ActivateRadio; callers read this field to learn the
		/// chosen radio.
		/// </summary>
		public int ActiveIndex;
		#endregion		

		public string BodyText
		{
			set
			{
				bodyText.Text = value;
			}
		}		
		//------------------

		public string PressText
		{
			set
			{
				pressText.Text = value;
			}
		}
		//------------------

		
		protected ArrayList radioBtns = new ArrayList();
		#region Methods
		//-----------------------------------------------------------------------------------------
		public RadioWizPage(Control parent
			, string title) : base (parent, title)
		{
			//Create a text area for explaining different radioitems
			bodyText = new TouchLabel();
			bodyText.Location = new Point(bodyTextLeft, bodyTextTop);
			bodyText.Size = new Size(bodyTextWidth, bodyTextHeight);
			bodyText.Font = Guide.MediumFont;
			Controls.Add(bodyText);
			
			//Create a text area for explaining what to do next
			pressText = new TouchLabel();
			pressText.Location = new Point(bodyTextLeft, pressTextTop);
			pressText.Size = new Size(bodyTextWidth, pressTextHeight);
			pressText.Font = new Font("Tahoma", 12, FontStyle.Regular);
			Controls.Add(pressText);
			
			//Make it appear native
			RadioNormalArt	= "WizRadioNormal.png";
			RadioDownArt	= "WizRadioDown.png";
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public void AddRadio(string label)
		{ 
			// The radio is added to the page's controls and to radioBtns before its index and
			// position are set.
			TouchButton radio = CreateRadioButton(label);
			radioBtns.Add(radio);

			// Counting after the add makes ButtonIndex equal to the button's position in
			// radioBtns, which ActivateRadio relies on.
			radio.ButtonIndex = radioBtns.Count-1;
			// Default layout stacks radios radioHeight apart from radioTop, so the third radio
			// (index 2) lands at 120 + 2 * 45 = 210.
			int top = radioTop + radio.ButtonIndex * radioHeight;
			radio.SettingLocation = new Point(radioLeft, top);
			// Every add reselects the first radio, so once the list is built the choice is index 0
			// whatever was selected before.
			ActivateRadio(0);
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public void AddRadio(string label, int leftLocation, int topLocation)
		{
			// Same as the stacked overload but at a caller-given point; the index still follows
			// creation order.
			TouchButton radio = CreateRadioButton(label);
			radioBtns.Add(radio);

			radio.ButtonIndex = radioBtns.Count-1;
			radio.SettingLocation = new Point(leftLocation, topLocation);

			ActivateRadio(0);
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public void DisableRadio(int index, string normalArt, string downArt, string postLabel)
		{
			((TouchButton)radioBtns[index]).Enabled = false;
			((TouchButton)radioBtns[index]).Art = new TouchButtonArt(normalArt, downArt);
			((TouchButton)radioBtns[index]).PostLabel = postLabel;	
 
			// Index must be a valid position in radioBtns. ActiveIndex is left unchanged even if
			// the disabled radio was the selected one.
			Refresh();
		}

		//-----------------------------------------------------------------------------------------
		public void EnableRadio(int index, string normalArt, string downArt, string postLabel)
		{
			((TouchButton)radioBtns[index]).Enabled = true;
			((TouchButton)radioBtns[index]).Art = new TouchButtonArt(normalArt, downArt);
			((TouchButton)radioBtns[index]).PostLabel = postLabel;	
 
			// Restores pressing and swaps art and trailing label in place; the selection state is
			// not touched.
			Refresh();
		}
		//-----------------------------------------------------------------------------------------
		private TouchButton CreateRadioButton(string label)
		{
			TouchButton radioBtn = new TouchButton();
			// Art comes from the current RadioNormalArt and RadioDownArt values.
			radioBtn.Art = new TouchButtonArt(RadioNormalArt, RadioDownArt);
			radioBtn.Activation = TouchButton.ActivationState.OnPress;
			//Places a '>' after text, a line if the state is not known
			radioBtn.DownTextColor = Color.Black;
			radioBtn.UseBackColor = true;
			radioBtn.BackColor = BackColor;
			// Non-momentary buttons keep their pressed State until ActivateRadio clears it.
			radioBtn.Momentary = false;
			radioBtn.Notify = false;
			radioBtn.PostLabel = label;

			Controls.Add(radioBtn);
			radioBtn.BringToFront();
			radioBtn.Action += new EventHandler(this.cmdRadio_Action);
			return radioBtn;
		}
		//-----------------

		//=========================================================================================
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// The color goes to every child already added, the two labels included; radios
				// created later copy BackColor themselves in CreateRadioButton.
				base.BackColor = value;

				//Need to pass on the backcolor since the buttons used as radios
				// must use the UseBackColor property
				foreach(Control c in Controls)
					c.BackColor = value;
			}
		}
		//-----------------------------------------------------------------------------------------
		protected virtual void cmdRadio_Action(object sender, EventArgs e)
		{
			// The sender is one of this page's radios, so its ButtonIndex selects it.
			ActivateRadio(((TouchButton)sender).ButtonIndex);
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public void ActivateRadio(int radioIndex)
		{
			// ActiveIndex is assigned inside the loop, so with no radios it keeps its old value;
			// an index matching no button leaves every radio off and pressable.
			foreach(TouchButton btn in radioBtns)
			{
				ActiveIndex = radioIndex;
				if (btn.ButtonIndex == radioIndex)
				{
					btn.State = true;

					//Don't want the radio to be hit after it is active!
					btn.InActive = true;
				}
				else
				{
					btn.State = false;
					
					//Need this in case the radio is deactivated back to Mix mode
					btn.InActive = false;
				}
			}
		}


		#endregion
	}
}
