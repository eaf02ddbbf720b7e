/*
 * Small form of bold labels that shows the statistics of one well taken from a WellDetails object.
 * Load and Closed toggle the public isOpen flag, so callers can tell whether the form is showing.
 * DisplayStatisticsValues fills every label. The "Dose-Response" method shows the raw-data average
 * plus an EC50 line, and any other method shows the calculated-concentration average with the EC50
 * line left empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// Summary description for StatisticsValuesForm.
	/// </summary>
	public class StatisticsValuesForm : System.Windows.Forms.Form
	{
        #region Attributes
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblSampleId;
        private System.Windows.Forms.Label lblAverage;
        private System.Windows.Forms.Label lblStDev;
        private System.Windows.Forms.Label lblCV;
        private System.Windows.Forms.Label lblWellLabel;
        private System.Windows.Forms.Label lblSignalBlankRatio;
        private System.Windows.Forms.Label lblEC50;
        /// <summary>
        /// False until the first Load, true from Load until Closed; the constructor does not set
        /// it.
        /// </summary>
        public bool  isOpen;
        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// Disposes the components container when one exists, then lets the base form release its
        /// own resources.
        /// </summary>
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
            this.lblSampleId = new System.Windows.Forms.Label();
            this.lblAverage = new System.Windows.Forms.Label();
            this.lblStDev = new System.Windows.Forms.Label();
            this.lblCV = new System.Windows.Forms.Label();
            this.lblWellLabel = new System.Windows.Forms.Label();
            this.lblSignalBlankRatio = new System.Windows.Forms.Label();
            this.lblEC50 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblSampleId
            // 
            this.lblSampleId.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblSampleId.Location = new System.Drawing.Point(23, 55);
            this.lblSampleId.Name = "lblSampleId";
            this.lblSampleId.Size = new System.Drawing.Size(150, 18);
            this.lblSampleId.TabIndex = 3;
            this.lblSampleId.Text = "label1";
            // 
            // lblAverage
            // 
            this.lblAverage.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblAverage.Location = new System.Drawing.Point(23, 90);
            this.lblAverage.Name = "lblAverage";
            this.lblAverage.Size = new System.Drawing.Size(150, 18);
            this.lblAverage.TabIndex = 2;
            this.lblAverage.Text = "label2";
            // 
            // lblStDev
            // 
            this.lblStDev.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblStDev.Location = new System.Drawing.Point(23, 125);
            this.lblStDev.Name = "lblStDev";
            this.lblStDev.Size = new System.Drawing.Size(150, 18);
            this.lblStDev.TabIndex = 1;
            this.lblStDev.Text = "label3";
            // 
            // lblCV
            // 
            this.lblCV.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblCV.Location = new System.Drawing.Point(23, 160);
            this.lblCV.Name = "lblCV";
            this.lblCV.Size = new System.Drawing.Size(150, 18);
            this.lblCV.TabIndex = 0;
            this.lblCV.Text = "label4";
            // 
            // lblWellLabel
            // 
            this.lblWellLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblWellLabel.Location = new System.Drawing.Point(23, 25);
            this.lblWellLabel.Name = "lblWellLabel";
            this.lblWellLabel.Size = new System.Drawing.Size(150, 18);
            this.lblWellLabel.TabIndex = 4;
            this.lblWellLabel.Text = "label1";
            // 
            // lblSignalBlankRatio
            // 
            this.lblSignalBlankRatio.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblSignalBlankRatio.Location = new System.Drawing.Point(23, 195);
            this.lblSignalBlankRatio.Name = "lblSignalBlankRatio";
            this.lblSignalBlankRatio.Size = new System.Drawing.Size(150, 18);
            this.lblSignalBlankRatio.TabIndex = 5;
            this.lblSignalBlankRatio.Text = "label1";
            // 
            // lblEC50
            // 
            this.lblEC50.AutoSize = true;
            this.lblEC50.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblEC50.Location = new System.Drawing.Point(23, 230);
            this.lblEC50.Name = "lblEC50";
            this.lblEC50.Size = new System.Drawing.Size(0, 16);
            this.lblEC50.TabIndex = 6;
            // 
            // StatisticsValuesForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(236, 255);
            this.Controls.Add(this.lblEC50);
            this.Controls.Add(this.lblSignalBlankRatio);
            this.Controls.Add(this.lblWellLabel);
            this.Controls.Add(this.lblCV);
            this.Controls.Add(this.lblStDev);
            this.Controls.Add(this.lblAverage);
            this.Controls.Add(this.lblSampleId);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatisticsValuesForm";
            this.Text = "StatisticsValuesForm";
            this.Load += new System.EventHandler(this.StatisticsValuesForm_Load);
            this.Closed += new System.EventHandler(this.StatisticsValuesForm_Closed);
            this.ResumeLayout(false);

		}
        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// Only builds the designer layout. The labels keep their placeholder text until
        /// DisplayStatisticsValues runs.
        /// </summary>
        public StatisticsValuesForm()
		{
			InitializeComponent();
		}
        #endregion
        #region Events

        /// <summary>
        /// Marks the form as showing.
        /// </summary>
        private void StatisticsValuesForm_Load(object sender, System.EventArgs e)
        {
            isOpen = true;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// To Display Statistics Values
        /// </summary>
        /// <param name="wellDetail">WellDetails Object</param>
        public void DisplayStatisticsValues(WellDetails wellDetail, string cfMethod)
        {
            lblWellLabel.Text = "Well: " + wellDetail.WellLabel;
            lblSampleId.Text = "SampleId: " + wellDetail.StandardReplicateGroupId;
            // Exact, case-sensitive match on the method name; any other string, including null,
            // takes the concentration branch.
            if (cfMethod == "Dose-Response")
            {
                // Values below 10000 use fixed three-decimal form (1234.5 gives "1234.500"); 10000
                // and above switch to the exponent pattern. Negative values are always below
                // 10000, so they always get the fixed form.
                lblAverage.Text = "Average: " + (wellDetail.AvgRawData < 10000 ? wellDetail.AvgRawData.ToString("0.000") : wellDetail.AvgRawData.ToString("0.##0 e-0"));
                lblEC50.Text = "EC50 Value: " + (wellDetail.EC50Value < 10000 ? wellDetail.EC50Value.ToString("0.000") : wellDetail.EC50Value.ToString("0.##0 e-0"));
            }
            else
            {
                lblAverage.Text = "Average: " + (wellDetail.AvgCalcConc < 10000 ? wellDetail.AvgCalcConc.ToString("0.000") : wellDetail.AvgCalcConc.ToString("0.##0 e-0"));
                lblEC50.Text = "";
            }
            // Standard deviation, CV and signal-to-blank ratio use the same 10000 threshold as the
            // averages.
            lblStDev.Text = "St.Dev: " + (wellDetail.StDev < 10000 ? wellDetail.StDev.ToString("0.000") : wellDetail.StDev.ToString("0.##0 e-0"));
            lblCV.Text = "CV: " + (wellDetail.CVValue < 10000 ? wellDetail.CVValue.ToString("0.000") : wellDetail.CVValue.ToString("0.##0 e-0"));
            lblSignalBlankRatio.Text = "Signal:Blank: " + (wellDetail.SignalBlankRatio < 10000 ? wellDetail.SignalBlankRatio.ToString("0.000") : wellDetail.SignalBlankRatio.ToString("0.##0 e-0"));
            
        }
        #endregion

        /// <summary>
        /// Clears the flag set on Load.
        /// </summary>
        private void StatisticsValuesForm_Closed(object sender, EventArgs e)
        {
            isOpen = false;
        }
    }
}
