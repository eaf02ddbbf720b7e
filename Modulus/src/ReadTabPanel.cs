/*
 * Builds the read tab of a touch interface and lets the user compose a script of protocols. It has
 * a palette of operation buttons, a scrolling list with one button per protocol in
 * Instrument.ProtocolFiles.Script, one body panel per operation type, and Start, Activate PMT and
 * loop-count controls. Dropping a palette button on the list appends a protocol, and dragging a
 * list button sideways out of the list removes one. A vertical drag reorders the list. After each
 * change UpdateScriptingList rebuilds the list, so control index i always matches script index i.
 * Starting a run goes from cmdStart_Action to StartRun, which checks disk space, then to the
 * prefix dialog, then to cmdResultName_Action, which runs the checks and executes the script.
 */
using System;
using Beltetro;
using Beltetro.Instrument;
using UIControls;
using System.Drawing;
using System.Windows.Forms;

namespace Modulus
{
	public class ReadTabPanel : System.Windows.Forms.Panel
	{
		// UI controls for this panel
		private ReadHeader readHeader;
		/// <summary>
		/// All body panels are created at the same origin and overlap; DisplayProtocol hides them
		/// and then brings forward or updates the one that matches the current protocol type.
		/// </summary>
		private ReadAbsBody readAbsBody;
		private ReadLumBody readLumBody;
		private ReadFluorBody readFluorBody;
		private EmptyPanel emptyPanel;
		private ReadingsPanel readingsPanel;
		private ShakingPanel shakingPanel;
		/// <summary>
		/// These three bodies are public fields, while the other bodies stay private.
		/// </summary>
		public IncubationPanel incubationPanel;
		public DispensePanel dispensePanel;
		public UserPromptPanel userPromptPanel;
		/// <summary>
		/// Palette buttons, one per operation type. Their IsInList is never set, so releasing one
		/// over the scripting panel creates a new protocol of that type rather than starting a
		/// reorder.
		/// </summary>
		private ScriptButton cmdIncubate;
		private ScriptButton cmdShake;
		private ScriptButton cmdFluo;
		private ScriptButton cmdLumi;
		private ScriptButton cmdAbs;
		private ScriptButton cmdDispense;
		private ScriptButton cmdUserPrompt;
		/// <summary>
		/// Prev and Next scroll the scripting list by one button height each press;
		/// UpdatePrevNextButton greys them out at the ends.
		/// </summary>
		private PlainButton cmdPrevButton;
		private PlainButton cmdNextButton;
		private PlainButton cmdStart;
		private PlainButton cmdPMTActivate;
		/// <summary>
		/// Loop count from 1 to 100; an edit is written to every protocol in the script, so the
		/// count applies to the whole script.
		/// </summary>
		private NumberSettingControl cmdLoop;
		/// <summary>
		/// Prefix dialog shown before a run; confirming it calls cmdResultName_Action, which
		/// actually starts the script.
		/// </summary>
		private PrefixDlg resultsDlg;
		/// <summary>
		/// Holds one ScriptButton per script entry, stacked 40 pixels apart from Y 0; scrolling
		/// shifts all of them together, so off-screen buttons have negative Y or Y of 200 and
		/// above.
		/// </summary>
		private Panel scriptingPanel;
		public Panel ScriptingPanel
		{
			get {return scriptingPanel;}
			set {scriptingPanel = value;}
		}

		// Layout values
		private const int tabBodyLeftX = 160;
		/// <summary>
		/// Every body panel starts at (160, 0), right of the divider drawn at x 158; the readings
		/// panel sits lower at y 218.
		/// </summary>
		private const int tabBodyTopY = 0;
		private const int readingsTop = 218;
		private const int fluoBtnLeft = 11;
		private const int fluoBtnTop = 64;
		private const int lumiBtnLeft = 11;
		/// <summary>
		/// Palette buttons are stacked 41 pixels apart in one column at x 11: absorbance at 23,
		/// fluorescence 64, luminescence 105, incubate 146, shake 187, dispense 228, user prompt
		/// 269.
		/// </summary>
		private const int lumiBtnTop = fluoBtnTop + 41;
		private const int absBtnLeft = 11;
		private const int absBtnTop  = fluoBtnTop - 41;
		private const int incubateBtnLeft = 11;
		private const int incubateBtnTop  = lumiBtnTop + 41;
		private const int shakeBtnLeft = 11;
		private const int shakeBtnTop  = incubateBtnTop + 41;
		private const int dispenseBtnLeft = 11;
		private const int dispenseBtnTop  = shakeBtnTop + 41;
		private const int userPromptBtnLeft = 11;
		private const int userPromptBtnTop  = dispenseBtnTop + 41;
		private const int startBtnLeft = 525;
		private const int startBtnTop = 312;
		private const int readHeaderLeft = 150;
		private const int readHeaderTop = 312;
		/// <summary>
		/// Scripting panel spans x 75 to 149 and y 65 to 265, so its 200-pixel height shows five
		/// 40-pixel buttons at Y 0, 40, 80, 120 and 160.
		/// </summary>
		private const int scriptingPanelLeft = 20 + 55;
		private const int scriptingPanelTop = 65;
		private const int scriptingPanelWidth = 74;
		private const int scriptingPanelHeight = 200;
		/// <summary>
		/// Step for list spacing and every scroll; ScriptButton keeps its own constant with the
		/// same value, and the two must stay equal.
		/// </summary>
		private const int scriptButtonHeight = 40;
		private const int loopBtnLeft = 10;
		private const int loopBtnTop  = 315;

		/// <summary>
		/// Parent is assigned before CreateControls because the results dialog created there is
		/// given this panel's Parent.
		/// </summary>
		public ReadTabPanel(Control parent) 
		{
			this.Parent = parent;

			this.MouseDown += new MouseEventHandler(ReadTabPanel_MouseDown);
			this.Paint += new PaintEventHandler(ReadTabPanel_Paint);

			CreateControls();
		}

		/// <summary>
		/// Each divider is a black line with a white line one pixel to its right, giving an etched
		/// look. Bottom is in the parent's coordinates, so the vertical bars' length depends on
		/// where this panel sits.
		/// </summary>
		private void ReadTabPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// divider bars
			e.Graphics.DrawLine(new Pen(Color.Black), 158, 0, 158, Bottom - 100);
			e.Graphics.DrawLine(new Pen(Color.White), 159, 0, 159, Bottom - 100);
			e.Graphics.DrawLine(new Pen(Color.Black), 68, 0, 68, Bottom - 100);
			e.Graphics.DrawLine(new Pen(Color.White), 69, 0, 69, Bottom - 100);
			// Horizontal divider at y 309/310 separates the editing area from the bottom row,
			// where the header, Start, PMT and loop controls sit at y 312 to 315.
			e.Graphics.DrawLine(new Pen(Color.Black), 0, 309, Width, 309);
			e.Graphics.DrawLine(new Pen(Color.White), 0, 310, Width, 310);	

			Graphics g = e.Graphics;
			g.DrawString("Protocol", new Font("Tahoma", 9, FontStyle.Bold) , new SolidBrush(Color.Black), 5, -3);
			g.DrawString("Options", new Font("Tahoma", 9, FontStyle.Bold) , new SolidBrush(Color.Black), 7, 8);
			g.DrawString("Protocol", new Font("Tahoma", 9, FontStyle.Bold) , new SolidBrush(Color.Black), 87, -3);
			g.DrawString("Composer", new Font("Tahoma", 9, FontStyle.Bold) , new SolidBrush(Color.Black), 83, 7);
		}

		//diplays the sub-tab panels and the header panel
		private void CreateControls()
		{
			// Bodies are created first, then the buttons, then the scripting panel.
			// UpdatePrevNextButton and UpdateScriptingList need scriptingPanel and the Prev/Next
			// buttons, so they must not run before this method finishes.
			readHeader = new ReadHeader(this, readHeaderLeft, readHeaderTop);
			readAbsBody = new ReadAbsBody(this, tabBodyLeftX, tabBodyTopY);
			readLumBody = new ReadLumBody(this, tabBodyLeftX, tabBodyTopY);
			readFluorBody = new ReadFluorBody(this, tabBodyLeftX, tabBodyTopY);
			emptyPanel = new EmptyPanel(this, tabBodyLeftX, tabBodyTopY);
			readingsPanel = new ReadingsPanel(this, tabBodyLeftX, readingsTop);
			shakingPanel = new ShakingPanel(this, tabBodyLeftX, tabBodyTopY);
			incubationPanel = new IncubationPanel(this, tabBodyLeftX, tabBodyTopY);
			dispensePanel = new DispensePanel(this, tabBodyLeftX, tabBodyTopY);
			userPromptPanel = new UserPromptPanel(this, tabBodyLeftX, tabBodyTopY);

			CreateStartButton();
			CreatePMTActivateButton();

			CreateShakeButton();
			CreateIncubateButton();
			CreateDispenseButton();
			CreateUserPromptButton();
			CreateFluoButton();
			CreateLumiButton();
			CreateAbsButton();
			CreatePrevButton();
			CreateNextButton();
			CreateScriptingPanel();
			CreateLoopButton();

			// The dialog's confirm handler is cmdResultName_Action, so closing it with
			// confirmation starts the run path.
			resultsDlg = new PrefixDlg(Parent, new EventHandler(this.cmdResultName_Action));
		}

		/// <summary>
		/// Each palette creator follows the same pattern: the type and art go to the constructor,
		/// the position goes into SettingLocation, and the button is added directly to this panel.
		/// So for palette buttons Parent is the ReadTabPanel, while for list buttons Parent is the
		/// scripting panel.
		/// </summary>
		private void CreateFluoButton()
		{
			this.cmdFluo = new ScriptButton(OperationType.Fluorescence, new TouchButtonArt("FluoBtnNormal.png", "FluoBtnDown.png"));
			this.cmdFluo.SettingLocation =  new Point(fluoBtnLeft, fluoBtnTop);
			this.cmdFluo.Art = new UIControls.TouchButtonArt("FluoBtnNormal.png", "FluoBtnDown.png");
			this.cmdFluo.Momentary = true;
			this.Controls.Add(this.cmdFluo);
			this.cmdFluo.BringToFront();
		}

		private void CreateLumiButton()
		{
			this.cmdLumi = new ScriptButton(OperationType.Luminescence, new TouchButtonArt("LumiBtnNormal.png", "LumiBtnDown.png"));
			this.cmdLumi.SettingLocation =  new Point(lumiBtnLeft, lumiBtnTop);
			this.cmdLumi.Art = new UIControls.TouchButtonArt("LumiBtnNormal.png", "LumiBtnDown.png");
			this.cmdLumi.Momentary = true;
			this.Controls.Add(this.cmdLumi);
			this.cmdLumi.BringToFront();
		}

		private void CreateAbsButton()
		{
			this.cmdAbs = new ScriptButton(OperationType.Absorbance, new TouchButtonArt("AbsBtnNormal.png", "AbsBtnDown.png"));
			this.cmdAbs.SettingLocation =  new Point(absBtnLeft, absBtnTop);
			this.cmdAbs.Art = new UIControls.TouchButtonArt("AbsBtnNormal.png", "AbsBtnDown.png");
			this.cmdAbs.Momentary = true;
			this.Controls.Add(this.cmdAbs);
			this.cmdAbs.BringToFront();
		}

		private void CreateShakeButton()
		{
			this.cmdShake = new ScriptButton(OperationType.Shaking, new TouchButtonArt("ShakerBtnNormal.png", "ShakerBtnDown.png"));
			this.cmdShake.SettingLocation =  new Point(shakeBtnLeft, shakeBtnTop);
			this.cmdShake.Art = new UIControls.TouchButtonArt("ShakerBtnNormal.png", "ShakerBtnDown.png");
			this.cmdShake.Momentary = true;
			this.Controls.Add(this.cmdShake);
			this.cmdShake.BringToFront();
		}

		private void CreateIncubateButton()
		{
			this.cmdIncubate = new ScriptButton(OperationType.Incubation, new TouchButtonArt("IncubateBtnNormal.png", "IncubateBtnDown.png"));
			this.cmdIncubate.SettingLocation =  new Point(incubateBtnLeft, incubateBtnTop);
			this.cmdIncubate.Art = new UIControls.TouchButtonArt("IncubateBtnNormal.png", "IncubateBtnDown.png");
			this.cmdIncubate.Momentary = true;
			this.Controls.Add(this.cmdIncubate);
			this.cmdIncubate.BringToFront();
		}

		private void CreateDispenseButton()
		{
			this.cmdDispense = new ScriptButton(OperationType.Dispense, new TouchButtonArt("DispenseBtnNormal.png", "DispenseBtnDown.png"));
			this.cmdDispense.SettingLocation =  new Point(dispenseBtnLeft, dispenseBtnTop);
			this.cmdDispense.Art = new UIControls.TouchButtonArt("DispenseBtnNormal.png", "DispenseBtnDown.png");
			this.cmdDispense.Momentary = true;
			this.Controls.Add(this.cmdDispense);
			this.cmdDispense.BringToFront();
		}

		private void CreateUserPromptButton()
		{
			this.cmdUserPrompt = new ScriptButton(OperationType.UserPrompt, new TouchButtonArt("UserPromptBtnNormal.png", "UserPromptBtnDown.png"));
			this.cmdUserPrompt.SettingLocation =  new Point(userPromptBtnLeft, userPromptBtnTop);
			this.cmdUserPrompt.Art = new UIControls.TouchButtonArt("UserPromptBtnNormal.png", "UserPromptBtnDown.png");
			this.cmdUserPrompt.Momentary = true;
			this.Controls.Add(this.cmdUserPrompt);
			this.cmdUserPrompt.BringToFront();
		}

		/// <summary>
		/// Forwards to the readings panel.
		/// </summary>
		public void UpdateTotals()
		{
			this.readingsPanel.UpdateTotals();
		}

		/// <summary>
		/// Shows the given protocol's LoopCount in the loop control. Since cmdLoop_Action writes
		/// the same value to every protocol, any protocol normally gives the same number.
		/// </summary>
		public void UpdateLoopCount(Protocol protocol)
		{
			this.cmdLoop.Text = protocol.GetCurrProtocolSerobj().LoopCount.ToString();
			this.cmdLoop.Refresh();
			Refresh();
		}

		private void CreatePrevButton()
		{
			// Prev sits at y 20, above the scripting panel (top 65), and Next at y 264, at its
			// bottom edge; both fire on press.
			this.cmdPrevButton = new PlainButton(new Point(95, 20), 
				"PrevResultNormal.png", "PrevResultDown.png", "PrevResultDown.png", "", new System.EventHandler(cmdPrevButton_Action));
			this.cmdPrevButton.Activation = TouchButton.ActivationState.OnPress;
			this.Controls.Add(this.cmdPrevButton);
			this.cmdPrevButton.BringToFront();
		}

		private void cmdPrevButton_Action(Object sender, EventArgs e)
		{
			// Shifts every list button down 40 pixels to reveal the previous one at the top. For
			// example, a first button at Y -40 moves to 0, and UpLimit then greys out Prev. The
			// new Y is taken from Location while X is kept from SettingLocation.
			foreach (TouchButton scriptButton in this.scriptingPanel.Controls)
			{
				scriptButton.SettingLocation = new Point(scriptButton.SettingLocation.X, scriptButton.Location.Y + scriptButtonHeight);
			}
			this.scriptingPanel.Refresh();
			UpdatePrevNextButton();
		}

		private void CreateNextButton()
		{
			this.cmdNextButton = new PlainButton(new Point(95, 264), 
				"NextResultNormal.png", "NextResultDown.png", "NextResultDown.png", "", new System.EventHandler(cmdNextButton_Action));
			this.cmdNextButton.Activation = TouchButton.ActivationState.OnPress;
			this.Controls.Add(this.cmdNextButton);
			this.cmdNextButton.BringToFront();
		}

		private void cmdNextButton_Action(Object sender, EventArgs e)
		{
			foreach (TouchButton scriptButton in this.scriptingPanel.Controls)
			{
				scriptButton.SettingLocation = new Point(scriptButton.SettingLocation.X, scriptButton.Location.Y - scriptButtonHeight);
			}
			this.scriptingPanel.Refresh();
			UpdatePrevNextButton();
		}

		/// <summary>
		/// Called after every scroll or rebuild. With an empty list both limits return false, so
		/// neither button is greyed.
		/// </summary>
		public void UpdatePrevNextButton()
		{
			this.cmdPrevButton.InActive = UpLimit();
			this.cmdNextButton.InActive = DownLimit();
		}

		/// <summary>
		/// True once the first button is at or below the panel top, meaning nothing is hidden
		/// above.
		/// </summary>
		private bool UpLimit()
		{
			if (scriptingPanel.Controls.Count > 0)
			{
				return scriptingPanel.Controls[0].Location.Y >= 0;
			}
			else
				return false;
		}

		/// <summary>
		/// True while the last button starts above y 200. For example, with five buttons the last
		/// is at 160 and Next is greyed; a sixth at 200 enables it.
		/// </summary>
		private bool DownLimit()
		{
			if (scriptingPanel.Controls.Count > 0)
			{
				return scriptingPanel.Controls[scriptingPanel.Controls.Count - 1].Location.Y < scriptingPanelHeight;
			}
			else
				return false;
		}

		private void CreateScriptingPanel()
		{
				// Created empty; UpdateScriptingList fills it from the script.
				this.scriptingPanel = new Panel();
				this.scriptingPanel.Location = new Point(scriptingPanelLeft, scriptingPanelTop);
				this.scriptingPanel.Size = new Size(scriptingPanelWidth, scriptingPanelHeight);
				this.Controls.Add(this.scriptingPanel);
				this.scriptingPanel.BringToFront();

		}

		private void CreateStartButton()
		{
			// Start and Activate PMT share the bottom row; UpdateStartButton shows at most one of
			// them at a time.
			Point Location = new Point(startBtnLeft, startBtnTop);
			this.cmdStart = new PlainButton(Location, "StartBtnNormal.png", "StartBtnDown.png", "Start", new System.EventHandler(cmdStart_Action));
			this.cmdStart.DownTextColor = Color.Black;
			this.cmdStart.CenterLabelVert = true;
			this.cmdStart.CenterLabelHoriz = true;
			this.cmdStart.Notify = true;
			this.Controls.Add(this.cmdStart);
			this.cmdStart.BringToFront();
		}

		private void CreatePMTActivateButton()
		{
			Point Location = new Point(499, startBtnTop);
			this.cmdPMTActivate = new PlainButton(Location, "PMTBtnLongNormal.png", "PMTBtnLongDown.png", "Activate PMT", new System.EventHandler(cmdPMTActivate_Action));
			this.cmdPMTActivate.DownTextColor = Color.Black;
			this.cmdPMTActivate.CenterLabelVert = true;
			this.cmdPMTActivate.CenterLabelHoriz = true;
			this.cmdPMTActivate.Notify = true;
			this.Controls.Add(this.cmdPMTActivate);
			this.cmdPMTActivate.BringToFront();
		}

		private void CreateLoopButton()
		{
			// The numeric pad shared by the UI manager is handed to the loop control for editing.
			UIManager	pMenu = UIManager.Instance();
			this.cmdLoop = new NumberSettingControl(pMenu.NumPad	,new Point(loopBtnLeft, loopBtnTop),	"", "Loops");
			this.cmdLoop.EditedAction +=new UIControls.SettingControl.EditedEventHandler(this.cmdLoop_Action);
			this.cmdLoop.MinValue = 1;
			this.cmdLoop.MaxValue = 100;
			this.cmdLoop.StepValue = 1;
			this.cmdLoop.CurrentValue = 1;
			this.Controls.Add(this.cmdLoop);
			this.cmdLoop.BringToFront();
		}

		private void cmdLoop_Action(object sender, UIControls.SettingControl.LimitsEventArgs le)
		{
			// Does nothing when the script is empty; otherwise every protocol gets the same count,
			// truncated to int.
			for (int i=0; i<Instrument.ProtocolFiles.Script.Count;i++)
			{
				Protocol prot = (Protocol)Instrument.ProtocolFiles.Script[i] ;
				prot.GetCurrProtocolSerobj().LoopCount = (int)cmdLoop.CurrentValue;
			}
		}

		public bool SelectingFilter			// for fluoro protocol
		{
			get {return readFluorBody.SelectingFilter;}
		}

		/// <summary>
		/// Recolours the list button of the current protocol to match its fluorescence filter and
		/// relabels it with its one-based position, so index 2 shows "3". It requires the list to
		/// be rebuilt to match the script and ProtocolIndex to be within range.
		/// </summary>
		public void UpdateFluoBtn(Protocol protocol)
		{
			// Get fluoTouchButton state
			TouchButtonArt art = GetFluoroTouchBtnArt(protocol);
			// pass this to the fluoro btn on this button
			((ScriptButton)this.scriptingPanel.Controls[Instrument.CurrentInfo.ProtocolIndex]).Art = art;
			((ScriptButton)this.scriptingPanel.Controls[Instrument.CurrentInfo.ProtocolIndex]).PreLabel = 
				System.Convert.ToString(Instrument.CurrentInfo.ProtocolIndex + 1);
			((ScriptButton)this.scriptingPanel.Controls[Instrument.CurrentInfo.ProtocolIndex]).Invalidate();
			((ScriptButton)this.scriptingPanel.Controls[Instrument.CurrentInfo.ProtocolIndex]).Refresh();
			// The button is refreshed and then the whole panel, so the new art appears at once.
			this.ScriptingPanel.Invalidate();
			this.ScriptingPanel.Refresh();
		}

		/// <summary>
		/// Hides every body and then sets up only the one for the protocol's type. Absorbance,
		/// luminescence and fluorescence keep the readings panel visible, while the other types
		/// hide it.
		/// </summary>
		public void DisplayProtocol(Protocol protocol)
		{	
			// hide sub-bodies
			readLumBody.Visible		= false;
			readAbsBody.Visible		= false;
			readFluorBody.Visible	= false;
			shakingPanel.Visible	= false;
			incubationPanel.Visible	= false;
			dispensePanel.Visible	= false;
			userPromptPanel.Visible	= false;
			emptyPanel.Visible		= false;

			UIManager pMenu = UIManager.Instance();
			// The header is told whether the file pad is open as well as which protocol to show.
			readHeader.Update(protocol, pMenu.FilePad.Visible);

			switch(protocol.GetCurrProtocolSerobj().Type)
			{
				// The protocol itself is changed here: an absorbance protocol always has kinetics
				// and both injectors turned off whenever it is displayed.
				case OperationType.Absorbance:
					protocol.GetCurrProtocolSerobj().Kinetics = false;
					protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
					protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
					readingsPanel.Visible = true;
					readAbsBody.Update(protocol);
					break;
				// Luminescence and fluorescence are reset to a wavelength count of 1 on the left
				// injector each time they are displayed.
				case OperationType.Luminescence:
					protocol.GetCurrProtocolSerobj().SetWavelengthCount(InjectorID.Left, 1);
					readingsPanel.Visible = true;
					readLumBody.Update(protocol);
					break;
				case OperationType.Fluorescence:
					// just want to setnumWaveforms set to1 if it not 1, unless sweeping
					protocol.GetCurrProtocolSerobj().SetWavelengthCount(InjectorID.Left, 1);
					readingsPanel.Visible = true;
					readFluorBody.Update(protocol);
					break;
				// Non-reading types are brought in front of the overlapping bodies. Only the user
				// prompt case also sets Visible itself.
				case OperationType.Shaking:
					this.shakingPanel.BringToFront();
					readingsPanel.Visible = false;
					shakingPanel.Update(protocol);
					break;
				case OperationType.Incubation:
					this.incubationPanel.BringToFront();
					readingsPanel.Visible = false;
					incubationPanel.Update(protocol);
					break;
				case OperationType.Dispense:
					this.dispensePanel.BringToFront();
					readingsPanel.Visible = false;
					dispensePanel.Update(protocol);
					break;
				case OperationType.UserPrompt:
					userPromptPanel.Visible = true;
					this.userPromptPanel.BringToFront();
					readingsPanel.Visible = false;
					userPromptPanel.Update(protocol);
					break;
			}
			
			// Runs after the switch, so UpdateStartButton can still override it: with an empty
			// script it shows the empty panel and hides the readings panel.
			readingsPanel.Update(protocol);
			UpdateLoopCount(protocol);
			UpdateStartButton();
		}

		/// <summary>
		/// Update the scripting list to display protocol buttons and their relevant color
		/// </summary>
		public void UpdateScriptingList()
		{
			// Rebuilds from scratch, so scrolling resets to the top. Callers that want to keep the
			// scroll position save the first visible index before calling and restore it
			// afterwards with DisplayFirstButtonAt.
			ScriptingPanel.Controls.Clear();

			for (int i=0; i < Instrument.ProtocolFiles.Script.Count; i++)
			{
				Protocol prot = (Protocol)Instrument.ProtocolFiles.Script[i] ;
				TouchButtonArt art = GetTouchBtnArt(prot);
				ScriptButton scriptButton = new ScriptButton(prot.GetCurrProtocolSerobj().Type, art);
				scriptButton.Art = art;
				// GetNextLocation places each button 40 pixels below the last control added: 0,
				// 40, 80, and so on.
				scriptButton.SettingLocation = GetNextLocation();
				// IsInList marks list buttons, so their mouse handlers drag to reorder or remove
				// instead of adding a protocol.
				scriptButton.IsInList = true;
				scriptButton.ButtonIndex = i;
				scriptButton.PreLabel = System.Convert.ToString(scriptButton.ButtonIndex + 1);
				scriptButton.SetLabelFont(new Font("Tahoma", 10, FontStyle.Regular));
				scriptButton.UseBackColor = true;
				ScriptingPanel.Controls.Add(scriptButton);
				// Each button handles its own Action, so the sender is always the button itself,
				// and its ButtonIndex picks the current protocol.
				scriptButton.Action += new EventHandler(scriptButton.scriptButton_Action);
			}

			UpdatePrevNextButton();
		}

		/// <summary>
		/// Scroll the panel so the last button is fully displayed
		/// </summary>
		public void ScrollAllUp()
		{
			// Uses Script.Count as the index of the last button, so the list must already match
			// the script.
			int count = Instrument.ProtocolFiles.Script.Count;

			if(count > 0)
			{
				// Shifts everything up 40 pixels until the last button is inside the 200-pixel
				// view. For example, with seven buttons the last is at 240, and two shifts bring
				// it to 160 with the first at -80. The test reads Location while the body writes
				// SettingLocation, so the loop ends only when setting SettingLocation also moves
				// the control.
				while (ScriptingPanel.Controls[count - 1].Location.Y >= scriptingPanelHeight)
				{
					foreach (Control scriptButton in ScriptingPanel.Controls)
					{
						((TouchButton)scriptButton).SettingLocation = new Point(((TouchButton)scriptButton).SettingLocation.X, ((TouchButton)scriptButton).SettingLocation.Y - scriptButtonHeight);
					}
				}

				// Scrolling changes only positions, so the panel is repainted once after the loop
				// instead of after each step.
				ScriptingPanel.Refresh();
				ScriptingPanel.Invalidate();
			}
            
			UpdatePrevNextButton();
		}

		/// <summary>
		/// Picks the normal, down and ghost images by filter colour; no filter or an unlisted value
		/// gives the plain fluorescence art.
		/// </summary>
		private TouchButtonArt GetFluoroTouchBtnArt(Protocol protocol)
		{
			switch (protocol.GetCurrProtocolSerobj().FluoroFilter)
			{
				case FluorometerFP.None:
					return new UIControls.TouchButtonArt("FluoBtnNormal.png", "FluoBtnDown.png", "FluoBtnGhost.png"); 
				case FluorometerFP.Blue:
					return new UIControls.TouchButtonArt("FluoBtnBlueNormal.png", "FluoBtnBlueDown.png", "FluoBtnBlueGhost.png"); 
				case FluorometerFP.Green:
					return new UIControls.TouchButtonArt("FluoBtnGreenNormal.png", "FluoBtnGreenDown.png", "FluoBtnGreenGhost.png"); 
				case FluorometerFP.Red:
					return new UIControls.TouchButtonArt("FluoBtnRedNormal.png", "FluoBtnRedDown.png", "FluoBtnRedGhost.png"); 
				case FluorometerFP.UV:
					return new UIControls.TouchButtonArt("FluoBtnUVNormal.png", "FluoBtnUVDown.png", "FluoBtnUVGhost.png"); 
				default:
					return new UIControls.TouchButtonArt("FluoBtnNormal.png", "FluoBtnDown.png", "FluoBtnGhost.png"); 
			}
		}

		/// <summary>
		/// An unlisted operation type throws InvalidOperationException, which UpdateScriptingList
		/// does not catch.
		/// </summary>
		private TouchButtonArt GetTouchBtnArt(Protocol protocol)
		{
			switch (protocol.GetCurrProtocolSerobj().Type)
			{
				case OperationType.Fluorescence:
					return GetFluoroTouchBtnArt(protocol);
				case OperationType.Luminescence:
					return new UIControls.TouchButtonArt("LumiBtnNormal.png", "LumiBtnDown.png", "LumiBtnGhost.png"); 
				case OperationType.Absorbance:
					return new UIControls.TouchButtonArt("AbsBtnNormal.png", "AbsBtnDown.png", "AbsBtnGhost.png");
				case OperationType.Shaking:
					return new UIControls.TouchButtonArt("ShakerBtnNormal.png", "ShakerBtnDown.png", "ShakerBtnGhost.png");
				case OperationType.Incubation:
					return new UIControls.TouchButtonArt("IncubateBtnNormal.png", "IncubateBtnDown.png", "IncubateBtnGhost.png");
				case OperationType.Dispense:
					return new UIControls.TouchButtonArt("DispenseBtnNormal.png", "DispenseBtnDown.png", "DispenseBtnGhost.png");
				case OperationType.UserPrompt:
					return new UIControls.TouchButtonArt("UserPromptBtnNormal.png", "UserPromptBtnDown.png", "UserPromptBtnGhost.png");
				default:
					throw new InvalidOperationException("Not a valid operation");
			}
		}

		/// <summary>
		/// Returns the the next available button location
		/// </summary>
		/// <returns></returns>
		private Point GetNextLocation()
		{
			// Works from the last control already in the panel, so the calls must be made in order
			// while the list is being built.
			int y;
			int count = ScriptingPanel.Controls.Count;
			if (count >=1)
				y = ScriptingPanel.Controls[count-1].Location.Y + scriptButtonHeight;
			else
				y = 0;

			// X 20 matches ScriptButton.scriptButtonLeft, which the remove gesture measures
			// against.
			return new Point(20, y);

		}

		/// <summary>
		/// With AddProtocol cleared, StartRun always takes the branch that shows the prefix dialog.
		/// </summary>
		private void cmdStart_Action(object sender, EventArgs e)
		{
			// to display Add button
			Instrument.CurrentStatus.AddProtocol = false;
			StartRun(); 
		}

		private void cmdPMTActivate_Action(object sender, EventArgs e)
		{
			ShowStartPMTDialog();
		}

		/// <summary>
		/// Configures the shared Dialog instance. The result is read back from that same instance
		/// in cmdStartPMT_Action, so nothing else should reuse it while it is open.
		/// </summary>
		private void ShowStartPMTDialog()
		{
			UIManager pMenu = UIManager.Instance();
			Dialog dlg = pMenu.Dialog;

			dlg.MessageIcon = MessageBoxIcon.Asterisk;
			dlg.OKLabel = "Activate";
			dlg.MessageFont = new Font("Tahoma", 16, FontStyle.Regular);
			dlg.MessageLabel.BackColor = Color.FromArgb(224,228,226);
			dlg.MessageLabel.ForeColor = Color.Black;

			dlg.Show("Activate PMT", 
				"The PMT requires 5 minutes of activation before reading.\n\rActivate PMT?", 
				22, DialogButtons.OKCancel, new EventHandler(cmdStartPMT_Action));
		}

		/// <summary>
		/// Only OK acts. If ActivatePMT reports success, Start replaces the PMT button; on failure
		/// both stay as they were.
		/// </summary>
		private void cmdStartPMT_Action(object sender, EventArgs e)
		{
			UIManager pMenu = UIManager.Instance();
			Dialog dlg = pMenu.Dialog;
			switch(dlg.DialogResult)
			{
				case DialogResult.OK:
					if (Instrument.ActivatePMT(true))
					{
						this.cmdStart.Visible = true;
						this.cmdPMTActivate.Visible = false;
					}
					break;
				case DialogResult.Cancel:
					break;
			}
		}

		/// <summary>
		/// Does nothing when the instrument is not connected. InvalidOperationException from the
		/// space check or the dialogs is shown as an instrument-busy message.
		/// </summary>
		private void StartRun()
		{
			// 10485760 is 10 × 1024 × 1024 bytes. The loop asks before each deletion and checks
			// free space again afterwards, so several files may be removed one at a time;
			// answering No abandons the start.
			if (Instrument.CheckConnected())
			{
				try
				{
					// make sure there is enough space on the hard drive to save results
					// assume a file size of 10 MB
					// if its less than 10 MB give the user a choice of deleting
					// oldest archived file or cancel the operation.
					// check for enough space before displaying results dialog
					if (Instrument.GetFreeSpaceAvailable("Hard Disk") < 10485760) 
					{
						// free up some space
						do
						{
							// If no archive file exists, DeleteArchiveFile removes nothing and the
							// same question comes back, until the user answers No.
							DialogFrm deleteDlg = new DialogFrm();
							deleteDlg.Show("Save Result", 
										  "There is not enough space to save results. Do you want to delete oldest file?",
										  -1, DialogButtons.YesNo, null); 
							DialogResult dlgResult = deleteDlg.DialogResult; 
							if (dlgResult == DialogResult.No)
								return;
						   else
							{
								// delete oldest file
								DeleteArchiveFile();
							}
						}while (Instrument.GetFreeSpaceAvailable("Hard Disk") < 10485760); 
					}

					// When AddProtocol is set, the dialog is skipped and cmdResultName_Action runs
					// at once with whatever text the dialog already holds as the prefix.
					if (Instrument.CurrentStatus.AddProtocol)
					{
						// don't want to display dialog
						//automatically sets pref and prefix to current file name
						cmdResultName_Action(this, null);
					}
					else
					{
						// displays a dialog box to choose the file name prefix
						resultsDlg.ShowDialog();
					}
				}
				catch (InvalidOperationException)
				{
					Instrument.MsgBox.MessageDialog("Start Problem", "Instrument Busy", MessageBoxIcon.Hand);
				}
			}
		}

		private void cmdTempWarning_Action(object sender, EventArgs e)
		{
			UIManager pMenu = UIManager.Instance();
			Dialog dlg = pMenu.Dialog;
			switch(dlg.DialogResult)
			{
				case DialogResult.OK:
					break;
				case DialogResult.Cancel:
					break;
			}
		}

		/// <summary>
		/// Deletes the last entry of the list returned by GetDateSortedFiles, so which file goes
		/// depends on that method's sort order. When the list is empty it does nothing and shows no
		/// message.
		/// </summary>
		private void DeleteArchiveFile()
		{
			UIManager pMenu = UIManager.Instance();
			System.IO.FileInfo[] files = Instrument.ProtocolFiles.GetArchiveFiles();
			files = pMenu.ResultsFilePad.GetDateSortedFiles(files);

			int count = files.Length;
			if (count != 0)
			{
				// get last modified
				files[count -1].Delete();
				Instrument.MsgBox.MessageDialog("Delete Archive Result", 
					"Deleted oldest archive file", MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Reached from the prefix dialog or directly from StartRun. A busy instrument stops it
		/// before any result data is touched.
		/// </summary>
		private void cmdResultName_Action(object sender, EventArgs e)
		{
			if (Instrument.Busy)
			{
				Instrument.MsgBox.MessageDialog("Start Problem", "Instrument Busy", MessageBoxIcon.Hand);
				return;
			}

			Results results = Instrument.Results;
			try
			{
				// The current protocol's data set is copied into Results before the prefix is set,
				// and the prefix is recorded in the current status as well.
				results.CopyDataSet(Instrument.CurrentProtocol);
				results.Prefix = resultsDlg.EditText;
				Instrument.CurrentStatus.Prefix = results.Prefix;
			}
			catch (InvalidOperationException)
			{
				Instrument.MsgBox.MessageDialog("Start Problem", "Instrument Busy", MessageBoxIcon.Hand);
				return;
			}

			// run the script only when all checks pass
			if (Instrument.CheckConfiguration() && Instrument.TestCorrectPlate() &&
				Instrument.CheckTotalDispenseVolume() && Instrument.CheckWellMap() &&
				Instrument.CheckTotalProtocolCount())
			{
				Instrument.ExecuteScript();
			}

			// Runs whether or not the script started, so the display and the script list always
			// catch up with any changes the checks made.
			DisplayProtocol(Instrument.CurrentProtocol);
			UIManager.Instance().mainForm.ScriptListChanged();
		}

		// this is for run states Paused, Aborting, Complete
		public void InstrumentRunStateChanged(InstrumentStatus newStatus)
		{
			// disable all of these buttons if not idle
			if (newStatus.RunState == RunState.Running || newStatus.RunState == RunState.StartingRun)
			{
				// While running or starting, Start and PMT are hidden, the luminescence setup is
				// disabled, and all editing is locked through ProtocolInActive(true).
				cmdStart.Visible = false;
				cmdPMTActivate.Visible = false;	
				readLumBody.setupEnabled = false;
				ProtocolInActive(true);
			}
			else 
			{
				// In any other state the bottom-row buttons follow UpdateStartButton, and
				// luminescence setup is enabled only when at least one injector is available.
				UpdateStartButton();
				// for setup button on lum body
				if (Instrument.Status.Injector1Available || Instrument.Status.Injector2Available)
					readLumBody.setupEnabled = true;
				else
					readLumBody.setupEnabled = false;

				ProtocolInActive(false);
			}			
			readLumBody.UpdateSetupButton();
			// update the heater page and the toolbar startup button
			UIManager.Instance().mainForm.UpdateHeaterRelatedControls();
		}

		/// <summary>
		/// Decides which of Start and Activate PMT is shown. With an empty script both are hidden
		/// and the empty panel replaces the readings panel.
		/// </summary>
		public void UpdateStartButton()
		{
			if (Instrument.ProtocolFiles.Script.Count == 0)
			{
				cmdStart.Visible = false;
				cmdPMTActivate.Visible = false;
				this.emptyPanel.Visible = true;
				this.emptyPanel.BringToFront();
				this.readingsPanel.Visible = false;
				return;
			}

			// The PMT blocks Start only when the instrument is detected, the luminescence unit is
			// available, the current protocol is luminescence and the PMT is deactivated;
			// otherwise Start is shown.
			bool pmtStatusOk = true;
			InstrumentStatus status = Instrument.Status;
			Protocol protocol  = Instrument.CurrentProtocol;
			// start button should not be displayed until temperature is at the set temperature OR
			// for lumo PMT needs to be active 
			if (status.RunState != RunState.NotDetected && status.LumoAvailable && 
				protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence &&
				status.PMTState == PMTState.Deactivated)
			{
				pmtStatusOk = false;
			}
			// Both buttons are hidden while a run is starting, or while it is running with the PMT
			// still activating. In every other case exactly one of them is visible.
			if (status.RunState == RunState.StartingRun || (status.RunState == RunState.Running && status.PMTState == PMTState.Activating))
			{
				this.cmdStart.Visible = false;
				this.cmdPMTActivate.Visible = false;
			}
			else
			{
				// the startbutton is only displayed if instrument is connected
				// pmt is activated
				this.cmdStart.Visible = pmtStatusOk;
				this.cmdPMTActivate.Visible = !pmtStatusOk;
			}
			
		}

		/// <summary>
		/// Locks or unlocks editing across this tab, the plate pads and the service tab. Among the
		/// palette buttons only incubate and shake are toggled here; the others are guarded at drop
		/// time by the run-state test in ScriptButton.OnMouseUp.
		/// </summary>
		private void ProtocolInActive(bool state)
		{
			//reason for disabling sub tab bodies and tool bar is to avoid changes while running
			// read sub tab body
			readLumBody.ProtocolInActive(state);
			cmdIncubate.InActive = state;
			cmdShake.InActive = state;
			readHeader.InActive = state;

			readFluorBody.InActive = state;
			readLumBody.InActive = state;
			readAbsBody.InActive = state;
			shakingPanel.InActive = state;
			incubationPanel.InActive = state;
			dispensePanel.InActive = state;
			userPromptPanel.InActive = state;
			UIManager.Instance().PlatePad.Inactive = state;
			UIManager.Instance().PlatePadCurveFit.Inactive = state;
			// toolbar button
			UIManager.Instance().mainForm.serviceTabPanel.InActive = state;
			// readings panel
			readingsPanel.InActive = state;
			// The scripting panel is disabled rather than marked inactive, so its buttons stop
			// taking drags and presses during a run.
			ScriptingPanel.Enabled = !state;
			this.cmdLoop.InActive = state;
		}

		/// <summary>
		/// Plays the miss sound only when EndSleepMode returns false.
		/// </summary>
		private void ReadTabPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool inSleepMode = Sleep.EndSleepMode();
			if (!inSleepMode)
			{
				Sounds snd = new Sounds();
				snd.Miss();
			}
		}

		/// <summary>
		/// Used to select a protocol and to modify the position of the buttons, so the user can compose a protocol file.
		/// </summary>
		public class ScriptButton : TouchButton
		{
			/// <summary>
			/// Must match the X used by GetNextLocation; the remove gesture measures horizontal
			/// drag distance from this left edge.
			/// </summary>
			private const int scriptButtonLeft = 20;
			private const int scriptButtonHeight = 40;

			private OperationType operationType;
			private TouchButtonArt touchBtnArt;
			private bool isInList;
			/// <summary>
			/// Indices recorded during a drag. The dragged index comes from ButtonIndex on press,
			/// and the dropped index is worked out from the pointer's vertical offset on move and
			/// on release.
			/// </summary>
			private int draggedButtonIdx;
			private int droppedButtonIdx;
			private ScriptButton draggedButton;
			/// <summary>
			/// Pointer position at press, relative to the button, used to move the preview by the
			/// distance dragged.
			/// </summary>
			private int mouseDownX;
			private int mouseDownY;
			/// <summary>
			/// Drag preview image. It is added to the button's parent, the scripting panel, so
			/// during a drag that panel holds a PictureBox next to the buttons.
			/// </summary>
			private PictureBox picturebox;

			/// <summary>
			/// Pointer Y at the last automatic scroll; another scroll needs the pointer to move
			/// more than 50 pixels away from it, which stops the list from scrolling on every move
			/// event.
			/// </summary>
			private System.Drawing.Point mPosition = new Point(0, 0);

			/// <summary>
			/// Stores the type that decides where a palette button sits and what kind of protocol
			/// it creates when dropped.
			/// </summary>
			public ScriptButton(OperationType operationType, TouchButtonArt touchBtnArt)
			{
				this.operationType = operationType;
				this.touchBtnArt = touchBtnArt;
			}

			public ScriptButton()
			{
			}

			public bool IsInList
			{
				get {return isInList;}
				set {isInList = value;}
			}

			public int DraggedButtonIdx
			{
				get {return draggedButtonIdx;}
				set {draggedButtonIdx = value;}
			}

			public int DroppedButtonIdx
			{
				get {return droppedButtonIdx;}
				set {droppedButtonIdx = value;}
			}

			public ScriptButton DraggedButton
			{
				get {return draggedButton;}
				set {draggedButton = value;}
			}


			/// <summary>
			/// Returns the palette position for this button's type, so OnMouseUp can turn pointer
			/// coordinates relative to the button into coordinates on the ReadTabPanel. An unlisted
			/// type throws.
			/// </summary>
			private Point GetOperationTypeBtnLocation()
			{
				switch (operationType)
				{
					case OperationType.Fluorescence:
						return new Point(fluoBtnLeft, fluoBtnTop);
					case OperationType.Luminescence:
						return new Point(lumiBtnLeft, lumiBtnTop);
					case OperationType.Absorbance:
						return new Point(absBtnLeft, absBtnTop);
					case OperationType.Shaking:
						return new Point(shakeBtnLeft, shakeBtnTop);
					case OperationType.Incubation:
						return new Point(incubateBtnLeft, incubateBtnTop);
					case OperationType.Dispense:
						return new Point(dispenseBtnLeft, dispenseBtnTop);
					case OperationType.UserPrompt:
						return new Point(userPromptBtnLeft, userPromptBtnTop);
					default:
						throw new InvalidOperationException("Not a valid operation");
				}
			}
            
            protected override void OnMouseDown(MouseEventArgs e)
			{
                base.OnMouseDown(e);

                // Only list buttons start a drag; palette buttons rely on the release test alone.
                if (IsInList)
				{
					// This is the button we are dragging. We reference this when
					// moving the mouse.
					this.DraggedButton = this;
					// this index is used to when moving buttons in the scripting list.
					this.DraggedButtonIdx = ButtonIndex;

					mouseDownX = e.X;
					mouseDownY = e.Y;


					// The 44×37 preview starts at the button's own position and shows a bitmap
					// made from the button's inactive art.
					picturebox = new PictureBox();
					picturebox.Size = new Size(44, 37);
					picturebox.Location = new Point(SettingLocation.X, SettingLocation.Y);

					Bitmap img = new Bitmap(Art.InactiveArtBmp);
					picturebox.Image = img;

					Parent.Controls.Add(picturebox); 
					picturebox.BringToFront();
				}
			}
            
            /// <summary>
            /// Parent.Parent is the ReadTabPanel, because a list button's parent is the scripting
            /// panel. Nothing happens unless a drag started on press and the button is still
            /// pressed.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
			{
                base.OnMouseMove(e);

                if (IsInList && Pressed && (picturebox != null))
				{
					// first displayed button index
					int firstBtnIdx = GetFirstDisplayedIdx(this.Parent.Parent);
					// last displayed button index
					int lastBtnIdx = GetLastDisplayedIdx(this.Parent.Parent);

					// Find out where the mouse is over the list.
					if (e.Y > 0)
					{
						// e.Y is relative to the dragged button, so each 40 pixels downward is one
						// slot. For example, index 2 dragged to e.Y 85 gives 2 + 2 = 4.
						DroppedButtonIdx = DraggedButtonIdx + e.Y / scriptButtonHeight;
					}
					else
					{
						// Subtracting one height first makes the division land one slot lower,
						// because C# division truncates toward zero. For example, e.Y -10 gives
						// -50 / 40 = -1, so index 2 targets 1; e.Y -45 gives -85 / 40 = -2, so it
						// targets 0.
						DroppedButtonIdx = DraggedButtonIdx + (e.Y - scriptButtonHeight) / scriptButtonHeight;
					}
					// The target is clamped to the last script index. Any negative result becomes
					// -1, meaning before the first protocol.
					if (DroppedButtonIdx > Instrument.ProtocolFiles.Script.Count - 1)
					{
						DroppedButtonIdx = Instrument.ProtocolFiles.Script.Count - 1;
					}
					if (DroppedButtonIdx < 0)
					{
						DroppedButtonIdx = -1;
					}

					// When the target is above the first visible button and that button is not the
					// first in the script, the list scrolls down one slot and Prev is greyed. This
					// repeats only after the pointer moves more than 50 pixels from mPosition.
					if (DroppedButtonIdx < firstBtnIdx && firstBtnIdx != 0 )
					{
						if (e.Y > mPosition.Y + 50 || e.Y < mPosition.Y - 50)
						{
							mPosition = new Point(e.X, e.Y);
							((ReadTabPanel)(this.Parent.Parent)).cmdPrevButton.InActive = true;
							ScrollDown(this);
						}
					}
					// Likewise, a target below the last visible button scrolls the list up one
					// slot and greys Next.
					if (DroppedButtonIdx > lastBtnIdx)
					{
						if (e.Y > mPosition.Y + 50 || e.Y < mPosition.Y - 50)
						{
							mPosition = new Point(e.X, e.Y);
							((ReadTabPanel)(this.Parent.Parent)).cmdNextButton.InActive = true;
							ScrollUp(this);
						}
					}

					// move the picturebox as the mouse moves
					Point location;
					// The preview follows the pointer: X is measured from SettingLocation and Y
					// from Location, each plus the distance dragged since the press.
					location = new Point();
					Point p1 = SettingLocation;
					location.X = p1.X + (e.X - mouseDownX);
					location.Y = Location.Y + (e.Y - mouseDownY);

					picturebox.Location = location;
				}
			}

			/// <summary>
			/// Scrolls the scripting panel down by 1 button
			/// </summary>
			/// <param name="btn"></param>
			private void ScrollDown(ScriptButton btn)
			{
				// The is ScriptButton test skips the drag preview PictureBox, which sits in the
				// same panel during a drag.
				foreach (Control ctrl in ((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Controls)
				{
					if (ctrl is ScriptButton)
					{
						((ScriptButton)ctrl).SettingLocation = new Point(((ScriptButton)ctrl).SettingLocation.X, ((ScriptButton)ctrl).Location.Y + scriptButtonHeight);
					}
				}
				((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Invalidate();
				((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Refresh();

			}

			/// <summary>
			/// Scrolls the scripting panel up by 1 button
			/// </summary>
			/// <param name="btn"></param>
			private void ScrollUp(ScriptButton btn)
			{
				// Same as ScrollDown, but moves every button up 40 pixels.
				foreach (Control ctrl in ((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Controls)
				{
					if (ctrl is ScriptButton)
					{
						((ScriptButton)ctrl).SettingLocation = new Point(((ScriptButton)ctrl).SettingLocation.X, ((ScriptButton)ctrl).Location.Y - scriptButtonHeight);
					}
				}
				((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Invalidate();
				((ReadTabPanel)(btn.Parent.Parent)).scriptingPanel.Refresh();
			}

			/// <summary>
			/// Removes the drag preview first, so the list can be rebuilt without it. Then the
			/// release is handled as an add, a remove or a reorder.
			/// </summary>
			protected override void  OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp (e);


				Parent.Controls.Remove(picturebox);
				picturebox = null;
				Point operationTypeBtnLocation = GetOperationTypeBtnLocation();

				// Palette release test in button-relative coordinates. For fluorescence at (11,
				// 64), e.X must lie between 75 - 11 = 64 and 75 + 74 - 11 = 138, and e.Y between 1
				// and 201. Adding is refused while running or starting a run.
				if ((IsInList == false) && (e.X > scriptingPanelLeft - operationTypeBtnLocation.X) 
					&& (e.X < scriptingPanelLeft + scriptingPanelWidth - operationTypeBtnLocation.X) 
					&& (e.Y > scriptingPanelTop - operationTypeBtnLocation.Y) 
					&& (e.Y < scriptingPanelTop + scriptingPanelHeight - operationTypeBtnLocation.Y) 
					&& Instrument.Status.RunState != RunState.Running
					&& Instrument.Status.RunState != RunState.StartingRun
					)
				{
					// create a new protocol of type ScriptButton.operationType
					Protocol protocol = new Protocol();
					protocol.GetCurrProtocolSerobj().Type = operationType;
					// A new protocol takes the label of the last protocol and the well setup of
					// the first read or dispense protocol. SetWellMap runs before the Add, so the
					// new protocol is never its own source.
					if (Instrument.ProtocolFiles.Script.Count > 0)
					{
						protocol.GetCurrProtocolSerobj().Label = ((Protocol)Instrument.ProtocolFiles.Script[Instrument.ProtocolFiles.Script.Count - 1]).GetCurrProtocolSerobj().Label;
						SetWellMap(protocol);
					}
					// Appended at the end, whatever the drop height. The list is rebuilt and then
					// scrolled so the new last button is visible.
					Instrument.ProtocolFiles.Script.Add(protocol); 
					//add one button to the panel to the position of the button.
					((ReadTabPanel)(Parent)).UpdateScriptingList();
					((ReadTabPanel)(Parent)).ScrollAllUp();
				}
				else if (IsInList == true) 
				{
					// A list button released more than 20 pixels left of its edge, or past x 54,
					// is removed; 20 + 34 marks the right-hand limit.
					if ((e.X < -scriptButtonLeft) 
						|| (e.X > scriptButtonLeft + 34)
						)
					{
						// During a run the remove is ignored, and execution falls through to the
						// reorder code below.
						if (Instrument.Status.RunState != RunState.Running
							&& Instrument.Status.RunState != RunState.StartingRun)
						{
							// remove protocol
							Instrument.ProtocolFiles.Script.RemoveAt(ButtonIndex);
							// Set all through to the left by 1 button.
							Control readTabPanel = Parent.Parent;
							// The first visible index is read before the rebuild resets the
							// scroll, and it is restored only if that index still exists after the
							// removal.
							int firstBtnIdx = GetFirstDisplayedIdx(readTabPanel);
							((ReadTabPanel)(Parent.Parent)).UpdateScriptingList();
							if (firstBtnIdx < Instrument.ProtocolFiles.Script.Count)
							{
								DisplayFirstButtonAt(readTabPanel, firstBtnIdx);
							}
							// Selects the protocol before the removed one; removing index 0 gives
							// -1, which SelectCurrentProtocolAt turns into 0. The return skips the
							// reorder code.
							SelectCurrentProtocolAt(this, ButtonIndex - 1);
							return;
						}
					}
				}



				// Reorder path. The target is worked out again from the release point, with the
				// same rules and clamping as in OnMouseMove.
				if (IsInList)
				{
					// Find out where the mouse is over the list.
					if (e.Y > 0)
					{
						DroppedButtonIdx = DraggedButtonIdx + e.Y / scriptButtonHeight;
					}
					else
					{
						DroppedButtonIdx = DraggedButtonIdx + (e.Y - scriptButtonHeight) / scriptButtonHeight;
					}
					if (DroppedButtonIdx > Instrument.ProtocolFiles.Script.Count - 1)
					{
						DroppedButtonIdx = Instrument.ProtocolFiles.Script.Count - 1;
					}
					if (DroppedButtonIdx < 0)
					{
						DroppedButtonIdx = -1;
					}

					// The moved protocol is taken from Instrument.CurrentProtocol rather than from
					// ButtonIndex, so the dragged button must already be the current protocol when
					// released.
					Protocol draggedProtocol = Instrument.CurrentProtocol;
					// Now move the items around
					if (DroppedButtonIdx > DraggedButtonIdx)
					{
						// Moving down inserts after the target before removing the old copy, whose
						// index is lower and so does not shift. For example, [A,B,C,D] with A
						// moved to 2 gives [A,B,C,A,D] and then [B,C,A,D].
						Instrument.ProtocolFiles.Script.Insert(DroppedButtonIdx + 1, draggedProtocol);
						Instrument.ProtocolFiles.Script.RemoveAt(DraggedButtonIdx);
					}
					else if (DroppedButtonIdx < DraggedButtonIdx)
					{
						// Moving up removes the old copy first and then inserts after the target;
						// -1 inserts at the front. For example, D moved to 0 gives [A,B,C] and
						// then [A,D,B,C]. An equal index changes nothing.
						Instrument.ProtocolFiles.Script.RemoveAt(DraggedButtonIdx);
						Instrument.ProtocolFiles.Script.Insert(DroppedButtonIdx + 1, draggedProtocol);
					}
					// The current index follows the moved protocol to its new place.
					Instrument.CurrentInfo.ProtocolIndex = Instrument.ProtocolFiles.Script.IndexOf(draggedProtocol);

					Control readTabPanel = Parent.Parent;
					// Saves the scroll position, rebuilds the list and restores the scroll, then
					// marks the moved protocol's button as selected.
					int firstBtnIdx = GetFirstDisplayedIdx(readTabPanel);
					((ReadTabPanel)(Parent.Parent)).UpdateScriptingList();
					DisplayFirstButtonAt(readTabPanel, firstBtnIdx);

					// Now redefine the action and selection state of the button which was kicked out.
					if (DroppedButtonIdx == -1) // if dropped onto first open button
					{
						((ScriptButton)((ReadTabPanel)(readTabPanel)).scriptingPanel.Controls[0]).State = true;
					}
					else
					{
						((ScriptButton)((ReadTabPanel)(readTabPanel)).scriptingPanel.Controls[Instrument.CurrentInfo.ProtocolIndex]).State = true;
					}
				}

			}

			/// <summary>
			/// Given the readTabPanel, this function finds out the index of the first button displayed in 
			/// the scripting panel.
			/// </summary>
			/// <param name="readTabPanel"></param>
			/// <returns></returns>
			private int GetFirstDisplayedIdx(Control readTabPanel)
			{
				// Returns the ButtonIndex of the button whose SettingLocation.Y is exactly 0. It
				// returns 0 when no button sits there, for example when the list is empty.
				int retVal = 0;
				foreach (Control ctrl in ((ReadTabPanel)(readTabPanel)).ScriptingPanel.Controls)
				{
					if (ctrl is ScriptButton)
					{
						// An exact match is needed, so the result is right only while every button
						// sits on a 40-pixel boundary.
						if (((ScriptButton)ctrl).SettingLocation.Y == 0)
						{
							retVal = ((ScriptButton)ctrl).ButtonIndex;
							break;
						}
					}
				}
				return retVal;
			}

			/// <summary>
			/// Given the readTabPanel, this function finds out the index of the last button displayed in 
			/// the scripting panel.
			/// </summary>
			/// <param name="readTabPanel"></param>
			/// <returns></returns>
			private int GetLastDisplayedIdx(Control readTabPanel)
			{
				// Defaults to the last script index when no button matches.
				int retVal = Instrument.ProtocolFiles.Script.Count - 1;
				foreach (Control ctrl in ((ReadTabPanel)(readTabPanel)).ScriptingPanel.Controls)
				{
					if (ctrl is ScriptButton)
					{
						// tabBodyLeftX is 160, the Y of the fifth 40-pixel slot in the 200-pixel
						// panel, so the match finds the lowest visible slot.
						if (((ScriptButton)ctrl).SettingLocation.Y == tabBodyLeftX)
						{
							retVal = ((ScriptButton)ctrl).ButtonIndex;
							break;
						}
					}
				}
				return retVal;
			}

			/// <summary>
			/// Using the first button index argument, this function displays the first button index at the top of the panel.
			/// </summary>
			/// <param name="readTabPanel"></param>
			/// <param name="firstBtnIdx"></param>
			public void DisplayFirstButtonAt(Control readTabPanel, int firstBtnIdx)
			{
				// Only scrolls up: it shifts all buttons by 40 until the chosen button is at Y 0
				// or above. After a rebuild, where button 3 sits at 120, that takes three shifts.
				// firstBtnIdx must be a valid control index.
				while (((ReadTabPanel)(readTabPanel)).ScriptingPanel.Controls[firstBtnIdx].Location.Y > 0)
				{
					foreach (TouchButton ctrl in ((ReadTabPanel)(readTabPanel)).ScriptingPanel.Controls)
					{
						ctrl.SettingLocation = new Point(ctrl.SettingLocation.X, ctrl.SettingLocation.Y - scriptButtonHeight);
					}
				}
				((ReadTabPanel)(readTabPanel)).UpdatePrevNextButton();
			}

			/// <summary>
			/// Used to make a protocol the current one. This does updates to the touchbutton colors
			/// and the gui tab bodies
			/// </summary>
			private void SelectCurrentProtocolAt(ScriptButton scriptButton, int buttonIndex)
			{
				// -1 comes from removing the first button and is mapped to index 0.
				if (buttonIndex == -1)
					buttonIndex = 0;

				Instrument.CurrentInfo.ProtocolIndex = buttonIndex;
				Protocol curProtocol = Instrument.CurrentProtocol;

				UIManager pMenu = UIManager.Instance();
				pMenu.ProtocolChanged(curProtocol.GetCurrProtocolSerobj().Type);

				scriptButton.State = true;
			}

			private void UpdatePanel(ScriptButton scriptButton)
			{
				if (Instrument.ProtocolFiles.Script.Count == 0)
				{
					((ReadTabPanel)(scriptButton.Parent.Parent)).cmdStart.Visible = false;
					((ReadTabPanel)(scriptButton.Parent.Parent)).cmdPMTActivate.Visible = false;
					((ReadTabPanel)(scriptButton.Parent.Parent)).emptyPanel.Visible = true;
					((ReadTabPanel)(scriptButton.Parent.Parent)).emptyPanel.BringToFront();
					((ReadTabPanel)(scriptButton.Parent.Parent)).readingsPanel.Visible = false;
					((ReadTabPanel)(scriptButton.Parent.Parent)).readLumBody.KineticsPanel.Visible = false;
				}
			}

			/// <summary>
			/// Makes the pressed button's protocol current and tells the UI manager its type, so
			/// the matching body can be shown.
			/// </summary>
			public void scriptButton_Action(object sender, EventArgs e)
			{
				UIManager pMenu = UIManager.Instance();
					
				// script is in list
				Instrument.CurrentInfo.ProtocolIndex = ((ScriptButton)sender).ButtonIndex;
				Protocol protocol = Instrument.CurrentProtocol;

				pMenu.ProtocolChanged(operationType);

				// For the three read types, the curve-fit plate pad is redrawn with its current
				// well count.
				switch (operationType)
				{
					case OperationType.Absorbance:
					case OperationType.Luminescence:
					case OperationType.Fluorescence:
						((UIControls.PlatePad)pMenu.PlatePadCurveFit).UpdatePlate(((UIControls.PlatePad)pMenu.PlatePadCurveFit).WellCount);
						break;
				}
			}


			/// <summary>
			/// Copies well setup, including MultiReadsPerWell, from the first read or dispense
			/// protocol in the script only; later matching protocols are not used.
			/// </summary>
			private static void SetWellMap(Protocol dropedProtocol)
			{
				foreach (Protocol prot in Instrument.ProtocolFiles.Script)
				{
					if (prot.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
						prot.GetCurrProtocolSerobj().Type == OperationType.Luminescence ||
						prot.GetCurrProtocolSerobj().Type == OperationType.Absorbance ||
						prot.GetCurrProtocolSerobj().Type == OperationType.Dispense)
					{
						dropedProtocol = SetProtocolWellProperties(prot, dropedProtocol, true);
						break;
					}
				}
			}

			/// <summary>
			/// Copies the source's well setup to every other read or dispense protocol, but leaves
			/// MultiReadsPerWell unchanged.
			/// </summary>
			public static void SetProtocolsWellMap(Protocol source)
			{
				foreach (Protocol dest in Instrument.ProtocolFiles.Script)
				{
					ProtocolSerializable destSer = dest.GetCurrProtocolSerobj();
					
					// The source is skipped because MakeWellListCopy clears the destination list
					// before reading the source, which would leave a protocol copied onto itself
					// with an empty list.
					if (dest != source &&
						(destSer.Type == OperationType.Fluorescence ||
						destSer.Type == OperationType.Luminescence ||
						destSer.Type == OperationType.Absorbance ||
						destSer.Type == OperationType.Dispense))
					{
						SetProtocolWellProperties(source, dest, false);
					}
				}
			}

			private static Protocol SetProtocolWellProperties(Protocol source, Protocol destination,
				bool setMultiReadsPerWell)
			{
				ProtocolSerializable sourceSer = source.GetCurrProtocolSerobj();
				ProtocolSerializable destinationSer = destination.GetCurrProtocolSerobj();
				
				// LoopCount is copied for every destination type, even when no well data is.
				destinationSer.LoopCount = source.GetCurrProtocolSerobj().LoopCount;

				// Read types receive the full map: reference wells, plate size, curve fit, units,
				// counters and colour index. Dispense receives only the map and plate size, and
				// other types only the loop count and well list.
				if (destinationSer.Type == OperationType.Fluorescence ||
					destinationSer.Type == OperationType.Luminescence ||
					destinationSer.Type == OperationType.Absorbance)
				{
					destinationSer.WellMap = sourceSer.WellMap;
					destinationSer.ReferenceWellMap = sourceSer.ReferenceWellMap;
					destinationSer.RefIndexes = source.AbsRefIndexes(0);
					destinationSer.PlateRows = sourceSer.PlateRows;
					destinationSer.PlateColumns = sourceSer.PlateColumns;
					destinationSer.CurveFit = sourceSer.CurveFit;
					destinationSer.Units = sourceSer.Units;
					destinationSer.StandardCounter = sourceSer.StandardCounter;
					destinationSer.UnknownCounter = sourceSer.UnknownCounter;
					destinationSer.SampleCounter = sourceSer.SampleCounter;
					destinationSer.LastSampleColorIndex = sourceSer.LastSampleColorIndex;

					if (setMultiReadsPerWell == true)
						destinationSer.MultiReadsPerWell = sourceSer.MultiReadsPerWell;
				}

				else if (destinationSer.Type == OperationType.Dispense)
				{
					destinationSer.WellMap = sourceSer.WellMap;
					destinationSer.PlateRows = sourceSer.PlateRows;
					destinationSer.PlateColumns = sourceSer.PlateColumns;
				}

				// The well list is rebuilt for every type, including types that receive no map.
				MakeWellListCopy(ref destination, source);
				return destination;
			}

			/// <summary>
			/// Copy the well list from source to destination protocol
			/// </summary>
			/// <param name="dropedProtocol"></param>
			/// <param name="prot"></param>
			private static void MakeWellListCopy(ref Protocol dropedProtocol, Protocol prot)
			{
				// Clears the destination list and then adds a fresh WellDetails for each source
				// entry, field by field, so the two protocols do not share well objects.
				dropedProtocol.GetCurrProtocolSerobj().WellList.Clear();
				foreach (WellDetails wellDtl in prot.GetCurrProtocolSerobj().WellList)
				{
					WellDetails newWellDtl = new WellDetails();
					newWellDtl.WellLabel = wellDtl.WellLabel; 
					newWellDtl.Col = wellDtl.Col; 
					newWellDtl.Row = wellDtl.Row; 
					newWellDtl.IsRatio = wellDtl.IsRatio; 
					newWellDtl.IsReference = wellDtl.IsReference; 
					newWellDtl.IsAssigned = wellDtl.IsAssigned ; 
					newWellDtl.IsSample = wellDtl.IsSample; 
					newWellDtl.StandardReplicateGroupId = wellDtl.StandardReplicateGroupId;
					newWellDtl.SampleGroupId = wellDtl.SampleGroupId; 
					newWellDtl.ExtCoeff = wellDtl.ExtCoeff; 
					newWellDtl.ExtCoeffManual = wellDtl.ExtCoeffManual; 
					newWellDtl.ConcDil = wellDtl.ConcDil; 
					newWellDtl.Volume = wellDtl.Volume; 
					newWellDtl.SampleColorIndex = wellDtl.SampleColorIndex; 
					newWellDtl.Red = wellDtl.Red; 
					newWellDtl.Green = wellDtl.Green; 
					newWellDtl.Blue = wellDtl.Blue; 
					newWellDtl.EC50Value = wellDtl.EC50Value; 
					newWellDtl.IsOutlier = wellDtl.IsOutlier; 
					newWellDtl.SelectState = wellDtl.SelectState;
					dropedProtocol.GetCurrProtocolSerobj().WellList.Add(newWellDtl);
				}
			}
		}


	}
}
