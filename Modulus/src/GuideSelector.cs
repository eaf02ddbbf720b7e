/*
 * A wizard menu button that shows a main label near the left edge and two smaller lines of text on
 * the right. The base TouchButton draws its art and main label first. OnPaint then draws the two
 * sub-lines on top, in the brush that matches whether the button is pressed. The handler passed to
 * the constructor is attached to Action, and the button is set to activate on press.
 */
using System;
using System.Drawing;
using UIControls;

namespace Modulus
{
    public class GuideSelector : TouchButton
    {
        private const int mainLabelTop = 15;
        private Font smallFont = new Font("Tahoma", 12, FontStyle.Regular);
        /// <summary>
        /// The first sub-line is drawn at y=5 and the second 18 pixels lower, at y=23, both
        /// starting at x=230.
        /// </summary>
        private const int subLabelTop = 5;
        private const int subLabelLeft = 230;
        private String subText1;
        private String subText2;
        private Brush black = new SolidBrush(Color.Black);

        public GuideSelector(String mainLabel, String subText1, String subText2, Point location, EventHandler action)
        {
            this.subText1 = subText1;
            this.subText2 = subText2;
            CenterLabelHoriz = false;
            CenterLabelVert = true;
            LabelLocation = new Point(20, 0);
            PreLabel = "";
            PostLabel = "";
            Text = mainLabel;
            SettingLocation = location;
            Activation = ActivationState.OnPress;
            Momentary = true;
            Notify = false;
            Art = new TouchButtonArt("WizMainNormal.png", "WizMainDown.png");
            // Wraps the caller's handler so it runs when the button's Action fires.
            Action += new EventHandler(action);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The base art and label are drawn first so that the sub-text lands on top of them.
            base.OnPaint(e);
            // Uses the inherited up and down label brushes, so the sub-text colour follows the
            // pressed state just as the main label's does.
            if (Pressed)
            {
                e.Graphics.DrawString(subText1, smallFont, mLabelDown, subLabelLeft, subLabelTop);
                e.Graphics.DrawString(subText2, smallFont, mLabelDown, subLabelLeft, subLabelTop+18);
            }
            else
            {
                e.Graphics.DrawString(subText1, smallFont, mLabelUp, subLabelLeft, subLabelTop);
                e.Graphics.DrawString(subText2, smallFont, mLabelUp, subLabelLeft, subLabelTop+18);
            }
        }
    }
}
