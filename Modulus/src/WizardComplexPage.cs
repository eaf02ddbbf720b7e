/*
 * Extends the radio page with sub-pages that are stepped in place. NextPage and PrevPage move
 * SubPageIndex between 0 and subPageCount - 1, and only fall through to the base wizard navigation
 * at either end. Subtypes supply controls, strings, saving and redraws through the empty virtual
 * hooks. Activation fills the sub-titles and sub-values, while leaving backward or calling Reset
 * clears them.
 */
using System.Windows.Forms;

namespace Modulus
{
	public class WizardComplexPage : RadioWizPage
	{
		#region Data Area
		//=========================================================================================
		protected string[] subTitles;
		protected string[][] subValues;		
		protected int subPageCount;
		#endregion

		#region Methods
		//-----------------------------------------------------------------------------------------
		public WizardComplexPage(Control parent
						, string title) : base (parent, title)
		{
			// This may seem redundant to create the controls here
			// but we do so that when subtypes override the method anything
			// visually common to them we don't have to iterate over
			CreateControls();
		}
		//-----------------

		protected virtual void CreateControls() {}
		
		//-----------------------------------------------------------------------------------------
		public override bool Active
		{
			set
			{
				// Activation first fills the strings, then lets the subtype redraw the current
				// sub-page; deactivation only does the base work.
				base.Active = value;
				if (value)
				{
					SetStrings();
					SubPageChanged();
				}
			}
		}
		//-----------------

public override bool PrevPage()
		{
			// A false SaveSetting keeps the user on the current sub-page; returning true tells the
			// caller navigation was handled here.
			if (!SaveSetting(SubPageIndex))
				return true;

			if (SubPageIndex > 0)
			{
				SubPageIndex--;
				SubPageChanged();
				return true;
			}

			// Leaving backward past the first sub-page drops the strings so the next activation
			// rebuilds them.
			ClearStrings();
			return base.PrevPage();
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public override bool NextPage()
		{
			if (!SaveSetting(SubPageIndex))
				return true;
			
			if (SubPageIndex < subPageCount-1)
			{
				SubPageIndex++;
				SubPageChanged();
				return true;
			}

			// At the last sub-page the page deactivates and SubPageChanged runs once more before
			// the base call, which sets Active false again and returns false.
			Active = false;
			SubPageChanged();
			return base.NextPage();
		}
		//-----------------

		//-----------------------------------------------------------------------------------------
		public override void Reset()
		{
			// Strings are cleared and the sub-page returns to 0 before the base clears the active
			// flag.
			ClearStrings();
			SubPageIndex = 0;
			base.Reset();
		}
		//-----------------------------------------------------------------------------------------
		protected virtual bool SaveSetting(int index)
		{
			return true;
		}
		
		protected virtual void SubPageChanged() {}
		
		//-----------------------------------------------------------------------------------------
		private void ClearStrings()
		{
			subTitles = null;
			subValues = null;
		}
		//-----------------------------------------------------------------------------------------
		private void SetStrings()
		{
			SetSubTitles();
			SetSubValues();
		}

		protected virtual void SetSubTitles() {}
		public virtual string GetMainSubTitle() {return string.Empty;}

		protected virtual void SetSubValues() {}

		//-----------------------------------------------------------------------------------------
		public override string[] GetSubValues(int SubTitleIndex)
		{
			// Null is returned while the strings are cleared; otherwise SubTitleIndex must be a
			// valid index into subValues.
			if (subValues == null)
				return null;
			return subValues[SubTitleIndex];
		}
		#endregion
	}
}
