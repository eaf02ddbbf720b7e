/*
 * Provides an on-screen number field that the user fills in one key at a time on a NumPad, then
 * clamps and rounds the result when editing ends. MaxValue and StepValue set how many integer and
 * decimal digits typing allows, and those counts decide which pad keys are disabled after each
 * key. Each keystroke goes through OnKey, which edits Text, refreshes the pad keys and raises a
 * key event when Text parses. ShowPad saves the committed value first, so EditComplete can fall
 * back to it when Text doesn't parse.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using System.Resources;
using Modulus;


namespace UIControls
{
    public class NumberSettingControl : SettingControl
    {
        private const int notFound = -1;

        /// <summary>
        /// The committed value; lastGoodValue keeps its copy from the moment the pad opens.
        /// </summary>
        float currentValue;
        float lastGoodValue;
        float maxValue = 1000;
        float stepValue = .1f;
        float minValue;

        NumPad numPad;
        //Controls which digits of the number pad are grayed out or not.
        int numberLength = 4;
        /// <summary>
        /// The defaults agree with the default limits: a MaxValue of 1000 gives 4 digits and a step
        /// of .1 gives 1 decimal.
        /// </summary>
        int decimalLength = 1;


        /// <summary>
        /// Setting MaxValue later overwrites this, so assign it after MaxValue.
        /// </summary>
        public int NumberLength
        {
            get
            {
                return numberLength;
            }
            set
            {
                numberLength = value;
            }
        }

        /// <summary>
        /// Setting StepValue later overwrites this, so assign it after StepValue.
        /// </summary>
        public int DecimalLength
        {
            get
            {
                return decimalLength;
            }
            set
            {
                decimalLength = value;
            }
        }

        public NumberSettingControl(EditPad editPad, Point location, 
            string preLabel, string postLabel)
            : base(editPad, location, 
            preLabel, postLabel, "NumberNormal.png", "NumberDown.png")
        {
            // The base gets the same pad; the cast throws InvalidCastException if the pad isn't a
            // NumPad.
            numPad = (NumPad) editPad;
        }

        public NumberSettingControl(EditPad editPad, Point location,
            string preLabel, string postLabel, string normalArt, string downArt)
            : base (editPad, location, preLabel, postLabel, normalArt, downArt)
        {
            numPad = (NumPad)editPad;
        }

        public float CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                currentValue = value;
                // Keeps the displayed text in step with the stored value.
                Text = currentValue.ToString();
            }
        }
        public float MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;               
            }
        }
        public float MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                // Counts the integer digits of the maximum, e.g. 250 gives 3; values of 10000 or
                // more keep the previous length.
                maxValue = value;
                if (maxValue < 10)
                {
                    numberLength = 1;
                }
                else if (maxValue < 100)
                {
                    numberLength = 2;
                }
                else if (maxValue < 1000)
                {
                    numberLength = 3;
                }
                else if (maxValue < 10000)
                {
                    numberLength = 4;
                }
            }
        }
        public float StepValue
        {
            get
            {
                return stepValue;
            }
            set
            {
                stepValue = value;
                // Derives the decimal digit count from 1/step, then adds digits, up to 3, while the
                // step still has a fraction, e.g. step 0.25 gives 2 decimals. Steps below 0.001
                // keep the previous length, raised to at most 3 if needed.
                if (1 / stepValue <= 1)
                {
                    decimalLength = 0;
                }
                else if (1 / stepValue <= 10)
                {
                    decimalLength = 1;
                }
                else if (1 / stepValue <= 100)
                {
                    decimalLength = 2;
                }
                else if (1 / stepValue <= 1000)
                {
                    decimalLength = 3;
                }
                while (decimalLength < 3 && Math.Abs(stepValue * Math.Pow(10, decimalLength)
                    - Math.Round(stepValue * Math.Pow(10, decimalLength))) > 0.0001)
                {
                    decimalLength++;
                }
            }
        }

      

        public override void OnKey(int keyIndex, Keys keyCode, string keyString)
        {
            // On the first key after the pad opens, any key but Back clears the old text, so
            // typing replaces the value while Back edits it.
            if (FirstKey)
            {
                if (keyCode != Keys.Back)
                {
                    Text = "";
                }
                FirstKey = false;
            }

            // A one-digit field replaces its content on every key, which is why MaxKeys never
            // blocks it.
            if (numberLength == 1)
            {
               Text = "";                
            }

            switch (keyCode)
            {
                case Keys.Back:
                    if(Text.Length > 0)
                    {
                        Text = Text.Substring(0, Text.Length - 1);
                    }
                    break;

                case Keys.Decimal:
                    if (Text.Length == 0)
                    {
                        // A leading separator becomes "0" plus the separator, e.g. "0.".
                        Text = "0" + RegionalSettings.DecimalSeperator;
                    }
                    else if(DecimalLoc() == notFound)
                    {                        
                        Text += RegionalSettings.DecimalSeperator;
                    }                    
                    break;

                //anything else is appended as a digit.
                default:
                    if (!MaxKeys())
                    {
                        Text += NumString(keyCode);
                    }
                    break;
            }
            // Repaints before the pad keys are refreshed and the event is raised.
            Invalidate();
            Update();            
            SetActiveNumPadKeys();
            RaiseKeyEvent();
        }

        private void RaiseKeyEvent()
        {
            try
            {
                // When Text doesn't parse, for instance when it is empty, the exception is
                // swallowed and no event is raised.
                float inNum = float.Parse(Text);
                RaiseKeyAction(new KeyEventArgs(inNum));
            }
            catch
            {
            }
        }

        private void SetActiveNumPadKeys()
        {
            numPad.BackInActive = false;
            numPad.DecimalInActive = false;
            numPad.NumberInActive = false;

            if (Text == "")
            {
                numPad.BackInActive = true;
            }
            // The separator is blocked once present or when the step allows no decimals.
            if (DecimalLoc() != notFound || decimalLength == 0)
            {
                numPad.DecimalInActive = true;
            }
            if (MaxKeys())
            {
                numPad.NumberInActive = true;
            }
        }

        private string NumString(Keys keyCode)
        {                    
            string initialString = keyCode.ToString();
            // Takes the last character of the key's enum name, e.g. Keys.D5 or Keys.NumPad5 gives
            // "5".
            return initialString.Substring(initialString.Length - 1, 1);          
        }

        private bool MaxKeys()
        {
            if (numberLength == 1)
            {
                return false;
            }

            // Without a separator only the integer digits are counted, e.g. "123" with a length of
            // 3 is full. With one, "12.3" at position 2 gives 4 - 2 = 2 > 1, so with one decimal a
            // further digit is refused.
            int D = DecimalLoc();
            if (D == notFound)
            {
                return Text.Length == numberLength;
            }
            else
            {
                return Text.Length - D > decimalLength;
            }
        }

        private int DecimalLoc()
        {
            // Looks for the regional separator and returns -1 when it is absent, matching
            // notFound.
            if (RegionalSettings.IsCommaSeperator)
            {
                return Text.IndexOfAny(new char[] { ',' });
            }
            else
            {
                return Text.IndexOfAny(new char[] { '.' });
            } 
        }


        protected override void ShowPad()
        {
            // Saved before the pad opens so a text that fails to parse restores this value.
            lastGoodValue = currentValue;
            base.ShowPad();
            // Applied after base.ShowPad so the decimal key stays disabled for whole-number steps.
            if (decimalLength == 0)
            {
                numPad.DecimalInActive = true;
            }
        }

        public override bool EditComplete()
        {
            float newValue;
            try
            {
                newValue = float.Parse(Text);
            }
            catch
            {
                newValue = lastGoodValue;
            }
            CurrentValue = ApplyLimits(newValue);
            base.EditComplete();
            // False means the typed value was changed by clamping or rounding.
            if (CurrentValue != newValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private float ApplyLimits(float newValue)
        {
            float retValue;
            if (newValue > maxValue)
            {
                retValue = maxValue;
            }
            else if (newValue < minValue)
            {
                retValue = minValue;
            }
            else
            {
                // Snaps to the nearest step multiple, then trims float error. Example: step 0.25,
                // 2 decimals, 3.3 / 0.25 = 13.2, rounds to 13, times 0.25 is 3.25. Math.Round
                // rounds midpoints to even, so 12.5 steps give 12.
                float divRes = (float)Math.Round(newValue / stepValue);
                retValue = (float)Math.Round(divRes * stepValue,  decimalLength);                
            }

            if(retValue != newValue)
            {
                // Stores the original and adjusted values in limitArgs whenever the value was
                // changed.
                limitArgs = new LimitsEventArgs(true, newValue, retValue);                 
            }
                
            return retValue;
        }        
    }
}
