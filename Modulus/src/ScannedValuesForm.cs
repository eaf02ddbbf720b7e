/*
 * Shows the readings of one well as a block of bold labels that is rebuilt on every UpdateValues
 * call, while the title label from InitializeComponent is kept. Each call first throws away the
 * labels of the previous well. It then places one label per value, three to a row for 3-column
 * plates and one to a row otherwise. Finally it grows the client area to fit, never shrinking
 * below the designed 236 x 255. IsOpen is kept by the Load and Closed handlers, so it reads true
 * only between the form's first showing and its closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Modulus
{
	/// <summary>
	/// Shows the readings of one scanned well, one label per scan point. A 6-well plate (3
	/// columns) is scanned on a 3 x 3 grid, laid out as such; other plates list their points in a
	/// column.
	/// </summary>
	public class ScannedValuesForm : System.Windows.Forms.Form
	{
        #region Attributes
        /// <summary>
        /// Serves twice: as the plate column count that selects the grid layout, and as the number
        /// of labels per row in that grid.
        /// </summary>
        private const int gridPlateColumns = 3;
        private const int valueLeft = 23;
        private const int valueTop = 25;
        private const int valueWidth = 100;
        private const int valueHeight = 18;
        /// <summary>
        /// Row pitch in pixels; at 35 against a label height of 18, rows have 17 pixels between
        /// them.
        /// </summary>
        private const int valueGap = 35;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblTitle;
        /// <summary>
        /// Set only by the Load and Closed handlers, so it is false before the form is first shown
        /// and again after it closes.
        /// </summary>
        private bool isOpen;
        #endregion
        #region Constructor/Destructor
        protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
        }
        #endregion
		#region Component Designer Generated Code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
            this.lblTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(valueLeft, 5);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(200, 18);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Scanned Values";
            // 
            // ScannedValuesForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(236, 255);
            this.Controls.Add(this.lblTitle);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScannedValuesForm";
            this.Text = "ScannedValuesForm";
            this.Load += new System.EventHandler(this.ScannedValuesForm_Load);
            this.Closed += new System.EventHandler(this.ScannedValuesForm_Closed);
            this.ResumeLayout(false);

		}
        #endregion
        #region Constructor/Destructor
        public ScannedValuesForm()
		{
			InitializeComponent();
		}
        #endregion
        #region Properties
        public bool IsOpen
        {
            get { return isOpen; }
        }
        #endregion
        #region Events

        private void ScannedValuesForm_Load(object sender, System.EventArgs e)
        {
            isOpen = true;
        }

        private void ScannedValuesForm_Closed(object sender, EventArgs e)
        {
            isOpen = false;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// To Display the Scanned Values of a well
        /// </summary>
        /// <param name="values">one reading per scan point</param>
        /// <param name="plateColumns">columns of the plate read</param>
        public void UpdateValues(float[] values, int plateColumns)
        {
            // The labels of the previous well go; the title stays.
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                // Disposing a control also takes it out of Controls, which is why the loop runs
                // from the end: indices not yet visited do not shift under it.
                if (Controls[i] != lblTitle)
                {
                    Controls[i].Dispose();
                }
            }

            int perRow = plateColumns == gridPlateColumns ? gridPlateColumns : 1;
            // Ceiling division, so a part row still counts: 9 values at 3 per row give (9 + 2) / 3
            // = 3 rows, and 7 values in one column give 7 rows.
            int rows = (values.Length + perRow - 1) / perRow;
            for (int i = 0; i < values.Length; i++)
            {
                Label lblValue = new Label();
                lblValue.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
                // Column is i % perRow and row is i / perRow; in the grid, value 4 lands in column
                // 1, row 1, at (23 + 100, 25 + 35) = (123, 60).
                lblValue.Location = new Point(valueLeft + (i % perRow) * valueWidth, valueTop + (i / perRow) * valueGap);
                lblValue.Size = new Size(valueWidth, valueHeight);
                // Readings below 10000 show three decimals, so 12.3456 becomes "12.346"; larger
                // ones switch to scientific notation with a lowercase e, which keeps them within
                // the 100-pixel label.
                lblValue.Text = (values[i] < 10000 ? values[i].ToString("0.000") : values[i].ToString("0.##0 e-0"));
                Controls.Add(lblValue);
            }
            // A full 3 x 3 grid needs 2*23 + 300 = 346 wide but only 25 + 105 = 130 high, so the
            // height stays 255. Nine values in one column need 25 + 315 = 340 high and 146 wide,
            // so the width stays 236.
            ClientSize = new Size(Math.Max(236, 2 * valueLeft + perRow * valueWidth), Math.Max(255, valueTop + rows * valueGap));
        }
        #endregion
    }
}
