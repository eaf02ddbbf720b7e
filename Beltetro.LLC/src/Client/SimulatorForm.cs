/*
 * A small tool window whose checkboxes and filter list set simulated instrument conditions on a
 * SimulatorClient. The change handlers for connection, plate, error and filter each copy every
 * control's value into the client at once, under a lock on that client. While Connection is
 * checked, the luminometer, fluorescence, absorbance and pump boxes are disabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Beltetro.LLC.Client
{
	internal class SimulatorForm : System.Windows.Forms.Form
	{
		private Beltetro.LLC.Client.SimulatorClient simulatorClient;
		private CheckBox lumiCheckBox;
		private CheckBox absCheckBox;
		private CheckBox pumpCheckBox1;
		private CheckBox pumpCheckBox2;
		private CheckBox plateCheckBox;
		private CheckBox connectCheckBox;
		private CheckBox fluoCheckBox;
		private ComboBox filterComboBox;
		private CheckBox errorCheckBox;
		
		public SimulatorForm(Beltetro.LLC.Client.SimulatorClient simulatorClient)
		{
			InitializeComponent();
			this.simulatorClient = simulatorClient;
			this.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected void UpdateDisplay()
		{
			// Only the device boxes are disabled; plate, error and filter stay editable while
			// connected.
			lumiCheckBox.Enabled = !connectCheckBox.Checked;
			fluoCheckBox.Enabled = !connectCheckBox.Checked;
			absCheckBox.Enabled = !connectCheckBox.Checked;
			pumpCheckBox1.Enabled = !connectCheckBox.Checked;
			pumpCheckBox2.Enabled = !connectCheckBox.Checked;
		}

		protected void UpdateClient()
		{
			// All fields are written under one lock on the client, so code that locks the same
			// object never sees half an update.
			lock(simulatorClient) 
			{
				// The device boxes have no change handlers of their own, so their state reaches
				// the client only when connection, plate, error or filter changes.
				simulatorClient.Connection = connectCheckBox.Checked;
				simulatorClient.Luminometer = lumiCheckBox.Checked;
				simulatorClient.Fluorescence = fluoCheckBox.Checked;
				simulatorClient.FilterColor = filterComboBox.Text;
				simulatorClient.Absorbance = absCheckBox.Checked;
				simulatorClient.Pump1 = pumpCheckBox1.Checked;
				simulatorClient.Pump2 = pumpCheckBox2.Checked;
				simulatorClient.Plate = plateCheckBox.Checked;
				simulatorClient.Error = errorCheckBox.Checked;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.connectCheckBox = new System.Windows.Forms.CheckBox();
			this.lumiCheckBox = new System.Windows.Forms.CheckBox();
			this.fluoCheckBox = new System.Windows.Forms.CheckBox();
			this.absCheckBox = new System.Windows.Forms.CheckBox();
			this.pumpCheckBox1 = new System.Windows.Forms.CheckBox();
			this.pumpCheckBox2 = new System.Windows.Forms.CheckBox();
			this.plateCheckBox = new System.Windows.Forms.CheckBox();
			this.errorCheckBox = new System.Windows.Forms.CheckBox();
			this.filterComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// connectCheckBox
			// 
			this.connectCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.connectCheckBox.Location = new System.Drawing.Point(16, 13);
			this.connectCheckBox.Name = "connectCheckBox";
			this.connectCheckBox.Size = new System.Drawing.Size(100, 20);
			this.connectCheckBox.TabIndex = 0;
			this.connectCheckBox.Text = "Connection";
			this.connectCheckBox.CheckStateChanged += new System.EventHandler(this.connectCheckBox_CheckStateChanged);
			// 
			// lumiCheckBox
			// 
			this.lumiCheckBox.Checked = true;
			this.lumiCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.lumiCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.lumiCheckBox.Location = new System.Drawing.Point(37, 39);
			this.lumiCheckBox.Name = "lumiCheckBox";
			this.lumiCheckBox.Size = new System.Drawing.Size(100, 20);
			this.lumiCheckBox.TabIndex = 1;
			this.lumiCheckBox.Text = "Luminometer";
			// 
			// fluoCheckBox
			// 
			this.fluoCheckBox.Checked = true;
			this.fluoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.fluoCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.fluoCheckBox.Location = new System.Drawing.Point(37, 63);
			this.fluoCheckBox.Name = "fluoCheckBox";
			this.fluoCheckBox.Size = new System.Drawing.Size(100, 20);
			this.fluoCheckBox.TabIndex = 2;
			this.fluoCheckBox.Text = "Fluorescence";
			// 
			// absCheckBox
			// 
			this.absCheckBox.Checked = true;
			this.absCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.absCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.absCheckBox.Location = new System.Drawing.Point(37, 114);
			this.absCheckBox.Name = "absCheckBox";
			this.absCheckBox.Size = new System.Drawing.Size(100, 20);
			this.absCheckBox.TabIndex = 4;
			this.absCheckBox.Text = "Absorbance";
			// 
			// pumpCheckBox1
			// 
			this.pumpCheckBox1.Checked = true;
			this.pumpCheckBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.pumpCheckBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.pumpCheckBox1.Location = new System.Drawing.Point(37, 138);
			this.pumpCheckBox1.Name = "pumpCheckBox1";
			this.pumpCheckBox1.Size = new System.Drawing.Size(100, 20);
			this.pumpCheckBox1.TabIndex = 5;
			this.pumpCheckBox1.Text = "Pump 1";
			// 
			// pumpCheckBox2
			// 
			this.pumpCheckBox2.Checked = true;
			this.pumpCheckBox2.CheckState = System.Windows.Forms.CheckState.Checked;
			this.pumpCheckBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.pumpCheckBox2.Location = new System.Drawing.Point(37, 162);
			this.pumpCheckBox2.Name = "pumpCheckBox2";
			this.pumpCheckBox2.Size = new System.Drawing.Size(100, 20);
			this.pumpCheckBox2.TabIndex = 6;
			this.pumpCheckBox2.Text = "Pump 2";
			// 
			// plateCheckBox
			// 
			this.plateCheckBox.Checked = true;
			this.plateCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.plateCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.plateCheckBox.Location = new System.Drawing.Point(16, 197);
			this.plateCheckBox.Name = "plateCheckBox";
			this.plateCheckBox.Size = new System.Drawing.Size(100, 20);
			this.plateCheckBox.TabIndex = 7;
			this.plateCheckBox.Text = "Plate Detect";
			this.plateCheckBox.CheckStateChanged += new System.EventHandler(this.plateCheckBox_CheckStateChanged);
			// 
			// errorCheckBox
			// 
			this.errorCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.errorCheckBox.Location = new System.Drawing.Point(16, 229);
			this.errorCheckBox.Name = "errorCheckBox";
			this.errorCheckBox.Size = new System.Drawing.Size(100, 20);
			this.errorCheckBox.TabIndex = 8;
			this.errorCheckBox.Text = "General Error";
			this.errorCheckBox.CheckStateChanged += new System.EventHandler(this.errorCheckBox_CheckStateChanged);
			// 
			// filterComboBox
			// 
			this.filterComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.filterComboBox.Items.Add("UV");
			this.filterComboBox.Items.Add("Blue");
			this.filterComboBox.Items.Add("Green");
			this.filterComboBox.Items.Add("Red");
			this.filterComboBox.Items.Add("NoFilter");
			this.filterComboBox.Items.Add("XYZ");
			this.filterComboBox.Location = new System.Drawing.Point(57, 87);
			this.filterComboBox.Name = "filterComboBox";
			this.filterComboBox.Size = new System.Drawing.Size(65, 19);
			this.filterComboBox.TabIndex = 3;
			this.filterComboBox.Validating += new System.ComponentModel.CancelEventHandler(this.filterComboBox_Validating);
			this.filterComboBox.SelectedValueChanged += new System.EventHandler(this.filterComboBox_SelectedValueChanged);
			// 
			// SimulatorForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(151, 264);
			this.Controls.Add(this.connectCheckBox);
			this.Controls.Add(this.lumiCheckBox);
			this.Controls.Add(this.fluoCheckBox);
			this.Controls.Add(this.filterComboBox);
			this.Controls.Add(this.absCheckBox);
			this.Controls.Add(this.pumpCheckBox1);
			this.Controls.Add(this.pumpCheckBox2);
			this.Controls.Add(this.plateCheckBox);
			this.Controls.Add(this.errorCheckBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SimulatorForm";
			this.Text = " LLC Simulator";
			this.Load += new System.EventHandler(this.SimulatorForm_Load);
			this.ResumeLayout(false);
		}
		#endregion
		
		public void SimulatorForm_Dispose(object sender, System.EventArgs e)
		{
			base.Dispose();
		}

		private void SimulatorForm_Load(object sender, System.EventArgs e)
		{
			filterComboBox.SelectedItem = simulatorClient.FilterColor;
			// Places the window 40 pixels in from the right edge and 50 pixels below the top of
			// the primary screen's working area.
			this.Left = Screen.PrimaryScreen.WorkingArea.Right - this.Width - 40;
			this.Top = Screen.PrimaryScreen.WorkingArea.Top + 50;
			// Without a control box the title bar has no close button.
			this.ControlBox = false;
		}

		private void connectCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			UpdateDisplay();
			UpdateClient();
		}

		private void plateCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			UpdateClient();
		}

		private void errorCheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			UpdateClient();
		}

		private void filterComboBox_SelectedValueChanged(object sender, System.EventArgs e)
		{
			UpdateClient();
		}

		private void filterComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Validating also pushes the values, so text typed into the filter box reaches the
			// client once the box is validated, even if no SelectedValueChanged was raised.
			UpdateClient();
		}
	}
}
