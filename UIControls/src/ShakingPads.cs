/*
 * Two radio-button pads that share the same art. The intensity pad offers Low, Medium, High and
 * Variable, and the type pad offers Linear and Orbital. Each takes the base placement for its
 * setting and shifts it 40 pixels left; the type pad also moves 290 pixels down.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace UIControls
{
    /// <summary>
    /// Summary description for ShakingIntensityPad.
    /// </summary>
    public class ShakingIntensityPad : RadioBtnPad
    {
        public ShakingIntensityPad()
        {
            base.Initialize("FilterPad.png", "", true);
            AddRadio("Low");
            AddRadio("Medium");
            AddRadio("High");
            AddRadio("Variable");
        }

        protected override void SetLocation(SettingControl setting)
        {
            base.SetLocation(setting);
            // Location is a Point struct, so it is copied, adjusted and assigned back. A base
            // placement of (300, 100) gives (260, 100) for this pad.
            Point pt = this.Location;
            pt.X -= 40;
            Location = pt;
        }
    }

    public class ShakingTypePad : RadioBtnPad
    {
        public ShakingTypePad()
        {
            base.Initialize("FilterPad.png", "", true);
            AddRadio("Linear");
            AddRadio("Orbital");
        }

        protected override void SetLocation(SettingControl setting)
        {
            base.SetLocation(setting);
            // A base placement of (300, 100) gives (260, 390) for this pad.
            Point pt = this.Location;
            pt.X -= 40;
            pt.Y += 290;
            Location = pt;
        }
    }
}
