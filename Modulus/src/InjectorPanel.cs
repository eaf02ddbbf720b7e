/*
 * Builds a panel of volume, delay and speed settings for one injector, headed by its name. The
 * constructor adds the panel to its parent and creates the controls. Update copies this injector's
 * values from the protocol's current serialized object into the controls. Each edit handler writes
 * one value back to the current protocol, shows the limit message for that edit and asks the
 * parent to recompute totals. The handlers cast Parent to ReadLumBody, so the panel must be placed
 * in one.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// Injector panel is the panel class for the injector settings
	/// </summary>
	public class InjectorPanel:Control
	{
		//Panel sizing
		private const int panelWidth = 230;
		private const int panelHeight = 145;

		//Setting controls
		public const int controlGap = 5;
		public const int settingLeft = 130;
		
		private InjectorID injectorID;
		
		private Label injectorName;
		private NumberSettingControl cmdVolume;
		private NumberSettingControl cmdDelay;
		private NumberSettingControl cmdSpeed;

		public InjectorPanel(Control parent, int left, int top, InjectorID injectorID)
		{
			parent.Controls.Add(this);
			this.injectorID = injectorID;
			Top = top;
			Left = left;
			Size = new Size(panelWidth, panelHeight);
			CreateControls();
			MouseDown += new MouseEventHandler(InjectorPanel_MouseDown);
		}

		/// <summary>
		/// This property is set-only; it greys out the three settings together but leaves the name
		/// label as it is.
		/// </summary>
		public bool InActive
		{
			set
			{
				cmdVolume.InActive = value;
				cmdDelay.InActive = value;
				cmdSpeed.InActive = value;
			}
		}
		
		/// <summary>
		/// Setting this changes which injector later reads and writes use, but the heading text
		/// built from the ID at creation stays the same.
		/// </summary>
		public InjectorID InjectorID{
			get
			{
				return injectorID;
			}
			set
			{
				injectorID = value;
			}
		}

		private void CreateControls()
		{
			injectorName = new Label();
			injectorName.Size = new Size(Width, 25);
			injectorName.Location = new Point(0, 0);
			injectorName.Font = new Font("Tahoma", 14, FontStyle.Regular);
			injectorName.TextAlign = ContentAlignment.TopCenter;
			// The heading uses the ID's integer value plus one, so an ID of 0 is shown as Injector
			// 1.
			injectorName.Text = "Injector " + ((int)injectorID + 1);

			string label = "Volume";
			string units = "µl";
			UIManager UI = UIManager.Instance();
			Point location = new Point(settingLeft, injectorName.Bottom);
			// The Right injector's settings start at x 70 instead of settingLeft (130).
			if(injectorID == InjectorID.Right)
				location = new Point(70, injectorName.Bottom);
			cmdVolume = new NumberSettingControl(UI.NumPad, location, label, units);
			cmdVolume.EditedAction += new SettingControl.EditedEventHandler(cmdVolume_Action);
			cmdVolume.MinValue = 25.0f;
			cmdVolume.MaxValue = 200.0f;
			cmdVolume.StepValue = 5.0f;
			
			label = "Delay";
			units = "Secs";
			// Each setting sits below the previous one by that control's height plus controlGap
			// (5) pixels.
			location.Y = cmdVolume.SettingLocation.Y + cmdVolume.Height + controlGap;
			cmdDelay = new NumberSettingControl(UI.NumPad, location, label, units);
			cmdDelay.EditedAction += new SettingControl.EditedEventHandler(cmdDelay_Action);
			cmdDelay.MinValue = 0.5f;
			cmdDelay.MaxValue = 1000;
			cmdDelay.StepValue = 0.1f;

			string lowerLabel = "Speed";
			string speedUnit = "µl/sec";
			location.Y = cmdDelay.SettingLocation.Y + cmdDelay.Height + controlGap;
			cmdSpeed = new NumberSettingControl(UI.NumPad, location, lowerLabel, speedUnit);
			cmdSpeed.EditedAction += new SettingControl.EditedEventHandler(cmdSpeed_Action);
			cmdSpeed.MinValue = 15.0f;
			cmdSpeed.MaxValue = 500.0f;
			cmdSpeed.StepValue = 0.1f;

			Controls.Add(cmdSpeed);
			Controls.Add(injectorName);
			Controls.Add(cmdVolume);
			Controls.Add(cmdDelay);
		}

		public void Update(Protocol protocol)
		{
			cmdVolume.CurrentValue = protocol.GetCurrProtocolSerobj().GetVolume(injectorID);
			cmdDelay.CurrentValue = protocol.GetCurrProtocolSerobj().GetDelay(injectorID);
			cmdSpeed.CurrentValue = protocol.GetCurrProtocolSerobj().GetDispSpeed(injectorID);
		}

		// update serobj when volume changed.  Check for limits message
		private void cmdVolume_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager UI = UIManager.Instance();
			Protocol protocol = Instrument.CurrentProtocol;

			// The volume is cast to int, so any fraction is dropped before it is stored; the delay
			// handler stores its float as it is.
			protocol.GetCurrProtocolSerobj().SetVolume(injectorID, (int)cmdVolume.CurrentValue);
			UI.VolumeLimitMessage(le);
			((ReadLumBody)Parent).UpdateTotals();
		}

		private void cmdDelay_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager UI = UIManager.Instance();
			Protocol protocol = Instrument.CurrentProtocol;

			protocol.GetCurrProtocolSerobj().SetDelay(injectorID, cmdDelay.CurrentValue);
			UI.DelayLimitMessage(le);
			((ReadLumBody)Parent).UpdateTotals();
		}
		
		private void cmdSpeed_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager UI = UIManager.Instance();
			Protocol protocol = Instrument.CurrentProtocol;
			protocol.GetCurrProtocolSerobj().SetDispSpeed(injectorID, (int)cmdSpeed.CurrentValue);
			UI.SpeedLimitMessage(le);
			((ReadLumBody)Parent).UpdateTotals();
		}
		
		/// <summary>
		/// Only presses on the panel itself, not on its child settings, reach this handler; when
		/// Sleep.EndSleepMode returns false, the miss sound is played.
		/// </summary>
		protected void InjectorPanel_MouseDown(Object sender, MouseEventArgs e)
		{
			//Wake up system if it is sleeping.
			if (Sleep.EndSleepMode() == false)
			{
				Sounds click = new Sounds();
				click.Miss();
			}				
		}	
	}
}
