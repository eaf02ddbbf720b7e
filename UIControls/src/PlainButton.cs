/*
 * Momentary touch button that fires its action on release, with a text label and art taken from
 * named normal, down and optional inactive images. Each constructor passes its arguments into
 * Initialize; the two that take no font pass the labelFont field, which is Tahoma 14.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Summary description for PlainButton.
    /// </summary>
    public class PlainButton : TouchButton
    {
        /// <summary>
        /// The setter only replaces the field; it does not reapply the font to a button that has
        /// already been initialized.
        /// </summary>
        public Font LabelFont
        {
            get
            {
                return labelFont;
            }
            set
            {
                labelFont = value;
            }
        }
        
        /// <summary>
        /// Field initializers run before the constructor bodies, so this font already exists when
        /// the constructors pass it to Initialize.
        /// </summary>
        Font labelFont = new Font("Tahoma", 14 , System.Drawing.FontStyle.Regular);
        

        public PlainButton(Point location, string normalArt, string downArt, string label, EventHandler action)
        {
            Initialize(location, labelFont, normalArt, downArt, "", label, action);
        }

        public PlainButton(Point location, string normalArt, string downArt, string inactiveArt, string label, EventHandler action)
        {
            Initialize(location, labelFont, normalArt, downArt, inactiveArt, label, action);
        }

        public PlainButton(Point location, Font labelFont, string normalArt, string downArt, string label, EventHandler action)
        {
            Initialize(location, labelFont, normalArt, downArt, "", label, action);
        }

        private void Initialize(Point location, Font labelFont, string normalArt, string downArt, string inactiveArt,
            string label, EventHandler action)
        {
            SettingLocation = location;
            Art = new TouchButtonArt(normalArt, downArt, inactiveArt);
            Activation = ActivationState.OnRelease;
            Momentary = true;
            // Only the exact label " Multiplex", leading space included, gets bold Tahoma 10; this
            // overrides any font that was passed in.
            if (label == " Multiplex")
            {
                SetFont(new Font("Tahoma", 10, System.Drawing.FontStyle.Bold));
            }
            else
            {
                SetFont(labelFont);
            }
            DownTextColor = Color.Black;
            Text = label;
            Notify = false;
            // A null action adds nothing to the event.
            Action += action;
        }
    }
}
