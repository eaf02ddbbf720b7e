/*
 * A radio pad offering four sample types, with the first one selected at creation, placed 40
 * pixels left of where the base placement puts it.
 */
using System.Drawing;

namespace UIControls
{
    public class ExtCoeffPad : RadioBtnPad
    {
        public ExtCoeffPad()
        {
            Initialize("ExtCoeffPad.png", "", true);
            AddRadio("dsDNA  (50 ug/ml)");
            AddRadio("RNA  (40 ug/ml)");
            AddRadio("ssDNA  (30 ug/ml)");
            AddRadio("Protein  (1 mg/ml)");
            ActivateRadio(0);
        }

        // adjust location for alignment with setting label
        protected override void SetLocation(SettingControl setting)
        {
            base.SetLocation(setting);

            // Example: a base X of 200 becomes 160.
            Point loc = base.Location;
            loc.X -= 40;
            Location = loc;
        }
    }
}
