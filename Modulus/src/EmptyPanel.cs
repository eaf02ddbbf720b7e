/*
 * A fixed 520 by 220 control that adds itself to a parent at the given position, paints a bold
 * hint on how to add and remove protocols in the Protocol Composer, and plays a miss sound on a
 * mouse press.
 */
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	public class EmptyPanel: Control
	{
		private const int panelWidth = 520;
		private const int panelHeight = 220;

		public EmptyPanel(Control parent, int left, int top)
		{
			parent.Controls.Add(this);
			Top = top;
			Left = left;
			Size = new Size(panelWidth, panelHeight);
			Paint += new PaintEventHandler(this.EmptyPanel_Paint);
			MouseDown += new MouseEventHandler(EmptyPanel_MouseDown);
		}

		private void EmptyPanel_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawString("Drag and drop protocols from Protocol Options \nin the Protocol Composer. To remove protocols,\ndrag them outside the Protocol Composer.", new Font("Tahoma",10,FontStyle.Bold),new SolidBrush(Color.Black),80,110);
		}

		private void EmptyPanel_MouseDown(object sender, MouseEventArgs e)
		{
			// A press that ends sleep mode is used up by waking, so no sound plays.
			if (Sleep.EndSleepMode() == true)
				return;
			UIControls.Sounds sound = new UIControls.Sounds();
			sound.Miss();
		}
	}
}
