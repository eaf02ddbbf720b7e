/*
 * Draws one run of a protocol's results as a grid of plate wells. Each cell is shaded by whether
 * the well belongs to the run's well map, then filled with raw readings, two-read ratios,
 * curve-fit values or small kinetic graphs. Setting Protocol, FullPlate or DisplayRatio recomputes
 * geometry through CalcGrid and CalcColumns and invalidates the control. OnPaint then derives cell
 * sizes, draws the grid and labels, and calls DrawData, which picks a drawing path from the step's
 * operation type, the result mode and the curve fit. The drawing paths share lastDataIndex and
 * lastSubDataIndex, so DataUpdate can draw only newly arrived wells during a run, while a forced
 * draw starts again from the first well. Mouse handlers turn a click into a well index, open value
 * or statistics popups, zoom a 24-column full plate into a window, scroll on drag, and mark a well
 * as an outlier when it is dropped on the parent's recycle bin.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// DrawData, the ratio path and the mouse handlers cast Parent to ResultsTabPanel and use the
	/// result directly, so the parent passed to the constructor is expected to be of that type.
	/// </summary>
	public class ResultPanel : Control
	{
		/// <summary>
		/// Pixel offset of the grid inside the control, which leaves room for the column numbers
		/// above it and the row letters to its left. gridRect is built from these only in CalcGrid,
		/// so a change takes effect after the next CalcGrid call.
		/// </summary>
		public int gridTop = 22;
		public int gridLeft = 22;

		/// <summary>
		/// These are static because PlotData reads them directly as kinetic graph backgrounds, so
		/// the graphs blend with the row stripes that DrawGrid paints with the brushes built from
		/// them.
		/// </summary>
		private static Color evenColor = Color.White;
		private static Color oddColor = Color.FromArgb( 210, 244, 251 );	// Light blue

		/// <summary>
		/// Pixel size of one grid cell as chosen by CalcGrid. OutlineWellMap and PlotData position
		/// cells with these values, while most other drawing uses colWidth and rowHeight.
		/// </summary>
		private int valueWidth;
		private int valueHeight;
		private int controlHeight;
		private int controlWidth;
		/// <summary>
		/// numValues is the grid width in cells and rowValues its height, both set by CalcGrid and
		/// read by CalcColumns.
		/// </summary>
		private int numValues;
		private int rowValues;
		/// <summary>
		/// Selects the run (protocol step) on display; almost every protocol query in this class
		/// passes this value.
		/// </summary>
		private int runIndex;

		/// <summary>
		/// Plate column and row shown in the grid's top-left cell. They stay at zero in full-plate
		/// mode and move only when a partial view is scrolled.
		/// </summary>
		private int firstColumn;
		private int firstRow;
		/// <summary>
		/// Scroll position kept while full-plate mode is on, so CalcColumns can put it back when
		/// the view returns to a partial plate.
		/// </summary>
		private int savedFirstColumn;
		private int savedFirstRow;
		/// <summary>
		/// Grid area in control pixels. Its width is two pixels short of the cell total, and
		/// OnPaint adds those two back when it divides by the column count.
		/// </summary>
		private Rectangle gridRect = new Rectangle();
		private int numRows;
		/// <summary>
		/// Recomputed in OnPaint before any drawing. They hold the previous paint's values until
		/// then, which MouseDown relies on right after it leaves full-plate mode.
		/// </summary>
		private int colWidth;
		private int rowHeight;

		/// <summary>
		/// Pointer position at the last drag step, compared against by MouseMove to decide when to
		/// scroll again.
		/// </summary>
		private int prevLocX;
		private int prevLocY;
		/// <summary>
		/// True between MouseDown and MouseUp; MouseMove scrolls only while it is set.
		/// </summary>
		private bool shouldPaint;

		/// <summary>
		/// Zero-based position of the clicked well among the wells of the map, counted row by row.
		/// It is used as an index into the run's WellList; the two fields below hold the clicked
		/// plate column and row.
		/// </summary>
		private int clickedWellIndex;
		private int clickedWellColIndex;
		private int clickedWellRowIndex;

		private Protocol protocol;
		/// <summary>
		/// Well map bits taken from the protocol when Protocol is assigned. InWellMap reads them
		/// only when the protocol has no multiplex steps.
		/// </summary>
		private BitArray wellMapBits;

		private Pen blackPen = new Pen( Color.Black );
		private Pen whitePen = new Pen( Color.White );
		private Brush black = new SolidBrush( Color.Black );
		private Brush evenIn = new SolidBrush( evenColor );
		/// <summary>
		/// The Out brushes shade cells outside the well map, darker on odd rows, so excluded wells
		/// stay striped like the rest of the grid.
		/// </summary>
		private Brush evenOut = new SolidBrush( Color.FromArgb( 212, 212, 212 ) ); // Lt. Gray
		private Brush oddIn = new SolidBrush( oddColor );
		private Brush oddOut = new SolidBrush( Color.FromArgb( 189, 189, 189 ) ); // Dk. Gray
		/// <summary>
		/// Purple fills used by DrawReferenceWell behind the SAT, B and NA markers, alternating on
		/// even and odd plate rows.
		/// </summary>
		private Brush evenRef = new SolidBrush( Color.FromArgb( 232, 209, 235 ) ); // Ltr Purple
		private Brush oddRef = new SolidBrush( Color.FromArgb( 227, 172, 235 ) ); // Dk Purple
		private Brush grayBrush = new SolidBrush( Color.FromArgb( 180, 200, 200 ) ); // Light Gray
		private Brush dividerBrush = new SolidBrush( Color.FromArgb( 230, 230, 230 ) ); // Very Light Gray

		private Font labelFont = new Font( "Tahoma", 14, FontStyle.Regular );
		private Font smallFont = new Font( "Tahoma", 10, FontStyle.Regular );
		/// <summary>
		/// Smallest font, used only for a 24-column plate in full-plate mode, where cells are too
		/// small for the other fonts.
		/// </summary>
		private Font small384Font = new Font( "Tahoma", 6, FontStyle.Regular );

		/// <summary>
		/// Well-list index at which the next incremental draw resumes. The drawing methods return
		/// it, DrawData stores it, and a forced draw or a new protocol resets it to zero.
		/// </summary>
		private int lastDataIndex;
		/// <summary>
		/// Number of readings already drawn for a partly filled well, or -1 when no well is partly
		/// drawn. PlotData and DrawNonRatioData use it to avoid redrawing the same readings.
		/// </summary>
		private int lastSubDataIndex;
		private bool displayRatio;
		private bool fullPlate;
		/// <summary>
		/// Plate columns visible at once, recomputed by CalcColumns. OnPaint divides by it, so it
		/// must be nonzero by the time a paint happens.
		/// </summary>
		private int numColumns = 6; // width in wells (1 to 12)
		/// <summary>
		/// Cleared whenever Protocol is assigned.
		/// </summary>
		private ArrayList graphs = new ArrayList();
		/// <summary>
		/// Both popups are created once here; MouseDown replaces either one with a fresh instance
		/// when it is no longer open before showing it again.
		/// </summary>
		private ScannedValuesForm scannedValuesForm = new ScannedValuesForm();
		private StatisticsValuesForm statsValuesForm = new StatisticsValuesForm();

		/// <summary>
		/// Creates the result panel, adds it to the parent control and
		/// sets the protocol whose results are displayed
		/// </summary>
		/// <param name="parent"> parent control </param>
		/// <param name="protocol"> protocol with results </param>
		public ResultPanel( Control parent, Protocol protocol )
		{
			// Handlers are attached before the control is parented, so no mouse input can arrive
			// before they are in place.
			this.MouseDown += new MouseEventHandler( this.ResultPanel_MouseDown );
			this.MouseUp += new MouseEventHandler( this.ResultPanel_MouseUp );
			this.MouseMove += new MouseEventHandler( this.ResultPanel_MouseMove );
			// Adding to the parent first means the Location and Size that CalcGrid sets are
			// applied inside the parent.
			parent.Controls.Add( this );
			// The protocol must not be null, because the Protocol setter dereferences it at once.
			this.Protocol = protocol;
			// The Protocol setter runs CalcColumns while numValues is still zero, which leaves
			// zero visible columns. This call computes the real cell grid, sizes the control and
			// recomputes the visible columns.
			this.CalcGrid();
		}

		#region Properties
		/// <summary>
		/// height of a row in pixels
		/// </summary>
		public int RowHeight
		{
			// Meaningful only after the first paint, because OnPaint derives it from gridRect.
			get { return rowHeight; }
		}

		/// <summary>
		/// width of a column in pixels
		/// </summary>
		public int ColWidth
		{
			// Meaningful only after the first paint. For example, a 604-pixel grid with 6 columns
			// gives (604 + 2) / 6 = 101.
			get { return colWidth; }
		}

		/// <summary>
		/// index to first displayed row
		/// </summary>
		public int FirstRow
		{
			get { return firstRow; }
		}

		/// <summary>
		/// index to first displayed column
		/// </summary>
		public int FirstColumn
		{
			get { return firstColumn; }
		}

		/// <summary>
		/// whether the control displays full plate or partial plate
		/// </summary>
		public bool FullPlate
		{
			get { return fullPlate; }

			set
			{
				// Changing the mode resizes and moves the control through CalcGrid. Its
				// CalcColumns step also saves or restores the scroll position.
				this.fullPlate = value;
				this.CalcGrid();
			}
		}

		public int RunIndex
		{
			get
			{
				return this.runIndex;
			}
			set
			{
				// Only the index is stored; the grid size, the visible columns and the painting
				// are not refreshed here.
				this.runIndex = value;
			}
		}

		/// <summary>
		/// Gets the number of runs 
		/// </summary>
		public int RunCount
		{
			get
			{
				// Reads the run count of the current protocol object; NextRun and NextRunLimit use
				// the same value when there is one protocol.
				return this.protocol.GetCurrProtocolSerobj().RunCount;
			}
		}

		/// <summary>
		/// Gets the number of Protocols in results
		/// </summary>
		public int NumberOfProtocols
		{
			get
			{
				return this.protocol.GetCurrProtocolSerobj().NumberOfProtocols;
			}
		}

		// Get Plate rows
		private int PlateRows( int runIndex )
		{
			// When the protocol has multiplex steps, the row count comes from that step's own well
			// map; otherwise the plate definition supplies it. The step is chosen by the RunIndex
			// property.
			if ( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count > 0 )
			{
				return this.protocol.CalculateRowsCount( ( ( Beltetro.Instrument.MultiplexProtocol )( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[this.RunIndex] ) ).wellMap );
			}

			// Plain protocol without multiplex steps: the plate's full row count.
			return this.protocol.GetCurrProtocolSerobj().PlateRows;
		}

		/// <summary>
		/// Get plate columns 
		/// </summary>
		/// <param name="runIndex">
		/// run number
		/// </param>
		/// <returns></returns>
		public int PlateColumns( int runIndex )
		{
			// Same choice as PlateRows, applied to columns; callers throughout this class pass
			// RunIndex.
			if ( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count > 0 )
			{
				return this.protocol.CalculateColsCount( ( ( MultiplexProtocol )( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[ this.RunIndex ] ) ).wellMap );
			}
			return this.protocol.GetCurrProtocolSerobj().PlateColumns;
		}
		#endregion

		#region Methods
		/// <summary>
		/// calculates the grid metrics  
		/// </summary>
		public void CalcGrid()
		{
			// full plate results are displayed where all wells have all their
			// values. This display resembles the protocol grid.

			if ( this.fullPlate )
			{
				// Full plate: a fixed 600 × 216 pixel area is shared among all wells. For example,
				// 12 × 8 wells give 50 × 27 pixel cells, and 24 × 16 wells give 25 × 13.
				this.valueWidth = 600 / PlateColumns( RunIndex );
				this.valueHeight = 216 / PlateRows( RunIndex );
				// Full plate shows every column and row, so the cell counts equal the plate size.
				this.numValues = PlateColumns( RunIndex );
				this.rowValues = PlateRows( RunIndex );
				// Full-plate mode sits 10 pixels higher than partial mode, which uses (2, 60).
				this.Location = new System.Drawing.Point( 2, 50 );
			}

				// The one value per well mode displays the
				// values in a column per multiple-reads well format
			else
			{
				// Partial plate: fixed 101 × 22 cells with half the plate's columns across, for
				// example 6 cells for a 12-column plate.
				this.valueWidth = 101;
				this.valueHeight = 22;
				this.numValues = PlateColumns( RunIndex ) / 2;
				// For 16-row plates the window is a quarter of the columns and half the rows. For
				// example, a 24 × 16 plate shows 6 columns by 8 rows and is scrolled to reach the
				// rest.
				if ( PlateRows( RunIndex ) == 16 )
				{
					this.numValues = PlateColumns( RunIndex ) / 4;
					this.rowValues = PlateRows( RunIndex ) / 2;
					this.valueHeight = 22;
				}
				else
				{
					this.rowValues = PlateRows( RunIndex );
				}
				this.Location = new System.Drawing.Point( 2, 60 );
			}

			// Example: 6 cells of 101 pixels give a width of 606 - 2 = 604, and 8 rows of 22
			// pixels give a height of 176, starting at (22, 22).
			this.gridRect = new Rectangle( this.gridLeft, this.gridTop, this.numValues * this.valueWidth - 2, this.rowValues * this.valueHeight );
			// The extra 23 pixels cover the 22-pixel label margin plus one pixel, so the grid's
			// bottom and right edge lines fit inside the control.
			this.controlHeight = this.rowValues * this.valueHeight + 23;
			this.controlWidth = this.numValues * this.valueWidth + 23;
			this.Size = new Size( this.controlWidth, this.controlHeight );
			// This must follow the numValues and rowValues updates above, because CalcColumns
			// derives the visible column and row counts from them.
			this.CalcColumns(); // update displayed columns index for display 
			this.Invalidate();
		}

		/// <summary>
		/// results display 
		/// </summary>
		public bool DisplayRatio
		{
			set
			{
				// Toggling ratios changes how many wells fit across in partial mode, since
				// CalcColumns gives each well one cell with ratios or one cell per reading
				// without.
				this.displayRatio = value;
				this.CalcColumns();
				this.Invalidate();
			}
		}

		/// <summary>
		/// Method used to display types of calculation mehtod either Mean and median 
		/// </summary>
		public AbsCalc AbsCalcMethod
		{
			set
			{
				// Writes the choice into the current protocol object and only repaints; drawing
				// progress is not reset, so it applies from the next full draw.
				this.protocol.GetCurrProtocolSerobj().AbsCalc = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets Serialized protocol object
		/// </summary>
		public Protocol Protocol
		{
			get { return this.protocol; }

			set
			{
				// The run index is reset before anything below reads it, so kinetics detection and
				// the column calculation use the new protocol's first run.
				this.runIndex = 0;
				// The OD/%T/%A choice carries over from the previous protocol to the new one;
				// with no previous protocol, OD is used.
				AbsCalc temp = AbsCalc.AB;
				if ( this.protocol != null )
				{
					temp = this.protocol.GetCurrProtocolSerobj().AbsCalc;
				}

				// The new protocol object is written to in the next line, so the carried-over
				// choice also changes that object itself.
				this.protocol = value;
				this.protocol.GetCurrProtocolSerobj().AbsCalc = temp;
				// New data means drawing restarts from the first well, with no partly drawn well.
				this.lastDataIndex = 0;
				this.lastSubDataIndex = -1;
				graphs.Clear();

				// If multiread scanning, set FullPlate property 
				// to allow display of all data.
				if ( this.protocol.getMultiplexKinetics( this.RunIndex ) == true )
				{
					// Kinetic runs are drawn as per-well graphs at full-plate positions, so
					// full-plate mode is forced; the FullPlate setter also runs CalcGrid.
					this.FullPlate = true;
				}
				// Kept for InWellMap, which uses these bits when the protocol has no multiplex
				// steps.
				this.wellMapBits = this.protocol.WellMapBits;
				// Recomputes the visible columns and rows for the new protocol; when FullPlate was
				// forced above, this runs a second time after CalcGrid.
				this.CalcColumns();
				this.Invalidate();
			}
		}

		// Get kinetics 
		public bool getMultiplexKinetics()
		{
			return ( this.protocol.getMultiplexKinetics( this.RunIndex ) );
		}

		/// <summary>
		/// calculates the displayed column indices for the display.
		/// if the protocol is small, the previous displayed values
		/// will be changed. 
		/// </summary>
		private void CalcColumns()
		{
			// In full-plate mode everything is visible, so the visible counts equal the cell
			// counts. The current scroll position is saved and zeroed, and the method returns
			// before the partial-view limits are applied.
			if ( this.fullPlate )
			{
				this.numColumns = this.numValues;
				this.numRows = this.rowValues;

				// Save displayed colum & row. 
				// When user switches back to half plate after
				// viewing the full plate mode, they will see
				// their original location in the grid.

				this.savedFirstColumn = this.firstColumn;
				this.savedFirstRow = this.firstRow;
				// Zeroing makes the labels and all coordinate maths start at the plate origin
				// while the whole plate is shown.
				this.firstColumn = 0;
				this.firstRow = 0;
				return;
			}
			else
			{
				// Back in partial mode, the position saved when full-plate mode was entered is
				// restored.
				this.firstColumn = this.savedFirstColumn;
				this.firstRow = this.savedFirstRow;
			}

			// With ratios, each cell shows one value per well, so every cell is a well column.
			if ( this.displayRatio )
			{
				this.numColumns = this.numValues;
			}
			else
			{
				// Without ratios, each visible well takes one cell per reading. For example, 6
				// cells with 2 readings per well show 3 wells, each (604 + 2) / 3 = 202 pixels
				// wide.
				this.numColumns = this.numValues / this.getValuesPerWell();
			}

			this.numRows = this.rowValues;
			// Pulls the view back when it would run past the plate's last column.
			if ( this.firstColumn + this.numColumns > PlateColumns( RunIndex ) )
			{
				// Example: 12 plate columns, 6 visible and a restored first column of 8 give 8 + 6
				// > 12, so the first column becomes 12 - 1 - 6 = 5.
				this.firstColumn = PlateColumns( RunIndex ) - 1 - this.numColumns;
			}
			// Same limit applied to rows.
			if ( this.firstRow + this.numRows > PlateRows( RunIndex ) )
			{
				// Example: 16 plate rows, 8 visible and a restored first row of 10 give 10 + 8 >
				// 16, so the first row becomes 16 - 1 - 8 = 7.
				this.firstRow = PlateRows( RunIndex ) - 1 - this.numRows;
			}
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Calls method for Refresh
		/// </summary>
		/// <param name="e"> EventArgs."Provides data for Event" </param>
		protected override void OnPaint( PaintEventArgs e )
		{
			// Cell size comes from the grid rectangle, with the two pixels trimmed in CalcGrid
			// added back. numColumns and numRows must be nonzero here.
			this.colWidth = ( this.gridRect.Width + 2 ) / this.numColumns;
			this.rowHeight = ( this.gridRect.Height + 2 ) / this.numRows;
			// Order matters: the grid is filled and outlined first, labels drawn next, and values
			// painted on top last.
			this.DrawGrid( e.Graphics );
			this.DrawRowLabels( e.Graphics );
			this.DrawColLabels( e.Graphics );
			// A repaint erases every value, so the draw is forced to reset the incremental
			// progress and redraw all wells from the first one.
			this.DrawData( true, Instrument.CurrentStatus.ResultMode );
		}

		/// <summary>
		/// Method draws the plate map grid.
		/// </summary>
		public void DrawGrid( Graphics g )
		{
			// Each cell starts one full column wide; neighbouring cells touch, and the dividers
			// are painted over the boundaries afterwards.
			Rectangle rect = new Rectangle( 0, 0, this.colWidth, this.rowHeight );

			int row;
			int col;
			for ( row = 0; row < this.numRows; row++ )
			{
				rect.Y = this.gridTop + row * this.rowHeight;
				// The last cell of each row is made 2 pixels narrower below, so the width is
				// restored at the start of every row after the first. For example, with 101-pixel
				// columns each row runs 101, …, 101, 99.
				if ( row != 0 )
				{
					rect.Width += 2;
				}
				for ( col = 0; col < this.numColumns; col++ )
				{
					rect.X = this.gridLeft + col * colWidth;

					// Narrowing the final cell leaves the grid's right edge free for the white
					// edge line drawn below.
					if ( col == this.numColumns - 1 )
					{
						rect.Width -= 2;
					}
					// Shading shows well-map membership, with alternating stripes by visible row.
					// Positions off the plate count as in the map.
					if ( this.InWellMap( row + this.firstRow, col + this.firstColumn, runIndex ) )
					{
						if ( row % 2 == 0 )
						{
							g.FillRectangle( this.evenIn, rect );

						}
						else
						{
							g.FillRectangle( this.oddIn, rect );
						}
					}
					else
					{
						if ( row % 2 == 0 )
						{
							g.FillRectangle( this.evenOut, rect );

						}
						else
						{
							g.FillRectangle( this.oddOut, rect );
						}
					}
				}
			}


			// Dividers are 2 pixels wide and start 2 pixels left of each column boundary, so they
			// sit inside the left neighbour's cell.
			int initial = this.gridLeft - 2;
			for ( int i = 1; i < numColumns; i++ )
			{
				g.FillRectangle( this.dividerBrush, initial + i * this.colWidth, this.gridTop, 2, this.gridRect.Height );
			}


			// The well-map outline is drawn after the fills and dividers, so neither covers it.
			this.OutlineWellMap( g );
			// Black top and left edges with white bottom and right edges give the grid a sunken
			// look.
			g.DrawLine( this.blackPen, this.gridLeft - 1, this.gridTop - 1, this.gridLeft - 1, this.gridRect.Bottom - 1 );
			g.DrawLine( this.blackPen, this.gridLeft, this.gridTop - 1, this.gridRect.Right, this.gridTop - 1 );
			g.DrawLine( this.whitePen, this.gridRect.Right, this.gridTop, this.gridRect.Right, this.gridRect.Bottom );
			g.DrawLine( this.whitePen, this.gridLeft, this.gridRect.Bottom, this.gridRect.Right, this.gridRect.Bottom );


		}

		/// <summary>
		/// Checks if selected well is outlier
		/// </summary>
		/// <param name="row"> Row Index  </param>
		/// <param name="col"> Column Index </param>
		/// <returns>
		/// Returns if its outlier or not
		/// </returns>
		private bool isOutlier( int row, int col )
		{
			// Converts a plate position into a WellList index. It counts the wells of the map in
			// all earlier rows across the whole plate, then in this row up to and including the
			// column. Starting at -1 makes the first counted well index 0.
			int wellIndex = -1;
			int rowTemp = 0;
			// Example: a 3-column map where row 0 holds all 3 wells, then (1, 1) with only column
			// 1 mapped in row 1, counts 3 + 1 = 4 steps, giving index 3.
			for ( rowTemp = 0; rowTemp < row; rowTemp++ )
			{
				for ( int colTemp = 0; colTemp < this.PlateColumns( runIndex ); colTemp++ )
				{
					if ( this.InWellMap( rowTemp, colTemp, runIndex ) )
					{
						wellIndex++;
					}
				}
			}

			// The clicked column itself is included, so an unmapped target cell ends on the index
			// of the last mapped well before it.
			for ( int colTemp = 0; colTemp <= col; colTemp++ )
			{
				if ( this.InWellMap( row, colTemp, runIndex ) )
				{
					wellIndex++;
				}
			}
			// When no mapped well precedes or equals the position, the index is clamped to the
			// first well.
			if ( wellIndex == -1 )
			{
				wellIndex = 0;
			}
			// The bounds check keeps an index past the end of the well list from being read and
			// returns false instead.
			if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList.Count > wellIndex && this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier )
			{
				return true;
			}
			return false;

		}

		/// <summary>
		/// enclose the interactive wells in a box, to show the
		/// well map
		/// </summary>
		/// <param name="g"></param>
		private void OutlineWellMap( Graphics g )
		{
			// The cell height is valueHeight rather than rowHeight. These are equal whenever there
			// are more than 2 rows, since rowHeight is (rows × valueHeight + 2) / rows.
			Rectangle rect = new Rectangle( 0, 0, this.colWidth, this.valueHeight );
			// These hold how far the top and bottom border bars reach left and right, 2 pixels
			// each way, so they join the vertical bars of neighbouring cells into closed corners.
			int prevDel1 = 2;
			int nextDel1 = 2;
			int delta = 2;
			int delta1 = 2;

			for ( int col = 0; col < this.numColumns; col++ )
			{
				rect.X = this.gridLeft + col * this.colWidth;
				for ( int row = 0; row < this.numRows; row++ )
				{
					rect.Y = this.gridTop + row * this.valueHeight;
					if ( this.InWellMap( row + this.firstRow, col + this.firstColumn, runIndex ) )
					{
						#region Modify rectangle row
						// At the first and last visible columns the bars are not extended, so they
						// stay inside the grid.
						if ( col == 0 )
						{
							prevDel1 = 0;
							delta = 0;
						}
						else
						{
							prevDel1 = 2;
							delta = 2;
						}
						if ( col == this.numColumns - 1 )
						{
							nextDel1 = 0;
							delta1 = 0;
						}
						else
						{
							nextDel1 = 2;
							delta1 = 2;
						}
						#endregion

						#region Modify rectangle col

						// A top bar is drawn only where the well above is outside the map.
						// Positions above the plate count as in the map, so the plate's top row
						// gets no bar and the grid's own edge line serves instead.
						if ( !this.InWellMap( row + this.firstRow - 1, col + this.firstColumn, runIndex ) )
						{
							g.FillRectangle( black, rect.X - prevDel1,
								rect.Y - 2, rect.Width - 2 + nextDel1 + prevDel1, 2 );
						}
						// A bottom bar is drawn where the well below is outside the map; it is
						// placed just under the cell.
						if ( !this.InWellMap( row + this.firstRow + 1, col + this.firstColumn, runIndex ) )
						{
							g.FillRectangle( black, rect.X - delta,
								rect.Bottom, rect.Width - 2 + delta1 + delta, 2 );
						}

						// The left bar is skipped in the first visible column, where the grid's
						// black edge line already bounds the cell.
						if ( col != 0 && !this.InWellMap( row + this.firstRow, col - 1 + this.firstColumn, runIndex ) )
						{
							g.FillRectangle( black, rect.X - 2, rect.Y, 2, rect.Height );
						}
						// The right bar is drawn on the cell's own last 2 pixels, where the
						// divider of the next column would otherwise be.
						if ( col != this.numColumns - 1 && !this.InWellMap( row + this.firstRow, col + 1 + this.firstColumn, runIndex ) )
						{
							g.FillRectangle( black, rect.Right - 2, rect.Y, 2, rect.Height );
						}
						#endregion
					}
				}
			}
		}
		/// <summary>
		/// Gets the wellmap index 
		/// </summary>
		/// <param name="row"> row index </param>
		/// <param name="col"> column index </param>
		/// <param name="idx"> run index </param>
		/// <returns></returns>
		public bool InWellMap( int row, int col, int idx )
		{
			// Positions off the plate report true, so the border tests in OutlineWellMap draw no
			// bar along the plate's outer edges.
			if ( row < 0 || row >= PlateRows( RunIndex ) || col < 0 ||
				col >= PlateColumns( RunIndex ) )
			{
				return true;
			}
			// With multiplex steps, the step's well map string is decoded into bits on every call;
			// otherwise the bits cached by the Protocol setter are used.
			if ( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count > 0 )
			{
				BitArray bits = this.protocol.CreateWellMapBits( ( ( Beltetro.Instrument.MultiplexProtocol )( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex] ) ).wellMap.ToString() );

				// The bits are row-major. For example, on a 12-column plate, row 1 column 3 is bit
				// 1 × 12 + 3 = 15.
				return ( bits[row * PlateColumns( RunIndex ) + col] );
			}
			return wellMapBits[row * PlateColumns( RunIndex ) + col];
		}

		/// <summary>
		/// draws the row labels
		/// </summary>
		private void DrawRowLabels( Graphics g )
		{
			// Sixteen letters cover plates of up to 16 rows.
			string[] letters = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P" };

			for ( int row = 0; row < this.numRows; row++ )
			{
				// firstRow can be negative after the clamp in CalcColumns. For example, an 8-row
				// plate with 8 rows shown and a saved row of 1 gives 8 - 1 - 8 = -1; labelling
				// then stops instead of indexing below zero.
				if ( firstRow + row < 0 )
				{
					break;
				}
				string text = letters[this.firstRow + row];
				SizeF size;

				// The 24-column full plate has 13-pixel rows, so it uses the smaller font and
				// indents the letters 5 pixels.
				if ( PlateColumns( RunIndex ) == 24 && this.FullPlate == true )
				{
					size = g.MeasureString( text, this.smallFont );
				}
				else
				{
					size = g.MeasureString( text, this.labelFont );
				}


				// Centres the letter vertically: the row top plus half the space left after the
				// text height.
				int y = this.gridTop + row * this.rowHeight + ( this.rowHeight - ( int )size.Height ) / 2;
				if ( PlateColumns( RunIndex ) == 24 && this.FullPlate == true )
				{
					g.DrawString( text, this.smallFont, this.black, 5, y );
				}
				else
				{
					g.DrawString( text, this.labelFont, this.black, 0, y );
				}
			}
		}

		/// <summary>
		/// draws the column labels
		/// </summary>
		private void DrawColLabels( Graphics g )
		{
			for ( int col = 0; col < this.numColumns; col++ )
			{
				// Column labels are 1-based plate numbers, offset by the scroll position.
				string text = ( this.firstColumn + col + 1 ).ToString();
				SizeF size;
				if ( PlateColumns( RunIndex ) == 24 && this.FullPlate == true )
				{
					size = g.MeasureString( text, this.smallFont );
				}
				else
				{
					size = g.MeasureString( text, this.labelFont );
				}

				// Centres the number horizontally in its column in the same way as the row
				// letters.
				int x = this.gridLeft + col * this.colWidth + ( this.colWidth - ( int )size.Width ) / 2;
				if ( PlateColumns( RunIndex ) == 24 && this.FullPlate == true )
				{
					g.DrawString( text, this.smallFont, this.black, x, 5 );
				}
				else
				{
					g.DrawString( text, this.labelFont, this.black, x, 0 );
				}
			}
		}

		/// <summary>
		/// displays the next column of values
		/// </summary>
		public void NextColumn()
		{
			// Scrolls right only while the last visible column is short of the plate's last one.
			// For example, 12 columns with 6 shown stop once the first visible column is 6.
			if ( this.firstColumn + this.numColumns < PlateColumns( RunIndex ) )
			{
				this.firstColumn++;
				this.Invalidate();
			}
		}

		/// <summary>
		/// displays the previous column of values
		/// </summary>
		public void PrevColumn()
		{
			// Stops at the first plate column.
			if ( this.firstColumn - 1 >= 0 )
			{
				this.firstColumn--;
				this.Invalidate();
			}
		}

		/// <summary>
		/// displays the previous row of values
		/// </summary>
		public void PrevRow()
		{
			if ( this.firstRow - 1 >= 0 )
			{
				this.firstRow--;
				this.Invalidate();
			}
		}

		/// <summary>
		/// displays the next row of values
		/// </summary>
		public void NextRow()
		{
			// Scrolls down only while rows remain below the view.
			if ( this.firstRow + this.numRows < PlateRows( RunIndex ) )
			{
				this.firstRow++;
				this.Invalidate();
			}
		}

		/// <summary>
		/// displays the values of the previous run
		/// </summary>
		public void PrevRun()
		{
			// Only the index and the paint change; the grid size is not recomputed for the
			// previous run.
			if ( this.runIndex > 0 )
			{
				this.runIndex--;
				this.Invalidate();
			}
		}

		/// <summary>
		/// displays the values of the next run
		/// </summary>
		public void NextRun()
		{
			// With several protocols, runs are counted across all multiplex entries by
			// TotalRunCount; otherwise the protocol's own RunCount is the limit.
			if ( this.protocol.GetCurrProtocolSerobj().NumberOfProtocols > 1 )
			{
				if ( this.runIndex + 1 < this.TotalRunCount() )
				{
					this.runIndex++;
					this.Invalidate();
				}
			}
			else
			{
				// Single protocol: the last valid index is RunCount - 1.
				if ( this.runIndex + 1 < this.protocol.GetCurrProtocolSerobj().RunCount )
				{
					this.runIndex++;
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// Method Calculates the total run count inside a protocol
		/// </summary>
		/// <returns>
		/// Returns an total run count inside a protocol
		/// </returns>
		public int TotalRunCount()
		{
			// Adds each multiplex entry's runCount once.
			int count = 0;
			for ( int index = 0; index < this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count; index++ )
			{
				Beltetro.Instrument.MultiplexProtocol multiprotocol = ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[index];
				count += multiprotocol.runCount;
				// After an entry with runCount n ≥ 2, the next n - 1 entries are skipped. For
				// example, run counts [3, 3, 3, 1] give 3 for the first entry, skip two, then add
				// 1, for a total of 4.
				if ( multiprotocol.runCount >= 2 )
				{
					index += multiprotocol.runCount - 1;

				}
			}
			return count;
		}

		#endregion

		#region data

		/// <summary>
		/// Displays the values in a well
		/// </summary>
		/// <param name="g">Graphics object </param>
		/// <param name="wellLoc">Well location</param>
		/// <param name="valIndex">Value index </param>
		/// <param name="valueRead">Value in well </param>
		/// <param name="absRefWell">to check wether its valid well or not , returns a boolean value</param>
		/// <param name="isOutlier">If value is outlier, returns a boolean value</param>
		private void DisplayValue( Graphics g, Point wellLoc, int valIndex,
			float valueRead, bool absRefWell, bool isOutlier )
		{
			// An outlier that is not saturated is shown only as a gray fill with no text, and this
			// happens before the visibility test below.
			if ( isOutlier == true && this.isDataSaturated( valueRead ) == false )
			{
				this.DrawOutlierWell( g, wellLoc, true );
				return;
			}

			// Wells scrolled out of the visible window are skipped.
			if ( wellLoc.X >= this.firstColumn &&
				wellLoc.X < this.firstColumn + this.numColumns &&
				wellLoc.Y >= this.firstRow &&
				wellLoc.Y < this.firstRow + this.numRows )
			{
				// dy later shifts raw absorbance text to the right in full-plate mode.
				int dy = 10;
				Font valueFont = this.labelFont;
				int valueHeight = 23;
				if ( this.fullPlate )
				{
					dy = 7;
					valueFont = this.smallFont;
					valueHeight = 17;
				}
				// The 24-column full plate uses the smallest font. Plates of 3, 4 or 6 columns,
				// and 8 columns with other than 2 readings per well, keep the large font even in
				// full-plate mode.
				if ( PlateColumns( RunIndex ) == 24 && this.fullPlate )
				{
					valueFont = this.small384Font;
					valueHeight = 10;
				}
				else if ( ( PlateColumns( RunIndex ) == 3 || PlateColumns( RunIndex ) == 4 || PlateColumns( RunIndex ) == 6 || ( PlateColumns( RunIndex ) == 8 && this.getValuesPerWell() != 2 ) ) )
				{
					valueFont = this.labelFont;
					valueHeight = 23;
				}
				// Position of the well inside the scrolled view, in cells.
				int relCol = wellLoc.X - this.firstColumn;
				int relRow = wellLoc.Y - this.firstRow;
				int x;
				int y;

				if ( this.fullPlate )
				{
					// On the 24-column full plate, text starts 5 pixels left of the cell so it
					// fits the 25-pixel column.
					if ( PlateColumns( RunIndex ) == 24 )
					{
						x = this.gridLeft - 5 + relCol * this.colWidth;
					}
					else
					{
						x = this.gridLeft + relCol * this.colWidth;
					}

					// With 2 readings per well, full-plate mode stacks them vertically. For
					// example, 54-pixel rows and the large 23-pixel font place reading 0 at (27 -
					// 23) = 4 pixels and reading 1 at 4 + 31 = 35 pixels, both counted from the
					// row top minus 2.
					if ( this.getValuesPerWell() == 2 )
					{
						if ( PlateColumns( RunIndex ) == 3 || PlateColumns( RunIndex ) == 4 || PlateColumns( RunIndex ) == 6 )
						{
							y = this.gridTop - 2 + relRow * this.rowHeight + ( this.rowHeight / 2 - valueHeight ) + valIndex * ( valueHeight + 8 );

						}
						else if ( PlateColumns( RunIndex ) == 12 || PlateColumns( RunIndex ) == 8 )
						{
							// On 8- and 12-column plates the second reading sits 13 pixels below
							// the first.
							y = this.gridTop - 2 + relRow * this.rowHeight + ( valIndex * 13 );
						}
						else
						{
							// Other plate widths stack the readings only 5 pixels apart.
							y = this.gridTop - 2 + relRow * this.rowHeight + ( valIndex * 5 );
						}
					}
					else
					{
						// A single reading is centred vertically in the row.
						y = this.gridTop + relRow * this.rowHeight + this.rowHeight / 2 - valueHeight / 2;
					}
				}
				else
				{
					// In partial mode, readings sit side by side within the well's column. For
					// example, a 202-pixel column with 2 readings puts reading 1 at x + 101.
					x = this.gridLeft + relCol * this.colWidth + ( valIndex * this.colWidth / this.getValuesPerWell() );
					y = this.gridTop + relRow * this.rowHeight;
				}

				// The checks run in priority order: saturation first, then B for blank or
				// reference wells in analysis, NA for negative fitted values, raw absorbance, and
				// finally every other number.
				if ( this.isDataSaturated( valueRead ) == true )
				{
					this.DrawReferenceWell( g, wellLoc, "SAT" );
				}
				else if ( absRefWell && Instrument.CurrentStatus.ResultMode == ResultMode.Analysis )
				{
					// In analysis mode a reference well shows the B marker instead of its value.
					DrawReferenceWell( g, wellLoc, "B" );
				}
				else if ( Instrument.CurrentStatus.ResultMode == ResultMode.Analysis &&
					this.protocol.GetMultiplexProtocol( runIndex ).CurveFit != "Measurement" && valueRead < 0 )
				{
					// A negative fitted value has no meaningful result outside the Measurement
					// fit, so NA is shown.
					DrawReferenceWell( g, wellLoc, "NA" );
				}

				else if ( ( this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Absorbance ) && Instrument.CurrentStatus.ResultMode == ResultMode.Raw )
				{

					// Raw absorbance in full-plate mode is shifted right by dy (7 pixels).
					if ( fullPlate == true )
					{
						x = x + dy;
					}

					// Negative values move 5 pixels left so the minus sign fits.
					if ( valueRead < 0 )
					{
						x = x - 5;
					}
					// Raw absorbance is rounded to three decimal places.
					g.DrawString( valueRead.ToString( "0.##0" ),
						valueFont, this.black, x, y );
				}
				else
				{
					// Full-plate cells are narrow, so every value uses a one-digit-mantissa
					// exponent form; for example, 1234 shows as 1.2e+3.
					if ( fullPlate == true )
						g.DrawString( valueRead.ToString( "0.0e+0" ),
							valueFont, this.black, x + 2, y );
					else
					{
						// Below 0.0001, which includes every negative value, the exponent form is
						// used; below 10000, three fixed decimals (523.4567 shows as 523.457);
						// larger values switch back to an exponent form.
						if ( valueRead < 0.0001 )
						{
							g.DrawString( valueRead.ToString( "0.0 e-0" ),
								valueFont, this.black, x + 2, y );
						}
						else if ( valueRead < 10000 )
						{
							g.DrawString( valueRead.ToString( "0.000" ),
								valueFont, this.black, x + 2, y );
						}
						else
							g.DrawString( valueRead.ToString( "0.##0 e-0" ),
								valueFont, this.black, x + 2, y );
					}

				}
			}
		}

		/// <summary>
		/// Fills the well with gray to mark it as outlier
		/// </summary>
		/// <param name="g">Graphics object </param>
		/// <param name="wellLoc">cordinates of the well</param>
		/// <param name="isOutlier">whether the well is an outlier</param>
		private void DrawOutlierWell( Graphics g, Point wellLoc, bool isOutlier )
		{
			// The rectangle covers the well's cell in the scrolled view and is 2 pixels narrower
			// than a column, so the divider stays visible.
			Rectangle rect = new Rectangle( 0, 0, this.colWidth - 2, this.valueHeight );
			rect.X = this.gridLeft + ( wellLoc.X - this.firstColumn ) * this.colWidth;
			if ( wellLoc.X == this.numColumns - 1 )
			{
				rect.Width -= 2;
			}
			rect.Y = this.gridTop + ( wellLoc.Y - this.firstRow ) * this.rowHeight;
			// The gray fill is drawn only when the flag is set.
			if ( isOutlier )
			{
				g.FillRectangle( this.grayBrush, rect );
			}
		}

		/// <summary>
		/// Method checks the well is reference well or not and provides clarifications
		/// </summary>
		/// <param name="g">Graphics object </param>
		/// <param name="wellLoc">cordinates of the well</param>
		/// <param name="str">A string expression</param>
		private void DrawReferenceWell( Graphics g, Point wellLoc, string str )
		{
			// Uses the same cell geometry as DrawOutlierWell, so the marker fill covers exactly
			// one cell.
			Rectangle rect = new Rectangle( 0, 0, this.colWidth - 2, this.valueHeight );
			rect.X = this.gridLeft + ( wellLoc.X - this.firstColumn ) * this.colWidth;
			if ( wellLoc.X == this.numColumns - 1 )
			{
				rect.Width -= 2;
			}
			rect.Y = this.gridTop + ( wellLoc.Y - this.firstRow ) * this.rowHeight;

			// The stripe colour follows the well's plate row.
			if ( wellLoc.Y % 2 == 0 )
			{
				g.FillRectangle( this.evenRef, rect );

			}
			else
			{
				g.FillRectangle( this.oddRef, rect );
			}

			// The marker text is placed 10 pixels left of and above the cell centre, so short
			// strings land roughly centred.
			int x = rect.X + ( this.colWidth / 2 - 10 );
			int y = rect.Y + ( this.rowHeight / 2 - 10 ); ;
			if ( PlateColumns( RunIndex ) == 24 && this.fullPlate == true )
			{
				y = rect.Y + ( this.rowHeight / 2 - 5 );
			}
			// Font choice: the 24-column full plate uses the smallest font, SAT uses the small
			// font because it has three letters, and other markers use the label font.
			if ( PlateColumns( RunIndex ) == 24 && this.fullPlate == true )
			{
				g.DrawString( str, this.small384Font, this.black, x + 4, y );
			}
			else if ( str == "SAT" )
			{
				g.DrawString( str, smallFont, this.black, x, y );
			}
			else
			{
				g.DrawString( str, this.labelFont, this.black, x, y );
			}
		}
		#endregion

		/// <summary>
		/// Signature of the blank-corrected two-reading functions built by GetRatioFunc.
		/// </summary>
		private delegate TResult FuncDelegate<T1, T2, TResult>( T1 arg1, T2 arg2 );

		// Check wether data is saturated or not
		private bool isDataSaturated( float valueRead )
		{
			// Saturation limits depend on the operation type: 1e8 for absorbance and luminescence,
			// 1e26 for fluorescence. Any other operation type is never treated as saturated.
			if ( ( this.protocol.getMultiplexOperationType( this.runIndex ) == OperationType.Absorbance && valueRead >= 100000000 ) ||
				( this.protocol.getMultiplexOperationType( this.runIndex ) == OperationType.Fluorescence && valueRead >= 1E+26 ) ||
				( this.protocol.getMultiplexOperationType( this.runIndex ) == OperationType.Luminescence && valueRead >= 100000000 ) )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method Update the data accordinly with results
		/// </summary>
		public void DataUpdate()
		{
			// During a running scan step the grid is repainted and every well is redrawn each
			// update. Otherwise only wells not yet drawn are added, starting at lastDataIndex.
			if ( this.protocol.GetMultiplexScanning( this.runIndex ) && Instrument.CurrentStatus.RunState == RunState.Running )
			{
				// Redrawing the grid wipes old values, which is why the data draw on the next line
				// is forced.
				DrawGrid( CreateGraphics() );
				this.DrawData( true, Instrument.CurrentStatus.ResultMode );
			}
			else
			{
				// Incremental draw: earlier wells stay on screen and only new data is painted.
				this.DrawData( false, Instrument.CurrentStatus.ResultMode );
			}
		}

		/// <summary>
		/// Method displays the drawn values
		/// </summary>
		/// <param name="force">to check invalidation</param>
		/// <param name="resultMode">Result mode as parameter</param>
		public void DrawData( bool force, ResultMode resultMode )
		{
			// A forced draw discards progress, so every path below starts from the first well.
			if ( force )
			{
				this.lastDataIndex = 0;
				this.lastSubDataIndex = -1;
			}
			// If a measurement curve fit currently exists and results mode is selected display the 
			// text outlining how to use the measument. 

			if ( this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Shaking ||
					this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Incubation ||
					this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Dispense ||
					this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.UserPrompt ||
					( ( this.protocol.GetMultiplexProtocol( this.RunIndex ).CurveFit == "Measurement" ) && resultMode == ResultMode.Graph ) )
			{
				( this.Parent as ResultsTabPanel ).UpdateResultMode( ResultMode.Raw, this.protocol );
				// Steps that take no readings, and Measurement fits viewed as a graph, switch the
				// parent back to raw mode and show the step's parameters as text instead of wells.
				this.DrawMessage();
				return;
			}
			// Display raw data 			
			else if ( resultMode == ResultMode.Raw || resultMode == ResultMode.Graph )
			{
				// Kinetic luminescence and fluorescence in raw or graph mode are drawn as per-well
				// graphs, and the rest of the method is skipped.
				if ( this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Luminescence ||
						this.protocol.getMultiplexOperationType( this.RunIndex ) == OperationType.Fluorescence )
				{
					if ( this.protocol.getMultiplexKinetics( this.RunIndex ) == true )
					{
						// PlotData returns where it stopped, so the next update resumes there.
						this.lastDataIndex = this.PlotData( this.lastDataIndex );
						return;
					}
				}
			}

			// Analyze data
			if ( resultMode == ResultMode.Analysis || resultMode == ResultMode.Graph )
			{
				// Once every well of the map has been drawn, analysis is not repeated.
				if ( this.lastDataIndex >= this.protocol.WellMapTotal( this.RunIndex ) )
				{
					return;
				}

				try
				{
					// The curve-fit name selects the calculation and display routine; any name not
					// matched here goes to DisplayCFData.
					if ( this.protocol.GetMultiplexProtocol( this.runIndex ).CurveFit == "Measurement" )
					{
						this.lastDataIndex = this.DisplayMeasurementData( this.lastDataIndex );
					}
					else if ( this.protocol.GetMultiplexProtocol( this.runIndex ).CurveFit == "Dose-Response" )
					{
						this.lastDataIndex = this.DisplayDoseResponseData( this.lastDataIndex );
					}
					else if ( this.protocol.GetMultiplexProtocol( this.runIndex ).CurveFit == "OD 260/280" )
					{
						this.lastDataIndex = this.DisplayOD260Data( this.lastDataIndex );
					}
					else
					{
						this.lastDataIndex = this.DisplayCFData( this.lastDataIndex );
					}
				}

				catch ( Exception ex )
				{
					// On a calculation failure the wait cursor is cleared and the parent falls
					// back to raw mode before the error is reported.
					MouseCursor.Visible = false;
					Cursor.Current = Cursors.Default;
					( this.Parent as ResultsTabPanel ).UpdateResultMode( ResultMode.Raw, this.protocol );

					this.Parent.Refresh();

					// Restore full doseResponse with outliers back to the wellList by adding them to a list 
					// if there is an error in CF. 
					foreach ( WellDetails details in Instrument.excludedOutliers )
					{
						this.protocol.GetMultiplexProtocol( runIndex ).WellList.Add( details );
					}

					// Records which run the fit failure belongs to before the well list is
					// restored.
					Instrument.CFRunIndex = this.runIndex;
					// Restoring the excluded outliers appends them at the end, so sorting by well
					// label puts them back in plate order.
					this.protocol.GetMultiplexProtocol( runIndex ).WellList.Sort( this.protocol.CompareWellLabel );
					// A nonzero step result reports an interrupted run instead of the exception
					// text.
					if ( this.protocol.GetMultiplexProtocol( runIndex ).Result != 0 )
					{
						Instrument.MsgBox.MessageDialog( "Curve Fitting", "Run was interrupted. Analysis cannot be performed.", MessageBoxIcon.Error );
					}
					else
					{
						Instrument.MsgBox.MessageDialog( "Curve Fitting", ex.Message, MessageBoxIcon.Error );
					}
				}
			}

			// Show ratios
			else
			{
				//If the ratio option is selected for Absorbance/Fluorescence, show the ratios
				if ( this.displayRatio && this.getValuesPerWell() == 2 &&
					this.Parent is ResultsTabPanel &&
					( this.Parent as ResultsTabPanel ).IsAbleToShowRatioData == true )
				{
					// Ratios are drawn only when requested, the step has 2 readings per well, and
					// the parent allows it.
					this.lastDataIndex = this.DrawRatioData( this.lastDataIndex );
				}
				else
				{
					// All other raw cases draw each reading as measured.
					this.lastDataIndex = this.DrawNonRatioData( this.lastDataIndex );
				}
			}
		}

		/// <summary>
		///  Measurement View of well values
		/// </summary>
		/// <param name="startIdx">Start Index</param>
		/// <returns>
		/// Returns an int vlaue is start index
		/// </returns>
		public int DisplayMeasurementData( int startIdx )
		{
			#region Variable declaration

			Graphics g = null;
			// The bound is the number of wells in the map; WellList is indexed by that same
			// ordinal.
			int numWells = this.protocol.WellMapTotal( runIndex );
			// Returning 0 here resets lastDataIndex in DrawData.
			if ( startIdx >= numWells )
			{
				return 0;
			}
			#endregion

			// The values are calculated for the whole range before any is drawn.
			Instrument.CalculateMeasurementData( this.protocol, startIdx, runIndex );
			int wellIndex;
			for ( wellIndex = startIdx; wellIndex < numWells; wellIndex++ )
			{
				// The Graphics object is created only if at least one well is drawn, and it is
				// disposed after the loop.
				if ( g == null )
				{
					g = this.CreateGraphics();
				}
				string wellMap;
				// A step without nested multiplex entries uses its own map string; otherwise the
				// entry at runIndex supplies the map.
				if ( this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList.Count == 0 )
				{
					wellMap = this.protocol.GetMultiplexProtocol( runIndex ).WellMap;
				}
				else
				{
					wellMap = ( ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList[runIndex] ).wellMap.ToString();
				}
				// Turns the well's ordinal in the map into a plate column (X) and row (Y).
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				int valueIndex = 0;

				// Only standard, unknown and reference wells show a value; unselected wells stay
				// blank.
				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.standard ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.unknown ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.reference )
				{
					this.DisplayValue( g, wellLoc, valueIndex,
						Instrument.getWellConc( this.protocol, wellIndex, runIndex ),
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsReference,
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier );
				}
			}
			if ( g != null )
			{
				g.Dispose();
			}
			// Normally equals numWells, which makes DrawData skip analysis on later updates until
			// a forced draw.
			return wellIndex;
		}

		/// <summary>
		/// Displays the Spline and 4PL data
		/// </summary>
		/// <param name="startIdx">Index value </param>
		/// <returns> Returns the Well Index</returns>
		public int DisplayCFData( int startIdx )
		{
			#region Variable declaration

			Graphics g = null;
			int numWells = this.protocol.WellMapTotal( runIndex );
			if ( startIdx >= numWells )
			{
				return 0;
			}
			#endregion

			// Computes the fitted values from startIdx on before the same per-well display loop
			// used for measurements.
			Instrument.CalculateCFData( this.protocol, startIdx, runIndex );

			int wellIndex;
			for ( wellIndex = startIdx; wellIndex < numWells; wellIndex++ )
			{
				if ( g == null )
				{
					g = this.CreateGraphics();
				}
				string wellMap;
				if ( this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList.Count == 0 )
				{
					wellMap = this.protocol.GetMultiplexProtocol( runIndex ).WellMap;
				}
				else
				{
					wellMap = ( ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList[runIndex] ).wellMap.ToString();
				}
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				int valueIndex = 0;

				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.standard ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.unknown ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.reference )
				{
					this.DisplayValue( g, wellLoc, valueIndex,
						Instrument.getWellConc( this.protocol, wellIndex, runIndex ),
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsReference,
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier );
				}
			}
			// In graph mode the fit curve and the symbol points are also handed to the parent's
			// curve panel.
			if ( Instrument.CurrentStatus.ResultMode == ResultMode.Graph )
			{
				( this.Parent as ResultsTabPanel ).cfGraphPanel.CalculateXYArrays( Instrument.CFAnalysis,
					Instrument.GetXSymbolPoints( this.protocol, runIndex ),
					Instrument.GetYSymbolPoints( this.protocol, runIndex ),
					this.protocol.GetMultiplexProtocol( runIndex ).Units );
			}
			if ( g != null )
			{
				g.Dispose();
			}
			// Returns numWells once every well has been drawn.
			return wellIndex;
		}

		/// <summary>
		/// Displays the Parallel line or Constrained EC50 data
		/// </summary>
		/// <param name="startIdx">start Index</param>
		/// <returns>
		/// Returns an int value of Well Index
		/// </returns>
		private int DisplayDoseResponseData( int startIdx )
		{
			// The calculation runs before the wells are drawn, and there is no early return when
			// startIdx is already past the end.
			Instrument.CalculateDoseResponseData( this.protocol, startIdx, runIndex );

			#region Variable declaration

			Graphics g = null;
			int numWells = this.protocol.WellMapTotal( runIndex );
			#endregion

			int wellIndex;
			for ( wellIndex = startIdx; wellIndex < numWells; wellIndex++ )
			{
				if ( g == null )
				{
					g = this.CreateGraphics();
				}
				string wellMap;
				if ( this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList.Count == 0 )
				{
					wellMap = this.protocol.GetMultiplexProtocol( runIndex ).WellMap;
				}
				else
				{
					wellMap = ( ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList[runIndex] ).wellMap.ToString();
				}
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				int valueIndex = 0;

				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.standard ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.unknown ||
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.reference )
				{
					// Dose-response wells show their EC50 value converted to float, not a
					// concentration.
					this.DisplayValue( g, wellLoc, valueIndex,
						Convert.ToSingle( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].EC50Value ),
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsReference,
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier );
				}
			}

			// Graph mode also passes the EC50 curve arrays along with the fit and symbol points.
			if ( Instrument.CurrentStatus.ResultMode == ResultMode.Graph )
			{
				( this.Parent as ResultsTabPanel ).cfGraphPanel.CalculateXYArrays( Instrument.EC50XValues,
					Instrument.EC50YValues,
					Instrument.CFAnalysis,
					Instrument.GetXSymbolPoints( this.protocol, runIndex ),
					Instrument.GetYSymbolPoints( this.protocol, runIndex ),
					this.protocol.GetMultiplexProtocol( runIndex ).Units );
			}
			if ( g != null )
			{
				g.Dispose();
			}
			return wellIndex;
		}

		/// <summary>
		/// OD 260/280 data view 
		/// </summary>
		/// <param name="startIdx">start Index</param>
		/// <returns>returns an int value of well index</returns>
		private int DisplayOD260Data( int startIdx )
		{
			// The OD 260/280 values are calculated before drawing; the loop bound below is the
			// length of the well list.
			Instrument.CalculateOD260Data( this.protocol, startIdx, runIndex );

			#region Variable declaration

			Graphics g = null; ;
			int wellIndex;
			// The bound here is the number of entries in the well list rather than the size of the
			// well map.
			int numWells = this.protocol.GetMultiplexProtocol( runIndex ).WellList.Count;
			#endregion

			for ( wellIndex = startIdx; wellIndex < numWells; wellIndex++ )
			{
				if ( g == null )
				{
					g = this.CreateGraphics();
				}
				string wellMap;
				if ( this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList.Count == 0 )
				{
					wellMap = this.protocol.GetMultiplexProtocol( runIndex ).WellMap;
				}
				else
				{
					wellMap = ( ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetMultiplexProtocol( runIndex ).MultiplexProtocolList[runIndex] ).wellMap.ToString();
				}
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				int valueIndex = 0;

				// Unknown wells show their concentration; other selections are left blank except
				// reference wells.
				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.unknown )
				{
					this.DisplayValue( g, wellLoc, valueIndex,
						Instrument.getWellConc( this.protocol, wellIndex, runIndex ),
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsReference,
						this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier );
				}
				else if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].SelectState == SelectState.reference )
				{
					// Reference wells are drawn as 0 with the reference flag set, which shows B in
					// analysis mode.
					this.DisplayValue( g, wellLoc, valueIndex,
					0,
					true,
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier );
				}
			}
			if ( g != null )
			{
				g.Dispose();
			}
			return wellIndex;
		}

		/// <summary>
		/// Draws the step description at a fixed spot. It is not redrawn by itself, but each paint
		/// reaches it again through DrawData.
		/// </summary>
		private void DrawMessage()
		{
			string s = this.GetProtocolParams();
			Graphics g = this.CreateGraphics();
			// Uses a bold 14-point font at pixel (160, 90) of the control.
			g.DrawString( s, new Font( "Tahoma", 14, FontStyle.Bold ), new SolidBrush( Color.Black ), 160, 90 );
		}

		/// <summary>
		/// Displays the Protocol parameters on top of the raw data grid
		/// </summary>
		/// <returns> returns the parameters like Shaking , Dispensing ,Incubation etc </returns>
		private string GetProtocolParams()
		{
			// An operation type not handled below returns an empty string.
			string parameters = "";
			// If protocol step comes from multplex 
			if ( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count > 0 )
			{
				// Multiplex protocols take the parameters from the entry for the current run.
				MultiplexProtocol multiplexprotocol = ( MultiplexProtocol )this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[this.RunIndex];
				OperationType type = multiplexprotocol.operationType;

				switch ( type )
				{
					case OperationType.Shaking:
						// Time is divided by 60 and labelled in minutes; the parts are joined with
						// the regional record separator.
						parameters = "Shaking: " + multiplexprotocol.shakeTime / 60 + " Min. " + RegionalSettings.RecordSeparator + " " + multiplexprotocol.shakeType + RegionalSettings.RecordSeparator + " " + multiplexprotocol.shakeIntensity;
						break;
					case OperationType.Incubation:
						parameters = "Incubation: " + multiplexprotocol.incubateTime / 60 + " Min. " + RegionalSettings.RecordSeparator + " " + multiplexprotocol.incubateTemp + "°C";
						break;

					case OperationType.Dispense:
						parameters = "Dispense: ";
						// Injector flags come from the run's protocol step, with index 0 for left
						// and 1 for right. Each enabled injector adds its volume.
						if ( this.protocol.GetMultiplexProtocol( runIndex ).Inject[0] )
						{
							parameters += "Left: " + multiplexprotocol.volume[0] + " µL";
						}

						if ( this.protocol.GetMultiplexProtocol( runIndex ).Inject[1] )
						{
							parameters += "Right: " + multiplexprotocol.volume[1] + " µL";
						}
						break;
					case OperationType.UserPrompt:
						parameters = "User Prompt";
						break;
					// Reading steps get no description.
					default:
						break;
				}
				return parameters;
			}
			else
			{
				// Without multiplex steps, the protocol object's own type and settings are used.
				OperationType type = this.protocol.GetCurrProtocolSerobj().Type;
				switch ( type )
				{
					case OperationType.Shaking:
						parameters = "Shaking: " + this.protocol.GetCurrProtocolSerobj().ShakeTime / 60 + " Min. " + RegionalSettings.RecordSeparator + " " + this.protocol.GetCurrProtocolSerobj().ShakeType + RegionalSettings.RecordSeparator + " " + this.protocol.GetCurrProtocolSerobj().ShakeIntensity;
						break;
					case OperationType.Incubation:
						parameters = "Incubation: " + this.protocol.GetCurrProtocolSerobj().IncubateTime / 60 + " Min. " + RegionalSettings.RecordSeparator + " " + this.protocol.GetCurrProtocolSerobj().IncubateTemp + "°C";
						break;

					case OperationType.Dispense:
						parameters = "Dispense: ";
						if ( this.protocol.GetMultiplexProtocol( runIndex ).Inject[0] )
						{
							parameters += "Left: " + this.protocol.GetCurrProtocolSerobj().GetVolume( InjectorID.Left ) + " µL" + RegionalSettings.RecordSeparator + " ";
						}

						if ( this.protocol.GetMultiplexProtocol( runIndex ).Inject[1] )
						{
							parameters += "Right: " + this.protocol.GetCurrProtocolSerobj().GetVolume( InjectorID.Right ) + " µL";
						}
						break;
					case OperationType.UserPrompt:
						parameters = "User Prompt";
						break;
					default:
						break;
				}
			}
			return parameters;
		}

		/// <summary>
		/// Plot Lum and FL data
		/// </summary>
		/// <param name="startIndex">start Index</param>
		/// <returns>
		///Returns an int Index value
		/// </returns>
		private int PlotData( int startIndex )
		{
			// Draws a small kinetic graph in each well that has readings, resuming from startIndex
			// and stopping early at the first well still waiting for data.
			ProtocolSerializable protocolSerializable = this.protocol.GetProtocolStep( runIndex );

			List<WellDetails> wellList = protocolSerializable.WellList;

			Graphics g = null;
			int wellIndex;
			ProtocolSerializable prot = this.protocol.GetCurrProtocolSerobj();
			WellGraph graph = null;

			for ( wellIndex = startIndex; wellIndex < wellList.Count; wellIndex++ )
			{
				// Wells fill in order during a run, so the first well without results ends this
				// pass.
				if ( wellList[wellIndex].Result == null || wellList[wellIndex].Result.Count == 0 )
				{
					break;

				}

				// When resuming on the well drawn last time with no new readings since, there is
				// nothing to add.
				if ( wellIndex == lastDataIndex )
				{
					if ( wellList[wellIndex].Result.Count == lastSubDataIndex )
					{
						break;
					}
				}

				// One WellGraph is created per call and reused for every well in it.
				if ( wellIndex == startIndex )
				{
					graph = new WellGraph( this.protocol, this.RunIndex );
				}
				graph.LastPixelIndex = 0;
				Point wellLoc;
				if ( prot.MultiplexProtocolList.Count > 0 )
				{
					wellLoc = this.protocol.WellMapLocation( wellIndex, ( ( Beltetro.Instrument.MultiplexProtocol )prot.MultiplexProtocolList[RunIndex] ).wellMap );

				}
				else
				{
					wellLoc = this.protocol.WellMapLocation( wellIndex, prot.WellMap );

				}
				Color backColor;
				// The graph background matches the row stripe, so the black-keyed bitmap blends
				// with the grid.
				if ( wellLoc.Y % 2 == 0 )
				{
					backColor = ResultPanel.evenColor;
				}
				else
				{
					backColor = ResultPanel.oddColor;
				}
				graph.backColor = backColor;
				graph.wellIndex = wellIndex;
				// UpdateImage reports whether there is anything new to draw for this well.
				bool added = graph.UpdateImage( this.RunIndex );
				if ( added )
				{
					if ( g == null )
					{
						g = this.CreateGraphics();
					}
					// The position uses plate coordinates and cell size with no scroll offset,
					// which fits the full-plate mode that kinetics forces.
					int x = this.gridLeft + 1 + wellLoc.X * this.valueWidth;
					int y = this.gridTop + 1 + wellLoc.Y * this.valueHeight;

					if ( isOutlierWell( wellIndex ) )
					{
						this.DrawOutlierWell( g, wellLoc, true );
					}

					// Black is keyed out, so black pixels of the bitmap stay transparent over the
					// cell.
					ImageAttributes att = new ImageAttributes();
					Bitmap bmp = graph.Image;
					Color colorKey = Color.Black;
					att.SetColorKey( colorKey, colorKey );
					g.DrawImage( bmp,
						new Rectangle( x, y, bmp.Size.Width, bmp.Size.Height ),
						0, 0, bmp.Size.Width, bmp.Size.Height,
						GraphicsUnit.Pixel, att );
				}
				// A well with fewer readings than KineticCount is unfinished. Its count is
				// recorded and the loop stops, so the next update resumes on this well. For
				// example, with KineticCount 10 and 4 readings, lastSubDataIndex becomes 4.
				if ( wellList[wellIndex].Result.Count < protocolSerializable.KineticCount )
				{
					lastSubDataIndex = wellList[wellIndex].Result.Count;
					break;
				}
				else
				{
					// A completed well clears the partial marker before the loop moves on.
					lastSubDataIndex = -1;
				}
			}
			if ( g != null )
			{
				g.Dispose();
			}
			return wellIndex;
		}

		/// <summary>
		/// Gets the values per well
		/// </summary>
		/// <returns>returns values per well</returns>
		public int getValuesPerWell()
		{
			int valuesPerWell;
			// A plain protocol has one value for all runs; multiplex protocols read it from the
			// current run's entry.
			if ( this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0 )
			{
				valuesPerWell = this.protocol.ValuesPerWell;
			}
			else
			{
				valuesPerWell = ( ( Beltetro.Instrument.MultiplexProtocol )this.protocol.GetCurrProtocolSerobj().MultiplexProtocolList[RunIndex] ).valuesPerWell;
			}
			return valuesPerWell;
		}

		// Get Ratio Function 
		private FuncDelegate<float, float, float> GetRatioFunc( string ratioType, ArrayList averageBlank )
		{
			// Returns a function of the two readings that subtracts the blank averages (index 0
			// for the first reading, 1 for the second) before differencing or dividing. An
			// unrecognised ratioType returns null.
			FuncDelegate<float, float, float> ratioFunc = null;
			FuncDelegate<float, float, float> ratioFunc_1_2 = null;
			FuncDelegate<float, float, float> ratioFunc_2_1 = null;
			FuncDelegate<float, float, float> ratioFunc_1D2 = null;
			FuncDelegate<float, float, float> ratioFunc_2D1 = null;

			ratioFunc = null;

			if ( ratioType == "Read1 - Read2" )
			{
				//Get the Read1 - Read2
				if ( ratioFunc_1_2 == null )
				{
					// Example for Read1 / Read2: readings 1.2 and 0.7 with blanks 0.2 and 0.1 give
					// 1.0 / 0.6 ≈ 1.667. A blank-corrected denominator of zero yields infinity or
					// NaN under float rules, not an exception.
					ratioFunc_1_2 = delegate( float arg1, float arg2 )
					{
						return ( arg1 - ( float )averageBlank[0] ) - ( arg2 - ( float )averageBlank[1] );
					};
				}

				ratioFunc = ratioFunc_1_2;
			}
			else if ( ratioType == "Read2 - Read1" )
			{
				//Get the Read2 - Read1
				if ( ratioFunc_2_1 == null )
				{
					ratioFunc_2_1 = delegate( float arg1, float arg2 )
					{
						return ( arg2 - ( float )averageBlank[1] ) - ( arg1 - ( float )averageBlank[0] );
					};
				}
				ratioFunc = ratioFunc_2_1;
			}else if ( ratioType == "Read1 / Read2" )
			{
				//Get the Read1 / Read2
				if ( ratioFunc_1D2 == null )
				{
					ratioFunc_1D2 = delegate( float arg1, float arg2 )
					{
						return ( arg1 - ( float )averageBlank[0] ) / ( arg2 - ( float )averageBlank[1] );
					};
				}
				ratioFunc = ratioFunc_1D2;

			} else if ( ratioType == "Read2 / Read1" )
			{
				//Get the Read2 / Read1
				if ( ratioFunc_2D1 == null )
				{
					ratioFunc_2D1 = delegate( float arg1, float arg2 )
					{
						return ( arg2 - ( float )averageBlank[1] ) / ( arg1 - ( float )averageBlank[0] );
					};
				}
				ratioFunc = ratioFunc_2D1;

			}
			// The returned delegate captures averageBlank, so it reflects the list's contents at
			// the time it is called.
			return ratioFunc;
		}

		// Draw Ratio data
		private int DrawRatioData( int startIndex )
		{
			// Draws one blank-corrected combination of the two readings per well, using the ratio
			// type selected on the parent.
			ProtocolSerializable protocolSerializable = this.protocol.GetProtocolStep( runIndex );

			List<WellDetails> wellList = protocolSerializable.WellList;
			FuncDelegate<float, float, float> ratioFunc = null;
			Graphics g = null;
			string wellMap = null;
			int subCurRunIndex = 0;
			int wellIndex;
			for ( wellIndex = startIndex; wellIndex < wellList.Count; wellIndex++ )
			{
				// Wells without a result list end the pass; the returned index marks where to
				// resume.
				if ( wellList[wellIndex].Result == null )
				{
					break;
				}

				// Setup happens once per call, on the first well: graphics, well map, the sub-run
				// index, the ratio type, the blank averages and the ratio function.
				if ( wellIndex == startIndex )
				{
					g = this.CreateGraphics();
					ProtocolSerializable prot = this.protocol.GetCurrProtocolSerobj();
					if ( prot.MultiplexProtocolList.Count == 0 )
					{
						wellMap = prot.WellMap;
					}
					else
					{
						wellMap = protocolSerializable.WellMap;
					}
					// Position of this run within its protocol step, which selects the pair of
					// readings to combine.
					subCurRunIndex = this.protocol.GetProtocolStepRunIndex( this.runIndex );

					string ratioType = ( ( ResultsTabPanel )( this.Parent ) ).RatioType;
					ArrayList averageBlank;
					try
					{
						// Blank averages are required for every ratio; if they cannot be computed,
						// no ratio is drawn.
						averageBlank = Instrument.getAverageBlankValue( this.protocol, runIndex );
					}
					catch ( System.Exception ex )
					{
						if ( this.Parent is ResultsTabPanel )
						{
							( this.Parent as ResultsTabPanel ).SetRatioDisplay( "Both Readings" );
							this.Parent.Refresh();

						}
						// On failure the parent's ratio choice is reset to both readings before
						// the message; a nonzero step result reports an interrupted run.
						if ( protocolSerializable.Result != 0 )
						{
							Instrument.MsgBox.MessageDialog( "Curve Fitting", "Run was interrupted. Analysis cannot be performed.", MessageBoxIcon.Error );
						}
						else
						{
							Instrument.MsgBox.MessageDialog( "Curve Fitting", ex.Message, MessageBoxIcon.Error );
						}
						// Returning 0 sets lastDataIndex back to the first well.
						return 0;
					}
					ratioFunc = this.GetRatioFunc( ratioType, averageBlank );
				}
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				ArrayList values;
				// Absorbance combines the OD values; other types combine the raw results.
				if ( protocolSerializable.Type == OperationType.Absorbance )
				{
					values = wellList[wellIndex].OD;
				}
				else
				{
					values = wellList[wellIndex].Result;
				}

				if ( values == null || values.Count <= 0 )
				{
					break;

				}

				float ref1value;

				// First-half readings are at index s (the sub-run) and second-half readings at
				// middle + s + 1. The count check requires more than 2s + 1 values before the
				// second reading is read.
				int tempRef1Index = subCurRunIndex * 2 + 1;
				if ( values.Count <= tempRef1Index )
				{
					break;
				}

				// Example: 6 values (3 sub-runs × 2) give middle 2, so sub-run 1 pairs index 1
				// with (2 - 1) + 3 = 4.
				int middle = ( values.Count - 1 ) / 2;
				tempRef1Index = ( middle - subCurRunIndex ) + tempRef1Index;

				ref1value = Convert.ToSingle( values[tempRef1Index] );
				float ref2value = Convert.ToSingle( values[subCurRunIndex] );

				// arg1 receives the first-half reading and arg2 the second-half one, matching
				// averageBlank[0] and [1] in GetRatioFunc.
				float value = ratioFunc( ref2value, ref1value );

				DisplayValue( g, wellLoc, 0, value, false, isOutlierWell( wellIndex ) );
			}
			if ( g != null )
			{
				g.Dispose();
			}
			return wellIndex;
		}

		// Draw non- ratio data 
		private int DrawNonRatioData( int startIndex )
		{
			ProtocolSerializable protocolSerializable = this.protocol.GetProtocolStep( runIndex );
			List<WellDetails> wellList = protocolSerializable.WellList;
			Graphics g = null;
			string wellMap = null;
			int vpw = 0;
			int subCurRunIndex = 0;

			int wellIndex;
			for ( wellIndex = startIndex; wellIndex < wellList.Count; wellIndex++ )
			{
				// A well without results ends this pass, and drawing resumes there next update.
				if ( wellList[wellIndex].Result == null )
				{
					break;
				}

				// Per-call setup runs once, on the first well.
				if ( wellIndex == startIndex )
				{
					g = this.CreateGraphics();
					ProtocolSerializable prot = this.protocol.GetCurrProtocolSerobj();
					if ( prot.MultiplexProtocolList.Count == 0 )
					{
						wellMap = prot.WellMap;
					}
					else
					{
						wellMap = protocolSerializable.WellMap;
					}
					vpw = this.getValuesPerWell();
					subCurRunIndex = this.protocol.GetProtocolStepRunIndex( this.runIndex );
				}
				Point wellLoc = this.protocol.WellMapLocation( wellIndex, wellMap );
				ArrayList values;
				if ( protocolSerializable.Type == OperationType.Absorbance )
				{
					values = wellList[wellIndex].OD;
				}
				else
				{
					values = wellList[wellIndex].Result;
				}

				if ( values == null || values.Count <= 0 )
				{
					break;
				}

				// Multiple reads per well are averaged and shown as one value.
				if ( protocolSerializable.MultiReadsPerWell )
				{
					float sum = this.GetAverageValue( values ); ;
					DisplayValue( g, wellLoc, 0, sum, false, isOutlierWell( wellIndex ) );
				}
				else
				{

					// With 2 readings per well, the first comes from index s and the second from
					// middle + s + 1, as in DrawRatioData. Reading 1 is drawn beside reading 0.
					if ( vpw == 2 )
					{
						if ( values.Count <= subCurRunIndex * 2 )
						{
							break;
						}
						else
						{
							float valueRead;
							// If the previous pass already drew this sub-run's first reading, it
							// is not drawn again.
							if ( this.lastSubDataIndex != subCurRunIndex )
							{
								valueRead = Convert.ToSingle( values[subCurRunIndex] );

								DisplayValue( g, wellLoc, 0, valueRead, false, isOutlierWell( wellIndex ) );
							}
							// The second reading appears only once the list has more than 2s + 1
							// values.
							int tempRef2Index = subCurRunIndex * 2 + 1;
							if ( values.Count > tempRef2Index )
							{
								int middle = ( values.Count - 1 ) / 2;
								tempRef2Index = ( middle - subCurRunIndex ) + tempRef2Index;
								float valueRef2 = Convert.ToSingle( values[tempRef2Index] );

								DisplayValue( g, wellLoc, 1, valueRef2, false, isOutlierWell( wellIndex ) );

								this.lastSubDataIndex = -1;
							}
							else
							{
								// The second reading is still missing, so the sub-run is
								// remembered and the pass stops on this well.
								this.lastSubDataIndex = subCurRunIndex;
								break;
							}
						}
					}
					else
					{
						// With one reading per well, the value for this sub-run sits directly at
						// index s.
						if ( values.Count <= subCurRunIndex )
						{
							break;
						}
						else
						{
							DisplayValue( g, wellLoc, 0, Convert.ToSingle( values[subCurRunIndex] ), false, isOutlierWell( wellIndex ) );
						}
					}
				}

			}
			if ( g != null )
			{
				g.Dispose();
			}
			return wellIndex;
		}

		// Get Average value
		private float GetAverageValue( ArrayList data )
		{
			// An empty list averages to 0. For example, [1, 2, 4] gives 7 / 3 ≈ 2.333.
			float sum = 0;
			if ( data.Count > 0 )
			{
				foreach ( object toFloat in data )
				{
					sum += Convert.ToSingle( toFloat );
				}
				sum = sum / data.Count;
			}
			return sum;
		}

		// Check whether its well index is reference or not
		private bool isReferenceWell( int wellIndex )
		{
			// An index past the end of the well list counts as not a reference well.
			if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList.Count > wellIndex && this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsReference )
			{
				return true;
			}
			return false;
		}

		// Check whether its well index is outlier or not
		private bool isOutlierWell( int wellIndex )
		{
			// An index past the end of the well list counts as not an outlier.
			if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList.Count > wellIndex && this.protocol.GetMultiplexProtocol( runIndex ).WellList[wellIndex].IsOutlier )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// gets the row index 
		/// </summary>
		/// <param name="wellIndex"> index of the well </param>
		/// <returns>
		/// Returns the row index based on value
		/// </returns>
		private int getRow( int wellIndex )
		{
			// Row-major index split. For example, on a 12-column plate, well 27 is in row 2.
			int row = wellIndex / this.PlateColumns( runIndex );

			return row;
		}

		/// <summary>
		/// gets the column index 
		/// </summary>
		/// <param name="wellIndex"> index of the well </param>
		/// <returns>
		/// Returns the column index based on value
		/// </returns>
		private int getColums( int wellIndex )
		{
			// Column part of the same split: on a 12-column plate, well 27 is in column 3.
			int col = wellIndex % this.PlateColumns( runIndex );

			return col;
		}

		/// <summary>
		/// Maps well index to the well list
		/// </summary>
		/// <param name="wellIndex"> index of the well</param>
		/// <returns>
		/// Returns the well list
		/// </returns>
		private int MapWellIndexToWellList( int wellIndex )
		{
			// Counts the set bits before plate position wellIndex, giving the well's position in
			// the well list. For example, bits 1, 0, 1, 1 with wellIndex 3 give 2.
			int wellListIndex = 0;
			BitArray wellMap = this.protocol.getWellMapBits( runIndex );
			for ( int localWellIndex = 0; localWellIndex < wellIndex; localWellIndex++ )
			{
				if ( wellMap[localWellIndex] == true )
				{
					wellListIndex++;
				}
			}

			return wellListIndex;
		}
		#region Controls

		/// <summary>
		/// checks the presence of previous run 
		/// </summary>
		/// <returns></returns>
		internal bool PrevRunLimit()
		{
			// True when there is no earlier run to go back to.
			return ( this.runIndex == 0 );
		}

		/// <summary>
		/// checks the presence of next run
		/// </summary>
		/// <returns></returns>
		internal bool NextRunLimit()
		{
			// Uses the same limits as NextRun, so the button state agrees with what NextRun will
			// do.
			if ( this.protocol.GetCurrProtocolSerobj().NumberOfProtocols > 1 )
			{
				return ( this.runIndex + 1 >= this.TotalRunCount() );
			}
			else
				return ( this.runIndex + 1 >= this.protocol.GetCurrProtocolSerobj().RunCount );
		}
		/// <summary>
		/// checks the presence of right
		/// </summary>
		/// <returns>
		/// Return an bool value
		/// </returns>
		internal bool RightLimit()
		{
			// Matches the condition that stops NextColumn.
			return ( this.firstColumn + this.numColumns >= this.PlateColumns( RunIndex ) );
		}

		/// <summary>
		/// checks the presence of left 
		/// </summary>
		/// <returns>
		/// Returns an bool value
		/// </returns>
		internal bool LeftLimit()
		{
			// Matches the condition that stops PrevColumn.
			return ( this.firstColumn - 1 < 0 );
		}

		/// <summary>
		/// checks the presence of Up 
		/// </summary>
		/// <returns>
		/// Returns an bool value
		/// </returns>
		internal bool UpLimit()
		{
			// Matches the condition that stops PrevRow.
			return ( this.firstRow - 1 < 0 );
		}

		/// <summary>
		/// checks the presence of down 
		/// </summary>
		/// <returns>
		/// Returns an bool value
		/// </returns>
		internal bool DownLimit()
		{
			// Matches the condition that stops NextRow.
			return ( this.firstRow + this.numRows >= this.PlateRows( RunIndex ) );
		}

		/// <summary>
		/// Pen down (Left mouse button down) - records start of drag and
		/// enables MouseMove event to move the sliders
		/// </summary>
		/// <param name="sender"> sender object</param>
		/// <param name="e">MouseEventHandler."Provides data for the Mouse Events"</param>
		protected void ResultPanel_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// Start of a possible drag; MouseMove measures movement from here.
			prevLocX = e.X;
			prevLocY = e.Y;
			shouldPaint = true;
			if ( this.FullPlate == true )
			{
				// Full plate has no scroll, so the pixel offset maps straight to a column.
				clickedWellColIndex = ( e.X - this.gridLeft ) / this.colWidth;
			}
			else
			{
				// Partial view adds the scroll offset. For example, with 101-pixel columns, first
				// column 3 and X 250: (228 + 303) / 101 = plate column 5.
				clickedWellColIndex = ( ( e.X - this.gridLeft ) + ( this.firstColumn * this.colWidth ) ) / this.colWidth;
			}
			if ( this.FullPlate == true )
			{
				clickedWellRowIndex = ( e.Y - this.gridTop ) / this.rowHeight;
			}
			else
			{
				clickedWellRowIndex = ( ( e.Y - this.gridTop ) + ( this.firstRow * this.rowHeight ) ) / this.rowHeight;
			}

			if ( PlateColumns( RunIndex ) == 24 && this.fullPlate == true )
			{
				// Tapping a 24-column full plate zooms into a 6 × 8 window. colWidth and rowHeight
				// keep their full-plate values until the next paint, so the tests below still
				// measure the tap against the 24 × 16 layout.
				this.FullPlate = false;
				// A tap in the top 8 rows shows rows A–H, and any tap below shows rows I–P.
				if ( e.Y < gridTop + 8 * rowHeight )
				{
					firstRow = 0;
				}
				else
				{
					firstRow = 8;
				}

				// Each band of 3 full-plate columns picks a window starting at that band. Taps in
				// the last band also start at column 18, so the window never runs past column 24.
				if ( e.X < gridLeft + 3 * colWidth )
				{
					firstColumn = 0;
				}
				else if ( e.X < gridLeft + 6 * colWidth )
				{
					firstColumn = 3;
				}
				else if ( e.X < gridLeft + 9 * colWidth )
				{
					firstColumn = 6;
				}
				else if ( e.X < gridLeft + 12 * colWidth )
				{
					firstColumn = 9;
				}
				else if ( e.X < gridLeft + 15 * colWidth )
				{
					firstColumn = 12;
				}
				else if ( e.X < gridLeft + 18 * colWidth )
				{
					firstColumn = 15;
				}
				else if ( e.X < gridLeft + 21 * colWidth )
				{
					firstColumn = 18;
				}
				else
				{
					firstColumn = 18;
				}
				( this.Parent as ResultsTabPanel ).UpdateFullBtn();
				this.Invalidate();
				// Plays the action sound to confirm the zoom.
				Sounds s = new Sounds();
				s.Action();

			}


			// emulate sliders for low density plate displays
			this.clickedWellIndex = -1;
			// Counts the mapped wells row by row up to and including the clicked cell. This gives
			// its zero-based well-list index; the inner break stops at the clicked column and the
			// outer loop ends at the clicked row.
			for ( int x = 0; x <= clickedWellRowIndex; x++ )
			{
				for ( int y = 0; y < PlateColumns( RunIndex ); y++ )
				{
					if ( this.InWellMap( x, y, runIndex ) )
					{
						this.clickedWellIndex++;
					}
					if ( x == clickedWellRowIndex && y == clickedWellColIndex )
					{
						break;
					}
				}
			}

			// The scanned-values popup applies to plates of up to 8 columns with scanning, in raw
			// mode. In every other case it is hidden.
			if ( PlateColumns( RunIndex ) <= 8 &&
				this.protocol.GetMultiplexScanning( runIndex ) &&
				Instrument.CurrentStatus.ResultMode == ResultMode.Raw )
			{
				// A click on a well outside the map ends the handler here.
				if ( this.InWellMap( clickedWellRowIndex, clickedWellColIndex, runIndex ) == false )
				{
					return;
				}
				float[] values = this.protocol.GetScannedVales( this.runIndex, this.clickedWellIndex );
				// A popup that has been closed is replaced by a new one before being shown.
				if ( !this.scannedValuesForm.IsOpen )
				{
					this.scannedValuesForm = new ScannedValuesForm();
				}
				this.scannedValuesForm.Show();
				this.scannedValuesForm.UpdateValues( values, this.protocol.GetProtocolStep( this.runIndex ).PlateColumns );
			}
			else
			{
				this.scannedValuesForm.Hide();
			}

			// In analysis mode a tap shows the well's statistics, unless the well is unmapped, an
			// outlier, has a negative concentration or is unselected.
			if ( Instrument.CurrentStatus.ResultMode == ResultMode.Analysis )
			{
				// Update Statistics Form First Since we Calculate for all the Concentration Values.
				// The displayed Stats can then be replaced with a single value, if applicable.

				if ( this.InWellMap( clickedWellRowIndex, clickedWellColIndex, runIndex ) == false )
				{
					return;
				}
				// Outliers and negative concentrations show no statistics.
				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[clickedWellIndex].IsOutlier == true ||
					Instrument.getWellConc( this.protocol, clickedWellIndex, runIndex ) < 0 )
				{
					return;
				}

				// Unselected wells have no statistics.
				if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList[clickedWellIndex].SelectState == SelectState.unselected )
				{
					return;
				}
				string curveFitChoice = this.protocol.GetMultiplexProtocol( runIndex ).CurveFit;
				if ( !this.statsValuesForm.isOpen )
				{
					this.statsValuesForm = new StatisticsValuesForm();
				}
				this.statsValuesForm.Show();
				this.statsValuesForm.DisplayStatisticsValues( this.protocol.GetMultiplexProtocol( runIndex ).WellList[clickedWellIndex], curveFitChoice );
			}
			else
			{
				this.statsValuesForm.Hide();
			}

			// If EndSleepMode returns false, the miss sound plays.
			if ( !UIControls.Sleep.EndSleepMode() )
			{
				// play "miss" sound
				Sounds sound = new Sounds();
				sound.Miss();
			}
		}
		/// <summary>
		/// Refreshes the result panel Page
		/// </summary>
		/// <param name="sender"> Sender Object </param>
		/// <param name="e">MouseEventHandler."Provides data for the Mouse Events"</param>
		protected void ResultPanel_MouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// The recycle bin's position is given in parent coordinates; subtracting this
			// control's location puts it in the same coordinates as the mouse event.
			int top = ( this.Parent as ResultsTabPanel ).recycleBinImgTop - this.Location.Y;
			int bottom = top + ( this.Parent as ResultsTabPanel ).recycleBinImage.Height;
			int left = ( this.Parent as ResultsTabPanel ).recyclyBinImgLeft - this.Location.X;
			int right = left + ( this.Parent as ResultsTabPanel ).recycleBinImage.Width;
			// A well is excluded only when it is released inside the bin, its index is in the
			// list, it is in the map, the view is in raw mode and the well is not already an
			// outlier.
			if ( this.protocol.GetMultiplexProtocol( runIndex ).WellList.Count > this.clickedWellIndex &&
				( e.X > left ) && ( e.X < right )
				&& ( e.Y > top ) && ( e.Y < bottom ) && this.InWellMap( clickedWellRowIndex, clickedWellColIndex, runIndex ) == true
				&& Instrument.CurrentStatus.ResultMode == ResultMode.Raw && this.protocol.GetMultiplexProtocol( runIndex ).WellList[clickedWellIndex].IsOutlier == false )
			{
				DialogFrm dialog = new DialogFrm();
				// The answer is read from DialogResult right after Show.
				dialog.Show( "Outliers", " Exclude this result?", -1, DialogButtons.YesNo, null );
				DialogResult response = dialog.DialogResult;
				if ( response == DialogResult.Yes )
				{
					// Marking the well changes the protocol data, so the opened results file is
					// rewritten and the panel repainted.
					this.protocol.GetMultiplexProtocol( runIndex ).WellList[clickedWellIndex].IsOutlier = true;
					// A live run being shown has no opened file and is not written here.
					if ( ( this.Parent as ResultsTabPanel ).ResultsFileIndex >= 0 )
						Beltetro.Instrument.XMLUtility.SerializeData( ( this.Parent as ResultsTabPanel ).CurrentOpenedResultFile, this.protocol.ProtocolList );
					this.Refresh();
				}
			}
			// Ends the drag so that later mouse moves no longer scroll.
			this.shouldPaint = false;
		}

		/// <summary>
		/// If the mouse is moved and left mouse button is being held
		/// down, move displayed pages 
		/// </summary>
		/// <param name="sender"> Sender object</param>
		/// <param name="e">MouseEventHandler."Provides data for the Mouse Events"</param>
		protected void ResultPanel_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// Scrolling happens only while the button is held after MouseDown.
			if ( shouldPaint == true )
			{
				// Horizontal dragging applies only to 12- and 24-column plates. Each movement past
				// 15 pixels shifts one column, and dragging right reveals earlier columns.
				if ( PlateColumns( RunIndex ) == 12 || PlateColumns( RunIndex ) == 24 )
				{
					// prevLocX moves only after a step, so a long drag scrolls once per 15 pixels
					// travelled.
					if ( ( e.X - prevLocX ) > 15 )
					{
						this.PrevColumn();
						prevLocX = e.X;
					}
					else if ( ( prevLocX - e.X ) > 15 )
					{
						this.NextColumn();
						prevLocX = e.X;
					}
				}

				// Vertical dragging applies only to 16-row plates, with the same 15-pixel step.
				if ( PlateRows( RunIndex ) == 16 )
				{
					if ( ( e.Y - prevLocY ) > 15 )
					{
						this.PrevRow();
						prevLocY = e.Y;
					}
					else if ( ( prevLocY - e.Y ) > 15 )
					{
						this.NextRow();
						prevLocY = e.Y;
					}
				}
				( this.Parent as ResultsTabPanel ).UpdateFullBtn();
			}
		}
		#endregion Mouse Event Recognition



	}
}
