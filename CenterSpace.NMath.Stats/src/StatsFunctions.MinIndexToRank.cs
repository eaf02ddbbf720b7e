using CenterSpace.NMath.Core;
using System;
using System.Windows.Forms;
using CenterSpace.NMath.Stats;

/// <summary>
/// Statistics functions that operate on generic vectors.
/// </summary>
/// <remarks>
/// <para>
/// This class contains miscellaneous statistical functions that operate on vectors (<see cref="DoubleVector"/>) and 
/// generic data frame columns (<see cref="DFIntColumn"/>, <see cref="DFNumericColumn"/>, <see cref="DFOrdinalColumn"/> 
/// and <see cref="DFCategoricalColumn"/>).
/// </para><para>
/// <b>Matrix Classes:</b> Some functions return vectors or matrices. These are <b>NMath Standard</b> version classes and 
/// can be used directly.
/// </para>
/// </remarks>
namespace CenterSpace.NMath.Stats
{
    /// <summary>
    /// Statistics functions that operate on generic vectors.
    /// </summary>
    public partial class StatsFunctions : NMathFunctions
    {
        #region MinIndex
        /// <summary>
        /// Calculates the index of minimum value in data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Minimum value index.</returns>
        /// <remarks>
        /// Missing values are treated just like any other numeric value in the data frame. Thus, if there are missing 
        /// values the results may be meaningless. To skip missing values in the column, use the <see cref="NaNMinIndex(IDFColumn)"/> 
        /// function.</remarks>
        public static int MinIndex(IDFColumn data)
        {
            // -1 is the result when no element is less than the starting sentinel, for example for
            // an empty column.
            int min = -1;
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
                numCol = (DFNumericColumn) data;
                // Double.MaxValue is the starting sentinel. Because the test is strict <, the
                // first occurrence of the minimum keeps the index, and NaN never wins because
                // comparisons with NaN are false.
                double minVal = Double.MaxValue;
                double obs;
                for (int i = 0; i < numCol.Count; i++) {
                    obs = numCol[i];
                    if (obs < minVal)
                    {
                        min = i;
                        minVal = obs;
                    }
                }
            }
            else if (data is DFIntColumn) {
                intCol = (DFIntColumn) data;
                // int.MaxValue plays the same sentinel role for int columns.
                int minVal = int.MaxValue;
                int obs;
                for (int i = 0; i < intCol.Count; i++) {
                    obs = intCol[i];
                    if (obs < minVal)
                    {
                        min = i;
                        minVal = obs;
                    }
                }
            }
            else {
              double minVal = Double.MaxValue;
              double obs;
              for(int i = 0; i < data.Count; i++) {
                try {
                    // Each entry is converted to double. A value that cannot be converted aborts
                    // the whole search with a wrapped exception.
                    obs = ConvertToDouble(data[i]);
                } 
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "MinAbsIndex", DOUBLE, e );
                }
                if( obs < minVal) {
                  min = i;
                  minVal = obs;
                }
              }
            }
            return min;
        }

        /// <summary>
        /// Calculates the index of minimum non-NaN value in vector.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>Index of minimum non-NaN value.</returns>
        public static int NaNMinIndex( double[] data )
        {
            // NaN entries are skipped explicitly. The result is -1 when the array is empty or
            // every entry is NaN.
            double minVal = Double.MaxValue;
            int min = -1;
            double obs;
            for( int i = 0; i < data.Length; i++ ) {
                if( !Double.IsNaN( data[i] ) ) {
                    obs = data[i];
                    if( obs < minVal ) {
                        min = i;
                        minVal = obs;
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// Calculates the index of minimum non-missing value in data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Index of minimum non-missing value.</returns>
        public static int NaNMinIndex ( IDFColumn data )
        {
            int min = -1;
            double minVal = Double.MaxValue;
            double obs;
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
              numCol = (DFNumericColumn)data;
              for (int i = 0; i < numCol.Count; i++) {
                // IsMissing is tested first, so a missing slot's stored value never takes part in
                // the comparison.
                if (!numCol.IsMissing(i) && numCol[i] < minVal) {
                  min = i;
                  minVal = numCol[i];
                }
              }
            }
            else if (data is DFIntColumn) {
              intCol = (DFIntColumn) data;
              for (int i = 0; i < intCol.Count; i++) {
                if (!intCol.IsMissing(i) && intCol[i] < minVal) {
                  min = i;
                  minVal = intCol[i];
                }
              }
            }
            else {
                try {
                    for (int i = 0; i < data.Count; i++) {
                        // Only non-missing entries are converted, so missing entries in other
                        // column types cannot cause a FormatException.
                        if (!data.IsMissing(i)) {
                            obs = ConvertToDouble(data[i]);
                            if (obs < minVal) {
                                min = i;
                                minVal = obs;
                            }
                        }
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "NaNMaxIndex", DOUBLE, e );
                }
            }
            return min;
        }
        #endregion

        #region MinValue & MaxValue
        /// <summary>
        /// Returns minimum value in vector.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>Minimum value.</returns>
        public static double MinValue( double[] data )
        {
            // This check runs first because data[0] seeds the running minimum.
            if( data.Length < 1 ) {
                throw new InvalidArgumentException( "Data must have at least one element." );
            }

            // Because comparisons with NaN are false, a NaN at index 0 is returned unchanged, and
            // later NaNs are ignored.
            double min = data[0];
            double obs;
            for( int i = 1; i < data.Length; i++ ) {
                obs = data[i];
                if( obs < min ) {
                    min = obs;
                }
            }
            return min;
        }
        /// <summary>
        /// Returns minimum value in vector of ints.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>Minimum value.</returns>
        public static double MinValue( int[] data )
        {
            // The running minimum is an int, but the method's return type is double, so the result
            // is widened.
            if( data.Length < 1 ) {
                throw new InvalidArgumentException( "Data must have at least one element." );
            }

            int min = data[0];
            int obs;
            for( int i = 1; i < data.Length; i++ ) {
                obs = data[i];
                if( obs < min ) {
                    min = obs;
                }
            }
            return min;
        }
        /// <overloads>
        /// Returns minimum value in column.
        /// </overloads>
        /// <summary>
        /// Returns minimum value in data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Minimum value.</returns>
        /// <remarks>
        /// Missing values are treated just like any other numeric 
        /// value in the data frame.  Thus, if there are missing values the results may be meaningless.  To skip missing values in 
        /// the column, use the <see cref="StatsFunctions.NaNMinValue(NMathStats.IDFColumn)"/> function.
        /// </remarks>
        public static double MinValue( IDFColumn data )
        {
            // The column must be non-empty because element 0 seeds the minimum in every branch.
            if( data.Count < 1 ) {
                throw new InvalidArgumentException( "Data must have at least one element." );
            }

            double min;
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
                numCol = (DFNumericColumn)data;
                min = numCol[0];
                for (int i = 1; i < numCol.Count; i++)
                {
                    if (numCol[i] < min)
                    {
                        min = numCol[i];
                    }
                }
            }
            else if (data is DFIntColumn) {
                intCol = (DFIntColumn)data;
                min = intCol[0];
                for (int i = 1; i < intCol.Count; i++)
                {
                    if (intCol[i] < min)
                    {
                        min = intCol[i];
                    }
                }
            }
            else {
              try {
                    // Element 0 is converted inside the try as well, so its failure is rewrapped
                    // like any other element's.
                    min = ConvertToDouble( data[0] );
                    double obs; 
                    for( int i = 1; i < data.Count; i++ ) {
                      obs = ConvertToDouble( data[i] );
                        if( obs < min ) {
                            min = obs;
                        }
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "MinValue", DOUBLE, e );
                }
            }
            return min;
        }

    /// <summary>
    /// Returns minimum non-NaN value in vector.
    /// </summary>
    /// <param name="data">Input vector.</param>
    /// <returns>Minimum non-NaN value.</returns>
    public static double NaNMinValue(double[] data)
        {
            if( data.Length < 1 ) {
                throw new InvalidArgumentException( "Data must have at least one element." );
            }

            // The seed may be NaN. The IsNaN(min) test below replaces it with the first real
            // value, and the result stays NaN only if every entry is NaN.
            double min = data[0];
            double val;
            for( int i = 1; i < data.Length; i++ ) {
                val = data[i];
                if( !Double.IsNaN( val ) ) {
                    // Without the IsNaN(min) test, a NaN seed could never be replaced, because val
                    // < NaN is always false.
                    if( Double.IsNaN( min ) || val < min ) {
                        min = val;
                    }
                }
            }
            return min;
        }

        /// <summary>
        /// Returns minimum non-missing value in data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Minimum non-missing value.</returns>
        public static double NaNMinValue( IDFColumn data )
        {
          double min;
          if ( data.Count < 1 ) {
              throw new InvalidArgumentException( "Data must have at least one element." );
          }
          DFNumericColumn numCol;
          DFIntColumn intCol;
          if (data is DFNumericColumn) {
              numCol = (DFNumericColumn)data;
            // NaN marks "no value yet". It is returned as-is when every entry is missing.
            min = Double.NaN;
            for (int i = 0; i < numCol.Count; i++)
            {
              if (!numCol.IsMissing(i))
              {
                if (Double.IsNaN(min) || numCol[i] < min)
                {
                  min = numCol[i];
                }
              }
            }
          }
          else if (data is DFIntColumn) {
                intCol = (DFIntColumn) data;
              min = Double.NaN;
              for (int i = 0; i < intCol.Count; i++)
              {
                if (!intCol.IsMissing(i))
                {
                  // The int column value is promoted to double for both the NaN test and the
                  // comparison.
                  if (Double.IsNaN(min) || intCol[i] < min)
                  {
                    min = intCol[i];
                  }
                }
              }
          }
          else {
                // Conversion happens only for non-missing entries, and the minimum starts as NaN
                // for the same "no value yet" reason.
                min = Double.NaN;
                try {
                    double val;
                    for( int i = 0; i < data.Count; i++ ) {
                      if ( !data.IsMissing( i ) ) {
                            val = ConvertToDouble( data[i] );
                            if( Double.IsNaN( min ) || val < min ) {
                                min = val;
                            }
                        }
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "NaNMinValue", DOUBLE, e );
                }
            }
            return min;
        }
        #endregion

        #region Mode
        /// <overloads>
        /// Returns modal (most frequently occurring) value.
        /// </overloads>
        /// <summary>
        /// Returns modal (most frequently occurring) value from vector.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>The mode of the input vector.</returns>
        /// <remarks>
        /// If more than one value ties for the most frequently occurring value, 
        /// one of them is returned.
        /// </remarks>
        public static double Mode( DoubleVector data )
        {
            // modes and modeValues are parallel arrays. Entries 0..nextModeIndex-1 hold each
            // distinct value in order of first appearance, together with its count.
            int[] modes = new int[data.Length];
            double[] modeValues = new double[data.Length];
            int nextModeIndex = 0;
            for( int i = 0; i < data.Length; i++ ) {
                // The search covers only the filled prefix, so the unused zero slots never match a
                // real 0.0. This scan makes the method quadratic in the number of distinct values.
                int index = Array.IndexOf( modeValues, data[i], 0, nextModeIndex );
                if( index >= 0 ) {
                    modes[index]++;
                }
                else {
                    modeValues[nextModeIndex] = data[i];
                    modes[nextModeIndex] = 1;
                    nextModeIndex++;
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                // The strict > means the first-seen value wins a tie. For {2, 5, 5, 2} the result
                // is 2.
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];
        }
        /// <summary>
        /// Returns modal value from vector.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>The mode of the input vector.</returns>
        /// <remarks>
        /// If more than one value ties for the most frequently occurring value, 
        /// one of them is returned.
        /// </remarks>
        public static double Mode( double[] data )
        {
            // This is the same counting scheme as the DoubleVector overload. Array.IndexOf
            // compares with Equals, so NaN entries are counted together as one value.
            int[] modes = new int[data.Length];
            double[] modeValues = new double[data.Length];
            int nextModeIndex = 0;
            for( int i = 0; i < data.Length; i++ ) {
                int index = Array.IndexOf( modeValues, data[i], 0, nextModeIndex );
                if( index >= 0 ) {
                    modes[index]++;
                }
                else {
                    modeValues[nextModeIndex] = data[i];
                    modes[nextModeIndex] = 1;
                    nextModeIndex++;
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];
        }
        /// <summary>
        /// Returns modal value from vector.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>The mode of the input vector.</returns>
        /// <remarks>
        /// If more than one value ties for the most frequently occurring value, 
        /// one of them is returned.
        /// </remarks>
        public static int Mode( int[] data )
        {
            // The int version uses the same first-appearance order, so ties resolve to the value
            // seen earliest.
            int[] modes = new int[data.Length];
            int[] modeValues = new int[data.Length];
            int nextModeIndex = 0;
            for( int i = 0; i < data.Length; i++ ) {
                int index = Array.IndexOf( modeValues, data[i], 0, nextModeIndex );
                if( index >= 0 ) {
                    modes[index]++;
                }
                else {
                    modeValues[nextModeIndex] = data[i];
                    modes[nextModeIndex] = 1;
                    nextModeIndex++;
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];
        }
        /// <summary>
        /// Returns modal value from of data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Modal value.</returns>
        /// <remarks>
        /// Missing values are treated just 
        /// like any other observation, so for columns with many missing values the results may be meaningless.  
        /// To skip missing values, use the function <see cref="StatsFunctions.NaNMode(IDFColumn)"/>.
        /// </remarks>
        public static double Mode( IDFColumn data )
        {
            // Arrays are sized to Count because, at worst, every entry is distinct.
            int[] modes = new int[data.Count];
            double[] modeValues = new double[data.Count];
            int nextModeIndex = 0;
            int j;
            double obs;
            int k;
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
                numCol = (DFNumericColumn)data;
                for (int i = 0; i < numCol.Count; i++)
                {
                    // Missing entries are not filtered here, so they are counted like any other
                    // value.
                    j = Array.IndexOf(modeValues, numCol[i], 0, nextModeIndex);
                    if (j >= 0)
                    {
                        modes[j]++;
                    }
                    else
                    {
                        modeValues[nextModeIndex] = numCol[i];
                        modes[nextModeIndex] = 1;
                        nextModeIndex++;
                    }
                }
            }
            else if (data is DFIntColumn) {
                intCol = (DFIntColumn)data;
                for (int i = 0; i < intCol.Count; i++)
                {
                    // The int element is widened to double for the search because modeValues is a
                    // double array.
                    k = Array.IndexOf(modeValues, intCol[i], 0, nextModeIndex);
                    if (k >= 0)
                    {
                        modes[k]++;
                    }
                    else
                    {
                        modeValues[nextModeIndex] = intCol[i];
                        modes[nextModeIndex] = 1;
                        nextModeIndex++;
                    }
                }
            }
            else {
              try {
                    for( int i = 0; i < data.Count; i++ ) {
                        // Conversion happens before the search, so the stored values are the
                        // converted doubles.
                        obs = ConvertToDouble( data[i] );
                        j = Array.IndexOf( modeValues, obs, 0, nextModeIndex );
                        if( j >= 0 ) {
                            modes[j]++;
                        }
                        else {
                            modeValues[nextModeIndex] = obs;
                            modes[nextModeIndex] = 1;
                            nextModeIndex++;
                        }
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "Mode", DOUBLE, e );
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];
        }

    /// <summary>
    /// Returns the mode of the non-NaN values in the input vector.
    /// </summary>
    /// <param name="data">Input vector.</param>
    /// <returns>Modal value.</returns>
    /// <remarks>
    /// If more than one value ties for the most frequently occurring value, 
    /// one of them is returned.
    /// </remarks>
    public static double NaNMode(DoubleVector data)
        {
            int[] modes = new int[data.Length];
            double[] modeValues = new double[data.Length];
            int nextModeIndex = 0;
            double val;
            int index;
            for( int i = 0; i < data.Length; i++ ) {
                val = data[i];
                // NaN entries are skipped before counting, so they can never become the mode here.
                if( !Double.IsNaN( val ) ) {
                    index = Array.IndexOf( modeValues, data[i], 0, nextModeIndex );
                    if( index >= 0 ) {
                        modes[index]++;
                    }
                    else {
                        modeValues[nextModeIndex] = data[i];
                        modes[nextModeIndex] = 1;
                        nextModeIndex++;
                    }
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];	
        }

    /// <summary>
    /// Returns the mode of the non-NaN values in the input vector.
    /// </summary>
    /// <param name="data">Input vector.</param>
    /// <returns>Modal value.</returns>
    /// <remarks>
    /// If more than one value ties for the most frequently occurring value, 
    /// one of them is returned.
    /// </remarks>
    public static double NaNMode(double[] data)
        {
            int[] modes = new int[data.Length];
            double[] modeValues = new double[data.Length];
            int nextModeIndex = 0;
            double val;
            int index;
            for( int i = 0; i < data.Length; i++ ) {
                val = data[i];
                if( !Double.IsNaN( val ) ) {
                    index = Array.IndexOf( modeValues, data[i], 0, nextModeIndex );
                    if( index >= 0 ) {
                        modes[index]++;
                    }
                    else {
                        modeValues[nextModeIndex] = data[i];
                        modes[nextModeIndex] = 1;
                        nextModeIndex++;
                    }
                }
            }

            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];	
        }

        /// <summary>
        /// Returns the mode of the non-missing values in the input data frame column.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Modal value.</returns>
        /// <remarks>
        /// If more than one value ties for the most frequently occurring value, 
        /// one of them is returned.
        /// </remarks>
        public static double NaNMode( IDFColumn data )
        {
            int[] modes = new int[data.Count];
            double[] modeValues = new double[data.Count];
            int nextModeIndex = 0;
            int j;
            double obs;
            int k;
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
                numCol = (DFNumericColumn)data;
                for (int i = 0; i < numCol.Count; i++)
                {
                    // Only non-missing entries are counted. The tie rule stays first-seen wins.
                    if (!numCol.IsMissing(i))
                    {
                        j = Array.IndexOf(modeValues, numCol[i], 0, nextModeIndex);
                        if (j >= 0)
                        {
                            modes[j]++;
                        }
                        else
                        {
                            modeValues[nextModeIndex] = numCol[i];
                            modes[nextModeIndex] = 1;
                            nextModeIndex++;
                        }
                    }
                }
            }
            else if (data is DFIntColumn) {
                intCol = (DFIntColumn)data;
                for (int i = 0; i < intCol.Count; i++)
                {
                    if (!intCol.IsMissing(i))
                    {
                        k = Array.IndexOf(modeValues, intCol[i], 0, nextModeIndex);
                        if (k >= 0)
                        {
                            modes[k]++;
                        }
                        else
                        {
                            modeValues[nextModeIndex] = intCol[i];
                            modes[nextModeIndex] = 1;
                            nextModeIndex++;
                        }
                    }
                }
            }
            else {
              try {
                    for( int i = 0; i < data.Count; i++ ) {
                      if ( !data.IsMissing( i ) ) {
                            obs = ConvertToDouble( data[i] );
                            j = Array.IndexOf( modeValues, obs, 0, nextModeIndex );
                            if( j >= 0 ) {
                                modes[j]++;
                            }
                            else {
                                modeValues[nextModeIndex] = obs;
                                modes[nextModeIndex] = 1;
                                nextModeIndex++;
                            }
                        }
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "NaNMode", DOUBLE, e );
                }
            }
            
            int max = 0;
            int indexOfMode = 0;
            for( int i = 0; i < nextModeIndex; i++ ) {
                if( modes[i] > max ) {
                    max = modes[i];
                    indexOfMode = i;
                }
            }
            return modeValues[indexOfMode];
        }
        #endregion

        #region NaN Functions
        /// <summary>
        /// Checks a vector for NaN elements.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>true if vector contains NaNs.</returns>
        public static bool NaNCheck( DoubleVector data )
        {
            // The search stops at the first NaN found, so the cost depends on where the first NaN
            // occurs.
            for( int i = 0; i < data.Length; i++ ) {
                if( Double.IsNaN( data[i] ) ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a vector for NaN elements.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>true if vector contains NaNs.</returns>
        public static bool NaNCheck( double[] data )
        {
            for( int i = 0; i < data.Length; i++ ) {
                if( Double.IsNaN( data[i] ) ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks a data frame column for missing values.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>True if column contains missing values.</returns>
        public static bool NaNCheck ( IDFColumn data )
        {
            // This checks the column's own missing flag rather than IsNaN, so it also covers
            // column types that are not double.
            for ( int i = 0; i < data.Count; i++ ) {
                if ( data.IsMissing( i ) ) {
                    return true;
                }
            }
            return false;
        }

        /// <overloads>
        /// Removes missing or NaN elements.
        /// </overloads>
        /// <summary>
        /// Returns a copy of a vector with the NaN elements removed.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>Output vector with NaNs removed.</returns>
        public static DoubleVector NaNRemove( DoubleVector data )
        {
            // A first pass counts the NaNs so the result can be allocated at its exact length. For
            // {1, NaN, 3} the result length is 2.
            int count = 0;
            int i;
            for( i = 0; i < data.Length; i++ ) {
                if( Double.IsNaN( data[i] ) ) {
                    count++;
                }
            }

            DoubleVector v = new DoubleVector( data.Length - count );
            int j = 0;
            // The second pass copies the non-NaN entries in their original order, with j tracking
            // the next free slot.
            for( i = 0; i < data.Length; i++ ) {
                if( !Double.IsNaN( data[i] ) ) {
                    v[j] = data[i];
                    j++;
                }
            }
            return v;
        }

        /// <summary>
        /// Returns a copy of a vector with the NaN elements removed.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <returns>Output vector with NaNs removed.</returns>
        public static double[] NaNRemove( double[] data )
        {
            int count = 0;
            int i;
            for( i = 0; i < data.Length; i++ ) {
                if( Double.IsNaN( data[i] ) ) {
                    count++;
                }
            }

            // The array result has exactly Length minus the NaN count elements. All-NaN input
            // gives an empty array.
            double[] v = new double[data.Length - count];
            int j = 0;
            for( i = 0; i < data.Length; i++ ) {
                if( !Double.IsNaN( data[i] ) ) {
                    v[j] = data[i];
                    j++;
                }
            }
            return v;
        }

        /// <summary>
        /// Returns a copy of a column with the missing values removed.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <returns>Data frame column with missing values removed.</returns>
        public static IDFColumn NaNRemove( IDFColumn data )
        {
            // The work is done on a clone, which keeps the column type, so the input column is
            // left unchanged.
            IDFColumn newCol = (IDFColumn) data.Clone();
            int j = 0;
            for( int i = 0; i < newCol.Count; i++ ) {
                if( !data.IsMissing( i ) ) {
                    // Kept values are shifted forward in the clone. Slots from j onward still hold
                    // stale values until they are cut off below.
                    newCol[j] = data[i];
                    j++;
                }
            }
            // The Range is inclusive, so 0..j-1 keeps exactly the j non-missing entries.
            return newCol.SubColumn( new CenterSpace.NMath.Core.Range( 0, j - 1 ) );
        }

        /// <summary>
        /// Returns a copy of a matrix with the NaN rows removed.
        /// </summary>
        /// <param name="data">Input matrix.</param>
        /// <returns>Output matrix with NaN rows removed.</returns>
        public static DoubleMatrix NaNRemoveRows( DoubleMatrix data )
        {
            // The result is allocated at full size, filled from the top with rows that contain no
            // NaN, then shrunk.
            DoubleMatrix m = new DoubleMatrix( data.Rows, data.Cols );
            int j = 0;
            for( int i = 0; i < data.Rows; i++ ) {
                if( !NaNCheck( data[i, Slice.All] ) ) {
                    // The row view is cloned before assignment, so m does not share storage with
                    // the input.
                    m[j, Slice.All] = (DoubleVector) data[i, Slice.All].Clone();
                    j++;
                }
            }
            // Resize trims m down to the j rows actually kept.
            m.Resize( j, data.Cols );
            return m;
        }

        /// <summary>
        /// Returns a copy of a matrix with the NaN columns removed.
        /// </summary>
        /// <param name="data">Input matrix.</param>
        /// <returns>Output matrix with NaN columns removed.</returns>
        public static DoubleMatrix NaNRemoveCols( DoubleMatrix data )
        {
            // This is the column counterpart: the result is allocated at full width and trimmed to
            // j columns at the end.
            DoubleMatrix m = new DoubleMatrix( data.Rows, data.Cols );
            int j = 0;
            for( int i = 0; i < data.Cols; i++ ) {
                if( !NaNCheck( data[Slice.All, i] ) ) {
                    m[Slice.All, j] = (DoubleVector) data[Slice.All, i].Clone();
                    j++;
                }
            }
            // Resize keeps all rows and only the first j columns, which were filled in order.
            m.Resize( data.Rows, j );
            return m;
        }

        /// <summary>
        /// Returns a copy of a data frame with missing value rows removed.
        /// </summary>
        /// <param name="data">Data frame.</param>
        /// <returns>Data frame with missing value rows removed.</returns>
        /// <remarks>Implemented by calling the method: <see cref="CenterSpace.DataFrame.CleanRows"/></remarks>
        public static DataFrame NaNRemoveRows ( DataFrame data )
        {
            // Both DataFrame overloads delegate to DataFrame methods, so their missing-value rules
            // belong to that class.
            return data.CleanRows();
        }

        /// <summary>
        /// Returns a copy of a data frame with missing value columns removed.
        /// </summary>
        /// <param name="data">Data frame.</param>
        /// <returns>Data frame with missing value columns removed.</returns>
        /// <remarks>Implemented by calling the method: <see cref="CenterSpace.DataFrame.CleanCols"/></remarks>
        public static DataFrame NaNRemoveCols ( DataFrame data )
        {
            return data.CleanCols();
        }
        #endregion

        #region Percentile
        /// <summary>
        /// Splits a vector into two groups. Intuitively, the n<sup>th</sup> <c>Percentile</c> humber is a number,
        /// <c>p</c>, such that no more than <c>n%</c> of the values lie below <c>p</c> and no more than <c>(1-n)%</c> 
        /// of the values lie above it.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="n">Specifies what percentile should be in the group <c>Below</c>, the value returned.</param>
        /// <returns>Returns the value that occurs at the percentile indicated.</returns>
        /// <exception cref="InvalidArgumentException">If <c>n</c> is not between 0 and 1, inclusively.</exception>
        /// <remarks>
        /// <para>An example of using <c>Percentile</c> is to find the score cutoff for the top n% of data:
        /// <c>
        ///  NMathStats.Percentile(vector, .75) 
        /// </c>
        /// will return the score such that only 25% of the scores lie above it.
        /// </para><para>
        /// If the n<sup>th</sup> Percentile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Percentile( DoubleVector data, double n )
        {
            if( n < 0 || n > 1 ) {
                throw new InvalidArgumentException( "Percentile must be between zero and one." );
            }
            if( n == 0 ) {
                return MinValue( data );
            }
            if( n == 1 ) {
                return MaxValue( data );
            }

            // Sorting happens only after the n == 0 and n == 1 shortcuts, so those two cases never
            // pay for a sort.
            DoubleVector sortedData = Sort( data );

            // The position is interpolated over Length - 1 gaps. For n = 0.3 and six values,
            // percentIndex = 1.5, so the result lies halfway between sortedData[1] and
            // sortedData[2].
            double percentIndex = n * ( sortedData.Length - 1 );
            // largerIndex holds the floor and smallerIndex the ceiling, so sortedData[largerIndex]
            // is the lower of the two neighbours in ascending data.
            int largerIndex = (int) System.Math.Floor( percentIndex );
            int smallerIndex = (int) System.Math.Ceiling( percentIndex );

            // When percentIndex is a whole number, floor and ceiling are equal and the element
            // itself is returned without interpolation.
            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            // This is linear interpolation. For sorted {2, 4, 8, 10, 12, 20} and n = 0.3: 4 + 0.5
            // * (8 - 4) = 6.
            return sortedData[largerIndex] +
                ( percentIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Splits a vector into two groups. Intuitively, the n<sup>th</sup> <c>Percentile</c> humber is a number,
        /// <c>p</c>, such that no more than <c>n%</c> of the values lie below <c>p</c> and no more than <c>(1-n)%</c> 
        /// of the values lie above it.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="n">Specifies what percentile should be in the group <c>Below</c>, the value returned.</param>
        /// <returns>Returns the value that occurs at the percentile indicated.</returns>
        /// <exception cref="InvalidArgumentException">If <c>n</c> is not between 0 and 1, inclusively.</exception>
        /// <remarks>
        /// <para>An example of using <c>Percentile</c> is to find the score cutoff for the top n% of data:
        /// <c>
        ///  NMathStats.Percentile(vector, .75) 
        /// </c>
        /// will return the score such that only 25% of the scores lie above it.
        /// </para><para>
        /// If the n<sup>th</sup> Percentile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Percentile( double[] data, double n )
        {
            if( n < 0 || n > 1 ) {
                throw new InvalidArgumentException( "Percentile must be between zero and one." );
            }
            if( n == 0 ) {
                return MinValue( data );
            }
            if( n == 1 ) {
                return MaxValue( data );
            }

            double[] sortedData = Sort( data );

            // Same interpolation as the DoubleVector overload. For n = 0.5 and five values,
            // percentIndex = 2.0, so the middle element is returned exactly.
            double percentIndex = n * ( sortedData.Length - 1 );
            int largerIndex = (int) System.Math.Floor( percentIndex );
            int smallerIndex = (int) System.Math.Ceiling( percentIndex );

            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            return sortedData[largerIndex] +
                ( percentIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Splits a vector into two groups. Intuitively, the n<sup>th</sup> <c>Percentile</c> humber is a number,
        /// <c>p</c>, such that no more than <c>n%</c> of the values lie below <c>p</c> and no more than <c>(1-n)%</c> 
        /// of the values lie above it.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="n">Specifies what percentile should be in the group <c>Below</c>, the value returned.</param>
        /// <returns>Returns the value that occurs at the percentile indicated.</returns>
        /// <exception cref="InvalidArgumentException">If <c>n</c> is not between 0 and 1, inclusively.</exception>
        /// <remarks>
        /// <para>An example of using <c>Percentile</c> is to find the score cutoff for the top n% of data:
        /// <c>
        ///  NMathStats.Percentile(vector, .75) 
        /// </c>
        /// will return the score such that only 25% of the scores lie above it.
        /// </para><para>
        /// If the n<sup>th</sup> Percentile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Percentile( int[] data, double n )
        {
            if( n < 0 || n > 1 ) {
                throw new InvalidArgumentException( "Percentile must be between zero and one." );
            }
            if( n == 0 ) {
                return MinValue( data );
            }
            if( n == 1 ) {
                return MaxValue( data );
            }

            // The clone is sorted instead of the input, so the caller's array keeps its original
            // order.
            int[] sortedData = (int[]) data.Clone();
            Array.Sort( sortedData );

            // For n = 0.25 over sorted {1, 3, 5, 7, 9, 11}: percentIndex = 1.25, result = 3 + 0.25
            // * (5 - 3) = 3.5.
            double percentIndex = n * ( sortedData.Length - 1 );
            int largerIndex = (int) System.Math.Floor( percentIndex );
            int smallerIndex = (int) System.Math.Ceiling( percentIndex );

            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            // The int difference is multiplied by a double fraction, so the result is a double
            // even though the data are ints.
            return sortedData[largerIndex] +
                ( percentIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Splits a data frame column into two groups. Intuitively, the n<sup>th</sup> <c>Percentile</c> humber is a number,
        /// <c>p</c>, such that no more than <c>n%</c> of the values lie below <c>p</c> and no more than <c>(1-n)%</c> 
        /// of the values lie above it.
        /// </summary>
        /// <param name="data">Input data frame column.</param>
        /// <param name="n">Specifies what percentile should be in the group <c>Below</c>, the value returned.</param>
        /// <returns>Returns the value that occurs at the percentile indicated.</returns>
        /// <exception cref="InvalidArgumentException">If <c>n</c> is not between 0 and 1, inclusively.</exception>
        /// <remarks>
        /// <para>An example of using <c>Percentile</c> is to find the score cutoff for the top n% of data:
        /// <c>
        ///  NMathStats.Percentile(vector, .75) 
        /// </c>
        /// will return the score such that only 25% of the scores lie above it.
        /// </para><para>
        /// If the n<sup>th</sup> Percentile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// Missing values are considered to be ordered higher than the greatest value in a column. If a percentile value
        /// falls in the region where missing values are ordered, this method will return the minimum possible value for 
        /// the column type (e.g., for double type data it will be -Double.MaxValue).
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Percentile( IDFColumn data, double n ){
            if( n < 0 || n > 1 ) {
                throw new InvalidArgumentException( "Percentile must be between zero and one." );
            }
            if( n == 0 ) {
                return MinValue( data );
            }
            if( n == 1 ) {
                return MaxValue( data );
            }

            double percentIndex;
            int largerIndex;
            int smallerIndex;
            DFNumericColumn numCol;
            DFIntColumn intCol;

            if (data is DFNumericColumn) {
                // Sort returns a column that is cast back to the numeric type, so this branch
                // relies on Sort preserving the column type.
                numCol = (DFNumericColumn) Sort( data );

                // Interpolation is the same as for arrays. The remarks above describe where
                // missing values end up in the sorted column.
                percentIndex = n * ( numCol.Count - 1 );
                largerIndex = (int) System.Math.Floor( percentIndex );
                smallerIndex = (int) System.Math.Ceiling( percentIndex );

                if( largerIndex == smallerIndex ) {
                    return numCol[largerIndex];
                }
                else {
                    return numCol[largerIndex] +
                        ( percentIndex - largerIndex ) *
                        ( numCol[smallerIndex] - numCol[largerIndex] );
                }
            }
            else if (data is DFIntColumn) {
                // Sort is expected to return a DFIntColumn for int input; otherwise the cast
                // throws.
                intCol = (DFIntColumn) Sort( data );

                percentIndex = n * ( intCol.Count - 1 );
                largerIndex = (int) System.Math.Floor( percentIndex );
                smallerIndex = (int) System.Math.Ceiling( percentIndex );

                if( largerIndex == smallerIndex ) {
                  return intCol[largerIndex];
                }
                else {
                    return intCol[largerIndex] +
                        ( percentIndex - largerIndex ) *
                        ( intCol[smallerIndex] - intCol[largerIndex] );
                }
            }
            else {
                // Other column types are converted element by element to double and handed to the
                // double[] overload, so they follow the array rules exactly.
                double[] tmp = new double[data.Count];
                try {
                    for( int i = 0; i < tmp.Length; i++ ) {
                      tmp[i] = ConvertToDouble( data[i] );
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "Percentile", DOUBLE, e );
                }

                return Percentile( tmp, n );
            }
        }
        #endregion

        #region PercentileRank
        /// <summary>
        /// Returns the percent of its values in a vector that are the same or smaller than a given value.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value.</param>
        /// <returns>Percent of values in the vector that are the same or smaller than the given value.</returns>
        public static double PercentileRank( DoubleVector data, double val )
        {
            // The search below assumes ascending order, so a sorted copy is used rather than the
            // input.
            DoubleVector sortedData = Sort( data );
            // Values outside the data range are clamped: anything below the smallest element gives
            // 0, anything above the largest gives 1.
            if( val < sortedData[0] ) {
                return 0;
            }
            if( val > sortedData[sortedData.Length - 1] ) {
                return 1;
            }
            // After the range checks, sortedData[0] <= val <= sortedData[last]. Bounds narrows
            // this to two adjacent indexes with lower + 1 == upper.
            int[] bounds = Bounds( sortedData, 0, sortedData.Length - 1, val );
            int lower = bounds[0];
            int upper = bounds[1];
            // An exact hit on the lower bound gives its position over Length - 1 gaps. For sorted
            // {1, 3, 5, 7} and val 1 the result is 0 / 3 = 0.
            if( val == sortedData[lower] ) {
                return (double) lower / ( sortedData.Length - 1 );
            }
            // An exact hit on the upper bound gives (lower + 1) / (Length - 1). For sorted {1, 3,
            // 5, 7} and val 5, bounds are (1, 2) and the result is 2 / 3.
            if( val == sortedData[upper] ) {
                return (double) ( lower + 1 ) / ( sortedData.Length - 1 );
            }

            // Between two neighbours, the rank is interpolated linearly. For sorted {1, 3, 5, 7}
            // and val 4: (1 + (4 - 3) / (5 - 3)) / 3 = 1.5 / 3 = 0.5.
            return (double) ( lower + ( val - sortedData[lower] ) / ( sortedData[upper] - sortedData[lower] ) )
                / ( sortedData.Length - 1 );
        }
        /// <summary>
        /// This is a recursive binary search over an ascending range. It returns {lower, upper}
        /// with upper == lower + 1 (or upper == lower for a single element) so that data[lower]
        /// and data[upper] bracket val.
        /// </summary>
        private static int[] Bounds( DoubleVector data, int lower, int upper, double val )
        {
            // The recursion stops once the range has shrunk to two neighbouring indexes, which the
            // interpolation in the caller needs.
            if( upper <= lower + 1 ) {
                int[] retVal = new int[2];
                retVal[0] = lower;
                retVal[1] = upper;
                return retVal;
            }

            // Each step halves the range, so the recursion depth grows with the logarithm of the
            // length.
            int middle = ( lower + upper ) / 2;
            // Equal values move the search to the left half. With duplicates, the bracket
            // therefore ends at the first occurrence of val.
            if( val <= data[middle] ) {
                return Bounds( data, lower, middle, val );
            }
            else {
                return Bounds( data, middle, upper, val );
            };
        }

        /// <summary>
        /// Returns the percent of its values in a vector that are the same or smaller than a given value.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value.</param>
        /// <returns>Percent of values in the vector that are the same or smaller than the given value.</returns>
        public static double PercentileRank( double[] data, double val )
        {
            // Same rules as the DoubleVector overload: sort a copy, clamp to 0 or 1, then bracket
            // and interpolate.
            double[] sortedData = Sort( data );
            if( val < sortedData[0] ) {
                return 0;
            }
            if( val > sortedData[sortedData.Length - 1] ) {
                return 1;
            }
            int[] bounds = Bounds( sortedData, 0, sortedData.Length - 1, val );
            int lower = bounds[0];
            int upper = bounds[1];
            if( val == sortedData[lower] ) {
                return (double) lower / ( sortedData.Length - 1 );
            }
            if( val == sortedData[upper] ) {
                return (double) ( lower + 1 ) / ( sortedData.Length - 1 );
            }

            return (double) ( lower + ( val - sortedData[lower] ) / ( sortedData[upper] - sortedData[lower] ) )
                / ( sortedData.Length - 1 );
        }
        /// <summary>
        /// Array twin of the DoubleVector search. The range must be ascending and val must lie
        /// within data[lower]..data[upper].
        /// </summary>
        private static int[] Bounds( double[] data, int lower, int upper, double val )
        {
            if( upper <= lower + 1 ) {
                int[] retVal = new int[2];
                retVal[0] = lower;
                retVal[1] = upper;
                return retVal;
            }

            int middle = ( lower + upper ) / 2;
            if( val <= data[middle] ) {
                return Bounds( data, lower, middle, val );
            }
            else {
                return Bounds( data, middle, upper, val );
            };
        }

        /// <summary>
        /// Returns the percent of its values in a vector that are the same or smaller than a given value.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value.</param>
        /// <returns>Percent of values in the vector that are the same or smaller than the given value.</returns>
        public static double PercentileRank( int[] data, double val )
        {
            // The int data is sorted into a copy, but val stays a double, so a rank between two
            // integers is interpolated.
            int[] sortedData = Sort( data );
            if( val < sortedData[0] ) {
                return 0;
            }
            if( val > sortedData[sortedData.Length - 1] ) {
                return 1;
            }
            int[] bounds = Bounds( sortedData, 0, sortedData.Length - 1, val );
            int lower = bounds[0];
            int upper = bounds[1];
            if( val == sortedData[lower] ) {
                return (double) lower / ( sortedData.Length - 1 );
            }
            if( val == sortedData[upper] ) {
                return (double) ( lower + 1 ) / ( sortedData.Length - 1 );
            }

            // Integer neighbours are subtracted as ints, and the division is in double because val
            // is double. For sorted {10, 20, 30} and val 15: (0 + 5 / 10) / 2 = 0.25.
            return (double) ( lower + ( val - sortedData[lower] ) / ( sortedData[upper] - sortedData[lower] ) )
                / ( sortedData.Length - 1 );

        }
        /// <summary>
        /// Int twin of the search. The comparison val &lt;= data[middle] promotes the int element
        /// to double.
        /// </summary>
        private static int[] Bounds( int[] data, int lower, int upper, double val )
        {
            if( upper <= lower + 1 ) {
                int[] retVal = new int[2];
                retVal[0] = lower;
                retVal[1] = upper;
                return retVal;
            }

            int middle = ( lower + upper ) / 2;
            if( val <= data[middle] ) {
                return Bounds( data, lower, middle, val );
            }
            else {
                return Bounds( data, middle, upper, val );
            };
        }

        /// <summary>
        /// Returns the percent of its values in a data frame column that are the same or smaller than a given value.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <param name="val">The given value.</param>
        /// <returns>Percent of the values in the data frame column that are the same or smaller than the given value.</returns>
        public static double PercentileRank( IDFColumn data, double val )
        {
            DFNumericColumn numCol;
            DFIntColumn intCol;
            if (data is DFNumericColumn) {
                // Numeric columns are sorted and searched in place of conversion, so the result
                // matches the double[] overload for the same values.
                numCol = (DFNumericColumn) Sort( data );
                if( val < numCol[0] ) {
                    return 0;
                }
                if( val > numCol[numCol.Count - 1] ) {
                    return 1;
                }
                int[] bounds = Bounds( numCol, 0, numCol.Count - 1, val );
                int lower = bounds[0];
                int upper = bounds[1];
                if( val == numCol[lower] ) {
                    return (double) lower / ( numCol.Count - 1 );
                }
                if( val == numCol[upper] ) {
                    return (double) ( lower + 1 ) / ( numCol.Count - 1 );
                }

                return (double) ( lower + ( val - numCol[lower] ) / ( numCol[upper] - numCol[lower] ) )
                    / ( numCol.Count - 1 );
            }
            else if (data is DFIntColumn) {
                // Int columns take the same path as numeric ones, with the int elements promoted
                // when compared against val.
                intCol = (DFIntColumn) Sort( data );
                if( val < intCol[0] ) {
                    return 0;
                }
                if( val > intCol[intCol.Count - 1] ) {
                    return 1;
                }
                int[] bounds = Bounds( intCol, 0, intCol.Count - 1, val );
                int lower = bounds[0];
                int upper = bounds[1];
                if( val == intCol[lower] ) {
                  return (double) lower / ( intCol.Count - 1 );
                }
                if( val == intCol[upper] ) {
                  return (double) ( lower + 1 ) / ( intCol.Count - 1 );
                }

                return (double) ( lower + ( val - intCol[lower] ) / ( intCol[upper] - intCol[lower] ) )
                    / ( intCol.Count - 1 );

            }
            else {
              try {
                    // Other column types become a double[] first. Any conversion failure inside
                    // this try is rewrapped, including one raised inside PercentileRank.
                    double[] tmp = new double[data.Count];
                    for( int i = 0; i < tmp.Length; i++ ) {
                        tmp[i] = ConvertToDouble( data[i] );
                    }

                    return PercentileRank( tmp, val );
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "PercentileRank", DOUBLE, e );
                }
            }
        }
        /// <summary>
        /// Column twin of the search. It requires an ascending column and a bracketing range.
        /// </summary>
        private static int[] Bounds( DFNumericColumn data, int lower, int upper, double val )
        {
            if( upper <= lower + 1 ) {
                int[] retVal = new int[2];
                retVal[0] = lower;
                retVal[1] = upper;
                return retVal;
            }

            int middle = ( lower + upper ) / 2;
            if( val <= data[middle] ) {
                return Bounds( data, lower, middle, val );
            }
            else {
                return Bounds( data, middle, upper, val );
            };
        }
        /// <summary>
        /// Int column twin of the search, with the same preconditions.
        /// </summary>
        private static int[] Bounds( DFIntColumn data, int lower, int upper, double val )
        {
            if( upper <= lower + 1 ) {
                int[] retVal = new int[2];
                retVal[0] = lower;
                retVal[1] = upper;
                return retVal;
            }

            int middle = ( lower + upper ) / 2;
            if( val <= data[middle] ) {
                return Bounds( data, lower, middle, val );
            }
            else {
                return Bounds( data, middle, upper, val );
            };
        }
        #endregion

        #region Quartile
        /// <summary>
        /// Returns the desired quartile.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="quartile">Specifies the quartile.</param>
        /// <returns>The quartile.</returns>
        /// <exception cref="InvalidArgumentException">If <c>quartile</c> is not between 0 and 4 inclusively.</exception>
        /// <remarks>
        /// <para>
        /// With <c>quartile</c> 0, the function will return the minimum value of the input vector; with
        /// <c>quartile</c> 2, the function will return the 50<sup>th</sup> percentile; with <c>quartile</c>
        /// 4, the function will  return the maximum value.
        /// </para>
        /// <para>
        /// If the quartile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Quartile( DoubleVector data, int quartile )
        {
            if( quartile < 0 || quartile > 4 ) {
                throw new InvalidArgumentException( "Quartile must be between zero and four." );
            }
            // Quartile 0 and quartile 4 reuse the min and max functions, so no sort is done for
            // them.
            if( quartile == 0 ) {
                return MinValue( data );
            }
            if( quartile == 4 ) {
                return MaxValue( data );
            }

            DoubleVector sortedData = Sort( data );

            // The quartile maps to a fraction q / 4 of the Length - 1 gaps. For q = 1 and six
            // values, quartileIndex = 1.25.
            double quartileIndex = (double) quartile / 4d * ( sortedData.Length - 1 );
            int largerIndex = (int) System.Math.Floor( quartileIndex );
            int smallerIndex = (int) System.Math.Ceiling( quartileIndex );

            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            // This is linear interpolation between neighbours. For sorted {1, 3, 5, 7, 9, 11} and
            // q = 1: 3 + 0.25 * 2 = 3.5.
            return sortedData[largerIndex] +
                ( quartileIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Returns the desired quartile.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="quartile">Specifies the quartile.</param>
        /// <returns>The quartile.</returns>
        /// <exception cref="InvalidArgumentException">If <c>quartile</c> is not between 0 and 4 inclusively.</exception>
        /// <remarks>
        /// <para>
        /// With <c>quartile</c> 0, the function will return the minimum value of the input vector; with
        /// <c>quartile</c> 2, the function will return the 50<sup>th</sup> percentile; with <c>quartile</c>
        /// 4, the function will  return the maximum value.
        /// </para>
        /// <para>
        /// If the quartile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Quartile( double[] data, int quartile )
        {
            if( quartile < 0 || quartile > 4 ) {
                throw new InvalidArgumentException( "Quartile must be between zero and four." );
            }
            if( quartile == 0 ) {
                return MinValue( data );
            }
            if( quartile == 4 ) {
                return MaxValue( data );
            }

            double[] sortedData = Sort( data );

            // For q = 2 and seven values, quartileIndex = 3.0, so the median element is returned
            // directly.
            double quartileIndex = (double) quartile / 4d * ( sortedData.Length - 1 );
            int largerIndex = (int) System.Math.Floor( quartileIndex );
            int smallerIndex = (int) System.Math.Ceiling( quartileIndex );

            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            return sortedData[largerIndex] +
                ( quartileIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Returns the desired quartile.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="quartile">Specifies the quartile.</param>
        /// <returns>The quartile.</returns>
        /// <exception cref="InvalidArgumentException">If <c>quartile</c> is not between 0 and 4 inclusively.</exception>
        /// <remarks>
        /// <para>
        /// With <c>quartile</c> 0, the function will return the minimum value of the input vector; with
        /// <c>quartile</c> 2, the function will return the 50<sup>th</sup> percentile; with <c>quartile</c>
        /// 4, the function will  return the maximum value.
        /// </para>
        /// <para>
        /// If the quartile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Quartile( int[] data, int quartile )
        {
            if( quartile < 0 || quartile > 4 ) {
                throw new InvalidArgumentException( "Quartile must be between zero and four." );
            }
            if( quartile == 0 ) {
                return MinValue( data );
            }
            if( quartile == 4 ) {
                return MaxValue( data );
            }

            int[] sortedData = Sort( data );

            // The int data is sorted by Sort, and the interpolated result is a double.
            double quartileIndex = (double) quartile / 4d * ( sortedData.Length - 1 );
            int largerIndex = (int) System.Math.Floor( quartileIndex );
            int smallerIndex = (int) System.Math.Ceiling( quartileIndex );

            if( largerIndex == smallerIndex ) {
                return sortedData[largerIndex];
            }

            return sortedData[largerIndex] +
                ( quartileIndex - largerIndex ) *
                ( sortedData[smallerIndex] - sortedData[largerIndex] );
        }

        /// <summary>
        /// Returns the desired quartile.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="quartile">Specifies the quartile.</param>
        /// <returns>The quartile.</returns>
        /// <exception cref="InvalidArgumentException">If <c>quartile</c> is not between 0 and 4 inclusively.</exception>
        /// <remarks>
        /// <para>
        /// With <c>quartile</c> 0, the function will return the minimum value of the input vector; with
        /// <c>quartile</c> 2, the function will return the 50<sup>th</sup> percentile; with <c>quartile</c>
        /// 4, the function will  return the maximum value.
        /// </para>
        /// <para>
        /// If the quartile number falls between index locations, the two adjacent values are weighted averaged
        /// with the higher value and the lower value.
        /// </para>
        /// <para>
        /// These calculations are based on the discussion in <see cref=" Garson"/>.
        /// </para>
        /// </remarks>
        public static double Quartile( IDFColumn data, int quartile )
        {
            if( quartile < 0 || quartile > 4 ) {
                throw new InvalidArgumentException( "Quartile must be between zero and four." );
            }
            if( quartile == 0 ) {
                return MinValue( data );
            }
            if( quartile == 4 ) {
                return MaxValue( data );
            }

            DFNumericColumn numCol;
            double quartileIndex;
            int largerIndex;
            int smallerIndex;
            if (data is DFNumericColumn) {
                numCol = (DFNumericColumn) Sort( data );

                // Numeric columns use the same q / 4 mapping as the arrays.
                quartileIndex = (double) quartile / 4d * ( numCol.Count - 1 );
                largerIndex = (int) System.Math.Floor( quartileIndex );
                smallerIndex = (int) System.Math.Ceiling( quartileIndex );

                if( largerIndex == smallerIndex ) {
                    return (double) numCol[largerIndex];
                }
                else {
                    return numCol[largerIndex] +
                        ( quartileIndex - largerIndex ) *
                        ( numCol[smallerIndex] - numCol[largerIndex] );
                }
            }
            else if (data is DFIntColumn) {
                DFIntColumn intCol = (DFIntColumn)Sort(data);

                quartileIndex = (double)quartile / 4d * (intCol.Count - 1);
                largerIndex = (int)System.Math.Floor(quartileIndex);
                smallerIndex = (int)System.Math.Ceiling(quartileIndex);

                if (largerIndex == smallerIndex) {
                  return intCol[largerIndex];
                }
                else {
                    return intCol[largerIndex] +
                        (quartileIndex - largerIndex) *
                        (intCol[smallerIndex] - intCol[largerIndex]);
                }
            }
            else {
              // Other column types are converted to double[] and handed to the array overload, so
              // the quartile rules are shared.
              double[] tmp = new double[data.Count];
                try {
                    for( int i = 0; i < tmp.Length; i++ ) {
                        tmp[i] = ConvertToDouble( data[i] );
                    }
                }
                catch ( FormatException e ) {
                    throw new NMathFormatConvertException( "Quartile", DOUBLE, e );
                }

                return Quartile( tmp, quartile );
            }
        }
        #endregion

        #region Rank
        /// <overloads>
        /// Returns the rank (index in sorted vector) of the given value.
        /// </overloads>
        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector. Sorting occurs in
        /// descending or ascending order based on the value of the static property 
        /// <see cref="StatsSettings.Sorting">Sorting</see>.
        /// </remarks> 
        public static int Rank( DoubleVector data, double val )
        {
            // The sort order comes from the global StatsSettings.Sorting, so the same call can
            // give different ranks if that setting changes.
            return Rank( data, val, StatsSettings.Sorting );
        }

        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value after first sorting the vector in the specified
        /// order, descending or ascending. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <param name="order">
        /// The order in which the vector should be sorted.  Specifies <c>SortingType.Descending</c> or
        /// <c>SortingType.Ascending</c>.
        /// </param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector.
        /// </remarks> 
        public static int Rank( DoubleVector data, double val, SortingType order )
        {
            if( order == SortingType.Descending ) {
                // The search helper must match the sort direction; pairing a descending sort with
                // the ascending search would bracket wrongly.
                return DescendingRankSearch( Sort( data, SortingType.Descending ), 0, data.Length - 1, val );
            }
            else {
                return AscendingRankSearch( Sort( data, SortingType.Ascending ), 0, data.Length - 1, val );
            }
        }

        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector. Sorting occurs in
        /// descending or ascending order based on the value of the static property 
        /// <see cref="StatsSettings.Sorting">Sorting</see>.
        /// </remarks> 
        public static int Rank( double[] data, double val )
        {
            return Rank( data, val, StatsSettings.Sorting );
        }

        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value after first sorting the vector in the specified
        /// order, descending or ascending. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <param name="order">
        /// The order in which the vector should be sorted.  Specifies <c>SortingType.Descending</c> or
        /// <c>SortingType.Ascending</c>.
        /// </param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector.
        /// </remarks> 
        public static int Rank( double[] data, double val, SortingType order )
        {
            if( order == SortingType.Descending ) {
                // Same pairing rule: the descending sort goes with the descending search, the
                // ascending sort with the ascending one.
                return DescendingRankSearch( Sort( data, SortingType.Descending ), 0, data.Length - 1, val );
            }
            else {
                return AscendingRankSearch( Sort( data, SortingType.Ascending ), 0, data.Length - 1, val );
            }
        }

        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector. Sorting occurs in
        /// descending or ascending order based on the value of the static property 
        /// <see cref="StatsSettings.Sorting">Sorting</see>.
        /// </remarks> 
        public static int Rank( int[] data, double val )
        {
            return Rank( data, val, StatsSettings.Sorting );
        }

        /// <summary>
        /// Returns the rank (index in sorted vector) of the given value after first sorting the vector in the specified
        /// order, descending or ascending. If the given value does not exist in the vector,
        /// the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Input vector.</param>
        /// <param name="val">The given value</param>
        /// <param name="order">
        /// The order in which the vector should be sorted.  Specifies <c>SortingType.Descending</c> or
        /// <c>SortingType.Ascending</c>.
        /// </param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input vector (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted vector is the index of x in the sorted vector.
        /// </remarks> 
        public static int Rank( int[] data, double val, SortingType order )
        {
            if( order == SortingType.Descending ) {
                // The int data is sorted in the requested direction before the matching search.
                return DescendingRankSearch( Sort( data, SortingType.Descending ), 0, data.Length - 1, val );
            }
            else {
                return AscendingRankSearch( Sort( data, SortingType.Ascending ), 0, data.Length - 1, val );
            }
        }

        /// <summary>
        /// Returns the rank (index in sorted data frame column) of the given value. If the given value does not exist in 
        /// the column, the rank of the greatest value smaller than the given value is returned.
        /// </summary>
        /// <param name="data">Data frame column.</param>
        /// <param name="val">The given value</param>
        /// <returns>
        /// Returns the index of where <paramref>val</paramref> would be in the sorted input column (see remarks).
        /// </returns>
        /// <remarks>
        /// The rank of a value x in a sorted data frame column is the index of x in the sorted column. Sorting occurs in
        /// descending or ascending order based on the value of the static property 
        /// <see cref="StatsSettings.Sorting">Sorting</see>.
        /// </remarks> 
        public static int Rank( IDFColumn data, double val )
        {
            // The column rank also follows the global StatsSettings.Sorting setting.
            return Rank( data, val, StatsSettings.Sorting );
        }
        #endregion
    }
}
