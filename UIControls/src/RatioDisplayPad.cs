/*
 * A radio pad offering five ways to show two readings, on the filter pad art, with no option
 * selected here; its placement is the one the base computes.
 */
using System.Drawing;

namespace UIControls
{
    public class RatioDisplayPad : RadioBtnPad
    {
        public RatioDisplayPad()
        {
            Initialize("FilterPad.png", "", true);
            AddRadio("Both Readings");
            AddRadio("Read1 - Read2");
            AddRadio("Read2 - Read1");
            AddRadio("Read1 / Read2");
            AddRadio("Read2 / Read1");
        }

        protected override void SetLocation(SettingControl setting)
        {
            base.SetLocation(setting);
            Point loc = base.Location;
            Location = loc;
        }
    }
}
