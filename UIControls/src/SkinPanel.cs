/*
 * Control painted from a normal bitmap, with a matching down bitmap for pressed parts. Child
 * buttons draw by copying the same region of either bitmap that lies under their bounds, so
 * pressed and unpressed looks both come from two full-panel images. The constructor loads the art,
 * sizes the panel to the normal art, adds it to the parent, and plays a miss sound for touches
 * that do not end sleep mode. ChangePanel swaps the art at run time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Summary description for SkinPanel.
    /// </summary>
    public class SkinPanel : Control
	{
        /// <summary>
        /// The panel owns both bitmaps; ChangePanel disposes the old ones no field keeps after loading replacements.
        /// </summary>
        private Bitmap normalArtBmp;
        private Bitmap downArtBmp;


		public SkinPanel(Control parent, string normalArt, string downArt) 
		{
            LoadArtResources(normalArt, downArt);
            // Because the panel takes the size of the normal art, each child's location maps
            // directly onto pixels of the art.
            Size = normalArtBmp.Size;
            parent.Controls.Add(this);
            MouseDown += new MouseEventHandler(SkinPanel_MouseDown);
		}

        public void ChangePanel(string normalArt, string downArt)
        {
            Bitmap oldNormal = normalArtBmp;
            Bitmap oldDown = downArtBmp;
            LoadArtResources(normalArt, downArt);
            Size = normalArtBmp.Size;
            // If downArt was empty, the old down bitmap is the same object as the old normal one,
            // so the second check skips it and the shared bitmap is disposed only once. A bitmap
            // that is still held after loading is never disposed.
            if (oldNormal != null && oldNormal != normalArtBmp && oldNormal != downArtBmp)
            {
                oldNormal.Dispose();
            }
            if (oldDown != null && oldDown != oldNormal && oldDown != normalArtBmp && oldDown != downArtBmp)
            {
                oldDown.Dispose();
            }
        }

        private void LoadArtResources(string normalArt, string downArt)
        {
            try
            {
                // An empty normalArt keeps the current normal bitmap; an empty downArt makes the
                // down bitmap share the normal one, so pressed parts look unchanged.
                if (normalArt != "")
                {
                    normalArtBmp = new Bitmap(Resource.ResourceImage(normalArt));
                }
                if (downArt != "")
                {
                    downArtBmp = new Bitmap(Resource.ResourceImage(downArt));
                }
                else
                {
                    downArtBmp = normalArtBmp;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only shown in a message box; the fields keep whatever was
                // assigned before the failure.
                MessageBox.Show(ex.Message, "SkinPanel", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

		public void TouchButton_Draw(object sender, EventArgs e)
		{
            TouchButton btn = (TouchButton)sender;
            Graphics g = ((PaintEventArgs)e).Graphics;
            // The source rectangle is the button's own bounds in panel coordinates, drawn at the
            // button's origin. A 70 by 53 button at (250, 9) copies that same region of the art.
            Rectangle srcRect = new Rectangle(btn.Location, new Size(btn.Width, btn.Height));
            if (btn.Pressed)
            {
                g.DrawImage(downArtBmp, 0, 0, srcRect, GraphicsUnit.Pixel);
            }
            else
            {
                g.DrawImage(normalArtBmp, 0, 0, srcRect, GraphicsUnit.Pixel);
            }
        }

        public void RectangleDraw(Graphics g, Rectangle srcRect, bool down)
        {
            if (down)
            {
                // Copies from and draws to the same position, for painting on the panel's own
                // surface.
                g.DrawImage(downArtBmp, srcRect.X, srcRect.Y, srcRect, GraphicsUnit.Pixel);
            }
            else
            {
                g.DrawImage(normalArtBmp, srcRect.X, srcRect.Y, srcRect, GraphicsUnit.Pixel);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The background is always the normal art at the origin; pressed regions are drawn
            // over it afterwards.
            e.Graphics.DrawImage(normalArtBmp, 0, 0);
        }

        protected void SkinPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // The miss sound plays only when the touch does not just end sleep mode.
            if (!Sleep.EndSleepMode())
            {
                Sounds errorSound = new Sounds();
                errorSound.Miss();
            }
        }
	}
}
