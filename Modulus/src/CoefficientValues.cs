using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Modulus
{
	/// <summary>
	/// Shows the curve-fit coefficients, R2 and standard deviation; the Results tab adds one label
	/// per value and shows the form as a dialog. A dose-response fit of several curves gives more
	/// labels than fit, so the form scrolls.
	/// </summary>
	public class CoefficientValues : System.Windows.Forms.Form
	{
        #region Attributes
        private System.ComponentModel.IContainer components;
        #endregion
        #region Constructor/Destructor
        public CoefficientValues()
		{
			InitializeComponent();
		}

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
            this.SuspendLayout();
            // 
            // CoefficientValues
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(236, 255);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CoefficientValues";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Coefficients";
            this.ResumeLayout(false);

		}
        #endregion
    }
}
