/*
 * Last page of the injector setup wizard. Each time it becomes active, it picks the completion
 * message for the action just run: prime, standard or custom flush, or purge. The door button is
 * shown for prime and flush and hidden for purge.
 */
using Microsoft.Win32;
using UIControls;
using Beltetro.Instrument;
using System.Windows.Forms;

namespace Modulus.InjectorSetup {
  /// <summary>
  /// Summary description for FinishPage.
  /// </summary>

  internal class FinishPage : RadioWizPage {
    private PlainButton cmdDoor;

    public FinishPage(Control parent, string title):base(parent, title) {
      PressText = SetupWizard.GetResString("finishPress");
      cmdDoor = SetupWizard.CreateDoorButton();
      Controls.Add(cmdDoor);
      cmdDoor.BringToFront();
    }

    /// <summary>
    /// The message is rebuilt only on activation; deactivating just passes the value to the base
    /// page.
    /// </summary>
    public override bool Active {
      set {
        base.Active = value;
        if (value) {
          DisplayMessage();
        }
      }
    }

    private void DisplayMessage() {
      switch (SetupWizard.Actions) {
        case ActionOptions.prime:
          BodyText = SetupWizard.GetResString("primeCompleted");
          cmdDoor.Visible = true;
          break;
        case ActionOptions.flush:
          cmdDoor.Visible = true;
          // Any flush type other than standard gets the custom completion message.
          if (SetupWizard.FlushType == FlushOptions.standard) {
            BodyText = SetupWizard.GetResString("standardCompleted");
          }
          else {
            BodyText = SetupWizard.GetResString("customCompleted");
          }
          break;
        case ActionOptions.purge:
          cmdDoor.Visible = false;
          BodyText = SetupWizard.GetResString("purgeCompleted");
          break;
      }
    }
  }
}
