/*
 * Panel that draws button regions from its skin art and routes touches to the SkinButton objects
 * in SkinButtons. On mouse down, buttons are tested in list order, and the first one that accepts
 * the press is kept in hitButton; later move and up events go only to that button. A touch that
 * ends sleep mode is consumed. Pressed buttons are redrawn from the down art, and labels are drawn
 * in black, or in white shifted one pixel when pressed.
 */
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Beltetro.DirectIO;

namespace UIControls
{
    /// <summary>
    /// Summary description for SkinButtonPanel.
    /// </summary>
    internal class SkinButtonPanel : SkinPanel
    {
        private SkinButton hitButton = null;
        public ArrayList SkinButtons = new ArrayList();

        private Font textFont = new Font("Tahoma", 16, System.Drawing.FontStyle.Regular);
        private SolidBrush normalBrush = new SolidBrush(Color.Black);
        private SolidBrush downBrush = new SolidBrush(Color.White);
        
        public SkinButtonPanel(Control parent, string normalArt, string downArt) : base(parent, normalArt, downArt)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When Sleep.EndSleepMode returns true, the press reaches no button.
            if (!Sleep.EndSleepMode())
            {
                foreach (SkinButton btn in SkinButtons)
                {
                    if (btn.MouseDown(e))
                    {
                        hitButton = btn;
                        break;
                    }
                }
                // The override does not call the base OnMouseDown, so the MouseDown event the base
                // constructor subscribed to is not raised; calling SkinPanel_MouseDown here is
                // what plays the miss sound when no button was hit.
                if (hitButton == null)
                {
                    SkinPanel_MouseDown(null, e);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (hitButton != null)
            {
                hitButton.MouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (hitButton != null)
            {
                hitButton.MouseUp(e); // Make sure the button gets unpressed
                // Clearing the field means moves after release reach no button until the next
                // press.
                hitButton = null;
            }
        }

        /// <summary>
        /// Draws one button right away, outside a paint cycle, on a temporary Graphics that the
        /// using block disposes.
        /// </summary>
        internal void DrawButton(SkinButton btn)
        {
            using (Graphics g = CreateGraphics())
            {
                RectangleDraw(g, btn.Position, btn.State);
                DrawText(g, btn);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            foreach (SkinButton btn in SkinButtons)
            {
                // Unpressed buttons need no image here, because OnPaintBackground has already
                // drawn the full normal art under them.
                if (btn.State)
                {
                    RectangleDraw(e.Graphics, btn.Position, btn.State);
                }
                DrawText(e.Graphics, btn);
            }
        }

        private void DrawText(Graphics g, SkinButton btn)
        {
            if (btn.Text == "")
            {
                return;
            }
            // Text sits 15 pixels right and 10 pixels down from the button's corner; the extra
            // pixel when pressed gives a pushed-in look.
            if (btn.State)
            {
                g.DrawString(btn.Text, textFont, downBrush, btn.Position.X + 15+1, btn.Position.Y + 10+1);
            }
            else
            {
                g.DrawString(btn.Text, textFont, normalBrush, btn.Position.X + 15, btn.Position.Y + 10);
            }
        }
    } // End of SkinButtonPanel
}
