/*
 * Shows one value from a string array and, on each momentary press, moves to the next value,
 * wrapping to the first after the last, then calls EditComplete. ValueArray must be set before the
 * first press or before CurrentValueIndex is set, because both index into it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace UIControls
{
    /// <summary>
    /// Summary description for CycleSettingControl.
    /// </summary>
    public class CycleSettingControl : SettingControl
    {
        private string[] valueArray;
        private int currentValueIndex;

        public string[] ValueArray
        {
            set
            {
                valueArray = value;
                EditComplete();
            }
        }

        public int CurrentValueIndex
        {
            get
            {
                return currentValueIndex;
            }
            set
            {
                currentValueIndex = value;
                // Setting the index also updates the displayed Text; an index outside the array,
                // or a null array, throws here.
                Text = valueArray[currentValueIndex];
            }
        }

        public CycleSettingControl(EditPad editPad, Point location, string preLabel, string postLabel)
            : base (editPad, location, preLabel, postLabel, "CycleNormal.png", "CycleNormal.png")
        {
            Momentary = true;
            CenterLabelVert = true;
        }

        protected override void SetActionHandler()
        {
            Action += new EventHandler(CycleSettingControl_Action);
        }

        private void CycleSettingControl_Action(object sender, EventArgs e)
        {
            // With three values, index 2 plus one gives 3, which equals the length, so the index
            // wraps back to 0.
            int valueIndex = currentValueIndex + 1;
            if (valueIndex >= valueArray.GetLength(0))
            {
                valueIndex = 0;
            }
            CurrentValueIndex = valueIndex;
            EditComplete();
        }
    }
}
