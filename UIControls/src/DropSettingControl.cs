/*
 * Setting control whose pad must be a DropPad, drawn with the drop button images, with Notify
 * always on.
 */
using System.Drawing;

namespace UIControls
{
	public class DropSettingControl : SettingControl
	{
		private DropPad dropPad;
    
		public DropSettingControl(EditPad dropPad, Point location) :
      base(dropPad, location, "", "", "DropBtnNormal.png", "DropBtnDown.png")
		{
      this.dropPad = (DropPad)dropPad;
		  Notify = true; // Always notify
    }

	}
}
