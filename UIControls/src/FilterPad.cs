/*
 * Radio pad that lists five optical filter choices, with the first one selected. It is positioned
 * 40 pixels left of and 285 pixels below wherever the base pad would place it.
 */
namespace UIControls
{
	public class FilterPad : RadioBtnPad
	{
		public FilterPad()
		{
      Initialize("FilterPad.png", "", true);
			AddRadio("UV  (365 / 410-460)");
			AddRadio("Blue  (490 / 510-570)");
			AddRadio("Green  (525 / 580-640)");
			AddRadio("Red  (625 / 660-720)");
			AddRadio("AFC  (405 / 495-505)");
			ActivateRadio(0);
		}

    protected override void SetLocation(SettingControl setting)
    {
      base.SetLocation (setting);
      System.Drawing.Point pt = Location;
      pt.X -= 40;
      pt.Y += 285;
      Location = pt;
    }
	}
}
