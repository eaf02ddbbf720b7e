using System;
using System.Drawing;
using System.Windows.Forms;
using Modulus;

namespace UIControls
{
    /// <summary>
    /// Number pad: digits, the decimal separator and back space as keys drawn on the skin, plus an
    /// optional OK button; each key is sent to the setting's OnKey and OK completes the edit.
    /// </summary>
    public class NumPad : EditPad
    {
        private const int keyWidth = 55;
        private const int keyHeight = 50;
        private const int keysLeft = 9;
        private const int keysTop = 9;
        private const int keyColumns = 3;
        private const int decimalIndex = 10;
        private const int backIndex = 11;

        /// <summary>
        /// Keys in grid order, left to right and top down: 7 8 9 / 4 5 6 / 1 2 3 / 0 . back. The
        /// first ten are the digits.
        /// </summary>
        private static readonly Keys[] keyCodes = {
            Keys.D7, Keys.D8, Keys.D9,
            Keys.D4, Keys.D5, Keys.D6,
            Keys.D1, Keys.D2, Keys.D3,
            Keys.D0, Keys.Decimal, Keys.Back };

        private SkinButton[] cmdKeys = new SkinButton[keyCodes.Length];

        public NumPad(string normalArt, string downArt, bool okButton)
        {
            Initialize(normalArt, downArt, okButton);
            CreateKeys();
        }

        public bool BackInActive
        {
            set { cmdKeys[backIndex].InActive = value; }
        }

        public bool DecimalInActive
        {
            set { cmdKeys[decimalIndex].InActive = value; }
        }

        public bool NumberInActive
        {
            set
            {
                for (int i = 0; i < decimalIndex; i++)
                {
                    cmdKeys[i].InActive = value;
                }
            }
        }

        protected override SkinPanel CreateSkin(string normalArt, string downArt)
        {
            // The keys are regions of the skin, drawn from the down art while pressed.
            return new SkinButtonPanel(this, normalArt, downArt);
        }

        private void CreateKeys()
        {
            SkinButtonPanel panel = (SkinButtonPanel)SkinPanel;
            for (int i = 0; i < keyCodes.Length; i++)
            {
                SkinButton key = new SkinButton();
                key.ParentSkin = panel;
                key.ButtonIndex = i;
                key.Position = new Rectangle(keysLeft + (i % keyColumns) * keyWidth, keysTop + (i / keyColumns) * keyHeight, keyWidth, keyHeight);
                key.Text = KeyText(keyCodes[i]);
                key.Action += new EventHandler(cmdKey_Action);
                panel.SkinButtons.Add(key);
                cmdKeys[i] = key;
            }
        }

        private string KeyText(Keys keyCode)
        {
            switch (keyCode)
            {
                case Keys.Decimal:
                    // The separator shown follows the regional settings, as NumberSettingControl
                    // types it.
                    return RegionalSettings.IsCommaSeperator ? "," : ".";
                case Keys.Back:
                    return "<-";
                default:
                    string name = keyCode.ToString();
                    return name.Substring(name.Length - 1, 1);
            }
        }

        /// <summary>
        /// Every key starts active; the setting greys out the keys it can't take as it is edited.
        /// </summary>
        public override void ShowPad(SettingControl setting)
        {
            BackInActive = false;
            DecimalInActive = false;
            NumberInActive = false;
            base.ShowPad(setting);
        }

        private void cmdKey_Action(object sender, EventArgs e)
        {
            if (SettingControl != null)
            {
                int index = ((SkinButton)sender).ButtonIndex;
                SettingControl.OnKey(index, keyCodes[index], "");
            }
        }
    }
}
