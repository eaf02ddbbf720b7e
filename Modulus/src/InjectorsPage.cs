/*
 * Radio page choosing which injectors the current protocol uses, with four options in order: none,
 * left only, right only and both. Entering the page loads the protocol's inject flags into the
 * radio choice. Leaving it writes the chosen option back and sets the Result text, so a change
 * only reaches the protocol when the page is left.
 */
using Beltetro.Instrument;

namespace Modulus {
  public class InjectorsPage : RadioWizPage {

    public InjectorsPage(System.Windows.Forms.Control parent, string title):base(parent, title) {
      BodyText = Guide.Resources.GetString("addMessage");
      AddRadio(Guide.Resources.GetString("addOption1"));
      AddRadio(Guide.Resources.GetString("addOption2"));
      AddRadio(Guide.Resources.GetString("addOption3"));
      AddRadio(Guide.Resources.GetString("addOption4"));
    }

    public override bool Active {
      set {
        base.Active = value;
        if (value) {
          DisplayProtocol();
        }
        else {
          UpdateProtocol();
        }
      }
    }

    /// <summary>
    /// Index 0 clears both flags, 1 sets left only, 2 sets right only and 3 sets both. Any other
    /// index leaves the protocol and Result unchanged.
    /// </summary>
    private void UpdateProtocol() {
      switch (ActiveIndex) {
        case 0:
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
          Result = Guide.Resources.GetString("none");
          break;
        case 1:
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, true);
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, false);
          Result = Guide.Resources.GetString("injector1");
          break;
        case 2:
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, false);
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, true);
          Result = Guide.Resources.GetString("injector2");
          break;
        case 3:
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Left, true);
          RunWizard.Protocol.GetCurrProtocolSerobj().SetInject(InjectorID.Right, true);
          Result = Guide.Resources.GetString("bothInjectors");
          break;
      }
    }

    /// <summary>
    /// Does the reverse of UpdateProtocol. For example, left false and right true give index 2, and
    /// neither flag gives 0.
    /// </summary>
    private void DisplayProtocol() {
      int index = 0;
      bool inj1 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left);
      bool inj2 = RunWizard.Protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right);
      if (inj1 && inj2 != false) {
        index = 3;
      }
      else if (inj1) {
        index = 1;
      }
      else if (inj2) {
        index = 2;
      }
      else {
        index = 0;
      }
      ActivateRadio(index);
    }
  }
}
