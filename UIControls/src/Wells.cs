using System;
using System.Drawing;

namespace UIControls
{
    /// <summary>
    /// Well model behind a Plate: where each well lies in the plate control, which wells are
    /// selected, the roles the curve-fit pad gives them (blank, standard, unknown, sample), their
    /// groups and colours, and the drawing. Wells are indexed [column, row].
    /// </summary>
    public class Wells
    {
        private const int shadeCount = 4;
        private const string blankGroupId = "blank";

        /// <summary>
        /// Each standard or unknown group takes the next shade; sample groups take a colour of
        /// their own, by the plate's sample colour index (0 to 7).
        /// </summary>
        private static readonly Color[] standardShades = {
            Color.FromArgb(0, 153, 0), Color.FromArgb(51, 204, 51), Color.FromArgb(0, 102, 0), Color.FromArgb(102, 255, 102) };
        private static readonly Color[] unknownShades = {
            Color.FromArgb(0, 102, 204), Color.FromArgb(51, 153, 255), Color.FromArgb(0, 51, 153), Color.FromArgb(102, 178, 255) };
        private static readonly Color[] sampleColors = {
            Color.FromArgb(255, 153, 0), Color.FromArgb(153, 51, 204), Color.FromArgb(0, 153, 153), Color.FromArgb(255, 102, 178),
            Color.FromArgb(153, 102, 51), Color.FromArgb(153, 153, 0), Color.FromArgb(204, 0, 0), Color.FromArgb(0, 204, 255) };
        private static readonly Color blankColor = Color.FromArgb(128, 128, 128);
        private static readonly Color selectedColor = Color.FromArgb(0, 51, 153);
        private static readonly Color hiliteColor = Color.Yellow;

        private Plate plate;
        private SkinPanel skin;
        private Well[,] allWells;
        private int wellCount;
        private int rows;
        private int cols;
        private int top;
        private int left;
        private int bottom;
        private int right;

        private int unknownShade;
        private int standardShade;
        private int sampleShade;

        // Layout: a band of column numbers on top, one of row letters on the left, then the wells.
        private Size layoutSize;
        private int header;
        private int wellWidth;
        private int wellHeight;

        private Font labelFont = new Font("Tahoma", 8, FontStyle.Regular);
        private Pen wellPen = new Pen(Color.Black, 1);
        private Pen groupPen = new Pen(Color.Red, 3);
        private Brush labelBrush = new SolidBrush(Color.Black);
        private Brush shadowBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

        public Wells(Plate plate)
        {
            this.plate = plate;
            WellCount = 96;
        }

        /// <summary>
        /// 6, 12, 24, 48, 96 or 384 wells in 2x3, 3x4, 4x6, 6x8, 8x12 or 16x24 rows by columns. A
        /// new count starts with every well cleared; the same count keeps the wells as they are.
        /// </summary>
        public int WellCount
        {
            get { return wellCount; }
            set
            {
                if (value == wellCount)
                {
                    return;
                }
                switch (value)
                {
                    case 6: rows = 2; cols = 3; break;
                    case 12: rows = 3; cols = 4; break;
                    case 24: rows = 4; cols = 6; break;
                    case 48: rows = 6; cols = 8; break;
                    case 96: rows = 8; cols = 12; break;
                    case 384: rows = 16; cols = 24; break;
                    default: throw new ArgumentException("Invalid well count", "value");
                }
                wellCount = value;
                allWells = new Well[cols, rows];
                for (int col = 0; col < cols; col++)
                {
                    for (int row = 0; row < rows; row++)
                    {
                        ResetWellParams(col, row);
                    }
                }
                top = 0;
                left = 0;
                bottom = rows;
                right = cols;
                layoutSize = Size.Empty;
            }
        }

        public int Rows
        {
            get { return rows; }
        }

        public int Cols
        {
            get { return cols; }
        }

        public int LastCol
        {
            get { return cols - 1; }
        }

        public int LastRow
        {
            get { return rows - 1; }
        }

        public Well[,] AllWells
        {
            get { return allWells; }
        }

        /// <summary>
        /// The area the marking buttons act on: the wells last touched, or the whole plate when
        /// set from 0 to Rows and Cols. Bottom and Right are inclusive and held to the plate.
        /// </summary>
        public int Top
        {
            get { return top; }
            set { top = value; }
        }

        public int Left
        {
            get { return left; }
            set { left = value; }
        }

        public int Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        public int Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// The pad's skin; the plate takes its background from the normal art and each selected
        /// or highlighted well from the down art.
        /// </summary>
        public SkinPanel Skin
        {
            set
            {
                skin = value;
                plate.Invalidate();
            }
        }

        #region Well state

        public bool IsReference(int col, int row)
        {
            return allWells[col, row].isReference;
        }

        public bool IsSelected(int col, int row)
        {
            return allWells[col, row].isSelected;
        }

        public bool IsColSelected(int col)
        {
            for (int row = 0; row < rows; row++)
            {
                if (!allWells[col, row].isSelected)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsRowSelected(int row)
        {
            for (int col = 0; col < cols; col++)
            {
                if (!allWells[col, row].isSelected)
                {
                    return false;
                }
            }
            return true;
        }

        public SelectState SelectionState(int col, int row)
        {
            // A map sets isSelected alone, so a plain well's state follows that flag.
            if (allWells[col, row].selectState == SelectState.unselected || allWells[col, row].selectState == SelectState.selected)
            {
                return allWells[col, row].isSelected ? SelectState.selected : SelectState.unselected;
            }
            return allWells[col, row].selectState;
        }

        public void SetReference(int col, int row, bool state)
        {
            allWells[col, row].isReference = state;
            allWells[col, row].redraw = true;
        }

        public void SetSelected(int col, int row, bool state)
        {
            allWells[col, row].isSelected = state;
            allWells[col, row].redraw = true;
        }

        public void SetAssigned(int col, int row, bool state)
        {
            allWells[col, row].isAssigned = state;
            allWells[col, row].redraw = true;
        }

        public void SetSample(int col, int row, bool state)
        {
            allWells[col, row].isSample = state;
            allWells[col, row].redraw = true;
        }

        public void SetSelectedGroup(int col, int row, bool state)
        {
            allWells[col, row].isSelectedGroup = state;
            allWells[col, row].redraw = true;
        }

        public void SetShadow(int col, int row, bool state)
        {
            allWells[col, row].isShadow = state;
            allWells[col, row].redraw = true;
        }

        public void SetSelectedState(int col, int row, SelectState state)
        {
            allWells[col, row].selectState = state;
            allWells[col, row].redraw = true;
        }

        /// <summary>
        /// Clears the well's groups and values; the path length starts at the pad's default and
        /// the extinction coefficient at dsDNA.
        /// </summary>
        public void ResetWellParams(int col, int row)
        {
            allWells[col, row].standardReplicateGroupId = "";
            allWells[col, row].sampleGroupId = "";
            allWells[col, row].concDil = 0;
            allWells[col, row].volume = PlatePadCurveFit.DefaultVolumeValue;
            allWells[col, row].extCoeff = "dsDNA";
            allWells[col, row].extCoeffManual = false;
            allWells[col, row].sampleColorIndex = 0;
            allWells[col, row].red = 0;
            allWells[col, row].green = 0;
            allWells[col, row].blue = 0;
            allWells[col, row].redraw = true;
        }

        public PlateSelection GetPlateSelection()
        {
            int selected = 0;
            foreach (Well well in allWells)
            {
                if (well.isSelected)
                {
                    selected++;
                }
            }
            if (selected == 0)
            {
                return PlateSelection.empty;
            }
            return (selected == wellCount) ? PlateSelection.full : PlateSelection.partial;
        }

        #endregion

        #region Touch

        /// <summary>
        /// Tells what lies under a point: the corner (All), a column number (Columns), a row
        /// letter (Rows) or a well (Wells); Off outside them. col and row always come back inside
        /// the plate, the nearest well to the point.
        /// </summary>
        public Hiliting HitWell(int x, int y, ref int col, ref int row)
        {
            Layout();
            col = Clamp((x - header) / wellWidth, cols);
            row = Clamp((y - header) / wellHeight, rows);
            bool inCols = x >= header && x < header + cols * wellWidth;
            bool inRows = y >= header && y < header + rows * wellHeight;
            if (x < header && y < header)
            {
                col = 0;
                row = 0;
                return Hiliting.All;
            }
            if (y < header && inCols)
            {
                row = 0;
                return Hiliting.Columns;
            }
            if (x < header && inRows)
            {
                col = 0;
                return Hiliting.Rows;
            }
            if (inCols && inRows)
            {
                return Hiliting.Wells;
            }
            return Hiliting.Off;
        }

        public void HiliteWell(int col, int row, SelectState state, Hiliting hiliting)
        {
            HiliteWellRect(col, row, col, row, state, hiliting);
        }

        /// <summary>
        /// Highlights the wells between two corners, in any order, and makes them the working
        /// area.
        /// </summary>
        public void HiliteWellRect(int col1, int row1, int col2, int row2, SelectState state, Hiliting hiliting)
        {
            col1 = Clamp(col1, cols);
            col2 = Clamp(col2, cols);
            row1 = Clamp(row1, rows);
            row2 = Clamp(row2, rows);
            left = Math.Min(col1, col2);
            right = Math.Max(col1, col2);
            top = Math.Min(row1, row2);
            bottom = Math.Max(row1, row2);
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    allWells[col, row].isHilited = (col >= left && col <= right && row >= top && row <= bottom);
                }
            }
            plate.Invalidate();
        }

        /// <summary>
        /// Gives the highlighted wells the new state. Wells with a role (assigned or sample) keep
        /// it and stay selected; the others become unselected, selected or a reference. A standard
        /// or unknown state, from a touch that started on such a well, selects the others.
        /// </summary>
        public void SelectHilitedWells(SelectState state)
        {
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (!allWells[col, row].isHilited)
                    {
                        continue;
                    }
                    allWells[col, row].isHilited = false;
                    allWells[col, row].redraw = true;
                    if (allWells[col, row].isAssigned || allWells[col, row].isSample)
                    {
                        allWells[col, row].isSelected = true;
                    }
                    else if (state == SelectState.unselected)
                    {
                        allWells[col, row].isSelected = false;
                        allWells[col, row].isReference = false;
                        allWells[col, row].selectState = SelectState.unselected;
                    }
                    else
                    {
                        allWells[col, row].isSelected = true;
                        allWells[col, row].isReference = (state == SelectState.reference);
                        allWells[col, row].selectState = (state == SelectState.reference) ? SelectState.reference : SelectState.selected;
                    }
                }
            }
            plate.Invalidate();
        }

        #endregion

        #region Roles and groups

        /// <summary>
        /// Gives the selected wells of the working area a role: a blank (group "blank"), a
        /// standard "S&lt;n&gt;" or an unknown "U&lt;n&gt;" (dilution 1), or with sample set the
        /// sample group "G&lt;n&gt;" in colour colorIndex. True if any well was marked.
        /// </summary>
        public bool MarkWells(SelectState state, int counter, bool sample, int colorIndex)
        {
            bool marked = false;
            for (int col = Clamp(left, cols); col <= Clamp(right, cols); col++)
            {
                for (int row = Clamp(top, rows); row <= Clamp(bottom, rows); row++)
                {
                    if (!allWells[col, row].isSelected)
                    {
                        continue;
                    }
                    if (sample)
                    {
                        allWells[col, row].isSample = true;
                        allWells[col, row].isAssigned = false;
                        allWells[col, row].isReference = false;
                        allWells[col, row].sampleGroupId = "G" + counter;
                        allWells[col, row].standardReplicateGroupId = "";
                        allWells[col, row].sampleColorIndex = colorIndex;
                        SetColor(col, row, sampleColors[colorIndex % sampleColors.Length]);
                    }
                    else
                    {
                        allWells[col, row].isSample = false;
                        allWells[col, row].isAssigned = true;
                        allWells[col, row].isReference = (state == SelectState.reference);
                        allWells[col, row].sampleGroupId = "";
                        switch (state)
                        {
                            case SelectState.reference:
                                allWells[col, row].standardReplicateGroupId = blankGroupId;
                                allWells[col, row].concDil = 0;
                                SetColor(col, row, blankColor);
                                break;
                            case SelectState.unknown:
                                allWells[col, row].standardReplicateGroupId = "U" + counter;
                                allWells[col, row].concDil = 1;
                                SetColor(col, row, unknownShades[unknownShade]);
                                break;
                            default:
                                allWells[col, row].standardReplicateGroupId = "S" + counter;
                                allWells[col, row].concDil = 0;
                                SetColor(col, row, standardShades[standardShade]);
                                break;
                        }
                    }
                    allWells[col, row].selectState = state;
                    allWells[col, row].isShadow = true;
                    marked = true;
                }
            }
            plate.Invalidate();
            return marked;
        }

        /// <summary>
        /// Makes the selected wells of sample groupId in the area a replicate group "S&lt;n&gt;"
        /// of that sample. True if any well was marked.
        /// </summary>
        public bool MarkWellsReplicate(int top, int left, int bottom, int right, int counter, string groupId)
        {
            bool marked = false;
            for (int col = Clamp(left, cols); col <= Clamp(right, cols); col++)
            {
                for (int row = Clamp(top, rows); row <= Clamp(bottom, rows); row++)
                {
                    if (allWells[col, row].isSelected && allWells[col, row].isSample && allWells[col, row].sampleGroupId == groupId)
                    {
                        allWells[col, row].isAssigned = true;
                        allWells[col, row].selectState = SelectState.standard;
                        allWells[col, row].standardReplicateGroupId = "S" + counter;
                        allWells[col, row].concDil = 0;
                        allWells[col, row].isShadow = true;
                        marked = true;
                    }
                }
            }
            plate.Invalidate();
            return marked;
        }

        /// <summary>
        /// Unselects the wells of the area and takes their roles and values away.
        /// </summary>
        public void ClearWells(int top, int left, int bottom, int right)
        {
            for (int col = Clamp(left, cols); col <= Clamp(right, cols); col++)
            {
                for (int row = Clamp(top, rows); row <= Clamp(bottom, rows); row++)
                {
                    allWells[col, row].isSelected = false;
                    allWells[col, row].isReference = false;
                    allWells[col, row].isAssigned = false;
                    allWells[col, row].isSample = false;
                    allWells[col, row].isSelectedGroup = false;
                    allWells[col, row].isShadow = false;
                    allWells[col, row].selectState = SelectState.unselected;
                    ResetWellParams(col, row);
                }
            }
            plate.Invalidate();
        }

        /// <summary>
        /// True if the well has a role in group groupId of sample sampleGroupId.
        /// </summary>
        private bool InGroup(int col, int row, string groupId, string sampleGroupId)
        {
            return allWells[col, row].isAssigned
                && allWells[col, row].standardReplicateGroupId == groupId
                && allWells[col, row].sampleGroupId == sampleGroupId;
        }

        /// <summary>
        /// Writes a value to every well of the group of the top-left well of the working area
        /// and returns it as stored. Renaming the group also gives its wells concDil.
        /// </summary>
        public string EditGroup(WellParams param, string value, float concDil)
        {
            string groupId = allWells[left, top].standardReplicateGroupId;
            string sampleGroupId = allWells[left, top].sampleGroupId;
            string stored = value;
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (!InGroup(col, row, groupId, sampleGroupId))
                    {
                        continue;
                    }
                    switch (param)
                    {
                        case WellParams.standardReplicateGroupId:
                            allWells[col, row].standardReplicateGroupId = value;
                            allWells[col, row].concDil = concDil;
                            break;
                        case WellParams.sampleGroupId:
                            allWells[col, row].sampleGroupId = value;
                            break;
                        case WellParams.concDil:
                            allWells[col, row].concDil = Convert.ToSingle(value);
                            stored = allWells[col, row].concDil.ToString();
                            break;
                        case WellParams.volume:
                            allWells[col, row].volume = Convert.ToSingle(value);
                            stored = allWells[col, row].volume.ToString();
                            break;
                        case WellParams.extCoeff:
                            allWells[col, row].extCoeff = value;
                            break;
                    }
                    allWells[col, row].redraw = true;
                }
            }
            plate.Invalidate();
            return stored;
        }

        public string EditGroup(WellParams param, bool value, float concDil)
        {
            string groupId = allWells[left, top].standardReplicateGroupId;
            string sampleGroupId = allWells[left, top].sampleGroupId;
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (param == WellParams.extCoeffManual && InGroup(col, row, groupId, sampleGroupId))
                    {
                        allWells[col, row].extCoeffManual = value;
                    }
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// The concentration or dilution of a group of that name in the same sample, or else the
        /// top-left well's own, so a renamed group keeps its value.
        /// </summary>
        public float FindConcDilForGroupId(string groupId)
        {
            string sampleGroupId = allWells[left, top].sampleGroupId;
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (InGroup(col, row, groupId, sampleGroupId))
                    {
                        return allWells[col, row].concDil;
                    }
                }
            }
            return allWells[left, top].concDil;
        }

        public void EditSampleGroup(string oldGroupId, string newGroupId)
        {
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (allWells[col, row].isSample && allWells[col, row].sampleGroupId == oldGroupId)
                    {
                        allWells[col, row].sampleGroupId = newGroupId;
                    }
                }
            }
        }

        /// <summary>
        /// Outlines the wells of a group (of the top-left well's sample); "" outlines none.
        /// </summary>
        public void HilitGroup(string groupId)
        {
            string sampleGroupId = allWells[left, top].sampleGroupId;
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    SetSelectedGroup(col, row, groupId != "" && InGroup(col, row, groupId, sampleGroupId));
                }
            }
            plate.Invalidate();
        }

        public void DeselectGroup(string groupId)
        {
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (allWells[col, row].standardReplicateGroupId == groupId)
                    {
                        SetSelectedGroup(col, row, false);
                    }
                }
            }
            plate.Invalidate();
        }

        public void ChangeUnknownShade()
        {
            unknownShade = (unknownShade + 1) % shadeCount;
        }

        public void ChangeStandardShade()
        {
            standardShade = (standardShade + 1) % shadeCount;
        }

        /// <summary>
        /// Takes the colour index of the next sample group; MarkWells is given the same index.
        /// </summary>
        public void ChangeSampleShade(int colorIndex)
        {
            sampleShade = colorIndex;
        }

        public void ResetColorShades()
        {
            unknownShade = 0;
            standardShade = 0;
            sampleShade = 0;
        }

        /// <summary>
        /// Drops the marks of the wells marked since the pad was opened.
        /// </summary>
        public void ResetShadow()
        {
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    SetShadow(col, row, false);
                }
            }
            plate.Invalidate();
        }

        public void SaveOrigWells(Well[,] origWells)
        {
            Array.Copy(allWells, origWells, allWells.Length);
        }

        public void RestoreOrigWells(Well[,] origWells)
        {
            Array.Copy(origWells, allWells, allWells.Length);
            ReDrawPlate();
        }

        /// <summary>
        /// False if a well with a role has a zero field the fit needs: none for Measurement,
        /// the concentration, dose or dilution for the others, and for OD 260/280 also the path
        /// length and a manual extinction coefficient.
        /// </summary>
        public bool ValidateFields(string curveFit)
        {
            if (curveFit == "Measurement")
            {
                return true;
            }
            foreach (Well well in allWells)
            {
                if (!well.isAssigned || well.isReference)
                {
                    continue;
                }
                if (well.concDil == 0)
                {
                    return false;
                }
                if (curveFit == "OD 260/280")
                {
                    float extCoeff;
                    if (well.volume == 0 || (well.extCoeffManual && (!float.TryParse(well.extCoeff, out extCoeff) || extCoeff == 0)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion

        #region Drawing

        public void ChangePlateSize(Size size, bool redraw)
        {
            Layout(size);
            if (redraw)
            {
                ReDrawPlate();
            }
        }

        public void ReDrawPlate()
        {
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    allWells[col, row].redraw = true;
                }
            }
            layoutSize = Size.Empty;
            plate.Invalidate();
        }

        private void Layout()
        {
            if (plate.Size != layoutSize)
            {
                Layout(plate.Size);
            }
        }

        private void Layout(Size size)
        {
            header = Math.Min(size.Width, size.Height) / 14;
            wellWidth = Math.Max(1, (size.Width - header) / cols);
            wellHeight = Math.Max(1, (size.Height - header) / rows);
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    allWells[col, row].rect = new Rectangle(header + col * wellWidth, header + row * wellHeight, wellWidth, wellHeight);
                }
            }
            layoutSize = size;
        }

        /// <summary>
        /// Draws the whole plate, or with all false only the wells changed since the last draw.
        /// </summary>
        public void DrawPlate(Graphics g, bool all)
        {
            Layout();
            if (all)
            {
                if (skin != null)
                {
                    skin.RectangleDraw(g, new Rectangle(0, 0, layoutSize.Width, layoutSize.Height), false);
                }
                for (int col = 0; col < cols; col++)
                {
                    g.DrawString((col + 1).ToString(), labelFont, labelBrush, header + col * wellWidth + 2, 2);
                }
                for (int row = 0; row < rows; row++)
                {
                    g.DrawString(((char)('A' + row)).ToString(), labelFont, labelBrush, 2, header + row * wellHeight + 2);
                }
            }
            for (int col = 0; col < cols; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if (all || allWells[col, row].redraw)
                    {
                        DrawWell(g, allWells[col, row]);
                        allWells[col, row].redraw = false;
                    }
                }
            }
        }

        private void DrawWell(Graphics g, Well well)
        {
            if (skin != null)
            {
                skin.RectangleDraw(g, well.rect, well.isSelected || well.isHilited);
            }
            int inset = Math.Max(1, well.rect.Width / 8);
            Rectangle circle = Rectangle.Inflate(well.rect, -inset, -inset);
            if (well.isShadow)
            {
                g.FillEllipse(shadowBrush, circle.X + 2, circle.Y + 2, circle.Width, circle.Height);
            }
            using (SolidBrush brush = new SolidBrush(WellColor(well)))
            {
                g.FillEllipse(brush, circle);
            }
            g.DrawEllipse(well.isSelectedGroup ? groupPen : wellPen, circle);
            // Names are shown where a well is wide enough for three characters.
            if (well.rect.Width >= 30 && well.isAssigned && !string.IsNullOrEmpty(well.standardReplicateGroupId))
            {
                string name = well.standardReplicateGroupId.Length > 3 ? well.standardReplicateGroupId.Substring(0, 3) : well.standardReplicateGroupId;
                g.DrawString(name, labelFont, labelBrush, circle.X + 2, circle.Y + circle.Height / 2 - 6);
            }
        }

        private Color WellColor(Well well)
        {
            if (well.isHilited)
            {
                return hiliteColor;
            }
            if (well.isAssigned || well.isSample)
            {
                return Color.FromArgb(well.red, well.green, well.blue);
            }
            if (well.isReference)
            {
                return blankColor;
            }
            return well.isSelected ? selectedColor : Color.White;
        }

        /// <summary>
        /// A small picture of the plate for the plate button: selected wells dark, the others
        /// white, at least 2 pixels a well.
        /// </summary>
        public Bitmap CreateIcon()
        {
            int cell = Math.Max(2, 48 / cols);
            Bitmap icon = new Bitmap(cols * cell + 1, rows * cell + 1);
            using (Graphics g = Graphics.FromImage(icon))
            {
                g.Clear(Color.White);
                for (int col = 0; col < cols; col++)
                {
                    for (int row = 0; row < rows; row++)
                    {
                        if (allWells[col, row].isSelected)
                        {
                            using (SolidBrush brush = new SolidBrush(WellColor(allWells[col, row])))
                            {
                                g.FillRectangle(brush, col * cell, row * cell, cell, cell);
                            }
                        }
                    }
                }
                g.DrawRectangle(Pens.Black, 0, 0, icon.Width - 1, icon.Height - 1);
            }
            return icon;
        }

        #endregion

        private void SetColor(int col, int row, Color color)
        {
            allWells[col, row].red = color.R;
            allWells[col, row].green = color.G;
            allWells[col, row].blue = color.B;
        }

        private static int Clamp(int value, int count)
        {
            return Math.Max(0, Math.Min(value, count - 1));
        }
    }
}
