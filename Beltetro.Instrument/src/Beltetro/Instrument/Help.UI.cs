/*
 * Builds a borderless help form whose topic list and text pane show entries that HelpReader reads
 * from a text file. The constructor sizes the form to its skin image, then creates controls in an
 * order where each uses the positions of earlier ones, loads the topics and binds them to the
 * list. Choosing a list entry, by touch, arrow keys or the scroll buttons, shows that topic's
 * header and body. ShowKeyHelp preselects a topic by key, and OK, Return or Escape only hide the
 * form.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using UIControls;

using Beltetro.LLC.Client;

namespace Beltetro.Instrument
{
	public partial class Help : System.Windows.Forms.Form
	{
		const int listBoxTop = 42;
		const int listBoxWidth = 188;
		const int padGap = 18;
		const int scrollBtnHeight = 49;
		const int bodyTextTop = 81;
		const int okBtnSize = 55;
		const int okBtnGap = 14;
		const int upBtnTop = 368;
		Color padColor = Color.FromArgb(228, 229, 146);
        private SkinPanel skinPanel;
		private System.ComponentModel.IContainer components;

		ScrollListBox topicsListBox = new ScrollListBox();
		TextBox bodyText = new TextBox();
		TouchLabel title = new TouchLabel();
		TouchLabel topicListTitle = new TouchLabel();
		TouchLabel topicTitle = new TouchLabel();
		PlainButton cmdUp;
		PlainButton cmdDown;
		
		// HelpReader handles I/O for the help file
		HelpReader helpReader = new HelpReader();

		/// <summary>
		/// Holds HelpTopic items; the same list becomes the list box's ItemsList, so a list index
		/// is also an index here.
		/// </summary>
		ArrayList topics = new ArrayList();

		public Help()
		{
			InitializeComponent();
			skinPanel = new SkinPanel(this, "HelpPadNormal.png", "");
			// The layout below measures from this.Right and this.Bottom, which match the client
			// size only because the size comes from the skin and the location is set to the origin
			// before any control is made.
			this.ClientSize = skinPanel.Size;
			this.Location = new System.Drawing.Point(0, 0);

			// Order matters: the buttons are placed from the list box's right edge, the body
			// text's height from cmdUp.Top, and the topic title from the body text's bounds.
			CreateTopicsList();
			CreateButtons();
			CreateOKButton();
			CreateTopicListTitle();
			CreateBodyText();
			CreateTopicTitle();

			helpReader.ReadFile(topics, "gen_hlp.txt");

			topicsListBox.CheckBoxes = false;
			topicsListBox.View = View.List;
			topicsListBox.ItemsList = topics;
			topicsListBox.ShowSelectedItem(topicsListBox.ItemsListIndex);	
			topicsListBox.KeyDown += new KeyEventHandler(topicsListBox_KeyDown);
		}

		private void topicsListBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Every key is marked handled, so keys other than the four below are swallowed.
			e.Handled = true;
			
			if((e.KeyCode == System.Windows.Forms.Keys.Return) || (e.KeyCode == System.Windows.Forms.Keys.Escape))
				cmdOK_Action(null, null);
			else if(e.KeyCode == System.Windows.Forms.Keys.Up)
				cmdUp_Action(null, null);
			else if(e.KeyCode == System.Windows.Forms.Keys.Down)
				cmdDown_Action(null, null);
		}
		
		private void CreateTitle()
		{
			title.Text = "Help";
			title.Font = new Font("Tahoma", 18, FontStyle.Regular);
			title.ForeColor = Color.White;
			title.BackColor = this.padColor;
			title.Size = new Size(59, 30);
			title.TextAlign = ContentAlignment.TopCenter;
			title.Location = new Point((this.Width - title.Width) / 2, 8);
			this.Controls.Add(title);
			title.BringToFront();
		}//end function CreateTitle
		
		private void CreateTopicListTitle()
		{
			topicListTitle.Text = "Help Topics";
			topicListTitle.Font = new Font("Tahoma", 14, FontStyle.Regular);
			topicListTitle.ForeColor = Color.Black;
			topicListTitle.BackColor = this.padColor;
			topicListTitle.Size = new Size(120, 30);
			topicListTitle.TextAlign = ContentAlignment.TopCenter;
			// Centred over the list box and resting on its top edge: x = 18 + (188 - 120) / 2 =
			// 52, y = 42 - 30 = 12.
			topicListTitle.Location = new Point(topicsListBox.Left +
				(topicsListBox.Width - topicListTitle.Width) / 2, topicsListBox.Top - topicListTitle.Height);
			this.Controls.Add(topicListTitle);
			topicListTitle.BringToFront();
		}//end function CreateTopicListTitle

		
		private void CreateTopicsList()
		{
			// setup entries list box
			topicsListBox.Location = new Point(padGap, listBoxTop);
			// Stretches down to padGap above the form bottom; a 455-pixel-tall form gives 455 - 18
			// - 42 = 395.
			topicsListBox.Size = new Size(listBoxWidth, this.Bottom - padGap - listBoxTop);
			topicsListBox.Font = new Font("Tahoma", 10, FontStyle.Regular);
			this.Controls.Add(topicsListBox);
			topicsListBox.BringToFront();
			topicsListBox.SelectedIndexChanged += new EventHandler(topicsListBox_SelectedIndexChanged);
		}//end function CreateTopicsList
		
		private void topicsListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list box's index is refreshed before it is read, so DisplayTopic gets the newly
			// selected entry.
			topicsListBox.UpdateItemsListIndex();
			DisplayTopic(topicsListBox.ItemsListIndex);
		}//end function topicsListBox_SelectedIndexChanged
		
		private void SelectKeyTopic(Keys key)
		{
			// Stays 0 when no topic's Key equals the enum name, so the first topic is shown; if
			// several match, the first one wins.
			int index = 0;
			foreach(HelpTopic t in topics)
			{
				if(t.Key == key.ToString())
				{
					index = topics.IndexOf(t);
					break;
				}//end if
			}//end enumeration

			topicsListBox.ItemsListIndex = index;
			topicsListBox.ShowSelectedItem(topicsListBox.ItemsListIndex);
		}//end function SelectKeyTopic

		private void CreateBodyText()
		{
			bodyText.Location = new Point(topicsListBox.Right + padGap, topicsListBox.Top);
			bodyText.Multiline = true;
			// With the list at x 18 and width 188, the text starts at x 224, y 42, and is (368 -
			// 18) - 42 = 308 pixels tall, ending padGap above the up button.
			bodyText.Size = new Size(this.Right - padGap - bodyText.Left,
				(cmdUp.Top - padGap) - bodyText.Top);
			bodyText.Font = new Font("Tahoma", 14, FontStyle.Regular);
			this.Controls.Add(bodyText);
			bodyText.BringToFront();
			bodyText.ReadOnly = true;
			bodyText.BackColor = topicsListBox.BackColor;
		}//end function CreateBodyText

		private void bodyText_MouseDown(object sender, MouseEventArgs e)
		{
			// A touch that does not end sleep mode plays the miss sound; either way focus goes
			// back to the list so its key handling stays active.
			if(!Sleep.EndSleepMode())
			{
				Sounds sound = new Sounds();
				sound.Miss();
			}//end if

			// relinquish focus
			topicsListBox.Focus();
		}//end function bodyText_MouseDown

		private void CreateTopicTitle()
		{
			topicTitle.Text = "Injector Priming";
			topicTitle.Font = new Font("Tahoma", 14, FontStyle.Regular);
			topicTitle.ForeColor = Color.Black;
			topicTitle.BackColor = this.padColor;
			topicTitle.TextAlign = ContentAlignment.TopCenter;
			topicTitle.Size = new Size(bodyText.Width, 30);
			topicTitle.Location = new Point(bodyText.Left, bodyText.Top - topicTitle.Height);
			this.Controls.Add(topicTitle);
			topicTitle.BringToFront();
		}//end function CreateTopicTitle
		
		private void CreateOKButton()
		{
			// Inset okBtnGap from the bottom-right corner; for a 638 by 455 form it lands at (569,
			// 386).
			Point location = new Point(this.Right - okBtnSize - okBtnGap, this.Bottom - okBtnSize - okBtnGap);
			PlainButton okButton = new PlainButton(location, "OKHelpBtnNormal.png", "OKHelpBtnDown.png",
				"", new EventHandler(cmdOK_Action));
            // Added to the skin panel rather than the form, unlike the scroll buttons.
            skinPanel.Controls.Add(okButton);
			okButton.BringToFront();
		}//end function CreateOKButton

		private void CreateButtons()
		{
			// ScrollUp button location
			Point loc = new Point(topicsListBox.Right + padGap, upBtnTop);
			cmdUp = CreateButton("HelpUpBtnNormal.png", "HelpUpBtnDown.png",
				loc, new EventHandler(cmdUp_Action));
			
			loc = new Point(cmdUp.Left, cmdUp.Bottom);
			cmdDown = CreateButton("HelpDnBtnNormal.png", "HelpDnBtnDown.png",
				loc, new EventHandler(cmdDown_Action));
		}//end function CreateButtons

		private PlainButton CreateButton(string normalArt, string downArt,
			Point location, EventHandler action)
		{
			PlainButton button = new PlainButton(location, normalArt, downArt, "", action);
			this.Controls.Add(button);
			button.BringToFront();
			button.Activation = UIControls.TouchButton.ActivationState.OnPress;
			button.Repeat = true;
			return button;
		}//end function CreateButton
		
		private void cmdOK_Action(object sender, EventArgs e)
		{
			// Only hides the form, which keeps the form and its loaded topics for the next
			// ShowKeyHelp.
			this.Visible = false;
		}//end function cmdOK_Action

		private void DisplayTopic(int index)
		{
			HelpTopic topic = (HelpTopic)topics[index];
			topicTitle.Text = topic.Header;
			bodyText.Text = topic.Body;
		}//end function DisplayTopic
		
		protected void cmdUp_Action(object sender, EventArgs e)
		{				    
			topicsListBox.MoveSelection(-1);
		}//end function cmdUp_Action
		
		protected void cmdDown_Action(object sender, EventArgs e)
		{				   
			topicsListBox.MoveSelection(1);
		}//end function cmdDown_Action

		public void ShowKeyHelp(Keys key)
		{
			SelectKeyTopic(key);
			this.Visible = true;
			this.BringToFront();
			// Focus goes to the list so Return, Escape and the arrow keys reach
			// topicsListBox_KeyDown.
			topicsListBox.Focus();
			topicsListBox.EnsureVisible(topicsListBox.ItemsListIndex);
		}//end function ShowKeyHelp

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(638, 455);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Help";
			this.Text = "Help";
			this.ResumeLayout(false);
		}
	}
}
