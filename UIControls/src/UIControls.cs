/*
 * Provides touch-screen controls for picking wells on a microtiter plate. TouchButtonArt loads a
 * button's bitmaps from resources and paints the normal, pressed or inactive image, plus an
 * optional centred icon. EditPad is a pop-up pad that sits next to a SettingControl, and
 * RadioBtnPad builds a single-choice button column on it. Plate turns mouse down, move and up into
 * well, row, column or whole-plate highlighting, commits the result to its Wells, and reports it
 * to a parent that must be a PlatePad. Plate also reads and writes its selection as a hex well-map
 * string.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

using Beltetro.DirectIO;

namespace UIControls
{
	/// <summary>
	/// Holds the bitmaps for one button look and draws them when it is hooked to a TouchButton's
	/// Paint event.
	/// </summary>
	public class TouchButtonArt
	{
		/// <summary>
		/// Each bitmap stays null when its resource name was empty or its load threw.
		/// </summary>
		Bitmap normalArtBmp;
		Bitmap downArtBmp;
		Bitmap inactiveArtBmp;
		Bitmap iconBmp;

		/// <summary>
		/// Comes from the normal bitmap, so it needs a non-empty normal art name that loaded
		/// without error.
		/// </summary>
		public Size Size
		{
			get
			{
				return normalArtBmp.Size;
			}
		}
		public Bitmap Icon
		{
			set
			{
				iconBmp = value;
			}
		}
		public Bitmap NormalArtBmp
		{
			get
			{
				return normalArtBmp;
			}
		}
		public Bitmap InactiveArtBmp
		{
			get
			{
				return inactiveArtBmp;
			}
		}

		/// <summary>
		/// No inactive art is loaded here, so Draw falls back to the pressed or normal image even
		/// while the button is inactive.
		/// </summary>
		public TouchButtonArt(string normalArt, string downArt)
		{
			LoadArtResources(normalArt, downArt, "");
		}

		public TouchButtonArt(string normalArt, string downArt, string inactiveArt)
		{
			LoadArtResources(normalArt, downArt, inactiveArt);
		}

		/// <summary>
		/// An empty name skips that bitmap. Because one try covers all three loads, a failing load
		/// shows a message box and leaves every later bitmap null.
		/// </summary>
		void LoadArtResources(string normalArt, string downArt, string inactiveArt)
		{
			try
			{
				if(normalArt!="")
				{
					normalArtBmp = new Bitmap(Resource.ResourceImage(normalArt));
				}
				if(downArt!="")
				{
					downArtBmp = new Bitmap(Resource.ResourceImage(downArt));
				}
				if(inactiveArt!="")
				{
					inactiveArtBmp = new Bitmap(Resource.ResourceImage(inactiveArt));
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, "Button Art Resource Load", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Paint handler. The sender must be a TouchButton and e a PaintEventArgs, or the casts
		/// throw. Inactive art wins only if it was loaded; otherwise the Pressed flag picks the
		/// down or the normal image.
		/// </summary>
		public void Draw(object sender, EventArgs e)
		{
			TouchButton button =	(TouchButton)sender;
			Graphics g =	((PaintEventArgs)e).Graphics;

			if(button.InActive && inactiveArtBmp != null)
			{
				g.DrawImage(inactiveArtBmp, button.ArtLocation.X, button.ArtLocation.Y);
			}
			else if(button.Pressed)
			{
				g.DrawImage(downArtBmp, button.ArtLocation.X, button.ArtLocation.Y);
			}
			else
			{
				  g.DrawImage(normalArtBmp, button.ArtLocation.X, button.ArtLocation.Y);
			}

			if(iconBmp!=null)
			{
				// The icon is centred on the button's client size and shifted by ArtLocation. For
				// example, a 60-pixel-wide button with a 20-pixel icon and ArtLocation.X of 0
				// draws it at x = 20.
				g.DrawImage(iconBmp, button.ArtLocation.X + (button.Width-iconBmp.Width)/2, button.ArtLocation.Y + (button.Height-iconBmp.Height)/2);
			}
		}
	}

	/// <summary>
	/// Base class for a pop-up editing pad. A derived class calls Initialize, a parent is attached
	/// with SetParent, and then ShowPad places the pad relative to a SettingControl and hands it
	/// focus.
	/// </summary>
	public abstract class EditPad : Control
	{
		PlainButton	cmdOK;
		const int padGap = 5;
		/// <summary>
		/// The OK button square is 55 pixels and sits okBtnGap (14) pixels in from the pad's right
		/// and bottom edges.
		/// </summary>
		const int okBtnSize = 55;
		const int okBtnGap = 14;
		SkinPanel skinPanel;
		SettingControl settingControl;

		public PlainButton CmdOK
		{
			set
			{
				cmdOK = value;
			}
			get
			{
				return cmdOK;
			}
		}
		protected SettingControl SettingControl
		{
			get
			{
				return settingControl;
			}
		}
		protected SkinPanel SkinPanel
		{
			get
			{
				return skinPanel;
			}
		}

		/// <summary>
		/// Hides the pad first, so nothing shows until ShowPad runs. The pad takes its size from
		/// the skin, and the OK button is added to the skin only after that, so its position is
		/// worked out from the final size.
		/// </summary>
		public virtual void Initialize(string normalArt, string downArt, bool OKButtonRequired)
		{
			Visible = false;
			skinPanel = CreateSkin(normalArt, downArt);
			Size = skinPanel.Size;
			if(OKButtonRequired)
			{
				CreateOKButton();
			}

			KeyDown += new KeyEventHandler(EditPad_KeyDown);
		}

		/// <summary>
		/// Return does the same as tapping OK. This works only while the pad has focus, which
		/// ShowPad gives it.
		/// </summary>
		protected void EditPad_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				cmdOK_Action(null, null);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Virtual so that a derived pad can supply its own skin; Initialize uses the returned
		/// panel's size as the pad size.
		/// </summary>
		protected virtual SkinPanel CreateSkin(string normalArt, string downArt)
		{
			return new SkinPanel(this, normalArt, downArt);
		}
		/// <summary>
		/// Detaches the pad from any earlier parent before adding it to the new one, so it sits in
		/// only one Controls collection at a time.
		/// </summary>
		public void SetParent(Control parent)
		{
			if(Parent != null)
			{
				Parent.Controls.Remove(this);					
			}
			parent.Controls.Add(this);
		}
		/// <summary>
		/// Remembers the setting. The overload without arguments reuses it, and cmdOK_Action sends
		/// EditComplete to it.
		/// </summary>
		public virtual void ShowPad(SettingControl setting)
		{
			settingControl = setting;
			ShowPad();
		}
		/// <summary>
		/// SetLocation runs after Visible is set and before Focus. It needs Parent, so SetParent
		/// must have been called. With no setting remembered, the pad keeps its current location.
		/// </summary>
		public virtual void ShowPad()
		{
			BringToFront();
			Visible = true;
			SetLocation(settingControl);
			Focus();
		}
		public virtual void Close()
		{
			Visible = false;
		}

		/// <summary>
		/// Uses Right and Bottom, so it must run after Size has been set in Initialize. The button
		/// goes on the skin panel and is brought to the front so the skin does not cover it.
		/// </summary>
		void CreateOKButton()
		{
			Point cmdOKLocation = new Point(Right - okBtnSize - okBtnGap, Bottom - okBtnSize - okBtnGap);
			cmdOK = new PlainButton(cmdOKLocation, "OKBtnNormal.png", "OKBtnDown.png", "OKBtnInactive.png", "", new EventHandler(cmdOK_Action));
			skinPanel.Controls.Add(cmdOK);
			cmdOK.BringToFront();
		}

		/// <summary>
		/// With a SettingControl attached, completion goes to that control's EditComplete and the
		/// pad is not closed here. Without one, the pad closes only if it has an OK button.
		/// </summary>
		protected void cmdOK_Action(object sender, EventArgs e)
		{
			if(SettingControl != null)
			{
				SettingControl.EditComplete();
			}
			else if(cmdOK != null)
			{
				Close();
			}
		}

		/// <summary>
		/// Centres the pad horizontally under the setting's ArtCenter, padGap pixels below it, then
		/// converts from screen to parent coordinates. For example, ArtCenter at screen x 300 and a
		/// pad Width of 200 gives a left edge at screen x 200.
		/// </summary>
		protected virtual void SetLocation(SettingControl setting)
		{
			if(setting == null)
			{
				return;
			}
			Point controlPt = setting.PointToScreen(new Point(setting.ArtCenter, 0));
			int x =	- Width / 2;
			int y =	setting.Height + padGap;
			Point padLocation = new Point(controlPt.X + x, controlPt.Y + y);
			Point parentPt =	Parent.PointToClient(padLocation);
			// Flips the pad above the setting. With Height 150 and a setting 40 high, y is 45, and
			// subtracting 150+45+5 moves the top to 155 above the setting's top, so the pad's
			// bottom ends 5 pixels above it.
			if((parentPt.Y + Height) > 480)
			{			
				parentPt.Y -= (Height + y + padGap);
			}
			// Keeps the pad's left edge at 0 or more and its right edge at 640 or less. The
			// vertical flip is not clamped.
			if(parentPt.X < 0)
			{
				parentPt.X = 0;
			}
			else if((parentPt.X + Width) > 640)
			{
				parentPt.X = 640 - Width;
			}
			Location = parentPt;
		}
	}

	/// <summary>
	/// Pad with a vertical column of TouchButtons acting as radio buttons. ButtonIndex on each
	/// button is its position in radioBtns, and that index ties taps, ActiveIndex and SelectedText
	/// together.
	/// </summary>
	public class RadioBtnPad : EditPad
	{
		const int radioLeft = 25;
		int radioTop = 25;
		int radioHeight = 41;
		int activeIndex;
		ArrayList radioBtns = new ArrayList();

		public int RadioHeight
		{
			get
			{
				return radioHeight;
			}
			set
			{
				radioHeight = value;
			}
		}
		public int RadioTop
		{
			get
			{
				return radioTop;
			}
			set
			{
				radioTop = value;
			}
		}
		public int ActiveIndex
		{
			get
			{
				return activeIndex;
			}
			set
			{
				activeIndex = value;
				ActivateRadio(activeIndex);
			}
		}


		/// <summary>
		/// Returns the PostLabel of the active button. With no radios added, indexing the ArrayList
		/// throws.
		/// </summary>
		public string SelectedText()
		{
			TouchButton btn =	(TouchButton)radioBtns[activeIndex];
			return btn.PostLabel;
		}

		/// <summary>
		/// Each new button's index is the list count minus one, and its top is radioTop + index *
		/// radioHeight. With PlateFormatSelectionPad's values (25 and 34), "96 Well" at index 4
		/// sits at y = 161. The two named labels are moved down one extra pixel.
		/// </summary>
		protected void AddRadio(string label)
		{
			TouchButton	btn =	CreateRadioButton(label);
			radioBtns.Add(btn);
			btn.ButtonIndex =	radioBtns.Count - 1;
			int yPosition;
			// change because the radio btn height defined in common is not qute what set in the image.
			if(label == "Linear Fit" || label == "Dose-Response")
			{		
				yPosition = radioTop + btn.ButtonIndex * radioHeight + 1;
			}
			else
			{
				yPosition = radioTop + btn.ButtonIndex * radioHeight;
			}
			btn.SettingLocation = new Point(radioLeft, yPosition);
			// Every AddRadio resets the choice to the first button, so a different default has to
			// be set through ActiveIndex after all radios are added.
			ActivateRadio(0);
		}
		protected void DeleteAllRadio()
		{
			radioBtns.Clear();
		}

		TouchButton CreateRadioButton(string label)
		{
			TouchButton btn = new TouchButton();
			btn.Art	= new TouchButtonArt("RadioNormal.png", "RadioDown.png");
			btn.Activation = TouchButton.ActivationState.OnPress;
			btn.DownTextColor	= Color.Black;
			btn.UseBackColor = true;
			btn.BackColor	= Color.White;
			btn.Notify = false;
			btn.Momentary = false;
			btn.PostLabel	= label;
			Controls.Add(btn);
			btn.BringToFront();

			btn.Action	+= new EventHandler(cmdRadio_Action);
			return btn;
		}

		/// <summary>
		/// A tap on any radio routes through its ButtonIndex into ActivateRadio.
		/// </summary>
		void cmdRadio_Action(object sender, EventArgs e)
		{
			TouchButton btn =	(TouchButton)sender;
			ActivateRadio(btn.ButtonIndex);
		}

		/// <summary>
		/// Records radioIndex as active and sets State and InActive to true only on the matching
		/// button, clearing both on every other one. An index with no matching button clears them
		/// all, but activeIndex still takes that value.
		/// </summary>
		public void ActivateRadio(int radioIndex)
		{
			foreach (TouchButton btn in radioBtns)
			{
				activeIndex = radioIndex;
				if(btn.ButtonIndex == radioIndex)
				{
					btn.State = true;
					btn.InActive = true;
				}
				else
				{
					btn.State = false;
					btn.InActive = false;
				}
			}
		}
	}

	/// <summary>
	/// Lists six plate formats with 34-pixel spacing and starts on index 4, "96 Well".
	/// </summary>
	public class PlateFormatSelectionPad : RadioBtnPad
	{
		public PlateFormatSelectionPad()
		{
			Initialize("FilterPad.png", "", true);
			RadioHeight = 34;
			AddRadio("6 Well");
			AddRadio("12 Well");
			AddRadio("24 Well");
			AddRadio("48 Well");
			AddRadio("96 Well");
			AddRadio("384 Well");
			ActiveIndex = 4;
		}

		/// <summary>
		/// Moves the pad 216 pixels right and 40 up after the base placement and clamping, so this
		/// offset is not clamped again.
		/// </summary>
		protected override void SetLocation(SettingControl setting)
		{
			base.SetLocation(setting);
			Point newPoint = Location;
			newPoint.X +=216;
			newPoint.Y -=40;
			Location = newPoint;
		}
	}

	/// <summary>
	/// Draws a plate and edits its well selection by mouse. parent must be a PlatePad, because
	/// SetWellMap and Plate_MouseUp cast it to one to report the selection.
	/// </summary>
	public class Plate : Control
	{
		public delegate void MouseDownEventHandler();
		/// <summary>
		/// These events are static, so one handler hears every Plate instance. They are raised only
		/// when the parent's type name is "PlatePadCurveFit".
		/// </summary>
		public static event MouseDownEventHandler MouseDownEvent;

		public delegate void MouseMoveEventHandler();
		public static event MouseMoveEventHandler MouseMoveEvent;

		const int MAX_SAMPLE_COLOR_INDEX	=	7;

		Control parent;
		Wells plateWells;
		/// <summary>
		/// Display scale in percent of the base size cPlateWidth by cPlateHeight (495 by 340).
		/// </summary>
		int ratio	=	100;
		int startCol;
		int startRow;
		bool single;
		SelectState selectState;
		int cPlateWidth =	495;
		int cPlateHeight =	350 - 10;

		/// <summary>
		/// Cycles through 0..MAX_SAMPLE_COLOR_INDEX, eight values, through
		/// IncrementSampleColorIndex.
		/// </summary>
		int lastSampleColorIndex;
		string curveFit = "Measurement";
		string units = "";

		int unknownCounter = 1;
		int standardCounter = 1;
		int sampleCounter = 1;

		public Wells PlateWells
		{
			get
			{
				return plateWells;
			}
		}

		public int Ratio
		{
			get
			{
				return ratio;
			}
		}
		public bool Single
		{
			set
			{
				single = value;
			}
			get
			{
				return single;
			}
		}
		public int WellCount
		{
			set
			{
				plateWells.WellCount = value;
				Invalidate();
			}
			get
			{
				return plateWells.WellCount;
			}
		}
		public string CurveFit
		{
			set
			{
				curveFit = value;
			}
			get
			{
				return curveFit;
			}
		}
		public string Units
		{
			set
			{
				units = value;
			}
			get
			{
				return units;
			}
		}
		public int LastSampleColorIndex
		{
			set
			{
				lastSampleColorIndex =	value;
			}
			get
			{
				return lastSampleColorIndex;
			}
		}
		public int UnknownCounter
		{
			set
			{
				unknownCounter = value;
			}
			get
			{
				return unknownCounter;
			}
		}
		public int StandardCounter
		{
			set
			{
				standardCounter = value;
			}
			get
			{
				return standardCounter;
			}
		}
		public int SampleCounter
		{
			set
			{
				sampleCounter = value;
			}
			get
			{
				return sampleCounter;
			}
		}
		public void IncrementStandardCounter()
		{
			standardCounter++;
		}
		public void IncrementUnknownCounter()
		{
			unknownCounter++;
		}
		public void IncrementSampleCounter()
		{
			sampleCounter++;
		}
		public void IncrementSampleColorIndex()
		{
			lastSampleColorIndex++;
			if(lastSampleColorIndex	>	MAX_SAMPLE_COLOR_INDEX)
			{
				lastSampleColorIndex	=	0;
			}
		}
		public Well[,] AllWells()
		{
			return plateWells.AllWells;
		}
		/// <summary>
		/// The well map is applied before allowReference changes, so this setter turns off the
		/// selected to reference step of the tap cycle.
		/// </summary>
		public string WellMap
		{
			set
			{
				SetWellMap(value, false, false);
				allowReference	= false;
			}
			get
			{
				return CreateWellMap(false);
			}
		}
		/// <summary>
		/// Same as WellMap, but every well's flags, select state and parameters are reset from the
		/// map's bits.
		/// </summary>
		public string ResetWellMap
		{
			set
			{
				SetWellMap(value, false, true);
				allowReference	= false;
			}
			get
			{
				return CreateWellMap(false);
			}
		}
		/// <summary>
		/// Sets only the reference flags from the map and turns on the reference step of the tap
		/// cycle.
		/// </summary>
		public string ReferenceWellMap
		{
			set
			{
				SetWellMap(value, true, false);
				allowReference	= true;
			}
			get
			{
				return CreateWellMap(true);
			}
		}
		public SkinPanel Skin
		{
			set
			{
				plateWells.Skin = value;
			}
		}

		bool inActive;
		public bool InActive
		{
			set
			{
				inActive = value;
			}
		}
		bool allowReference;

		/// <summary>
		/// Encodes each row as a fixed-width hex number with the first column in the highest used
		/// bit, then joins the rows. For example, with 12 columns and only the first and last wells
		/// set, the row is 0x800 | 0x001, written "801".
		/// </summary>
		string CreateWellMap(bool reference)
		{
			ulong rowNum;
			ulong rowMask;
			string retVal = "";
			rowMask	= 1;
			for(int row = 0; row < plateWells.Rows; row++)
			{ 
				rowNum = 0;
				rowMask = GetRowMask(plateWells.Cols);
				for(int col = 0; col < plateWells.Cols; col++)
				{
					bool userData;
					if(reference)
					{
						userData = plateWells.IsReference(col, row);
					}
					else
					{
						userData = plateWells.IsSelected(col, row);
					}
					if(userData)
					{
						rowNum |= rowMask;
					}
					rowMask >>= 1;
				}
				int numBits = 0;
				numBits = GetNumCharsPerRow(plateWells.Cols);
				string myXFormat = "X" + numBits;
				retVal += rowNum.ToString(myXFormat);
			}
			return retVal;
		}

		/// <summary>
		/// Bit of the first column. Most column counts use bit cols-1, but 6 columns start at 0x80
		/// and 3 columns at 8, so they fill the top of two hex digits or one hex digit.
		/// </summary>
		ulong GetRowMask(int cols)
		{
			ulong rowMask;
			if(cols == 6)
			{
				rowMask = 0x80;
			}
			else if(cols == 3)
			{
				rowMask = 8;
			}
			else
			{
				rowMask = 1UL << (cols-1);
			}
			return rowMask;
		}

		/// <summary>
		/// Hex digits per row: cols/4, plus one for 6 or 3 columns. This gives 3 digits for 12
		/// columns, 2 for 6 and 1 for 3.
		/// </summary>
		int GetNumCharsPerRow(int cols)
		{
			int bits = 0;
			if(cols == 6 || cols == 3)
			{
				bits = (cols >>2) + 1;
			}
			else
			{
				bits = cols >>2;
			}
			return bits;
		}

		/// <summary>
		/// Reverse of CreateWellMap. Each row takes its slice of hex digits, and the bits are read
		/// from GetRowMask downward, one per column. At the end the parent PlatePad is told the new
		/// overall selection.
		/// </summary>
		void SetWellMap(string wellMap, bool reference, bool reset)
		{
			
			int row = 0;
			for(; row < plateWells.Rows; row++)
			{
				ulong rowMask = GetRowMask(plateWells.Cols);

				int numBits = GetNumCharsPerRow(plateWells.Cols);
				// The whole string must hold at least Rows * digits-per-row characters, or
				// ArgumentException is thrown. Extra characters are ignored.
				if(wellMap.Length < plateWells.Rows * numBits)
				{
					throw new ArgumentException("wellMap");
				}

				string rowString = wellMap.Substring(row * numBits, numBits);
				// The slice is read as unsigned hex without a prefix, so "801" gives 0x801.
				ulong rowNum = uint.Parse(rowString, NumberStyles.AllowHexSpecifier);
				for(int col = 0; col < plateWells.Cols; col++)
				{
					bool userData = ((rowNum & rowMask) !=0);
					if(reference)
					{
						plateWells.SetReference(col, row, userData);
					}
					else
					{
						plateWells.SetSelected(col, row, userData);
						
// Update well params
						if(reset)
						{
							plateWells.SetReference(col, row, false);
							plateWells.SetAssigned(col, row, false);
							plateWells.SetSample(col, row, false);
							plateWells.SetSelectedGroup(col, row, false);
							
							if(userData)
							{
								plateWells.SetSelectedState(col, row, SelectState.selected);
							}
							else
							{
								plateWells.SetSelectedState(col, row, SelectState.unselected);
							}
							plateWells.ResetWellParams(col, row);
						}
						else
						{
							// Without reset, each well's own current flags and select state are
							// passed back through the setters, so only the selected bit comes from
							// the map.
							plateWells.SetReference(col, row, plateWells.AllWells[col, row].isReference);
							plateWells.SetAssigned(col, row, plateWells.AllWells[col, row].isAssigned);
							plateWells.SetSample(col, row, plateWells.AllWells[col, row].isSample);
							plateWells.SetSelectedGroup(col, row, plateWells.AllWells[col, row].isSelectedGroup);
							plateWells.SetShadow(col, row, plateWells.AllWells[col, row].isShadow);
							plateWells.SetSelectedState(col, row, plateWells.AllWells[col, row].selectState);
						}
					}
					rowMask >>= 1;
				}
			}
			// The cast throws unless the parent passed to the constructor is a PlatePad.
			PlatePad	plate =	(PlatePad)parent;
			plate.ShowSelection(plateWells.GetPlateSelection());
		}

		/// <summary>
		/// Joins the parent at once and wires the paint and mouse handlers. plateWells is created
		/// last, after the 495 by 340 size is set.
		/// </summary>
		public Plate(Control parent)
		{
			this.parent	=	parent;
			this.parent.Controls.Add(this);
			Paint	+=	new PaintEventHandler(Plate_Paint);
			MouseDown	+=	new MouseEventHandler(Plate_MouseDown);
			MouseMove	+=	new MouseEventHandler(Plate_MouseMove);
			MouseUp	+=	new MouseEventHandler(Plate_MouseUp);

			Location	=	new Point(0, 0);
			Size	=	new Size(cPlateWidth, cPlateHeight);
			plateWells	=	new Wells(this);
		}

		/// <summary>
		/// Steps the scale 5 percent with a floor of 5. From 100 up to 105 it gives Height
		/// 340*105/100 = 357 and Width 495*105/100 = 519 after integer truncation, and the wells
		/// are resized to match.
		/// </summary>
		public void ChangeSize(bool increase)
		{
			if(increase)
			{
				ratio += 5;
			}
			else
			{
				ratio -= 5;
			}
			if(ratio <= 5)
			{
				ratio = 5;
			}
			Height	=	cPlateHeight * ratio / 100;
			Width	=	cPlateWidth * ratio / 100;
			plateWells.ChangePlateSize(Size, true);
			Invalidate();
		}

		public System.Drawing.Bitmap PlateIcon()
		{
			return plateWells.CreateIcon();
		}

		/// <summary>
		/// Starts a highlight gesture. HitWell reports which area was hit and sets the starting
		/// cell, and selectState is chosen here for the whole drag.
		/// </summary>
		void Plate_MouseDown(object sender, MouseEventArgs e)
		{
			// A press that ends sleep mode is used up and does nothing else.
			if(Sleep.EndSleepMode())
			{
				return;
			}
			Sounds sound = new Sounds();
			if(inActive)
			{
				sound.Miss();
				return;
			}
			sound.Hit();

			hilitingState = plateWells.HitWell(e.X, e.Y, ref startCol, ref startRow);
			switch (hilitingState)
			{
				case Hiliting.All:
					plateWells.Top		= 0;
					plateWells.Left		= 0;
					plateWells.Bottom		= plateWells.Rows;
					plateWells.Right		= plateWells.Cols;
					// Tapping the all-wells area clears the plate if anything is selected, and
					// otherwise selects every well.
					if(plateWells.GetPlateSelection() != PlateSelection.empty)
					{
						selectState =	SelectState.unselected;
					}
					else
					{
						selectState =	SelectState.selected;
					}
					plateWells.HiliteWellRect(startCol, startRow, (int)plateWells.LastCol, (int)plateWells.LastRow, selectState, hilitingState);
					break;
				case Hiliting.Wells:
					plateWells.Top		=	startRow;
					plateWells.Left		=	startCol;
					plateWells.Bottom	=	startRow;
					plateWells.Right	=	startCol;
					
					// Not data well selection
					if(plateWells.AllWells[startCol, startRow].isAssigned == false && plateWells.AllWells[startCol, startRow].isSample == false)
					{
						// selection sequence should be
						//	unselected	->	selected
						//	selected	->	reference
						//	reference	->	unselected
						switch(plateWells.SelectionState(startCol, startRow))
						{
							case SelectState.unselected:
								selectState = SelectState.selected;
								break;
							case SelectState.selected:
								// allowReference is true only after ReferenceWellMap was set;
								// otherwise a selected well goes straight back to unselected.
								if(allowReference)
								{
									selectState =	SelectState.reference;
								}
								else
								{
									selectState =	SelectState.unselected;
								}
								break;
							case SelectState.reference:
								selectState	= SelectState.unselected;
								break;
						}
						plateWells.AllWells[startCol, startRow].selectState =	selectState;
					}
					// state not change, if standard or unknown
					else if(plateWells.AllWells[startCol, startRow].selectState ==SelectState.standard
						||plateWells.AllWells[startCol, startRow].selectState ==SelectState.unknown)
					{
						selectState	=	plateWells.SelectionState(startCol, startRow);
					}
					else if(plateWells.AllWells[startCol, startRow].selectState ==SelectState.reference)
					{
						selectState	=	SelectState.selected;
					}

					if(parent.GetType().Name.Equals("PlatePadCurveFit"))
					{

						if(MouseDownEvent!=null)
						{
							MouseDownEvent();
						}
					}
					plateWells.HiliteWell(startCol, startRow, selectState, hilitingState);
					break;
				// Column and row taps toggle: an already selected column or row is cleared, and
				// otherwise it is selected.
				case Hiliting.Columns:
					if(plateWells.IsColSelected(startCol))
					{
						selectState =	SelectState.unselected;
					}
					else
					{
						selectState =	SelectState.selected;
					}
					plateWells.HiliteWellRect(startCol, startRow, startCol, (int)plateWells.LastRow, selectState, hilitingState);
					break;
				case Hiliting.Rows:
					if(plateWells.IsRowSelected(startRow))
					{
						selectState =	SelectState.unselected;
					}
					else
					{
						selectState =	SelectState.selected;
					}
					plateWells.HiliteWellRect(startCol, startRow, (int)plateWells.LastCol, startRow, selectState, hilitingState);
					break;
			}
		}

		/// <summary>
		/// Runs only while a gesture is active; with hilitingState Off no case below matches. In
		/// single mode the start cell follows the pointer, so only the cell, column or row under it
		/// is highlighted.
		/// </summary>
		void Plate_MouseMove(object sender, MouseEventArgs e)
		{
			int col = 0;
			int row = 0;

			Hiliting lastHiliteState = Hiliting.All;
			if(hilitingState != Hiliting.Off)
			{
				lastHiliteState = plateWells.HitWell(e.X, e.Y, ref col, ref row);
				if(single)
				{
					switch (hilitingState)
					{
						case Hiliting.All:
							plateWells.Top		= 0;
							plateWells.Left		= 0;
							plateWells.Bottom		= plateWells.Rows;
							plateWells.Right		= plateWells.Cols;
							lastHiliteState	= Hiliting.All;
							break;
						case Hiliting.Wells:
							plateWells.Top		=	startRow;
							plateWells.Left		=	startCol;
							plateWells.Bottom		=	row;
							plateWells.Right		=	col;
							startCol = col;
							startRow = row;
							if(plateWells.IsSelected(startCol, startRow))
							{
								selectState =	SelectState.unselected;
							}
							break;
						case Hiliting.Columns:
							startCol = col;
							startRow = 0;
							if(plateWells.IsColSelected(startCol))
							{
								selectState =	SelectState.unselected;
							}
							break;
						case Hiliting.Rows:
							startCol = 0;
							startRow = row;
							if(plateWells.IsRowSelected(startRow))
							{
								selectState =	SelectState.unselected;
							}
							break;
					}
				}
			}
			switch (hilitingState)
			{
				case Hiliting.All:
					// After an all-wells press, moving over a well narrows the highlight to the
					// rectangle from the start cell to that well.
					if(lastHiliteState == Hiliting.Wells)
					{
						plateWells.HiliteWellRect(startCol, startRow, col, row, selectState,  hilitingState);
					}
					else if(lastHiliteState == Hiliting.All)
					{					
						plateWells.HiliteWellRect(startCol, startRow, (int)plateWells.LastCol, (int)plateWells.LastRow, selectState,  hilitingState);
					}
					break;
				case Hiliting.Wells:
					if(parent.GetType().Name.Equals("PlatePadCurveFit"))
					{
						// When the drag leaves the starting cell on a curve-fit pad, the replicate
						// group of the well under the pointer is deselected first.
						if(startCol != col	|| startRow != row)
						{
							plateWells.DeselectGroup(plateWells.AllWells[col, row].standardReplicateGroupId);

							// Send event
							if(MouseMoveEvent!=null)
							{
								MouseMoveEvent();
							}
						}
					}

					plateWells.HiliteWellRect(startCol, startRow, col, row, selectState,  hilitingState);

						break;
				case Hiliting.Columns:
					plateWells.HiliteWellRect(startCol, startRow, col, (int)plateWells.LastRow, selectState,  hilitingState);

					break;
				case Hiliting.Rows:
					plateWells.HiliteWellRect(startCol, startRow, (int)plateWells.LastCol, row, selectState,  hilitingState);
					break;
			}
		}

		/// <summary>
		/// Commits the highlighted wells with the state chosen at mouse down, ends the gesture, and
		/// reports the plate selection to the parent PlatePad.
		/// </summary>
		void Plate_MouseUp(object sender, MouseEventArgs e)
		{
			if(hilitingState != Hiliting.Off)
			{
				Sounds sound = new Sounds();
				sound.Action();
				plateWells.SelectHilitedWells(selectState);
				hilitingState = Hiliting.Off;

				PlatePad	plate = (PlatePad)parent;
				plate.ShowSelection(plateWells.GetPlateSelection());
			}
		}

		void Plate_Paint(object sender, PaintEventArgs e)
		{
			plateWells.DrawPlate(e.Graphics, true);
		}

		/// <summary>
		/// Set by HitWell on mouse down and set back to Off on mouse up. While it is not Off, mouse
		/// moves extend the highlight.
		/// </summary>
		Hiliting hilitingState;
	}
}
