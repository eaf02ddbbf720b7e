using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// On-screen keyboard: digits, letters, a few separators, space, back space, return and a
    /// Caps lock, drawn on the skin; keys go to the setting's OnKey and return completes the edit.
    /// </summary>
    public class KeyPad : EditPad
    {
        private const int keyWidth = 50;
        private const int keyHeight = 45;
        private const int wideKeyWidth = 80;
        private const int keysLeft = 9;
        private const int keysTop = 9;
        private const int rowKeys = 10;

        /// <summary>
        /// The four rows of ten keys. Digits go as NumPad keys, which the setting turns into their
        /// digit; characters without a key code go as Keys.None with the character itself.
        /// </summary>
        private static readonly Keys[] rowCodes = {
            Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5,
            Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9, Keys.NumPad0,
            Keys.Q, Keys.W, Keys.E, Keys.R, Keys.T, Keys.Y, Keys.U, Keys.I, Keys.O, Keys.P,
            Keys.A, Keys.S, Keys.D, Keys.F, Keys.G, Keys.H, Keys.J, Keys.K, Keys.L, Keys.None,
            Keys.Z, Keys.X, Keys.C, Keys.V, Keys.B, Keys.N, Keys.M, Keys.Separator, Keys.Decimal, Keys.None };
        private static readonly string[] rowTexts = {
            "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
            "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P",
            "A", "S", "D", "F", "G", "H", "J", "K", "L", "_",
            "Z", "X", "C", "V", "B", "N", "M", ",", ".", "#" };

        private ArrayList keyCodes = new ArrayList();
        private ArrayList keyStrings = new ArrayList();
        private ArrayList typingKeys = new ArrayList();
        private SkinButton cmdBack;
        private SkinButton cmdCaps;
        private Point newLocation;
        private bool fixedLocation;

        public KeyPad()
        {
            Initialize("KeyPadNormal.png", "KeyPadDown.png", false);
            for (int i = 0; i < rowCodes.Length; i++)
            {
                Rectangle position = new Rectangle(keysLeft + (i % rowKeys) * keyWidth, keysTop + (i / rowKeys) * keyHeight, keyWidth, keyHeight);
                typingKeys.Add(CreateKey(position, rowCodes[i], rowTexts[i], rowTexts[i]));
            }
            // The wide keys stand in a column right of the rows, space under them.
            int wideLeft = keysLeft + rowKeys * keyWidth;
            cmdBack = CreateKey(new Rectangle(wideLeft, keysTop, wideKeyWidth, keyHeight), Keys.Back, "", "Back");
            typingKeys.Add(CreateKey(new Rectangle(wideLeft, keysTop + keyHeight, wideKeyWidth, keyHeight), Keys.Subtract, "", "-"));
            CreateKey(new Rectangle(wideLeft, keysTop + 2 * keyHeight, wideKeyWidth, keyHeight), Keys.Return, "", "Enter");
            cmdCaps = CreateKey(new Rectangle(wideLeft, keysTop + 3 * keyHeight, wideKeyWidth, keyHeight), Keys.CapsLock, "", "Caps");
            // Caps latches: each press flips it and it shows pressed while on.
            cmdCaps.Momentary = false;
            typingKeys.Add(CreateKey(new Rectangle(keysLeft + 2 * keyWidth, keysTop + 4 * keyHeight, 6 * keyWidth, keyHeight), Keys.Space, "", "Space"));
        }

        public bool Caps
        {
            get { return cmdCaps.State; }
        }

        public bool BackInActive
        {
            set { cmdBack.InActive = value; }
        }

        /// <summary>
        /// Turns off every key that adds a character; back space, return and Caps stay on.
        /// </summary>
        public bool KeysInActive
        {
            set
            {
                foreach (SkinButton key in typingKeys)
                {
                    key.InActive = value;
                }
            }
        }

        /// <summary>
        /// A fixed place for the pad in its parent, used instead of placing it by the setting.
        /// </summary>
        public Point NewLocation
        {
            set
            {
                newLocation = value;
                fixedLocation = true;
            }
        }

        protected override SkinPanel CreateSkin(string normalArt, string downArt)
        {
            return new SkinButtonPanel(this, normalArt, downArt);
        }

        private SkinButton CreateKey(Rectangle position, Keys keyCode, string keyString, string text)
        {
            SkinButtonPanel panel = (SkinButtonPanel)SkinPanel;
            SkinButton key = new SkinButton();
            key.ParentSkin = panel;
            key.ButtonIndex = keyCodes.Count;
            key.Position = position;
            key.Text = text;
            key.Action += new EventHandler(cmdKey_Action);
            keyCodes.Add(keyCode);
            keyStrings.Add(keyString);
            panel.SkinButtons.Add(key);
            return key;
        }

        public override void ShowPad(SettingControl setting)
        {
            BackInActive = false;
            KeysInActive = false;
            base.ShowPad(setting);
        }

        protected override void SetLocation(SettingControl setting)
        {
            if (fixedLocation)
            {
                Location = newLocation;
            }
            else
            {
                base.SetLocation(setting);
            }
        }

        private void cmdKey_Action(object sender, EventArgs e)
        {
            SkinButton key = (SkinButton)sender;
            Keys keyCode = (Keys)keyCodes[key.ButtonIndex];
            // Caps only changes how the following letters are typed.
            if (keyCode == Keys.CapsLock || SettingControl == null)
            {
                return;
            }
            SettingControl.OnKey(key.ButtonIndex, keyCode, (string)keyStrings[key.ButtonIndex]);
            if (keyCode == Keys.Return)
            {
                SettingControl.EditComplete();
            }
        }
    }
}
