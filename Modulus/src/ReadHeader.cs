/*
 * Builds a header strip from a skinned panel holding two setting buttons, one for protocols and
 * one for experiment notes, both bound to the FilePad of the UIManager singleton. When the
 * protocol button reports an edit, the FilePad selection is turned into a ProtocolInfo and opened,
 * and the UI is told the operation type of the current protocol. Callers refresh the protocol
 * button's label and open state through Update, and disable both buttons at once through InActive.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	public class ReadHeader
	{
		private SkinPanel skinPanel;
		private Control parent;
		private ProtocolSettingControl cmdProtocol;
		private ExperimentNotesSettingControl cmdExperimentNotes;
		private const int typeBtnWidth = 223;
		private const int typeBtnLeftX = 37;
		private const int protocolBtnLeft = 0;

		public ReadHeader(Control parent, int left, int top)
		{
			this.parent = parent;
			skinPanel = new SkinPanel(parent,"ReadHeaderNormal.png","ReadHeaderDown.png");
			skinPanel.Location = new Point(left,top);

			// The skin panel has to exist first, because both buttons are added to its Controls.
			CreateProtocolButton();
			CreateExperimentNotesButton();
		}


		private void CreateProtocolButton()
		{
			UIManager uiManager = UIManager.Instance();
			Point pt = new Point(0, 0);
			cmdProtocol = new ProtocolSettingControl(uiManager.FilePad, pt, 
				"", "", "ProtocolBtnNormal.png", "ProtocolBtnDown.png");

			cmdProtocol.EditedAction += new SettingControl.EditedEventHandler(this.cmdProtocol_Action);
							
			skinPanel.Controls.Add(cmdProtocol);
			cmdProtocol.BringToFront();
		}

		private void CreateExperimentNotesButton()
		{
			UIManager uiManager = UIManager.Instance();
			// Placed 300 pixels right of the protocol button, which sits at (0,0) inside the
			// panel.
			Point pt = new Point(300, 0);
			cmdExperimentNotes = new ExperimentNotesSettingControl(uiManager.FilePad, pt, 
				"", "", "NotepadNormal.png", "NotepadDown.png",
				false);

			skinPanel.Controls.Add(cmdExperimentNotes);
			cmdExperimentNotes.BringToFront();
		}
		
		private void cmdProtocol_Action(object sender, SettingControl.LimitsEventArgs le)
		{
			UIManager uiManager = UIManager.Instance();

			ProtocolInfo pi = new ProtocolInfo();
			pi.Name = uiManager.FilePad.SelectedProtocol;
			
			// Only a Factory flag of true gives a factory category; any other value opens the name
			// as a user protocol.
			if (uiManager.FilePad.Factory == true)
				pi.Category = ProtocolCat.Factory;
			else
				pi.Category = ProtocolCat.User;
				
			uiManager.OpenProtocol(pi);
			// Runs after OpenProtocol and takes the type from Instrument.CurrentProtocol, not from
			// pi.
			uiManager.ProtocolChanged(Beltetro.Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Type);
		}

		/// <summary>
		/// Makes an on-press button as tall as the skin panel, drawn by the panel's
		/// TouchButton_Draw handler, and adds it to the panel.
		/// </summary>
		private TouchButton CreateButton(string label, int width)
		{
			TouchButton cmdCreate = new TouchButton();
			cmdCreate.Activation = TouchButton.ActivationState.OnPress;
			cmdCreate.Size = new Size(width, skinPanel.Height);
			cmdCreate.Text = label;
			cmdCreate.Draw += new EventHandler(skinPanel.TouchButton_Draw);
			skinPanel.Controls.Add(cmdCreate);

			return cmdCreate;
		}

		public bool InActive
		{
			set
			{
				cmdProtocol.InActive = value;
				cmdExperimentNotes.InActive = value;
			}
		}

		/// <summary>
		/// Only the protocol button is refreshed; listOpen becomes its State and the notes button
		/// is left unchanged.
		/// </summary>
		public void Update(Beltetro.Instrument.Protocol protocol, bool listOpen)
		{
			cmdProtocol.Text = protocol.GetCurrProtocolSerobj().Label;
		
			cmdProtocol.State = (bool)listOpen;
		}
	}
}
