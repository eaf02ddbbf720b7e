/*
 * Label whose TouchLabel_MouseDown plays the start-up sound unless the touch only ends sleep mode;
 * the shown constructor does not attach it to MouseDown.
 */
using System.Windows.Forms;

namespace UIControls
{
	/// <summary>
	/// Summary description for TouchLabel.
	/// </summary>
    public class TouchLabel : Label
    {
        public TouchLabel()
            : base()
        {
        }

        protected void TouchLabel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!Sleep.EndSleepMode())
            {
                Sounds lastSound = new Sounds();
                lastSound.StartUp();
            }
        }
    }
}
