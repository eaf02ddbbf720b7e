/*
 * Holds tabular data as a list of typed columns plus a parallel list of row keys, where Rows is
 * the key count and Cols the column count. Constructors fill the frame from column arrays, a
 * DoubleMatrix, a DataTable or delimited text parsed into a Table. Every column added through
 * AddColumn or InsertColumn passes CheckColumn, which gives an empty frame fresh default keys or
 * requires the new column to match Rows. Row operations change the key list and each column at the
 * same index so positions stay aligned. Sub-frame indexers, cleaning, sorting and Tabulate build
 * on those primitives, and Save, ToString and Load round-trip the frame through Table.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// The row keys in rowKeys_ and the cells of every column in columns_ are matched by position, so
  /// each column's Count is meant to equal Rows. Methods that add, insert, remove, swap or permute
  /// rows touch the key list and every column together to keep that alignment.
  /// </summary>
  [Serializable]
  public class DataFrame: ICloneable
  {
    #region Serialization Methods
    
    private const string nameName_ = "Name";
    private const string createDateName_ = "CreateDate";
    private const string rowKeyHeaderName_ = "RowKeyHeader";
    private const string rowKeysName_ = "RowKeys";
    private const string columnsName_ = "Columns";

    #endregion

    #region Constructors

    /// <summary>
    /// Every other constructor chains here first, so columns_ and rowKeys_ are non-null before any
    /// column or row is added. The creation time is the local clock at construction.
    /// </summary>
    public DataFrame()
    {
      creationDate_ = DateTime.Now;
      columns_ = new DFColumnList();
      rowKeys_ = new ArrayList();
    }

    /// <summary>
    /// Columns go through AddColumn one at a time. The first column sets default keys to match its
    /// length, and each later column must have that same length or a MismatchedSizeException is
    /// thrown.
    /// </summary>
    public DataFrame(DFColumn[] columns)
      : this()
    {
      for ( int i = 0; i < columns.Length; i++ )
        AddColumn(columns[i]);
    }

    /// <summary>
    /// The key count is checked only after all columns are added, because Rows then reflects the
    /// default keys created from the first column. With three columns of 4 cells, rowKeys must hold
    /// exactly 4 items, which then replace the defaults. With no columns Rows is 0, so rowKeys must
    /// be empty.
    /// </summary>
    public DataFrame(DFColumn[] columns, ICollection rowKeys)
      : this()
    {
      for ( int i = 0; i < columns.Length; i++ )
        AddColumn(columns[i]);
      if ( Rows != rowKeys.Count )
        throw new InvalidArgumentException(
          "Unequal length of row keys when constructing DataFrame.");
      rowKeys_.Clear();
      rowKeys_.AddRange(rowKeys);
    }

    /// <summary>
    /// Each matrix column becomes a DFNumericColumn named by the name at the same position. The
    /// name count is checked before any column is added, so a mismatch leaves the frame empty.
    /// </summary>
    public DataFrame(DoubleMatrix A, string[] colNames)
      : this()
    {
      if ( colNames.Length != A.Cols )
        throw new MismatchedSizeException(
          "Cannot construct data frame: number of column names does not equal number of columns.");
      for ( int i = 0; i < A.Cols; i++ )
        AddColumn(new DFNumericColumn(colNames[i], A.Col(i)));
    }

    /// <summary>
    /// Columns are created empty from the table schema first, because
    /// AddColumns(DataColumnCollection) refuses to add columns once rows exist. Each DataRow is
    /// then appended with the key Rows+1, numbering rows by their position.
    /// </summary>
    public DataFrame(DataTable dt)
      : this()
    {
      name_ = dt.TableName;
      AddColumns(dt.Columns);
      AddRows(dt.Rows);
    }

    /// <summary>
    /// The keys are paired with the rows by position, and AddRows rejects the call unless both have
    /// the same count.
    /// </summary>
    public DataFrame(DataTable dt, object[] rowKeys)
      : this()
    {
      name_ = dt.TableName;
      AddColumns(dt.Columns);
      AddRows(rowKeys, dt.Rows);
    }

    /// <summary>
    /// DataColumnCollection.IndexOf returns -1 for a name the table does not contain, and that
    /// value is passed on as the key column index.
    /// </summary>
    public DataFrame(DataTable dt, string columnName)
      : this(dt, dt.Columns.IndexOf(columnName))
    {
    }

    /// <summary>
    /// Every column except keyColumn becomes a data column. Each row's value in keyColumn then
    /// becomes that row's key, and its other fields fill the remaining columns in order.
    /// </summary>
    public DataFrame(DataTable dt, int keyColumn)
      : this()
    {
      name_ = dt.TableName;
      DataColumnCollection cols = dt.Columns;
      for ( int i = 0; i < cols.Count; i++ )
        if ( i != keyColumn ) AddColumn(cols[i]);
      AddRows(keyColumn, dt.Rows);
    }

    /// <summary>
    /// Uses the text format that Save and ToString write by default: a header row, a leading key
    /// column, tab-separated values, and value parsing turned on.
    /// </summary>
    public DataFrame(string str)
      : this(str, true, true, "\t", true)
    {
    }

    /// <summary>
    /// The text is split into a Table on the given delimiter, and the internal Table constructor
    /// below builds the columns and keys.
    /// </summary>
    public DataFrame(string str, bool hasHeader, bool hasRowKeys,
      string delimiter, bool parse)
      : this(new Table(str, delimiter), hasHeader, hasRowKeys, parse)
    {
    }

    /// <summary>
    /// When hasRowKeys is set, table column 0 holds the keys, so data columns start at index 1. The
    /// generated name "V" plus a number counts from the first data column: with keys present, table
    /// column 1 gets V1, table column 2 gets V2, and so on.
    /// </summary>
    internal DataFrame(Table table, bool hasHeader, bool hasRowKeys, bool parse)
      : this()
    {
      int currColIndex = (hasRowKeys) ? 1 : 0;
      for ( int i = currColIndex; i < table.ColumnCount; i++ )
      {
        DFColumn col = DFColumn.Parse(
          table.Column(i), hasHeader, "V" + (i-currColIndex+1), parse);
        AddColumn(col);
      }

      // By this point AddColumn has given the frame default keys sized to the first data column.
      // SetRowKeys therefore requires the key column, minus its header cell, to have that same
      // length. When the table has no data columns there are no keys yet, so any count is
      // accepted.
      if ( hasRowKeys )
      {
        ArrayList rowKeys = new ArrayList(table.Column(0));
        if ( hasHeader ) 
        {
          // With a header, the first cell of the key column is its title and not a key. It is
          // stored as the key header and removed, so key i lines up with data row i.
          rowKeyHeader_ = rowKeys[0].ToString();
          rowKeys.RemoveAt(0);
        }
        SetRowKeys(rowKeys);
      }
      else
        IndexRowKeys();
    }
    #endregion

    #region Public Properties

    public int Cols
    {
      get { return columns_.Count; }
    }

    /// <summary>
    /// Gets the data frame column names 
    /// </summary>
    public string[] ColumnNames
    {
      get 
      {
        // The result is a fresh array, so writing into it does not rename any column. Names come
        // from each column's Name, which can differ from the display Label returned by
        // ColumnHeaders.
        string[] colNames = new string[columns_.Count];
        int counter = 0;
        foreach ( DFColumn col in columns_ )
          colNames[counter++] = col.Name;
        return colNames;
      }
    }

    /// <summary>
    /// Gets or sets the data frame column labels 
    /// </summary>
    public string[] ColumnHeaders
    {
      get 
      {
        // Headers are the columns' Label values, used as captions in ToDataTable and as the header
        // row in ToTable. They are separate from the Name values that lookups by name use.
        string[] labels = new string[Cols];
        for ( int i = 0; i < labels.Length; i++ )
          labels[i] = columns_[i].Label;
        return labels;
      }

      set 
      {
        // The whole array is checked before any label is changed, so a wrong-length array leaves
        // every label untouched.
        if ( value.Length != Cols )
          throw new MismatchedSizeException(
            "Number of data frame column labels does not match the number of columns.");
        for ( int i = 0; i < Cols; i++ )
          this[i].Label = value[i];
      }
    }

    public DateTime CreateDate 
    {
      // Set once in the default constructor and copied by Clone. Frames built by the sub-frame
      // indexers, GetRows and GetColumns get their own creation time.
      get { return creationDate_; }
    }

    /// <summary>
    /// Name of the data frame.
    /// </summary>
    /// <remarks>
    /// By default, the name of the data frame is this class' type name
    /// in the form NMath.Stats.DataFrame.
    /// </remarks>
    public string Name
    {
      get
      {
        // A null name_ falls back to the constant Type string, so assigning null restores the
        // default. ToDataTable and OpenInEditor read name_ directly and use their own fallbacks
        // instead.
        if ( name_ == null )
          return Type;
        else
          return name_;
      }
      set { name_ = value; }
    }

    public int Rows
    {
      // Rows is counted from the key list, not from a column. A frame whose columns were all
      // removed can still report rows.
      get { return rowKeys_.Count; }
    }

    /// <summary>
    /// Gets or sets the data frame row key header
    /// </summary>
    public string RowKeyHeader
    {
      get { return rowKeyHeader_; }
      set { rowKeyHeader_ = value; }
    }

    /// <summary>
    /// Gets the data frame row keys
    /// </summary>
    public object[] RowKeys
    {
      get 
      { 
        // The keys are copied into a new array, so replacing entries in the result does not change
        // the frame's keys. The key objects themselves are shared.
        object[] keys = new object[Rows];
        rowKeys_.CopyTo(keys, 0);
        return keys; 
      }
    }

    /// <summary>
    /// Gets the data frame row keys
    /// </summary>
    public string[] StringRowKeys
    {
      get 
      { 
        return StringArray.ToArray(rowKeys_);
      }
    }

    /// <summary>
    /// Returns the type name of this class.
    /// </summary>
    public string Type
    {
      get 
      { 
        // A constant string that Name returns when no name has been set.
        return "CenterSpace.NMath.Stats.DataFrame"; 
      }
    }
    #endregion

    #region Indexers

    public IDFColumn this[int colIndex]
    {
      // Returns the frame's own column object, so changing cells through it changes this frame.
      get { return columns_[colIndex]; }
    }

    public IDFColumn this[string colName]
    {
      get 
      {
        // IndexOfColumn returns the first column with that exact name. Columns with duplicate
        // names are allowed, so later ones cannot be reached by name here.
        int colIndex = IndexOfColumn(colName);
        if ( colIndex < 0 )
          throw new InvalidArgumentException(
            "Data frame does not contain a column with name: " 
            + colName);
        return columns_[colIndex]; 
      }
    }

    public object this[object rowKey, string colName]
    {
      get
      {
        // Keys are matched with Equals, so the key type matters. Default keys are boxed ints, so a
        // lookup with a long or a string "1" does not find row 1.
        int rowIndex = IndexOfKey(rowKey);
        if ( rowIndex < 0 )
          throw new InvalidArgumentException(
            "Data frame does not contain a row with key: " 
            + rowKey);
        int colIndex = IndexOfColumn(colName);
        if ( colIndex < 0 )
          throw new InvalidArgumentException(
            "Data frame does not contain a column with name: " 
            + colName);
        return this[rowIndex, colIndex];
      }

      set 
      {
        int rowIndex = IndexOfKey(rowKey);
        if ( rowIndex < 0 )
          throw new InvalidArgumentException(
            "Data frame does not contain a row with key: " 
            + rowKey);
        int colIndex = IndexOfColumn(colName);
        if ( colIndex < 0 )
          throw new InvalidArgumentException(
            "Data frame does not contain a column with name: " 
            + colName);
        this[rowIndex, colIndex] = value;
      }
    }

    /// <summary>
    /// Indexer for getting and setting the data frame. 
    /// </summary>
    /// <param name="rowIndex">The row index</param>
    /// <param name="colIndex">The column index</param>
    public object this[int rowIndex, int colIndex]
    {
      // Cells are stored per column, so the column is looked up first and then the row inside it.
      // Out-of-range indexes fail in the column list or in the column.
      get { return columns_[colIndex][rowIndex]; }
      set { columns_[colIndex][rowIndex] = value; }
    }

    /// <summary>
    /// Indexer for extracting a sub column. 
    /// </summary>
    /// <param name="colIndex">The column index</param>
    /// <param name="rowSlice">The range rows</param>
    public IDFColumn this[int colIndex, Slice rowSlice]
    {
      // The row slice is handed to the column's own SubColumn, which builds the result.
      get { return this[colIndex].SubColumn(rowSlice); }
    }

    public IDFColumn this[int colIndex, Subset rowSubset]
    {
      get { return this[colIndex].SubColumn(rowSubset); }
    }

    /// <summary>
    /// Indexer for extracting a sub data frame 
    /// </summary>
    public DataFrame this[Slice rowSlice, Slice colSlice]
    {
      get
      {
        // Both slices are resolved against the current Rows and Cols into explicit index subsets,
        // so every slice and subset combination ends up in the Subset/Subset indexer below.
        Subset rs = new Subset(
          IntArray.Index(rowSlice.Begin(Rows),
          rowSlice.Length(Rows),
          rowSlice.Stride));
        Subset cs = new Subset(
          IntArray.Index(
          colSlice.Begin(Cols),
          colSlice.Length(Cols),
          colSlice.Stride));
        return this[rs,cs];
      }
    }

    public DataFrame this[Subset rowSubset, Subset colSubset]
    {
      get
      {
        // The keys are set before the first column is added. CheckColumn keeps them only if the
        // first sub-column has the same count; otherwise it would replace them with default keys.
        // The result keeps neither the name nor the row key header of this frame.
        DataFrame df = new DataFrame();
        df.rowKeys_ = new ArrayList();
        df.rowKeys_.AddRange(Functions.SubList(rowKeys_, rowSubset));

        int[] iArraySubset = colSubset.Indices;

        // Columns are taken in the order the subset lists them, so a subset can reorder or repeat
        // columns. An empty column subset gives a frame that has keys but no columns.
        foreach ( int index in iArraySubset )
          df.AddColumn(this[index].SubColumn(rowSubset));

        return df;
      }
    }

    public DataFrame this[Slice rowSlice, Subset colSubset]
    {
      get
      {
        Subset rowSub = new Subset(
          IntArray.Index(rowSlice.Begin(Rows),
          rowSlice.Length(Rows), rowSlice.Stride));
        return this[rowSub, colSubset];
      }
    }

    public DataFrame this[Subset rowSubset, Slice colSlice]
    {
      get
      {
        Subset colSub = new Subset(
          IntArray.Index(colSlice.Begin(Cols),
          colSlice.Length(Cols), colSlice.Stride));
        return this[rowSubset, colSub];
      }
    }

    #endregion

    #region Public Methods

    public DataFrame AddColumn(DataColumn column)
    {
      // A DataColumn without data becomes an empty column. Once the frame has rows that would
      // break the length rule. When no columns remain, CheckColumn would also replace the existing
      // keys with an empty list.
      if ( Rows > 0 )
        throw new InvalidArgumentException(
          "Must provide data if adding column into DataFrame that already contains rows.");
      return AddColumn(DFColumn.Parse(column));
    }

    public DataFrame AddColumn(DataColumn column, DataRowCollection rows)
    {
      // An empty row collection falls back to the schema-only overload, which still throws if the
      // frame already has rows.
      if ( rows.Count == 0 )
        return AddColumn(column);
      // Only the first row's width is checked. Each row supplies its single field to the new
      // column in row order.
      if ( rows[0].ItemArray.Length != 1 )
        throw new MismatchedSizeException(
          "DataRowCollection must have one column.");
      if ( rows.Count != Rows )
        throw new MismatchedSizeException(
          "DataRowCollection must have same number of rows as the DataFrame.");

      IDFColumn col = DFColumn.Parse(column);
      for (int i = 0; i < rows.Count; i++)
        col.Add(rows[i].ItemArray[0]);

      AddColumn(col);

      return this;
    }

    /// <summary>
    /// Adds a column to a the data frame. 
    /// </summary>
    public DataFrame AddColumn(IDFColumn col)
    {
      // CheckColumn runs before the column joins the list, so a wrong-length column is rejected
      // and the frame is left unchanged.
      CheckColumn(col);
      columns_.Add(col);
      return this;
    }

    public DataFrame AddColumns(DataColumnCollection columns)
    {
      // Checked once for the whole batch, so no column is added when the frame already has rows.
      if ( Rows > 0 )
        throw new InvalidArgumentException(
          "Must provide data if adding column into DataFrame that already contains rows.");
      for ( int i = 0; i < columns.Count; i++ )
        AddColumn(DFColumn.Parse(columns[i]));
      return this;
    }

    public DataFrame AddColumns(DataColumnCollection columns,
      DataRowCollection rows)
    {
      if ( rows.Count == 0 )
        return AddColumns(columns);
      // Field i of every row goes into column i. The field count is checked on the first row only,
      // and the row count must equal Rows.
      if ( columns.Count != rows[0].ItemArray.Length )
        throw new MismatchedSizeException(
          "DataRowCollection must have same number of columns as the DataColumnCollection.");
      if ( rows.Count != Rows )
        throw new MismatchedSizeException(
          "DataRowCollection must have same number of rows as the DataFrame.");

      for (int i = 0; i < columns.Count; i++)
      {
        IDFColumn col = DFColumn.Parse(columns[i]);
        for (int j = 0; j < rows.Count; j++)
          col.Add(rows[j].ItemArray[i]);
        AddColumn(col);
      }
      return this;
    }

    /// <summary>
    /// Adds the columns of the specified data frame to the data frame.
    /// </summary>
    /// <param name="df">The data frame whose columns are be added.</param>
    /// <param name="copyData">If true, clones the columns of df before 
    /// adding them to the data frame, otherwise creates copies of the 
    /// columns in df that share column data.
    /// </param>
    /// <remarks>
    /// If copyData is false, then the data is aliased by the columns
    /// added to the data frame.  Changing the data in the columns in the
    /// y data frame also changes the data in the this data frame.  If copyData
    /// is true, the columns of df are cloned first, and the result is that
    /// the data of the columns added is copied and insulated from the other
    /// copy.
    /// </remarks>
    public DataFrame AddColumns(DataFrame df, bool copyData)
    {
      // Cloned columns get their own data. Otherwise each column is rebuilt with SubColumn over
      // all its indices 0 to Count-1. Either way every added column must match Rows, which
      // AddColumn checks.
      if (copyData)
      {
        foreach(DFColumn col in df.columns_)
          AddColumn(col.Clone() as DFColumn);
      }
      else
      {
        foreach(DFColumn col in df.columns_)
          AddColumn(col.SubColumn(new Subset(IntArray.Index(col.Count))));
      }
      return this;
    }

    public DataFrame AddRow(DataRow row)
    {
      // The key is the row count plus one, so with default keys 1..n the new row gets n+1. For
      // example, a frame with 3 rows gives the new row key 4.
      return AddRow(Rows + 1, row.ItemArray);
    }

    public DataFrame AddRow(object rowKey, DataRow row)
    {
      return AddRow(rowKey, row.ItemArray);
    }

    public DataFrame AddRow(int keyColumn, DataRow row)
    {
      // The value list is one shorter than the row because the key field is left out. For fields
      // [a, b, c] and keyColumn 1, the key is b and the values are [a, c].
      object[] list = new object[row.ItemArray.Length - 1];
      int counter = 0;
      for ( int i = 0; i < row.ItemArray.Length; i++ )
      {
        if ( i != keyColumn )
        {
          list[counter] = row[i];
          counter++;
        }
      }
      return AddRow(row[keyColumn], list);
    }

    public DataFrame AddRows(DataRowCollection rows)
    {
      for ( int i = 0; i < rows.Count; i++) 
        AddRow(rows[i]);
      return this;
    }

    public DataFrame AddRows(
      object[] rowKeys,
      DataRowCollection rows)
    {
      // Keys and rows pair up by position. The count check runs before any row is added, so a
      // mismatch leaves the frame unchanged.
      if ( rowKeys.Length != rows.Count )
        throw new InvalidArgumentException(
          "Must have the same number of row keys as rows");
      for ( int i = 0; i < rows.Count; i++) 
        AddRow(rowKeys[i], rows[i]);
      return this;
    }

    public DataFrame AddRows(int keyColumn, DataRowCollection rows)
    {
      for ( int i = 0; i < rows.Count; i++) 
        AddRow(keyColumn, rows[i]);
      return this;
    }

    /// <summary>
    /// Add a row to the data frame
    /// </summary>
    /// <param name="rowKey">The row key</param>
    /// <param name="c">Variable number of data objects</param>
    public DataFrame AddRow(object rowKey, params object[] c)
    {
      // The values are wrapped in an ArrayList and handled by the ICollection overload. That
      // overload turns DBNull cells into each column's missing value.
      return AddRow(rowKey, new ArrayList(c));
    }

    /// <summary>
    /// Add a row to the data frame
    /// </summary>
    /// <param name="rowKey">The row key</param>
    /// <param name="c">ICollection of objects</param>
    public DataFrame AddRow(object rowKey, ICollection c)
    {
      // Values are taken in enumeration order, one per column, so an ordered collection must list
      // them in column order. DBNull.Value becomes the column's MissingValue. The key is appended
      // only after every column has received its cell.
      if ( c.Count != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding row to data frame.");

      IEnumerator enumer = c.GetEnumerator();
      for ( int i = 0; i < Cols; i++ )
      {
        enumer.MoveNext();
        if ( enumer.Current == System.DBNull.Value )
          columns_[i].Add(columns_[i].MissingValue);
        else 
          columns_[i].Add(enumer.Current);
      }

      rowKeys_.Add(rowKey);
      return this;
    }

    public DataFrame AddRow(object rowKey, DoubleVector v)
    {
      if ( v.Length != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding row to data frame.");

      IEnumerator enumer = v.GetEnumerator();
      for ( int i = 0; i < Cols; i++ )
      {
        // Every column must be a DFNumericColumn. The type is checked column by column inside the
        // loop, just before that column receives its value.
        if ( !(columns_[i] is DFNumericColumn) )
          throw new InvalidArgumentException(
            "Column types must be numeric to add vector to data frame.");
        enumer.MoveNext();
        columns_[i].Add(enumer.Current);
      }

      rowKeys_.Add(rowKey);
      return this;
    }

    public DataFrame AddRow(ICollection c)
    {
      // Gives the new row the key Rows+1, the same scheme as AddRow(DataRow).
      return AddRow(Rows + 1, c);
    }

    public DataFrame AddRow(object rowKey, IDictionary dic)
    {
      // The dictionary must have exactly one entry per column.
      if ( dic.Count != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding row to data frame.");

      for ( int i = 0; i < dic.Count; i++ )
      {
        // Values are looked up by column name, so the dictionary's own order does not matter. A
        // missing name, or a name mapped to null, throws NMathException.
        object o = dic[columns_[i].Name];
        if ( o == null )
          throw new NMathException(
            "Dictionary keys do not match column names when adding row to data frame.");
        columns_[i].Add(o);
      }

      rowKeys_.Add(rowKey);
      return this;
    }

    /// <summary>
    /// Cleans the data frame by removing rows with missing values in 
    /// each column.
    /// </summary>
    public DataFrame CleanRows()
    {
      // A row is kept only if no column is missing a value at that row. Scanning stops at the
      // first missing cell. The result is a new frame built by the sub-frame indexer, so this
      // frame is unchanged and the result's row key header is the default.
      bool[] keepRow = new bool[Rows];
      for ( int i = 0; i < Rows; i++ )
      {
        keepRow[i] = true;
        for ( int j = 0; j < Cols; j++ )
          if ( this[j].IsMissing(i) )
          {
            keepRow[i] = false;
            break;
          }
      }
      return this[new Subset(keepRow), Slice.All];
    }

    public DataFrame CleanAndRemoveRows()
    {
      // Flags the same rows that CleanRows drops, but removes them from this frame in place
      // through RemoveRows, which then returns this frame.
      bool[] toRemove = new bool[Rows];
      for ( int i = 0; i < Rows; i++ )
      {
        toRemove[i] = false;
        for ( int j = 0; j < Cols; j++ )
          if ( this[j].IsMissing(i) )
          {
            toRemove[i] = true;
            break;
          }
      }
      return RemoveRows(new Subset(toRemove));
    }

    /// <summary>
    /// Cleans the data frame by removing rows with missing values in the
    /// specified columns.
    /// </summary>
    /// <remarks>
    /// This method is more efficient than CleanRows(), since the foremost
    /// method checks all columns.
    /// </remarks>
    /// <param name="colIndices">Indices of columns to check for missing values.
    /// </param>
    public DataFrame CleanRows(params int[] colIndices)
    {
      // All indices are validated before scanning, so a bad index throws before any work is done.
      // Only the listed columns are tested for missing values.
      for (int i = 0; i < colIndices.Length; i++)
        if (colIndices[i] < 0 || colIndices[i] >= columns_.Count)
          throw new IndexOutOfRangeException(
            "Column index in CleanRows() method must be non-negative and less than the number of columns.");

      bool[] keepRow = new bool[Rows];
      for ( int i = 0; i < Rows; i++ )
      {
        keepRow[i] = true;
        for ( int j = 0; j < colIndices.Length; j++ )
          if ( this[colIndices[j]].IsMissing(i) )
          {
            keepRow[i] = false;
            break;
          }
      }
      return this[new Subset(keepRow), Slice.All];
    }

    /// <summary>
    /// Validates the indices as CleanRows does, then removes the flagged rows from this frame
    /// itself.
    /// </summary>
    public DataFrame CleanAndRemoveRows(params int[] colIndices)
    {
      for (int i = 0; i < colIndices.Length; i++)
        if (colIndices[i] < 0 || colIndices[i] >= columns_.Count)
          throw new IndexOutOfRangeException(
            "Column index in CleanRows() method must be non-negative and less than the number of columns.");

      bool[] toRemove = new bool[Rows];
      for ( int i = 0; i < Rows; i++ )
      {
        toRemove[i] = false;
        for ( int j = 0; j < colIndices.Length; j++ )
          if ( this[colIndices[j]].IsMissing(i) )
          {
            toRemove[i] = true;
            break;
          }
      }
      return RemoveRows(new Subset(toRemove));
    }

    public DataFrame CleanCols()
    {
      // A column is kept only if none of its rows is missing a value. The result is a new frame
      // that shares this frame's row keys.
      bool[] keepCol = new bool[Cols];
      for ( int i = 0; i < Cols; i++ )
      {
        keepCol[i] = true;
        for ( int j = 0; j < Rows; j++ )
          if ( this[i].IsMissing(j) )
          {
            keepCol[i] = false;
            break;
          }
      }
      return this[Slice.All, new Subset(keepCol)];
    }

    public DataFrame CleanAndRemoveCols()
    {
      // Flags the columns that CleanCols drops and removes them from this frame in place through
      // RemoveColumns.
      bool[] toRemove = new bool[Cols];
      for ( int i = 0; i < Cols; i++ )
      {
        toRemove[i] = false;
        for ( int j = 0; j < Rows; j++ )
          if ( this[i].IsMissing(j) )
          {
            toRemove[i] = true;
            break;
          }
      }
      return RemoveColumns(new Subset(toRemove));
    }

    /// <summary>
    /// Cleans the data frame by removing columns with missing values in 
    /// the specified rows.
    /// </summary>
    /// <remarks>
    /// This method is more efficient than CleanCols(), since the foremost
    /// method checks all rows.
    /// </remarks>
    /// <param name="rowIndices">Indices of rows to check for missing values.
    /// </param>
    public DataFrame CleanCols(params int[] rowIndices)
    {
      // Only the listed rows are checked for missing values, and each index must lie in 0..Rows-1.
      for (int i = 0; i < rowIndices.Length; i++)
        if (rowIndices[i] < 0 || rowIndices[i] >= rowKeys_.Count)
          throw new IndexOutOfRangeException(
            "Row index in CleanCols() method must be non-negative and less than the number of rows.");

      bool[] keepCol = new bool[Cols];
      for ( int i = 0; i < Cols; i++ )
      {
        keepCol[i] = true;
        for ( int j = 0; j < rowIndices.Length; j++ )
          if ( this[i].IsMissing(rowIndices[j]) )
          {
            keepCol[i] = false;
            break;
          }
      }
      return this[Slice.All, new Subset(keepCol)];
    }

    public DataFrame CleanAndRemoveCols(params int[] rowIndices)
    {
      for (int i = 0; i < rowIndices.Length; i++)
        if (rowIndices[i] < 0 || rowIndices[i] >= rowKeys_.Count)
          throw new IndexOutOfRangeException(
            "Row index in CleanCols() method must be non-negative and less than the number of rows.");

      // Uses the same row checks as CleanCols(rowIndices), but removes the flagged columns from
      // this frame itself.
      bool[] toRemove = new bool[Cols];
      for ( int i = 0; i < Cols; i++ )
      {
        toRemove[i] = false;
        for ( int j = 0; j < rowIndices.Length; j++ )
          if ( this[i].IsMissing(rowIndices[j]) )
          {
            toRemove[i] = true;
            break;
          }
      }
      return RemoveColumns(new Subset(toRemove));
    }

    /// <summary>
    /// Removes all the rows and columns of the data frame. 
    /// </summary>
    public DataFrame Clear()
    {
      // Only the columns and keys are reset. The name, row key header and creation date stay as
      // they were.
      columns_ = new DFColumnList();
      rowKeys_ = new ArrayList();
      return this;
    }

    /// <summary>
    /// Performs a deep copy of the object.
    /// </summary>
    public object Clone()
    {
      // Each column is cloned and added straight to columns_, skipping CheckColumn, since the
      // lengths already agree. ArrayList.Clone is a shallow copy, so the clone has its own key
      // list but shares the key objects. name_ is not copied, so the clone's Name falls back to
      // Type.
      DataFrame df = new DataFrame();
      for ( int i = 0; i < Cols; i++ )
        df.columns_.Add(columns_[i].Clone() as DFColumn);
      df.rowKeys_ = rowKeys_.Clone() as ArrayList;
      df.creationDate_ = creationDate_;
      df.rowKeyHeader_ = rowKeyHeader_;
      return df;
    }

    public bool ContainsColumn(string colName)
    {
      // Names are compared with string ==, so the match is exact and case-sensitive.
      foreach ( DFColumn col in columns_ )
        if ( col.Name == colName )
          return true;
      return false;
    }

    public bool ContainsRow(object rowKey)
    {
      // ArrayList.Contains compares with Equals, so boxed types must match, as in IndexOfKey.
      return rowKeys_.Contains(rowKey);
    }

    /// <summary>
    /// Returns a dictionary representation of a data frame column, 
    /// where the keys are the row keys and the values are the column
    /// values. 
    /// </summary>
    public IDictionary GetColumnDictionary(string columnName)
    {
      // The name is resolved with IndexOfColumn, which returns the first column with that name.
      return GetColumnDictionary(IndexOfColumn(columnName));
    }

    /// <summary>
    /// Returns a dictionary representation of a data frame column,
    /// where the keys are the row keys and the values are the column
    /// values. 
    /// </summary>
    public IDictionary GetColumnDictionary(int colIndex)
    {
      // Each key is converted with ToString, so keys such as the int 1 and the string "1" produce
      // the same dictionary key.
      Dictionary dic = new Dictionary();
      for ( int i = 0; i < Rows; i++ )
        dic.Add(rowKeys_[i].ToString(), columns_[colIndex][i]);
      return dic;
    }

    /// <summary>
    /// Returns a dictionary representation of two columns of a data frame, 
    /// where the keys are the values of the key column and the values are 
    /// the values of the value column. 
    /// </summary>
    public IDictionary GetColumnDictionary(int keyColIndex, int valColIndex)
    {
      // The key column's cell values become the dictionary keys as they are, without ToString, and
      // the value column's cells become the values.
      Dictionary dic = new Dictionary();
      for ( int i = 0; i < Rows; i++ )
        dic.Add(columns_[keyColIndex][i], columns_[valColIndex][i]);
      return dic;
    }

    public DataFrame GetColumns(Slice colSlice)
    {
      // The slice is resolved against the current column count into an explicit subset.
      Subset colSub = new Subset(
        IntArray.Index(
        colSlice.Begin(Cols),
        colSlice.Length(Cols),
        colSlice.Stride));
      return GetColumns(colSub);
    }

    public DataFrame GetColumns(Subset colSubset)
    {
      DataFrame df = new DataFrame();
      df.rowKeyHeader_ = rowKeyHeader_;
      // The result gets a separate copy of the key list and cloned columns, so changes to it do
      // not reach this frame. The keys are set before columns are added, and since the clones have
      // Rows cells, CheckColumn keeps those keys.
      df.rowKeys_ = rowKeys_.Clone() as ArrayList;

      int[] iArraySubset = colSubset.Indices;

      foreach ( int index in iArraySubset )
        df.AddColumn(columns_[index].Clone() as DFColumn);

      return df;
    }

    /// <summary>
    /// Returns a categorical variable created from the values of the specified
    /// column. 
    /// </summary>
    /// <remarks>
    /// The categorical variable created from the values of a column
    /// contains two parts, a set of values and a set of levels.  The 
    /// values are identical to the data frame column.  The levels are
    /// the sorted, unique values of the column representing categories or
    /// groupings of the values.
    /// </remarks>
    /// <param name="colIndex">Index of the data frame column</param>
    /// <returns>Factor</returns>
    public Factor GetFactor(int colIndex)
    {
      // The column builds the factor itself. Per the summary above, its levels are the column's
      // sorted unique values.
      return columns_[colIndex].GetFactor();
    }

    public Factor GetFactor(string colName)
    {
      return GetFactor(IndexOfColumn(colName));
    }

    public Factor GetFactor(int colIndex, object[] levels)
    {
      return columns_[colIndex].GetFactor(levels);
    }

    public Factor GetFactor(string colName, object[] levels)
    {
      return GetFactor(IndexOfColumn(colName), levels);
    }

    public object[] GetRow(int rowIndex)
    {
      // Returns the row's current values in column order, as a new array.
      object[] list = new object[Cols];
      for ( int i = 0; i < list.Length; i++ )
        list[i] = this[rowIndex,i];
      return list;
    }

    public object[] GetRow(object rowKey)
    {
      // Resolves the key with IndexOfKey, which returns the first row whose key Equals rowKey.
      return GetRow(IndexOfKey(rowKey));
    }

    /// <summary>
    /// Returns a dictionary representation of a data frame row,
    /// where the keys are the column names and the values are the row
    /// values. 
    /// </summary>
    /// <param name="rowIndex">Index of the data frame row</param>
    /// <returns>IDictionary representation of the selected data frame row</returns>
    public IDictionary GetRowDictionary(int rowIndex)
    {
      // Column names become the dictionary keys, so a row from a frame with duplicate column names
      // gives repeated keys to Add.
      Dictionary dic = new Dictionary();
      foreach ( DFColumn col in columns_ )
        dic.Add(col.Name, col[rowIndex]);
      return dic;
    }

    public IDictionary GetRowDictionary(object rowKey)
    {
      return GetRowDictionary(IndexOfKey(rowKey));
    }

    public DataFrame GetRows(Slice rowSlice)
    {
      Subset rowSub = new Subset(
        IntArray.Index(
        rowSlice.Begin(Rows),
        rowSlice.Length(Rows),
        rowSlice.Stride));
      return GetRows(rowSub);
    }

    /// <summary>
    /// Unlike the Subset/Subset indexer, this keeps the row key header. Columns come from
    /// SubColumn, and the keys come from the same subset, so the lengths agree and CheckColumn
    /// keeps them.
    /// </summary>
    public DataFrame GetRows(Subset rowSubset)
    {
      DataFrame df = new DataFrame();
      df.rowKeyHeader_ = rowKeyHeader_;
      df.rowKeys_ = new ArrayList();
      df.rowKeys_.AddRange(Functions.SubList(rowKeys_, rowSubset));

      foreach ( DFColumn col in columns_ )
        df.AddColumn(col.SubColumn(rowSubset));

      return df;
    }

    public object[] GetSubRow(int rowIndex, Slice colSlice)
    {
      Subset colSub = new Subset(
        IntArray.Index(
        colSlice.Begin(Cols),
        colSlice.Length(Cols),
        colSlice.Stride));
      return GetSubRow(rowIndex, colSub);
    }

    public object[] GetSubRow(int rowIndex, Subset colSubset)
    {
      // Collects the cells of one row at the subset's column positions, in the subset's order.
      int[] indices = colSubset.Indices;
      object[] list = new object[indices.Length];
      for ( int i = 0; i < indices.Length; i++ )
        list[i] = this[rowIndex, indices[i]];
      return list;
    }

    /// <summary>
    /// Gets the next row index of the specified value, 
    /// Returns -1 if the value does not exist in the column. 
    /// </summary>
    /// <param name="colIndex">Index of the column to search</param>
    /// <param name="val">Data value</param>
    public int IndexOf(int colIndex, object val)
    {
      // The stored cell's Equals is called with val, so a boxed type mismatch never matches. An
      // int column searched with a double returns -1 even when the numbers are equal.
      IDFColumn col = columns_[colIndex];
      for ( int i = 0; i < col.Count; i++ )
        if ( col[i].Equals(val) )
          return i;
      return -1;
    }

    public int IndexOfColumn(string colName)
    {
      // Scans from the left and returns -1 when no column has the name, which the string lookups
      // test for.
      for ( int i = 0; i < columns_.Count; i++ )
        if ( columns_[i].Name == colName )
          return i;
      return -1;
    }

    public int IndexOfKey(object rowKey)
    {
      return rowKeys_.IndexOf(rowKey);
    }

    public DataFrame IndexRowKeys()
    {
      // Overwrites every key in place with its position plus one, giving 1..Rows. The key count
      // does not change.
      for ( int i = 0; i < rowKeys_.Count; i++ )
        rowKeys_[i] = i+1;
      return this;
    }

    public int[] IndicesOf(int colIndex, object val)
    {
      // Like IndexOf, but collects every matching row index in ascending order instead of stopping
      // at the first.
      IntList list = new IntList();
      IDFColumn col = columns_[colIndex];
      for ( int i = 0; i < col.Count; i++ )
        if ( col[i].Equals(val) )
          list.Add(i);
      return list.ToArray();
    }

    public int[] IndicesOfColumn(string colName)
    {
      // Returns every column position with that name in ascending order. RemoveColumn(string)
      // depends on that order.
      IntList list = new IntList();
      for ( int i = 0; i < columns_.Count; i++ )
        if ( columns_[i].Name == colName )
          list.Add(i);
      return list.ToArray();
    }

    public int[] IndicesOfKey(object rowKey)
    {
      IntList list = new IntList();
      for ( int i = 0; i < rowKeys_.Count; i++ )
        if ( rowKeys_[i].Equals(rowKey) )
          list.Add(i);
      return list.ToArray();
    }

    /// <summary>
    /// Same length rule as AddColumn. The columns from colIndex on move one position to the right.
    /// </summary>
    public DataFrame InsertColumn(int colIndex, IDFColumn col)
    {
      CheckColumn(col);
      columns_.Insert(colIndex, col);
      return this;
    }

    /// <summary>
    /// Each value is inserted at rowIndex in its column, then the key is inserted at the same
    /// index, so later rows shift down together. Unlike AddRow, DBNull values are inserted as they
    /// are.
    /// </summary>
    public DataFrame InsertRow(int rowIndex, object rowKey, ICollection c)
    {
      if ( c.Count != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding rows.");

      IEnumerator enumer = c.GetEnumerator();
      for ( int i = 0; i < Cols; i++ )
      {
        enumer.MoveNext();
        columns_[i].Insert(rowIndex, enumer.Current);
      }
        
      rowKeys_.Insert(rowIndex, rowKey);

      return this;
    }

    public DataFrame InsertRow(int rowIndex, object rowKey, DoubleVector v)
    {
      if ( v.Length != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding row.");

      IEnumerator enumer = v.GetEnumerator();
      for ( int i = 0; i < Cols; i++ )
      {
        // As in AddRow(object, DoubleVector), columns are type-checked one by one inside the loop.
        if ( !(columns_[i] is DFNumericColumn) )
          throw new InvalidArgumentException(
            "Column types must be numeric to add vector to data frame.");
        enumer.MoveNext();
        columns_[i].Insert(rowIndex, enumer.Current);
      }

      rowKeys_.Insert(rowIndex, rowKey);

      return this;
    }

    public DataFrame InsertRow(int rowIndex, object rowKey, IDictionary dic)
    {
      if ( dic.Count != Cols )
        throw new MismatchedSizeException(
          "Invalid number of objects when adding row to data frame.");

      // Values are found by column name. Unlike AddRow(object, IDictionary), there is no null
      // check, so whatever the dictionary returns for a name is inserted.
      for ( int i = 0; i < dic.Count; i++ )
        columns_[i].Insert(rowIndex, dic[columns_[i].Name]);

      rowKeys_.Insert(rowIndex, rowKey);

      return this;
    }

    /// <summary>
    /// Launches save file dialog, which allows the user to 
    /// save a data frame to a file. 
    /// </summary>
    public void LaunchSaveFileDialog()
    {
      // Shows a Windows Forms save dialog filtered to text files and saves with the default format
      // only if the user confirms. The dialog is disposed whether or not a file was chosen.
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "Text files(*.txt)|*.txt|All files(*.*)|*.*";
      if ( sfd.ShowDialog() == DialogResult.OK )
        Save(sfd.FileName);
      sfd.Dispose();
    }

    public void OpenInEditor()
    {
      // The directory is created if needed, and the file is named from name_, or "DataFrame" when
      // unset. Any earlier file with that name is overwritten by Save.
      string tempDir = "c:\\temp";
      DirectoryInfo dir = new DirectoryInfo(tempDir);
      if ( !dir.Exists )
        dir.Create();
      string filename = dir.FullName + "\\"
        + ((name_ == null)? "DataFrame" : name_) + ".txt";
      Save(filename);
      // Starting the process with the file name opens it with its associated application. If that
      // throws, the file path is given to explorer instead.
      try
      {
        Process p = new Process();
        p.StartInfo = new ProcessStartInfo(filename, "");
        p.Start();
      }
      catch(Exception)
      {
        Process px = new Process();
        px.StartInfo = new ProcessStartInfo("explorer", filename);
        px.Start();
      }
    }

    public DataFrame PermuteColumns(params int[] colIndices)
    {
      // colIndices[i] is the new position of current column i. For columns A, B, C and [2, 0, 1],
      // A moves to 2, B to 0 and C to 1, giving B, C, A. Length and uniqueness are checked before
      // anything moves.
      if ( colIndices.Length != Cols )
        throw new InvalidArgumentException(
          "Number of column indices in permutation array must equal the number of data frame columns.");
      if ( IntArray.Unique(colIndices).Length != colIndices.Length )
        throw new InvalidArgumentException(
          "Permutation array of column indices must contain unique indices.");

      DFColumnList sortedCols = new DFColumnList();
      // The copy starts as the current order, and every slot is then overwritten because the
      // indices form a permutation.
      sortedCols.AddRange(columns_);
      for (int i = 0; i < Cols; i++)
        sortedCols[colIndices[i]] = columns_[i];
      columns_ = sortedCols;

      return this;
    }

    public DataFrame PermuteRows(params int[] rowIndices)
    {
      // rowIndices[i] is the new position of current row i, the same convention as PermuteColumns.
      // Both the length and the uniqueness checks run before any column is changed.
      if ( rowIndices.Length != Rows )
        throw new InvalidArgumentException(
          "Number of row indices in permutation array must equal the number of data frame rows.");
      if ( IntArray.Unique(rowIndices).Length != rowIndices.Length )
        throw new InvalidArgumentException(
          "Permutation array of row indices must contain unique indices.");
      // Each column reorders its own cells with Permute. The keys are then moved by the same
      // indices, so keys [a, b, c] with [2, 0, 1] become [b, c, a].
      foreach ( DFColumn col in columns_ )
        col.Permute(rowIndices);

      ArrayList sortedRows = rowKeys_.Clone() as ArrayList;
      for ( int i = 0; i < rowIndices.Length; i++ )
        sortedRows[rowIndices[i]] = rowKeys_[i];
      rowKeys_ = sortedRows;

      return this;
    }

    public DataFrame RemoveAllColumns()
    {
      // Row keys are kept. The next AddColumn finds no columns, so CheckColumn replaces the keys
      // if the new column's length differs from Rows.
      columns_ = new DFColumnList();
      return this;
    }

    public DataFrame RemoveColumn(int colIndex)
    {
      // Columns after colIndex move one position to the left.
      columns_.RemoveAt(colIndex);
      return this;
    }

    public DataFrame RemoveColumn(string columnName)
    {
      // Removes every column with the name. Each removal shifts the later matches left, so the
      // running count is subtracted: matches at 1 and 3 remove index 1, then index 3-1=2.
      int[] indices = IndicesOfColumn(columnName);
      int removed = 0;
      foreach ( int i in indices )
        RemoveColumn(i - removed++);
      return this;
    }

    public DataFrame RemoveColumns(Slice colSlice)
    {
      // The slice is resolved against the current column count before any column is removed.
      Subset colSub = new Subset(
        IntArray.Index(
        colSlice.Begin(Cols),
        colSlice.Length(Cols),
        colSlice.Stride));
      RemoveColumns(colSub);
      return this;
    }

    public DataFrame RemoveColumns(Subset colSubset)
    {
      // The subset indices must be ascending, because the i-th removal subtracts the i columns
      // already removed. For {1, 3}, index 1 is removed, then index 2.
      for ( int i = 0; i < colSubset.Length; i++ )
        RemoveColumn(colSubset[i]-i);
      return this;
    }

    public DataFrame RemoveAllRows()
    {
      // Removes the first row until none remain. The columns stay in place with zero cells.
      while ( Rows > 0 )
        RemoveRow(0);
      return this;
    }

    public DataFrame RemoveRow(int rowIndex)
    {
      // The key and every column's cell at rowIndex are removed together, so the rows below move
      // up one place in every list.
      rowKeys_.RemoveAt(rowIndex);
      for ( int i = 0; i < Cols; i++ )
        columns_[i].RemoveAt(rowIndex);
      return this;
    }

    public DataFrame RemoveRow(object rowKey)
    {
      // Removes every row whose key Equals rowKey. After a removal, i is decremented so the row
      // that moved into that slot is checked next. Rows is read again on each pass because it
      // shrinks.
      for ( int i = 0; i < Rows; i++ )
        if ( rowKeys_[i].Equals(rowKey) )
        {
          RemoveRow(i);
          i--;
        }
      return this;
    }

    public DataFrame RemoveRows(Slice rowSlice)
    {
      // The slice is resolved against the current row count into an explicit subset.
      Subset rowSub = new Subset(
        IntArray.Index(
        rowSlice.Begin(Rows),
        rowSlice.Length(Rows),
        rowSlice.Stride));
      RemoveRows(rowSub);
      return this;
    }

    public DataFrame RemoveRows(Subset rowSubset)
    {
      // As in RemoveColumns, the indices must be ascending. For {0, 2, 3}, rows 0, then 1, then 1
      // are removed.
      for ( int i = 0; i < rowSubset.Length; i++ )
        RemoveRow(rowSubset[i]-i);
      return this;
    }

    public void Save(string filename)
    {
      // Writes the format that Load(string) reads by default: header, keys and tabs.
      Save(filename, true, true, "\t");
    }

    public void Save(string filename, bool exportHeader, 
      bool exportRowKeys, string delimiter)
    {
      // The frame is turned into a Table first, and that Table writes the file with the delimiter.
      ToTable(exportHeader, exportRowKeys).Save(filename, delimiter);
    }

    public DataFrame SetRowKey(int rowIndex, object key)
    {
      // Replaces a single key without checking for duplicates.
      rowKeys_[rowIndex] = key;
      return this;
    }

    public DataFrame SetRowKeys(ICollection c)
    {
      // When no keys exist yet, any count is accepted. That is the path for frames whose only
      // columns are empty, or that have no columns.
      if ( rowKeys_ == null || rowKeys_.Count == 0 )
      {
        rowKeys_ = new ArrayList(c);
        return this;
      }
      if ( rowKeys_.Count != c.Count )
        throw new MismatchedSizeException(
          "Unequal length when setting row keys in data frame.");
      // The keys are copied into a new list, so later changes to c do not reach the frame.
      rowKeys_ = new ArrayList(c);
      return this;
    }

    public DataFrame SortRows(params int[] colIndices)
    {
      // Every listed column is sorted ascending, with earlier columns taking precedence.
      SortingType[] sortingTypes = new SortingType[colIndices.Length];
      for ( int i = 0; i < sortingTypes.Length; i++ )
        sortingTypes[i] = SortingType.Ascending;
      return SortRows(colIndices, sortingTypes);
    }

    public DataFrame SortRows(int[] colIndices, SortingType[] sortingTypes)
    {
      // Sorting row indices rather than rows leaves the data untouched until PermuteRows moves
      // everything at once.
      DFComparer comparer = new DFComparer(this, colIndices, sortingTypes);
      int[] rowIndices = IntArray.Index(Rows);
      // After the sort, rowIndices[i] is the old row that belongs at position i. Array.Sort is not
      // stable, so rows that compare equal on every sort column may change order.
      Array.Sort(rowIndices, comparer);
      int[] indicesSorted = new int[rowIndices.Length];
      // The sorted order is inverted into the new-position form PermuteRows expects. For values
      // [30, 10, 20], the sort gives [1, 2, 0] and the inverse is [2, 0, 1], so row 0 (30) moves
      // to position 2.
      for ( int i = 0; i < rowIndices.Length; i++ )
        indicesSorted[rowIndices[i]] = i;
      PermuteRows(indicesSorted);
      return this;
    }

    public DataFrame SortRowsByKeys()
    {
      return SortRowsByKeys(SortingType.Ascending);
    }

    public DataFrame SortRowsByKeys(SortingType sortingType)
    {
      try
      {
        // The key ranks, in descending order when requested, are passed to PermuteRows as the new
        // row positions.
        int[] newOrder = IntArray.Rank(rowKeys_, 
          (sortingType == SortingType.Ascending) ? false : true);
        PermuteRows(newOrder);
      }
        catch (InvalidOperationException)
      {
        // Keys of mixed types cannot be compared during ranking. That failure arrives as
        // InvalidOperationException and is rethrown as NMathException with a hint to use
        // PermuteRows.
        throw new NMathException(
          "Row keys in data frame must be of the same type to be sorted. " +
          "Use PermuteRows() to manually reorder.");
      }
      return this;
    }

    public DataFrame SwapColumns(int colIndex1, int colIndex2)
    {
      // Both indices are range-checked first, so a bad index throws before anything moves.
      if (colIndex1 < 0 || colIndex1 >= columns_.Count || 
        colIndex2 < 0 || colIndex2 >= columns_.Count)
        throw new IndexOutOfRangeException(
          "Index in SwapColumns() method must be non-negative and less than the number of columns.");
      if (colIndex1 == colIndex2)
        return this;
      IDFColumn tmp = columns_[colIndex1];
      columns_[colIndex1] = columns_[colIndex2];
      columns_[colIndex2] = tmp;
      return this;
    }

    public DataFrame SwapRows(int rowIndex1, int rowIndex2)
    {
      if (rowIndex1 < 0 || rowIndex1 >= rowKeys_.Count || 
        rowIndex2 < 0 || rowIndex2 >= rowKeys_.Count)
        throw new IndexOutOfRangeException(
          "Index in SwapRows() method must be non-negative and less than the number of rows.");

      if (rowIndex1 == rowIndex2)
        return this;

      // The keys are swapped first, then the matching cells in every column, so each row keeps its
      // key.
      object tmpKey = rowKeys_[rowIndex1];
      rowKeys_[rowIndex1] = rowKeys_[rowIndex2];
      rowKeys_[rowIndex2] = tmpKey;

      for (int i = 0; i < columns_.Count; i++)
        columns_[i].Swap(rowIndex1, rowIndex2);

      return this;
    }

    public DataFrame Tabulate(string factorColName, string dataColName, 
      StatsFunctions.IntIDFColumnFunction function)
    {
      // Both names are resolved up front, and an unknown name throws before any tabulation work.
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// Splits the data column into groups by the factor's levels and applies the function to each
    /// group, giving one row per level keyed by the level. A final row named by
    /// tabulateSummaryName_ applies the function to the whole column. For levels [a, b] and a count
    /// function, the rows are a, b and Overall.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.IntIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      // The result column is empty when added, so CheckColumn sees a length of 0 that matches the
      // 0 keys and leaves the key list empty for the rows that follow.
      df.AddColumn(new DFIntColumn(tabulateResultsName_));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        // The single int result goes through the params overload as a one-value row.
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    /// <summary>
    /// All three names are resolved before tabulating, and any unknown name throws.
    /// </summary>
    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.IntIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// Cross-tabulates two factors into one column per B level and one row per A level. Cell (k, j)
    /// applies the function to the data rows in groups[k, j]. A summary column holds the
    /// per-A-level results, and a summary row holds the per-B-level results with the grand total in
    /// its last cell.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.IntIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFIntColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        // Each B level's text becomes a column name, and its cells run over the A levels in order.
        col = new DFIntColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      // By now the first column has given the frame default keys, one per A level, so the A levels
      // replace them with exactly the same count.
      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFIntColumn(tabulateSummaryName_);
      // This summary column is added after the keys are set. It has one cell per A level, which
      // matches Rows.
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      // The summary row needs one value per column: Cols is the number of B levels plus the
      // summary column. With B levels [p, q], indices 0 and 1 hold the per-level results and index
      // 2 holds the grand total.
      int[] data = new int[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      // The int array binds to the ICollection overload, so each element becomes one cell of the
      // summary row.
      df.AddRow(tabulateSummaryName_, data);

      return df;
    }

    public DataFrame Tabulate(string factorColName, string dataColName,
      StatsFunctions.DoubleIDFColumnFunction function)
    {
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// Same layout as the int one-factor version, but the results go into a numeric column.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.DoubleIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      // Takes the same name as tabulateResultsName_, written as a literal.
      df.AddColumn(new DFNumericColumn("Results"));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.DoubleIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// Numeric counterpart of the int cross-tabulation. The layout and the order of steps are the
    /// same.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.DoubleIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFNumericColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        col = new DFNumericColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      // The keys replace the defaults from the first column, so their count must equal the number
      // of A levels.
      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFNumericColumn(tabulateSummaryName_);
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      // Per-B-level results come first and the grand total sits in the final slot.
      double[] data = new double[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      // The cast sends the double array to the ICollection overload, so its elements become the
      // row's cells, not a single value.
      df.AddRow(tabulateSummaryName_, (ICollection)data);

      return df;
    }

    public DataFrame Tabulate(string factorColName, string dataColName,
      StatsFunctions.LogicalIDFColumnFunction function)
    {
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// Boolean version of the one-factor tabulation: one row per level, then the overall row.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.LogicalIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      // A bool results column, created empty so the rows added below set its length.
      df.AddColumn(new DFBoolColumn("Results"));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.LogicalIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// Boolean cross-tabulation with the same construction order as the other types: level columns,
    /// keys, summary column, summary row.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.LogicalIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFBoolColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        col = new DFBoolColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFBoolColumn(tabulateSummaryName_);
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      // A bool array cannot be passed as object[], so it binds to the ICollection overload and
      // each element becomes a cell.
      bool[] data = new bool[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      df.AddRow(tabulateSummaryName_, data);

      return df;
    }

    public DataFrame Tabulate(string factorColName, string dataColName,
      StatsFunctions.StringIDFColumnFunction function)
    {
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// String version of the one-factor tabulation, filling a DFStringColumn.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.StringIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      df.AddColumn(new DFStringColumn("Results"));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.StringIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// String cross-tabulation. Column names come from the B levels and row keys from the A levels.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.StringIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFStringColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        col = new DFStringColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFStringColumn(tabulateSummaryName_);
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      string[] data = new string[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      // A string array converts to object[], so this goes through the params overload, which wraps
      // it in an ArrayList for the ICollection overload.
      df.AddRow(tabulateSummaryName_, data);

      return df;
    }

    public DataFrame Tabulate(string factorColName, string dataColName,
      StatsFunctions.DateTimeIDFColumnFunction function)
    {
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// DateTime version of the one-factor tabulation, filling a DFDateTimeColumn.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.DateTimeIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      df.AddColumn(new DFDateTimeColumn("Results"));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.DateTimeIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// DateTime cross-tabulation with the same construction order as the other variants.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.DateTimeIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFDateTimeColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        col = new DFDateTimeColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFDateTimeColumn(tabulateSummaryName_);
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      DateTime[] data = new DateTime[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      // A DateTime array is not an object[], so it binds to the ICollection overload and each
      // element becomes a cell.
      df.AddRow(tabulateSummaryName_, data);

      return df;
    }

    public DataFrame Tabulate(string factorColName, string dataColName,
      StatsFunctions.GenericIDFColumnFunction function)
    {
      int factorColIndex = IndexOfColumn(factorColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorColIndex, dataColIndex, function);
    }

    /// <summary>
    /// Generic version of the one-factor tabulation, whose results can be any object.
    /// </summary>
    public DataFrame Tabulate(int factorColIndex, int dataColIndex, 
      StatsFunctions.GenericIDFColumnFunction function)
    {
      // Get the factor from the first column
      Factor factor = GetFactor(factorColIndex);

      // Get the subsets from the factor
      Subset[] subsets = Subset.GetGroupings(factor);

      // Make the result data frame
      DataFrame df = new DataFrame();
      df.AddColumn(new DFGenericColumn("Results"));

      int i;
      for (i = 0; i < factor.NumberOfLevels; i++)
      {
        df.AddRow(factor.Levels[i], function(this[dataColIndex, subsets[i]]));
      }

      // Run the function over the entire dataset
      df.AddRow(tabulateSummaryName_, function(this[dataColIndex]));

      // Return the dataset
      return df;
    }

    public DataFrame Tabulate(string factorAColName, string factorBColName,
      string dataColName, StatsFunctions.GenericIDFColumnFunction function)
    {
      int factorAColIndex = IndexOfColumn(factorAColName);
      int factorBColIndex = IndexOfColumn(factorBColName);
      int dataColIndex = IndexOfColumn(dataColName);
      if ( factorAColIndex == -1 || factorBColIndex == -1 || dataColIndex == -1 )
        throw new InvalidArgumentException(
          "Invalid column name in data frame tabulation.");

      return Tabulate(factorAColIndex, factorBColIndex,
        dataColIndex, function);
    }

    /// <summary>
    /// Generic cross-tabulation. Each cell holds whatever object the function returns for its
    /// group.
    /// </summary>
    public DataFrame Tabulate(int factorAColIndex, 
      int factorBColIndex, int dataColIndex,
      StatsFunctions.GenericIDFColumnFunction function)
    {
      // Get the factors
      Factor AFactor = GetFactor(factorAColIndex);
      Factor BFactor = GetFactor(factorBColIndex);

      // Get the subsets from the factors
      Subset[] ASubsets = Subset.GetGroupings(AFactor);
      Subset[] BSubsets = Subset.GetGroupings(BFactor);
      Subset[,] groups = Subset.GetGroupings(AFactor, BFactor);

      // Make the result data frame
      DataFrame df = new DataFrame();

      int i, j, k;
      DFGenericColumn col;
      for (j = 0; j < BFactor.NumberOfLevels; j++)
      {
        col = new DFGenericColumn(BFactor.Levels[j].ToString());
        for (k = 0; k < AFactor.NumberOfLevels; k++)
          col.Add(function(this[dataColIndex, groups[k,j]]));
        df.AddColumn(col);
      }

      df.SetRowKeys(AFactor.Levels);

      // Run the function over the entire dataset
      col = new DFGenericColumn(tabulateSummaryName_);
      for (i = 0; i < AFactor.NumberOfLevels; i++)
        col.Add(function(this[dataColIndex, ASubsets[i]]));
      df.AddColumn(col);

      object[] data = new object[df.Cols];
      for (i = 0; i < BFactor.NumberOfLevels; i++)
        data[i] = function(this[dataColIndex, BSubsets[i]]);
      data[data.Length-1] = function(this[dataColIndex]);
      // The object array is passed as the params array itself, so its elements become the row's
      // cells.
      df.AddRow(tabulateSummaryName_, data);

      return df;
    }

    /// <summary>
    /// Converts a data frame to a DataTable.
    /// </summary>
    public DataTable ToDataTable()
    {
      // The table name comes from name_, or the runtime type name when unset, unlike Name's
      // fallback.
      DataTable dt = new DataTable((name_ == null) ? GetType().ToString() : name_);

      // The keys take the first table column, named by RowKeyHeader and typed object. Unique is
      // off because the frame does not require distinct keys.
      DataColumn col = dt.Columns.Add(RowKeyHeader, typeof(object));
      col.Caption = rowKeyHeader_;
      col.Unique = false;

      for (int i = 0; i < Cols; i++)
      {
        // The helper renames a data column whose name is already taken, including one equal to the
        // key header. Captions carry the column labels.
        col = AddDFColumnToDataTable(dt, columns_[i]);
        col.Caption = columns_[i].Label;
        col.Unique = false;
      }

      DataRow newRow;
      for (int i = 0; i < Rows; i++)
      {
        newRow = dt.NewRow();
        // The key fills field 0, so data column j lands in field j+1.
        newRow[0] = rowKeys_[i];
        for (int j = 0; j < Cols; j++ )
          newRow[j+1] = this[i,j];
        dt.Rows.Add(newRow);
      }
      return dt;
    }

    /// <summary>
    /// Converts a data frame to a DoubleMatrix.
    /// </summary>
    public DoubleMatrix ToDoubleMatrix()
    {
      // Numeric and int columns are copied directly. Any other column has each cell converted with
      // ConvertToDouble, and missing cells become NaN.
      DoubleMatrix A = new DoubleMatrix(Rows, Cols);
      int matrixColIndex = 0;
      for ( int j = 0; j < Cols; j++ )
      {
        if ( this[j] is DFNumericColumn )
        {
          for ( int i = 0; i < Rows; i++ )
            A[i,matrixColIndex] = (double)this[i,j];
          matrixColIndex++;
        }
        else if ( this[j] is DFIntColumn )
        {
          for ( int i = 0; i < Rows; i++ )
            A[i, matrixColIndex] = (double)(int)this[i, j];
          matrixColIndex++;
        }
        else 
        {
          // If any cell of a column fails to convert, the exception is swallowed and
          // matrixColIndex is not advanced. The next column then overwrites the cells already
          // written. For columns numeric, text, int, the result has 2 columns.
          try
          {
            for ( int i = 0; i < Rows; i++ )
            {
              if (this[j].IsMissing(i))
                A[i,matrixColIndex] = Double.NaN;
              else
                A[i,matrixColIndex] = StatsFunctions.ConvertToDouble(this[i,j]);
            }
            matrixColIndex++;
          }
          catch(Exception) {}
        }
      }
      // The matrix was sized for every column, and the slice keeps only the matrixColIndex columns
      // that were actually filled.
      return A[Slice.All, new Range(0, matrixColIndex - 1)];
    }

    /// <summary>
    /// Returns a string of table-delimited values with new-line endings. 
    /// </summary>
    public override string ToString()
    {
      // Uses CRLF line endings and tabs, with both the header and the keys included.
      string newLine = "\r\n";
      return ToTable(true, true).ToString(newLine, "\t");
    }

    public string ToString(bool exportHeader, 
      bool exportRowKeys, string delimiter)
    {
      // The line ending stays CRLF, while the header, keys and delimiter are chosen by the caller.
      string newLine = "\r\n";
      return ToTable(exportHeader, exportRowKeys).ToString(newLine, delimiter);
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// When the frame has no columns, a column whose length differs from the key count replaces the
    /// keys with fresh ones from IntArray.Index(1, count). When the lengths already match, the
    /// existing keys stay. Once columns exist, a column must have exactly Rows cells.
    /// </summary>
    private void CheckColumn(IDFColumn col)
    {
      int cols = columns_.Count;
      if (cols == 0 && col.Count != rowKeys_.Count)
      {
        rowKeys_.Clear();
        rowKeys_.AddRange(IntArray.Index(1, col.Count));
        return;
      }
      if (cols > 0 && Rows != col.Count)
        throw new MismatchedSizeException(
          "Unequal length of columns when constructing DataFrame.");
    }

    /// <summary>
    /// Columns are appended to the right as string arrays, then the header row goes on top. The key
    /// column is added last on the left, so when there is a header it needs the key header
    /// prepended to match the extra row.
    /// </summary>
    private Table ToTable(bool exportHeader, bool exportRowKeys)
    {
      Table table = new Table();
      foreach ( DFColumn col in columns_ )
        table.Add(DirectionType.Right, col.ToStringArray());
      if ( exportHeader )
        table.Add(DirectionType.Top, ColumnHeaders);
      if ( exportRowKeys )
      {
        ArrayList keys = new ArrayList(rowKeys_);
        if ( exportHeader )
          keys.Insert(0, rowKeyHeader_);
        table.Add(DirectionType.Left, keys);
      }
      return table;
    }
    #endregion

    #region Load Static Methods

    public static DataFrame Load(string filename)
    {
      // Reads the format that Save(string) writes by default.
      return Load(filename, true, true, "\t", true);
    }

    public static DataFrame Load(string filename, bool hasHeader, bool
      hasRowKeys, string delimiter, bool parse)
    {
      try
      {
        DataFrame df = new DataFrame(Table.Load(filename, delimiter),
          hasHeader, hasRowKeys, parse);

        // The frame is named after the file without its last extension, so "data.v1.txt" gives
        // "data.v1".
        FileInfo info = new FileInfo(filename);
        string tempName = info.Name;
        int ext = tempName.LastIndexOf(".");
        if (ext >= 0)
          df.name_ = info.Name.Substring(0, ext);
        else
          df.name_ = tempName;

        return df;
      }
        catch (IOException e)
      {
        throw new NMathException("Can't import data frame: I/O error: " + e.Message, e);
      }
        catch (Exception e)
      {
        throw new NMathException("Can't import data frame: Invalid format: " + e.Message, e);
      }
    }

    public static DataFrame Load(StreamReader reader, string name)
    {
      return Load(reader, name, true, true, "\t", true);
    }

    public static DataFrame Load(StreamReader reader, string name, 
      bool hasHeader, bool hasRowKeys, string delimiter, bool parse)
    {
      try
      {
        DataFrame df = new DataFrame(Table.Load(reader, delimiter),
          hasHeader, hasRowKeys, parse);
        // Reader input carries no file name, so the caller supplies the frame's name.
        df.name_ = name;
        return df;
      }
        catch (IOException e)
      {
        throw new NMathException("Can't import data frame: I/O error: " + e.Message, e);
      }
        catch (Exception e)
      {
        throw new NMathException("Can't import data frame: Invalid format: " + e.Message, e);
      }
    }

    public static DataFrame Load(Stream stream, string name)
    {
      return Load(stream, name, true, true, "\t", true);
    }

    public static DataFrame Load(Stream stream, string name, 
      bool hasHeader, bool hasRowKeys, string delimiter, bool parse)
    {
      // The StreamReader is not disposed here, so the caller keeps ownership of the stream and
      // closes it.
      return Load(new StreamReader(stream), name, hasHeader, hasRowKeys, delimiter, parse);
    }
    #endregion

    #region Private Helper Methods

    /// <summary>
    /// First tries the column's own name. If the table already has that name, it appends a counter
    /// until the table accepts the name: with x and x_1 taken, the column becomes x_2.
    /// </summary>
    private static DataColumn AddDFColumnToDataTable(DataTable table,
      IDFColumn dfCol)
    {
      // Try to add regularly, first, then run into issues if there
      // are duplicate names

      bool needToAdd = false;
      DataColumn col = null;

      try
      {
        col = table.Columns.Add(dfCol.Name, dfCol.ColumnType);
      }
        catch (DuplicateNameException)
      {
        needToAdd = true;
      }

      if (needToAdd == false)
        return col;

      // There were duplicate names so we need to use our own algorithm

      int count = 0;

      while (needToAdd)
      {
        string newName = string.Format("{0}_{1}", dfCol.Name, ++count);
        needToAdd = false;

        try
        {
          col = table.Columns.Add(newName, dfCol.ColumnType);
        }
          catch (DuplicateNameException)
        {
          needToAdd = true;
        }
      }

      return col;
    }
    #endregion

    /// <summary>
    /// A null value means no name has been set, and each reader of this field applies its own
    /// fallback.
    /// </summary>
    protected string name_;

    /// <summary>
    /// Used as the title of the key column in ToTable and ToDataTable.
    /// </summary>
    protected string rowKeyHeader_ = "#";
    protected DateTime creationDate_;

    /// <summary>
    /// One key per row, matched to the column cells by position. Because the field is public,
    /// outside code can replace it without the length check that SetRowKeys applies.
    /// </summary>
    public ArrayList rowKeys_;
    /// <summary>
    /// Each entry is one column, and every column's cell count is meant to equal the number of row
    /// keys.
    /// </summary>
    internal DFColumnList columns_;
    private string tabulateResultsName_ = "Results";
    /// <summary>
    /// Key of the overall row and name of the summary column that Tabulate adds.
    /// </summary>
    private string tabulateSummaryName_ = "Overall";

    // nested compare class
    #region Nested Comparer Class
    private class DFComparer: IComparer
    {
      /// <summary>
      /// Keeps a reference to the frame, not a copy, so it compares the frame's current cells.
      /// sortingTypes needs an entry for every sorting index.
      /// </summary>
      public DFComparer(DataFrame df, int[] sortingIndices, 
        SortingType[] sortingTypes)
      {
        df_ = df;
        sortingIndices_ = sortingIndices;
        sortingTypes_ = sortingTypes;
      }

      /// <summary>
      /// The arguments are boxed row indices. The rows are compared column by column in the listed
      /// order, and the first column that differs decides the result. For sort columns (city, age),
      /// two rows with the same city are ordered by age.
      /// </summary>
      public int Compare(object o1, object o2)
      {
        for (int i = 0; i < sortingIndices_.Length; i++)
        {
          int sortingIndex = sortingIndices_[i];
          // Cells are cast to IComparable, so every sort column must hold values that can be
          // compared with each other.
          IComparable c1 = (IComparable)df_[(int)o1, sortingIndex];
          IComparable c2 = (IComparable)df_[(int)o2, sortingIndex];
          int compareResult = c1.CompareTo(c2);
          if ( compareResult != 0 )
          {
            // A descending column negates the comparison, so larger values come first.
            if ( sortingTypes_[i] == SortingType.Ascending )
              return compareResult;
            else
              return -1 * compareResult;
          }
        }
        return 0;
      }

      /// <summary>
      /// Column positions to compare, in precedence order, each paired with the sort direction at
      /// the same index.
      /// </summary>
      int[] sortingIndices_;
      SortingType[] sortingTypes_;
      DataFrame df_;
    }
    #endregion
  }
}
