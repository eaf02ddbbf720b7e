/*
 * Declares the shared enums for dialog buttons, well selection and highlighting, plate selection
 * and well parameters, plus the Well struct that carries one well's drawing rectangle, its flags
 * and its values.
 */
using System.Drawing;

namespace UIControls
{
    public enum DialogButtons { Cancel, OK, OKCancel, YesNoCancel, YesNo, OKCancelBrowse, None };
    public enum SelectState { unselected, selected, reference, unknown, standard }; // 0 <= SelectState <= 4
    public enum Hiliting { Off, Wells, Columns, Rows, All };
    public enum PlateSelection { full, partial, empty };

    /// <summary>
    /// The numbers run from 0 to 5, one for each matching Well field.
    /// </summary>
    public enum WellParams
    {
        standardReplicateGroupId = 0, 
        sampleGroupId = 1, 
        concDil = 2, 
        volume = 3, 
        extCoeff = 4,
        extCoeffManual = 5
    };

    /// <summary>
    /// A struct, so copying a Well from an array gives a separate copy, and changes made to that
    /// copy leave the stored element as it was.
    /// </summary>
    public struct Well
    {
        public Rectangle rect;
        public bool isSelected;
        public bool isReference;
        public bool isHilited;
        public bool redraw;

        public bool isAssigned;
        public bool isSample;
        public bool isSelectedGroup;

        public bool isShadow;
        public string standardReplicateGroupId;
        public string sampleGroupId;
        public float concDil;
        public float volume;
        public string extCoeff;
        public bool extCoeffManual;
        public int sampleColorIndex;
        /// <summary>
        /// The red, green and blue color parts are stored as separate integers.
        /// </summary>
        public int red;
        public int green;
        public int blue;

        public SelectState selectState;
    }
}
