using System.Windows.Forms;
using System.Drawing;
using UIControls;
using Instrument = Beltetro.Instrument;

namespace Modulus
{
	//=========================================================================================
	public class WizardPage : Control
	{
		#region Data Area
		//=========================================================================================
		private const int wizPageLeft	= 180;
		private const int wizPageTop	= 76;
		private const int wizPageWidth	= 460;
		/// <summary>
		/// Page size and position are fixed, so every wizard page fills the same area of the
		/// parent.
		/// </summary>
		protected const int wizPageHeight = 344;

		public string Title;
		/// <summary>
		/// Null means there is no outcome to show, and GetSubTitles then returns null.
		/// </summary>
		public string Result;	//Used to indicate success or fail

		public int SubPageIndex;


		//is this page active or not?
		bool active;
		#endregion

		#region Methods
		//-----------------------------------------------------------------------------------------
		public WizardPage(Control parent
			, string title)
		{
			//Set page panel's parameters
			Location = new Point(wizPageLeft, wizPageTop);
			Size = new Size(wizPageWidth, wizPageHeight);

		    //Add this class as a child of parent
			parent.Controls.Add(this);
			
			//parameters for the page
			BackColor = Guide.WizBackColor;
			ForeColor = Color.Black;

			//The wizard page's title
			Title = title;
			// A tap anywhere on the page first wakes the unit from sleep; the miss sound plays
			// only when it did not end sleep mode.
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WizardPage_MouseDown);
		}
		//-----------------
		
		public virtual Instrument.Help.Keys HelpKey
		{
			get
			{
				return this.helpKey;
			}
			set
			{
				this.helpKey = value;
			}
		}
		
		private Instrument.Help.Keys helpKey = Instrument.Help.Keys.RunWizardMainScreen;

		//-----------------------------------------------------------------------------------------
		public virtual bool Active
		{
			get {return active;}
			// Pages stack in the same area, so the active page is brought to front and an inactive
			// one is sent behind the rest.
			set	
			{
				active = value; 
				if (active)
					BringToFront();
				else SendToBack();
			}
		}
		//-----------------

		public virtual string[] GetSubTitles(bool preActive)
		{
			// The result is shown as the single sub-title only after the page has been active.
			if (Result == null || !preActive)	return null;
			string[] titles = new string[1];
		    titles[0] = Result;
			return titles;
		}

		/// <summary>
		/// Setting Active false hands control back to the wizard; false tells the caller the page
		/// has no inner step left.
		/// </summary>
		public virtual bool PrevPage()
		{
			//send the message to the main wizard that this one is done and
			//the next is ready to go
			Active = false;
			return false;
		}
		public virtual bool NextPage()
		{
			//send the message to the main wizard that this one is done and
			//the next is ready to go
			Active = false;
			return false;
		}
		
		public virtual string[] GetSubValues(int SubTitleIndex)
		{
			return null;
		}

		public virtual void Reset()
		{
			// Sets the field directly, so the page is neither brought to front nor sent back.
			active = false;
		}
		protected void WizardPage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!Sleep.EndSleepMode())
			{
				Sounds sounds=new Sounds();
				sounds.Miss();
			}
		}
		#endregion
	}
}
