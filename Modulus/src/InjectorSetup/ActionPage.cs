/*
 * A setup wizard page that offers prime, flush and reverse purge as radio choices and keeps them
 * in step with SetupWizard.Actions. Activating the page selects the stored action, and leaving it
 * writes the chosen one back along with its display text.
 */
using UIControls;

using Beltetro.Instrument;

namespace Modulus.InjectorSetup
{
	public class ActionPage : RadioWizPage
    {
        #region constructors
        public ActionPage(System.Windows.Forms.Control parent, string title)
            : base(parent, title)
        {
			BodyText        = SetupWizard.GetResString("actionMessage");
			RadioNormalArt  = "SetupWizRadioNormal.png";
			RadioDownArt    = "SetupWizRadioDown.png";

			AddRadio(SetupWizard.GetResString("prime"));
            AddRadio(SetupWizard.GetResString("flush"));
            AddRadio(SetupWizard.GetResString("reversePurge"));
        }
		#endregion

		public override bool Active
		{
			set
			{
				base.Active = value ;

				if(value == true)
				{
					DisplayAction();
				}
				else
				{
					UpdateAction();
				}
			}
		}

		private void UpdateAction()
		{
			// An ActiveIndex outside 0 to 2 leaves both Actions and Result unchanged.
			switch(ActiveIndex)
			{
				case 0 :	// Priming
					SetupWizard.Actions = ActionOptions.prime ;
		            Result = SetupWizard.GetResString("prime");
					break;

				case 1 :	// Flushing
					SetupWizard.Actions = ActionOptions.flush ;
		            Result = SetupWizard.GetResString("flush");
					break;

				case 2 :	// Reverse purging
					SetupWizard.Actions = ActionOptions.purge ;
		            Result = SetupWizard.GetResString("reversePurge");
					break;
			}
		}

		/// <summary>
		/// The cast to an index requires ActionOptions values to match the order the radios are
		/// added in the constructor: 0 prime, 1 flush, 2 reverse purge.
		/// </summary>
		private void DisplayAction()
		{
			ActivateRadio((int)SetupWizard.Actions);
		}
    }
}
