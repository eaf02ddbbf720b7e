/*
 * Builds the row of tab buttons (Read, Results, Tools) and a help button on a skinned panel placed
 * on the main form. Clicking a tab calls ActivateTab, which raises every button and then presses
 * the chosen one. It stores the tab and asks the form to show it. The help button opens help for
 * the stored tab. The constructor ends with ActivateTab(None), so all buttons start up and the
 * form is first told to show no tab.
 */
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using System;

namespace Modulus
{
	/// <summary>
	/// Responsible for changing tabs.
    /// </summary>
    public class TabSelector
	{
        /// <summary>
        /// Matches the 104 and 208 offsets in the constructor, putting the tabs at x 164, 268 and
        /// 372.
        /// </summary>
        const int buttonWidth = 104;
        const int buttonsLeftX = 164;

        /// <summary>
        /// Set by ActivateTab and read by the help button to choose which help to show.
        /// </summary>
        internal Tabs currentTab;
		/// <summary>
		/// None leaves every tab up. The constructor uses it as the starting state.
		/// </summary>
		public enum Tabs {Read, Results, Service, None};

        SkinPanel skinPanel;
		private Form1 mParentForm;

		private TouchButton cmdRead;
        private TouchButton cmdResults;
        private TouchButton cmdService;
        private PlainButton cmdHelp;

		/// <summary>
		/// Create all buttons.
		/// </summary>
		public TabSelector(Form1 parent, int left, int top)
		{
			mParentForm = parent;

			// All buttons are added to this panel, so their positions are relative to it.
			skinPanel = new SkinPanel(parent, 
				"TabsNormal.png", 
				"TabsDown.png");
            skinPanel.Location = new Point(left, top);

			cmdRead = CreateTabButton("Read");
            cmdRead.Location = new Point(buttonsLeftX, 0);
			cmdRead.Action += new EventHandler(cmdRead_Action);

			cmdResults = CreateTabButton("Results");
            cmdResults.Location = new Point(buttonsLeftX + 104, 0);
			cmdResults.Action += new EventHandler(cmdResults_Action);

            // The "Tools" button selects Tabs.Service.
            cmdService = CreateTabButton("Tools");
            cmdService.Location = new Point(buttonsLeftX + 208, 0);
			cmdService.Action += new EventHandler(cmdService_Action);

            CreateHelpButton();
			
			// Runs after every button exists, because ActivateTab sets the state of all three. It
			// also calls DisplayTab(None) on the form.
			ActivateTab(Tabs.None);
        } 
        /// <summary>
        /// The help button is at a different place, so has its own method.
        /// </summary>
        private void CreateHelpButton()
        {
            // The help button has a fixed x of 560, apart from the tab row.
            cmdHelp = new PlainButton(new Point(560, 0),
                @"HelpBtnNormal.png",
                @"HelpBtnDown.png",
                "",
                new EventHandler(cmdHelp_Action));
            this.skinPanel.Controls.Add(cmdHelp);
        }
        private void cmdHelp_Action(object sender, EventArgs e)
        {
            UIManager manager = UIManager.Instance();
            manager.DisplayTabHelp(currentTab);
        }
		/// <summary>
		/// Common method to create a tab button.
		/// </summary>
		/// <param name="label">Text to display</param>
        /// <returns>A clickable button.</returns>
		private TouchButton CreateTabButton(string label)
		{
            TouchButton button = new TouchButton();
            // Acts on press, and stays down once pressed because Momentary is false.
            button.Activation = TouchButton.ActivationState.OnPress;
			button.DownTextColor = Color.Black;
			button.TextDownOffset = new Point(0, 1);
			button.Momentary = false;

			// Each tab is the full height of the skin panel.
			button.Size = new Size(buttonWidth, skinPanel.Height);
			button.Text = label;
			button.Draw += new EventHandler(skinPanel.TouchButton_Draw);

			skinPanel.Controls.Add(button);
			return button;
		}

		//--------------------------------------------------------
		private void cmdRead_Action(object sender, EventArgs e)
		{
			ActivateTab(Tabs.Read);
		}
		//--------------------------------------------------------
		private void cmdResults_Action(object sender, EventArgs e)
		{
			ActivateTab(Tabs.Results);
		}
	
		//--------------------------------------------------------
		private void cmdService_Action(object sender, EventArgs e)
		{
			ActivateTab(Tabs.Service);
		}

		//--------------------------------------------------------
		public void ActivateTab(Tabs tabIndex)
		{
            currentTab = tabIndex;
			// Set all to false.
			cmdRead.State = false;
			// All three buttons are reset first, so only the chosen tab is left pressed.
			cmdRead.InActive = false;
			cmdResults.State = false;
			cmdResults.InActive = false;
            cmdService.State = false;
            cmdService.InActive = false;

            // Now set the pressed one to true.
			switch (tabIndex)
			{
				case Tabs.Read:
					cmdRead.State = true;
					// The chosen tab is shown down and marked InActive.
					cmdRead.InActive = true;
					break;
				case Tabs.Results:
					cmdResults.State = true;
					cmdResults.InActive = true;
					break;
			    case Tabs.Service:
                    cmdService.State = true;
                    cmdService.InActive = true;
                    break;
				case Tabs.None:
					break;
			}
			// The tab strip repaints before the form switches its content.
			skinPanel.Update();
			mParentForm.DisplayTab(tabIndex);
		}
	}
}
