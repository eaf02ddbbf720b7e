using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
	/// <summary>
	/// Setting control that picks one of valueArray through an EnumPad; keyIndex from the pad is
	/// the chosen index.
	/// </summary>
	public class EnumSettingControl : SettingControl
	{
		#region IButtonManager Members
		// current enum setting index
		private string[] valueArray;
		private int currentValueIndex;
		private EnumPad enumPad;
		/// <summary>
		/// Constructor for a EnumSetting control
		/// </summary>
		/// <param name="editPad">the editPad that will pop up when this control is clicked</param>
		/// <param name="location">In screen coordinates where should the control be placed?</param>
		/// <param name="preLabel">Text preceding the setting control itself</param>
		/// <param name="postLabel">Text following the setting control</param>
		public EnumSettingControl(EditPad editPad, Point location,
			string preLabel, string postLabel) : 
		base(editPad, location,	preLabel, postLabel,
			"EnumNormal.png", "EnumDown.png")
		{
			this.enumPad = (EnumPad) editPad;
		}

		public string [] ValueArray
		{
			set 
			{
				valueArray = value;
			}
		}

		public int CurrentValueIndex
		{
			get 
			{
				return this.currentValueIndex;
			}
			set
			{
				this.currentValueIndex = value;
				// Index is not range-checked; valueArray must be set and the index inside it.
				Text = valueArray[currentValueIndex];
			}
		}

		public string CurrentValue
		{
			get 
			{
				return valueArray[currentValueIndex];
			}
		}				

		// triggered by pushing a button on the edit pad
		public override void OnKey(int keyIndex, Keys keyChar, string keyString)
		{
			CurrentValueIndex = keyIndex;
		}

		protected override void ShowPad()
		{
			// Buttons are rebuilt from the current list each time the pad opens.
			enumPad.CreateButtons(valueArray);
			base.ShowPad();
		}
		#endregion
	}
}
