using System;
using System.Drawing;
using System.Windows.Forms;

namespace Modulus.InjectorSetup
{
	/// <summary>
	/// Full-screen form that hosts the injector setup wizard. The wizard hides this form when it
	/// finishes or is cancelled. Built after the Guide, whose resources the wizard reads.
	/// </summary>
	public class SetupWizardFrm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private SetupWizard setupWizard;

		public SetupWizardFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			setupWizard = new SetupWizard(this);
		}

		/// <summary>
		/// Starts the wizard again from its first page.
		/// </summary>
		public void StartWizard()
		{
			setupWizard.StartWizard();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// SetupWizardFrm
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(0, 0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetupWizardFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SetupWizardFrm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
