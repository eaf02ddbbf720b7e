/*
 * Stores a grid of objects as a list of rows, each row its own ArrayList, and builds it from
 * delimited text, files or a fill value. Cells are added and removed a whole row or column at a
 * time through a DirectionType, and MatchSize checks each new row or column against the current
 * size first. Empty tables are a special case: the first row or column sets the shape, and
 * CheckZeroCount creates rows before the first column goes in. Conversion methods turn cells into
 * jagged int, double, bool or string arrays, either by cast or by parsing. Rope packs a string
 * array into one char array plus a length per string and unpacks it again.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
    #region Pure Arraylist-based Table

    internal class Table : ICloneable {

        #region Members

        /// <summary>
        /// Each element is an ArrayList holding one row, so the indexer reads rows[row][column].
        /// </summary>
        ArrayList rows = new ArrayList();

        #endregion

        #region Constructors

        internal Table() {
        }

        internal Table(string[] strs, string delims) {
            FromStrings(strs, delims);
        }

        /// <summary>
        /// A blank line still advances counter, so the error message gives the 1-based position in
        /// the input, blank lines included.
        /// </summary>
        private void FromStrings(IEnumerable sv, string delims) {
            int counter = 1;
            try {
                foreach(string line in sv)
                {
                    // Lines whose split yields no words are skipped rather than added as empty
                    // rows.
                    string[] words = StringArray.Split(line, delims);
                    if (words.Length != 0)
                        Add(DirectionType.Bottom, new ArrayList(words));
                    counter++;
                }
            }
            catch (Exception)
            {
                // Any failure while adding, most often MatchSize rejecting a row whose word count
                // differs from the first row's, is reported with the line being read when it
                // failed.
                String message = "Not a valid table. Not all rows have the same number of words.(at line " + counter + ").";
                throw new NMathFormatException(message);
            }

        }

        internal Table(string str, string delims) {
            // The text is split on CR LF only, so each such line becomes one candidate row.
            string pattern = "\r\n";
            string[] lines = StringArray.Split(str, pattern);
            FromStrings(lines, delims);
        }

        /// <summary>
        /// xSize is the row count and ySize the column count; Table(2, 3, 0) gives 2 rows of 3
        /// zeros.
        /// </summary>
        internal Table(int xSize, int ySize, object obj	) {
            ArrayList aRow = new ArrayList();
            for (int i = 0; i < ySize; i++)
                aRow.Add(obj);
            // Each row gets its own copy of aRow, so later changes to one row's list do not show
            // in another, though every cell starts out holding the same obj reference.
            for (int j = 0; j < xSize; j++)
                rows.Add(new ArrayList(aRow));
        }

        internal Table(int xSize, int ySize) : this (xSize, ySize, null) {
        }

        #endregion

        #region Properties

        internal object this[int rowIndex, int colIndex] {
            get {return  ((ArrayList)rows[rowIndex])[colIndex]; }
            set {((ArrayList)rows[rowIndex])[colIndex] = value; }
        }

        internal void Fill(object val) {
            for(int i = 0; i < RowCount; i++) 
                for(int j = 0; j < ColumnCount; j++)
					this[i,j] = val;
        }

        internal int RowCount { get {return rows.Count;} }

        /// <summary>
        /// The width comes from row 0 alone; Add and InsertAt keep the other rows at the same
        /// length through MatchSize.
        /// </summary>
        internal int ColumnCount
        {
            get
            {
                if (rows.Count == 0)
                    return 0;
                else
                    return this.Row(0).Count;
            }
        }

        internal bool IsSquare { get {return RowCount == ColumnCount;} }

        /// <summary>
        /// Only the upper triangle, diagonal included, is checked against its mirror, using each
        /// cell's Equals.
        /// </summary>
        internal bool IsSymmetric {
            get {
                if (!IsSquare)
                    return false;
                for (int i = 0; i < RowCount; i++)
                    for (int j = i; j < ColumnCount; j++)
                        if (!this[i,j].Equals(this[j,i]))
                            return false;
                return true;
            }
        }

        /// <summary>
        /// Returns the stored row list itself, so changes made through it change the table.
        /// </summary>
        internal ICollection Row(int rowIndex) {
            return ((ArrayList)rows[rowIndex]);
        }

        internal string[] StringRow(int rowIndex) {
            return StringArray.ToArray((ArrayList)rows[rowIndex]);
        }

        /// <summary>
        /// Builds a new array, so unlike Row the result is a copy of the column's cell references.
        /// </summary>
        internal ICollection Column(int colIndex) {
            object[] col = new object[RowCount];
            int index = 0;
            foreach (ArrayList aRow in rows)
                col[index++] =  aRow[colIndex];
            return col;
        }

        internal string[] StringColumn(int colIndex) {
            return StringArray.ToArray(this.Column(colIndex));
        }

        #endregion

        #region Methods

        /// <summary>
        /// When the table has no rows or no columns, it is reset to count empty rows, so inserting
        /// a column of 3 items into an empty table yields 3 rows of one cell each.
        /// </summary>
        private void CheckZeroCount(int count) {
            if (RowCount == 0 || ColumnCount == 0) {
                rows.Clear();
                for (int i = 0; i < count; i++)
                    rows.Add(new ArrayList());
            }
        }

        /// <summary>
        /// An empty table accepts any size, which is how the first row or column fixes the table's
        /// shape.
        /// </summary>
        private void MatchSize(DirectionType direction, ICollection c) {
            if (RowCount == 0 || ColumnCount == 0)
                return;

            bool matchFlag = false;
            bool isRow = true;  // flag temporarilly used for message
            int expectLen = 0;  // temporarilly used to hold expect length
            int expectPos = 0;  // temporarilly used to hold expect position
            switch (direction) {
                case DirectionType.Top:
                case DirectionType.Bottom:
                case DirectionType.MiddleRow:
                    expectLen = ColumnCount;
                    // expectPos is the 1-based position the new row would take at the bottom; for
                    // a 3 by 4 table given a 5-word row the message reads "Expect 4 words at row
                    // 4", and MiddleRow reports the same position whatever index is used.
                    expectPos = RowCount + 1;
                    matchFlag = (c.Count == expectLen);
                    break;
                case DirectionType.Left:
                case DirectionType.Right:
                case DirectionType.MiddleColumn:
                    expectLen = RowCount;
                    expectPos = ColumnCount + 1;
                    isRow = false;
                    matchFlag = (c.Count == expectLen);
                    break;
                default:
                    throw new ArgumentException("Invalid direction.");
            }
            if (!matchFlag) {
                // NMathException is thrown here, and FromStrings turns it into an
                // NMathFormatException carrying the line number.
                string message = "Invalid table: size does not match! Expect " + expectLen + " words at " + (isRow? "row " : "column ") + expectPos + ".";
                throw new NMathException(message);
            }

        }

        internal void Add(DirectionType direction, ICollection c) {
            MatchSize(direction, c);
            IEnumerator ie;
            switch (direction) {
                case DirectionType.Bottom:
                    // The collection is copied into a new ArrayList, so the caller's collection is
                    // not stored in the table.
                    rows.Add(new ArrayList(c));
                    break;
                case DirectionType.Top:
                    rows.Insert(0, new ArrayList(c));
                    break;
                case DirectionType.Left:
                    CheckZeroCount(c.Count);
                    ie = c.GetEnumerator();
                    // The enumerator over c advances once per row, so row k receives the k-th
                    // element of c; MatchSize has made the counts equal.
                    foreach(ArrayList aRow in rows) {
                        ie.MoveNext();
                        aRow.Insert(0, ie.Current);             
                    }
                    break;
                case DirectionType.Right:
                    CheckZeroCount(c.Count);
                    ie = c.GetEnumerator();
                    foreach(ArrayList aRow in rows) {
                        ie.MoveNext();
                        aRow.Add(ie.Current);
                    }
                    break;
                default :
                    throw new ArgumentException("Invalid direction.");
            }
        }

        /// <summary>
        /// Returns null on a table with no rows; otherwise returns the removed row list or a new
        /// array holding the removed column's cells.
        /// </summary>
        internal ICollection Remove(DirectionType direction) {
            ICollection cc = null;
            if (RowCount == 0)
                return null;
            switch (direction) {
                case DirectionType.Bottom:
                    cc = Row(RowCount - 1);
                    rows.RemoveAt(RowCount - 1);
                    break;
                case DirectionType.Top:
                    cc = Row(0);
                    rows.RemoveAt(0);
                    break;
                case DirectionType.Left:
                    cc = Column(0);
                    foreach(ArrayList aRow in rows)
                        aRow.RemoveAt(0);
                    break;
                case DirectionType.Right:
                    cc = Column(ColumnCount - 1);
                    foreach(ArrayList aRow in rows)
                        aRow.RemoveAt(aRow.Count - 1);
                    break;
                default : 
                    throw new ArgumentException("Invalid direction.");
            }
            return cc;
        }

        /// <summary>
        /// MiddleRow inserts before row index, and MiddleColumn inserts the k-th element of c
        /// before column index in row k.
        /// </summary>
        internal void InsertAt(DirectionType direction, int index, ICollection c) {
            MatchSize(direction, c);
            IEnumerator ie;
            switch (direction) {
                case DirectionType.MiddleRow:
                    rows.Insert(index, new ArrayList(c));
                    break;
                case DirectionType.MiddleColumn:
                    CheckZeroCount(c.Count);
                    ie = c.GetEnumerator();
                    foreach(ArrayList aRow in rows) {
                        ie.MoveNext();
                        aRow.Insert(index, ie.Current);
                    }
                    break;
                default :
                    throw new ArgumentException("Invalid direction.");
            }
        }

        /// <summary>
        /// Like Remove, but at a given index; returns null when there are no rows.
        /// </summary>
        internal ICollection RemoveAt(DirectionType direction, int index) {
            ICollection cc = null;
            if (RowCount == 0)
                return null;
            switch (direction) {
                case DirectionType.MiddleRow:
                    cc = Row(index);
                    rows.RemoveAt(index);
                    break;
                case DirectionType.MiddleColumn:
                    cc = Column(index);
                    foreach(ArrayList aRow in rows)
                        aRow.RemoveAt(index);
                    break;
                default : 
                    throw new ArgumentException("Invalid direction.");
            }
            return cc;
        }

        /// <summary>
        /// Matching uses each cell's Equals, so a boxed int 1 does not match a boxed double 1.0.
        /// </summary>
        internal void Replace(object obj1, object obj2) {
            for (int i = 0; i < rows.Count; i++) {
                ArrayList aRow = (ArrayList)rows[i];
                for (int j = 0; j < aRow.Count; j++)  
                    if (aRow[j].Equals(obj1))
                        aRow[j] = obj2;
            }
        }

        /// <summary>
        /// Each column becomes a row of the new table; the first Add on the empty result passes
        /// MatchSize without a check and fixes the width for the rest.
        /// </summary>
        internal Table Transpose() {
            Table t = new Table();
            for (int i = 0; i < ColumnCount; i++)
                t.Add(DirectionType.Bottom, Column(i));
            return t;
        }

        #endregion

        #region File IO

        /// <summary>
        /// Each line read from the reader is split and appended as a bottom row; lines with no
        /// words are skipped, and a row of a different length throws from MatchSize.
        /// </summary>
        internal static Table Load(StreamReader sr, string colDelim) {
            Table t = new Table();

            string line = null;
            while ((line = sr.ReadLine()) != null) {
                string[] a = StringArray.Split(line, colDelim);
                if (a.Length != 0)
                    t.Add(DirectionType.Bottom, a);
            }
            return t;
        }

        internal static Table Load(string fileName, string colDelim) {
            Stream instream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            // The file is decoded as ASCII.
            StreamReader sr = new StreamReader(instream, Encoding.ASCII);
            Table t = Load(sr, colDelim);
            sr.Close();
            instream.Close();
            return t;
        }

        internal static Table Load(string fileName, char delimChar) {
            Stream instream = new FileStream(fileName, FileMode.Open);
            StreamReader sr = new StreamReader(instream, Encoding.ASCII);
            Table t = new Table();

            string line = null;
            char[] delims = {delimChar};
            while ((line = sr.ReadLine()) != null) {
                // Splits on the single character with String.Split, which keeps empty fields
                // between adjacent delimiters.
                string[] a = line.Split(delims);
                if (a.Length != 0)
                    t.Add(DirectionType.Bottom, a);
            }
     
            sr.Close();
            instream.Close();
            return t;
        }

        internal void Save(string fileName, string colDelim) {
            // FileMode.Create creates the file or overwrites an existing one.
            Stream outstream = new FileStream(fileName, FileMode.Create);
            StreamWriter sw = new StreamWriter(outstream);
            Save(sw, colDelim);
            sw.Close();
            outstream.Close();
        }

        /// <summary>
        /// Writes one line per row; the writer is left open so the caller owns closing it.
        /// </summary>
        internal void Save(StreamWriter sw, string colDelim) {
            foreach(ArrayList aRow in rows)
                sw.WriteLine(Functions.ToString(aRow, colDelim));
        }

        #endregion

        #region Conversions

        /// <summary>
        /// The cast unboxes each cell, so every cell must hold a boxed int; string cells from
        /// loaded text need ParseInt instead.
        /// </summary>
        internal int[][] ToInt() {
            int[][] aInt = new int[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                aInt[i] = new int[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    aInt[i][j] = (int)this[i, j];
            }
            return aInt;
        }

        /// <summary>
        /// Goes through each cell's ToString, so both string and numeric cells can be converted.
        /// </summary>
        internal int[][] ParseInt() {
            int[][] aInt = new int[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                aInt[i] = new int[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    aInt[i][j] = int.Parse(this[i, j].ToString());
            }
            return aInt;
        }

        internal double[][] ToDouble() {
            double[][] a = new double[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                a[i] = new double[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    a[i][j] = (double)this[i, j];
            }
            return a;
        }

        /// <summary>
        /// double.Parse uses the current culture, so the decimal separator expected depends on the
        /// thread's culture.
        /// </summary>
        internal double[][] ParseDouble() {
            double[][] a = new double[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                a[i] = new double[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    a[i][j] = double.Parse(this[i, j].ToString());
            }
            return a;
        }

        internal bool[][] ToBool() {
            bool[][] a = new bool[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                a[i] = new bool[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    a[i][j] = (bool)this[i, j];
            }
            return a;
        }

        internal bool[][] ParseBool() {
            bool[][] a = new bool[RowCount][];
            for (int i = 0; i < RowCount; i++) {
                a[i] = new bool[ColumnCount];
                for (int j = 0; j < ColumnCount; j++)
                    a[i][j] = bool.Parse(this[i, j].ToString());
            }
            return a;
        }

        /// <summary>
        /// The result is column-major: t2[i] holds column i, so a 2 by 3 table gives 3 arrays of
        /// length 2.
        /// </summary>
        public static implicit operator string[][](Table table) {
            string[][] t2 = new string[table.ColumnCount][];
            for (int i =0; i < t2.Length; i++) {
                t2[i] = new string[table.RowCount];
                for (int j = 0; j < table.rows.Count; j++)
                    t2[i][j] = table[j, i].ToString();
            }
            return t2;
        }

        internal string ToString(string rDelim, string cDelim) {
            return StringArray.ToString(ToStringArray(cDelim), rDelim);
        }

        /// <summary>
        /// Rows are joined with CR LF and cells within a row with a tab.
        /// </summary>
        public override string ToString() {
            string pattern = "\r\n";
            return ToString(pattern,"\t");
        }

        internal string[] ToStringArray(string linker) {
            string[] result = new string[RowCount];
            for (int i = 0; i < RowCount; i++)
                result[i] = Functions.ToString(Row(i), linker);
            return result;
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Each row list is cloned with ArrayList.Clone, which is shallow, so the new table has its
        /// own row lists but shares the cell objects.
        /// </summary>
        public object Clone() {
            Table t = new Table();
            for (int i = 0; i < RowCount; i++)
                 t.rows.Add(((ArrayList)rows[i]).Clone());
            return t;
        }

        #endregion

    }

    #endregion

    #region Rope

    [Serializable]
    internal class Rope {

        // ===============
        // == Members ==
        // ===============

        #region Fields

        char[] rope;
        /// <summary>
        /// lengthArray[i] is the length of the i-th string, and rope holds all strings end to end;
        /// the lengths are what let ToArray find the boundaries again.
        /// </summary>
        int[] lengthArray;

        #endregion

        // ==================
        // == Constructor ==
        // ==================

        #region Constructor

        internal Rope(string[] sArray) {

            lengthArray = new int[sArray.Length];
            for (int i = 0; i < sArray.Length; i++) 
                lengthArray[i] = sArray[i].Length;

            // The buffer is sized to the sum of the lengths, which the copy loop below fills
            // exactly with no gaps.
            rope = new char[IntArray.Sum(lengthArray)];
            int lenSum = 0; 
            for (int i = 0; i < sArray.Length; i++) {
                int len = lengthArray[i];
                // lenSum is the offset where string i begins; for {"ab", "", "cde"} the offsets
                // are 0, 2 and 2, giving the buffer "abcde".
                sArray[i].CopyTo(0, rope, lenSum, len);
                lenSum += len;    
            }
        }
        #endregion

        // ===============
        // == Functions ==
        // ===============

        #region Internal Methods

        internal String[] ToArray() {

            int start = 0;
            string[] sArray = new string[lengthArray.Length]; 
            for (int i = 0; i < lengthArray.Length; i++) {
                int len = lengthArray[i];
                // Walks the buffer with the same running offset as the constructor, so {2, 0, 3}
                // over "abcde" gives back "ab", "" and "cde".
                sArray[i] = new string(rope, start, len);
                start += len;
            }
            return sArray;
        }

        #endregion

    } 

    #endregion
}
