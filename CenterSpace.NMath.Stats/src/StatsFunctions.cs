using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Statistics functions similar to Excel.
  /// </summary>
  public partial class StatsFunctions : NMathFunctions
  {

    #region Count functions

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>the number of elements that make the function return true</returns>
    public static int CountIf( DoubleVector data, LogicalDoubleFunction function )
    {
      // Counts every element, NaN included; the test decides what a NaN means. An empty vector
      // returns 0.
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( double[] data, LogicalDoubleFunction function )
    {
      // Same rule as the DoubleVector overload: no missing-value filtering, and an empty array
      // gives 0.
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          count++;
        }
      }
      return count;
    }
    
    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( int[] data, LogicalIntFunction function )
    {
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( int[] data, LogicalDoubleFunction function )
    {
      // Each int is widened to double before the test, so a double predicate can be applied to
      // integer data.
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( IDFColumn data, LogicalDoubleFunction function )
    {
      int count = 0;

      // Typed numeric and integer columns are read directly. Only other column kinds go through
      // element conversion, which is the only path that can raise a conversion error.
      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            count++;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            count++;
          }
        }
      }
      else
      {
        // A FormatException from any element stops the whole count and is rethrown as
        // NMathFormatConvertException. No partial count is returned.
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( function(ConvertToDouble(data[i])) )
            {
              count++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "CountIf", DOUBLE, ex );
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( IDFColumn data, LogicalIntFunction function )
    {
      int count = 0;

      // Only integer columns skip conversion here. A numeric column goes through ConvertToInteger
      // like any other non-integer column.
      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            count++;
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( function(ConvertToInteger(data[i])) )
            {
              count++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "CountIf", INTEGER, ex );
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <returns>The number of elements that make the function return true.</returns>
    public static int CountIf( IDFColumn data, LogicalStringFunction function )
    {
      int count = 0;

      // Every element is passed as its string form from ToString(i), including missing ones. Use
      // NaNCountIf to exclude those.
      for (int i = 0; i < data.Count; i++)
      {
        if ( function( data.ToString( i ) ) )
        {
          count++;
        }
      }
      return count;
    }

    #endregion

    #region NaNCount functions

    /// <summary>
    /// Returns the number of non-missing elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>the number of non-missing elements that make the function return true</returns>
    public static int NaNCountIf( DoubleVector data, LogicalDoubleFunction function )
    {
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        // The NaN check runs first, and && short-circuits, so the test is never called on NaN. A
        // NaN therefore never counts, whatever the test would return.
        if ( !Double.IsNaN( data[i] ) && function( data[i] ) )
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of non-missing elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>The number of non-missing elements that make the function return true.</returns>
    public static int NaNCountIf( double[] data, LogicalDoubleFunction function )
    {
      int count = 0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( !Double.IsNaN( data[i] ) && function( data[i] ) )
        {
          count++;
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>The number of non-missing elements that make the function return true.</returns>
    public static int NaNCountIf( IDFColumn data, LogicalDoubleFunction function )
    {
      // Missing entries are identified by the column's IsMissing, not by NaN, so the rule follows
      // each column type's own idea of missing.
      int count = 0;

      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function( column[i] ) )
          {
            count++;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function( column[i] ) )
          {
            count++;
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            // IsMissing is checked before ConvertToDouble. This keeps missing cells from being
            // converted, so a missing cell cannot raise a conversion error.
            if ( !data.IsMissing( i ) && function(ConvertToDouble(data[i])) )
            {
              count++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "NaNCountIf", DOUBLE, ex );
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>The number of non-missing elements that make the function return true.</returns>
    public static int NaNCountIf( IDFColumn data, LogicalIntFunction function )
    {
      int count = 0;

      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function( column[i] ) )
          {
            count++;
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            // The missing check is short-circuited ahead of ConvertToInteger, so missing cells are
            // never converted.
            if ( !data.IsMissing( i ) && function(ConvertToInteger(data[i])) )
            {
              count++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "NaNCountIf", INTEGER, ex );
        }
      }
      return count;
    }

    /// <summary>
    /// Returns the number of elements satisfying a logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <returns>The number of non-missing elements that make the function return true.</returns>
    public static int NaNCountIf( IDFColumn data, LogicalStringFunction function )
    {
      int count = 0;

      for (int i = 0; i < data.Count; i++)
      {
        // Missing entries are skipped before ToString is called, so the test only sees present
        // values.
        if ( !data.IsMissing( i ) && function( data.ToString( i ) ) )
        {
          count++;
        }
      }
      return count;
    }

    #endregion

    #region If functions (use truth of function)

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( DoubleVector data, LogicalDoubleFunction function )
    {
      // The result has the same length as the input, and position i holds the test result for
      // element i. NaN elements are tested like any other.
      bool[] ifArray = new bool[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        ifArray[i] = function(data[i]);
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( double[] data, LogicalDoubleFunction function )
    {
      bool[] ifArray = new bool[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        ifArray[i] = function(data[i]);
      }

      return ifArray;
    }
    
    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( int[] data, LogicalIntFunction function )
    {
      bool[] ifArray = new bool[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        ifArray[i] = function(data[i]);
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( int[] data, LogicalDoubleFunction function )
    {
      bool[] ifArray = new bool[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        ifArray[i] = function(data[i]);
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( IDFColumn data, LogicalDoubleFunction function )
    {
      // The array is sized from data.Count before any conversion. If conversion fails partway, the
      // exception propagates and no array is returned.
      bool[] ifArray = new bool[data.Count];

      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          ifArray[i] = function(column[i]);
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          ifArray[i] = function(column[i]);
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            // Entries are filled in order, so an exception at element k leaves nothing visible to
            // the caller; the partly filled array is discarded.
            ifArray[i] = function(ConvertToDouble(data[i]));
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", DOUBLE, ex );
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( IDFColumn data, LogicalIntFunction function )
    {
      bool[] ifArray = new bool[data.Count];

      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          ifArray[i] = function(column[i]);
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            ifArray[i] = function(ConvertToInteger(data[i]));
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", INTEGER, ex );
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] If( IDFColumn data, LogicalStringFunction function )
    {
      // Every position is filled, missing ones included, using each entry's string form.
      bool[] ifArray = new bool[data.Count];

      for (int i = 0; i < data.Count; i++)
      {
        ifArray[i] = function(data.ToString( i ));
      }

      return ifArray;
    }

    #endregion

    #region NaNIf functions (use truth of function)

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current non-missing element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] NaNIf( DoubleVector data, LogicalDoubleFunction function )
    {
      // The result is compacted: its length is the number of non-NaN elements, and j advances only
      // on non-NaN entries. Result index j therefore does not line up with data index i. For
      // example, data {1, NaN, 3} gives a result of length 2, with results for 1 and 3.
      bool[] ifArray = new bool[NaNCount( data )];

      // j is the next free slot in the compacted result. It must equal the array length when the
      // loop ends, or indices go out of range.
      int j = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( !double.IsNaN(data[i]) )
        {
          ifArray[j] = function(data[i]);
          j++;
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current non-missing element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] NaNIf( double[] data, LogicalDoubleFunction function )
    {
      bool[] ifArray = new bool[NaNCount( data )];

      int j = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( !double.IsNaN(data[i]) )
        {
          ifArray[j] = function(data[i]);
          j++;
        }
      }

      return ifArray;
    }
    
    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current non-missing element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] NaNIf( IDFColumn data, LogicalDoubleFunction function )
    {
      // The array is sized by NaNCount(data), but filled using IsMissing. The two must agree on
      // which entries are missing, or ifArray[j] can overrun the array or leave trailing false
      // slots.
      bool[] ifArray = new bool[NaNCount( data )];

      int j = 0;
      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) )
          {
            ifArray[j] = function(column[i]);
            j++;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) )
          {
            ifArray[j] = function(column[i]);
            j++;
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( !data.IsMissing( i ) )
            {
              // Only non-missing entries are converted and stored, keeping j in step with the
              // NaNCount sizing.
              ifArray[j] = function(ConvertToDouble(data[i]));
              j++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "NaNIf", DOUBLE, ex );
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] NaNIf( IDFColumn data, LogicalIntFunction function )
    {
      bool[] ifArray = new bool[NaNCount( data )];

      int j = 0;
      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) )
          {
            ifArray[j] = function(column[i]);
            j++;
          }
        }
      }
      else
      {
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( !data.IsMissing( i ) )
            {
              ifArray[j] = function(ConvertToInteger(data[i]));
              j++;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "NaNIf", INTEGER, ex );
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Returns an array of boolean values based on the given logical test.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <returns>An array of boolean values.</returns>
    /// <remarks>The returned array has a value true or false depending on whether the current element in the
    /// data matches or fails to match the logical test.</remarks>
    public static bool[] NaNIf( IDFColumn data, LogicalStringFunction function )
    {
      // String columns are also sized by NaNCount. The loop relies on IsMissing matching that
      // count.
      bool[] ifArray = new bool[NaNCount( data )];

      int j = 0;
      for (int i = 0; i < data.Count; i++)
      {
        if ( !data.IsMissing( i ) )
        {
          ifArray[j] = function(data.ToString( i ));
          j++;
        }
      }

      return ifArray;
    }

    #endregion

    #region If functions (insert according to truth of function)

    /// <summary>
    /// Used for conditional statements for vectors that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A DoubleVector with designated true values.</returns>
    /// <remarks>The returned DoubleVector has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in DoubleVector dv:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DoubleVector newDV = StatsFunctions.If(dv, new LogicalDoubleFunction(IsNegative), 0.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static DoubleVector If( DoubleVector data, LogicalDoubleFunction function, 
      double ifTrue )
    {
      // Works on a clone, so the caller's vector is never modified. Elements that fail the test
      // keep their original value, NaN included.
      DoubleVector result = (DoubleVector)data.Clone();

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = data[i];
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A double array with designated true values.</returns>
    /// <remarks>The returned double array has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in a double array dv:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// double[] r = StatsFunctions.If(dv, new LogicalDoubleFunction(IsNegative), 0.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static double[] If( double[] data, LogicalDoubleFunction function, 
      double ifTrue )
    {
      // A new array is returned and the input is left as it is. Elements that fail the test are
      // copied unchanged.
      double[] result = new double[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = data[i];
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>An integer array with designated true values.</returns>
    /// <remarks>The returned integer array has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in an integer array dv:
    /// 
    /// <code>
    /// private bool IsNegative(int a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// int[] r = StatsFunctions.If(dv, new LogicalIntFunction(IsNegative), 0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static int[] If( int[] data, LogicalIntFunction function, 
      int ifTrue )
    {
      int[] result = new int[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = data[i];
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A double array with designated true values.</returns>
    /// <remarks>The returned double array has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in an integer array dv:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// double[] r = StatsFunctions.If(dv, new LogicalDoubleFunction(IsNegative), 0.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static double[] If( int[] data, LogicalDoubleFunction function, 
      double ifTrue )
    {
      // Ints are widened to double, both for the test and for the values copied through unchanged.
      double[] result = new double[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = data[i];
        }
      }

      return result;
    }
    
    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A DFNumericColumn with designated true values.</returns>
    /// <remarks>The returned DFNumericColumn has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in DataFrame DF's 0th column:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DFNumericColumn column = StatsFunctions.If(DF[0], new LogicalDoubleFunction(IsNegative), 0.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalDoubleFunction function, double ifTrue )
    {
      // The result is always a DFNumericColumn, whatever the input column type, so integer and
      // other columns come back as doubles.
      DFNumericColumn result;

      if (data is DFNumericColumn)
      {
        // A numeric column is cloned and changed in place, so only matching entries are
        // overwritten and the input column stays untouched.
        result = (DFNumericColumn)data.Clone();
        for (int i = 0; i < result.Count; i++)
        {
          if ( function(result[i]) )
          {
            result[i] = ifTrue;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        // A non-numeric input builds a new column with the same name, filled by Add in input
        // order, so the length and positions match the input.
        result = new DFNumericColumn(column.Name);
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            result.Add( ifTrue );
          }
          else
          {
            result.Add( column[i] );
          }
        }
      }
      else
      {
        result = new DFNumericColumn(data.Name);
        try
        {
          double dataValue;
          for (int i = 0; i < data.Count; i++)
          {
            // Each value is converted once and then used for both the test and the copy, so the
            // two always agree.
            dataValue = ConvertToDouble(data[i]);
            if ( function(dataValue) )
            {
              result.Add( ifTrue );
            }
            else
            {
              result.Add( dataValue );
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", DOUBLE, ex );
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A DFIntColumn with designated true values.</returns>
    /// <remarks>The returned DFIntColumn has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert negative values to zero in DataFrame DF's 0th column:
    /// 
    /// <code>
    /// private bool IsNegative(int a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DFIntColumn column = StatsFunctions.If(DF[0], new LogicalIntFunction(IsNegative), 0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalIntFunction function, int ifTrue )
    {
      // The result is always a DFIntColumn. Numeric columns are converted element by element
      // through ConvertToInteger.
      DFIntColumn result;

      if (data is DFIntColumn)
      {
        result = (DFIntColumn)data.Clone();
        for (int i = 0; i < result.Count; i++)
        {
          if ( function(result[i]) )
          {
            result[i] = ifTrue;
          }
        }
      }
      else
      {
        result = new DFIntColumn(data.Name);
        try
        {
          int dataValue;
          for (int i = 0; i < data.Count; i++)
          {
            dataValue = ConvertToInteger(data[i]);
            if ( function(dataValue) )
            {
              result.Add( ifTrue );
            }
            else
            {
              result.Add( dataValue );
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", INTEGER, ex );
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <returns>A DFStringColumn with designated true values.</returns>
    /// <remarks>The returned DFStringColumn has the true value inserted in place of each current element that
    /// <i>matches</i> the logical test.</remarks>
    /// <example>
    /// 
    /// For example, to convert empty strings in DataFrame DF's 1st column:
    /// 
    /// <code>
    /// private bool IsEmpty(string a)
    /// {
    ///   return a.Length == 0;
    /// }
    /// 
    /// DFStringColumn column = StatsFunctions.If(DF[1], new LogicalStringFunction(IsEmpty), "None");
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsEmpty</c>, you can convert the empty string values to
    /// any value.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalStringFunction function, string ifTrue )
    {
      // A string copy of the whole column is made first, so any input column type works and the
      // input is not modified.
      DFStringColumn result = new DFStringColumn(data.Name, data);
      for (int i = 0; i < result.Count; i++)
      {
        // The test sees the string form of each entry in the copy, which mirrors the source
        // column.
        if ( function(result.ToString( i )) )
        {
          result[i] = ifTrue;
        }
      }

      return result;
    }

    #endregion

    #region If functions (insert according to truth of function)

    /// <summary>
    /// Used for conditional statements for vectors that replaces values 
    /// that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A DoubleVector with designated true and false values.</returns>
    /// <remarks> The returned DoubleVector, comparable in size and position to the current DoubleVector,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    /// <example>
    /// 
    /// To convert negative values to zero and indicate non-negative values in DoubleVector dv:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DoubleVector newDV = StatsFunctions.If(dv, new LogicalDoubleFunction(IsNegative), 0.0, 1.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static DoubleVector If( DoubleVector data, LogicalDoubleFunction function, 
      double ifTrue, double ifFalse )
    {
      // The clone is used only to get a vector of the right size. Every element is overwritten
      // with ifTrue or ifFalse, so none of the original values survive.
      DoubleVector ifArray = (DoubleVector)data.Clone();

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          ifArray[i] = ifTrue;
        }
        else
        {
          ifArray[i] = ifFalse;
        }
      }

      return ifArray;
    }
    
    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test 
    /// with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A double array with designated true and false values.</returns>
    /// <remarks> The returned double array, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    /// <example>
    /// 
    /// To convert negative values to zero and indicate non-negative values in a double array dv:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// double[] result = StatsFunctions.If(dv, new LogicalDoubleFunction(IsNegative), 0.0, 1.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static double[] If( double[] data, LogicalDoubleFunction function, 
      double ifTrue, double ifFalse )
    {
      // The output keeps only the test results, never the data. For example, {-1, 2} tested for a
      // negative value with ifTrue 0 and ifFalse 1 gives {0, 1}.
      double[] result = new double[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = ifFalse;
        }
      }

      return result;
    }
    
    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test 
    /// with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A double array with designated true and false values.</returns>
    /// <remarks> The returned double array, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    public static double[] If( int[] data, LogicalDoubleFunction function, 
      double ifTrue, double ifFalse )
    {
      double[] result = new double[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = ifFalse;
        }
      }

      return result;
    }
    
    /// <summary>
    /// Used for conditional statements for arrays that replaces values that match a logical test 
    /// with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>An int array with designated true and false values.</returns>
    /// <remarks> The returned int array, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    public static int[] If( int[] data, LogicalIntFunction function, 
      int ifTrue, int ifFalse )
    {
      int[] result = new int[data.Length];

      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          result[i] = ifTrue;
        }
        else
        {
          result[i] = ifFalse;
        }
      }

      return result;
    }

    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values 
    /// that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A DFNumericColumn with designated true and false values.</returns>
    /// <remarks> The returned DFNumericColumn, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    /// <example>
    /// 
    /// To convert negative values to zero and indicate non-negative values in DataFrame DF's 0th column:
    /// 
    /// <code>
    /// private bool IsNegative(double a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DFNumericColumn newColumn = StatsFunctions.If(DF[0], new LogicalDoubleFunction(IsNegative), 0.0, 1.0);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalDoubleFunction function, 
      double ifTrue, double ifFalse )
    {
      DFNumericColumn ifArray;

      if (data is DFNumericColumn)
      {
        // Every entry of the clone is overwritten, so the clone only supplies the size and the
        // name.
        ifArray = (DFNumericColumn)data.Clone();
        for (int i = 0; i < data.Count; i++)
        {
          if ( function(ifArray[i]) )
          {
            ifArray[i] = ifTrue;
          }
          else
          {
            ifArray[i] = ifFalse;
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        ifArray = new DFNumericColumn(data.Name);
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            ifArray.Add( ifTrue );
          }
          else
          {
            ifArray.Add( ifFalse );
          }
        }
      }
      else
      {
        ifArray = new DFNumericColumn(data.Name);
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( function(ConvertToDouble(data[i])) )
            {
              ifArray.Add( ifTrue );
            }
            else
            {
              ifArray.Add( ifFalse );
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", DOUBLE, ex );
        }
      }

      return ifArray;
    }
    
    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values 
    /// that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A DFIntColumn with designated true and false values.</returns>
    /// <remarks> The returned DFIntColumn, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    /// <example>
    /// 
    /// To convert negative values to zero and indicate non-negative values in DataFrame DF's 0th column:
    /// 
    /// <code>
    /// private bool IsNegative(int a)
    /// {
    ///   return (a &lt; 0);
    /// }
    /// 
    /// DFIntColumn newColumn = StatsFunctions.If(DF[0], new LogicalIntFunction(IsNegative), 0, 1);
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsNegative</c>, you can convert the negative values to
    /// any value.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalIntFunction function, 
      int ifTrue, int ifFalse )
    {
      DFIntColumn ifArray;

      if (data is DFIntColumn)
      {
        ifArray = (DFIntColumn)data.Clone();
        for (int i = 0; i < data.Count; i++)
        {
          if ( function(ifArray[i]) )
          {
            ifArray[i] = ifTrue;
          }
          else
          {
            ifArray[i] = ifFalse;
          }
        }
      }
      else
      {
        ifArray = new DFIntColumn(data.Name);
        try
        {
          for (int i = 0; i < data.Count; i++)
          {
            if ( function(ConvertToInteger(data[i])) )
            {
              ifArray.Add( ifTrue );
            }
            else
            {
              ifArray.Add( ifFalse );
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "If", INTEGER, ex );
        }
      }

      return ifArray;
    }

    /// <summary>
    /// Used for conditional statements for DataFrame columns that replaces values 
    /// that match a logical test with designated values.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its string argument</param>
    /// <param name="ifTrue">value to insert if the logical test is true</param>
    /// <param name="ifFalse">value to insert if the logical test is false</param>
    /// <returns>A DFStringColumn with designated true and false values.</returns>
    /// <remarks> The returned DFStringColumn, comparable in size and position to the current data,
    /// has the true value inserted in places of each current element that <i>matches</i> the logical
    /// test, the false value elsewhere.
    /// </remarks>
    /// <example>
    /// For example, to replace empty strings with "None" and non-empty strings with "Some" 
    /// in DataFrame DF's 1st column:
    /// 
    /// <code>
    /// private bool IsEmpty(string a)
    /// {
    ///   return a.Length == 0;
    /// }
    /// 
    /// DFStringColumn newColumn = StatsFunctions.If(DF[1], new LogicalStringFunction(IsEmpty), "None", "Some");
    /// </code>
    /// 
    /// Note that by changing the call to the function <c>IsEmpty</c>, you can convert the empty string values to
    /// any values and indicate the non-empty string values with any other values.
    /// </example>
    public static IDFColumn If( IDFColumn data, LogicalStringFunction function, 
      string ifTrue, string ifFalse )
    {
      DFStringColumn ifArray = new DFStringColumn(data.Name, data);
      // Each entry becomes ifTrue or ifFalse, based on the string form of that same entry.
      for (int i = 0; i < data.Count; i++)
      {
        if ( function(ifArray.ToString( i )) )
        {
          ifArray[i] = ifTrue;
        }
        else
        {
          ifArray[i] = ifFalse;
        }
      }

      return ifArray;
    }

    #endregion

    #region SumIf functions

    /// <summary>
    /// Returns a subset of a vector sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of values in the vector where the condition holds true.</returns>
    public static double SumIf( DoubleVector data, LogicalDoubleFunction function )
    {
      // An empty input, or one where nothing matches, gives 0.0. A NaN that passes the test makes
      // the sum NaN.
      double sum = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }

    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static double SumIf( double[] data, LogicalDoubleFunction function )
    {
      double sum = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static int SumIf( int[] data, LogicalDoubleFunction function )
    {
      // Integer sum with no overflow check. In the default unchecked context, a large total wraps
      // around silently.
      int sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static int SumIf( int[] data, LogicalIntFunction function )
    {
      // Integer sum with no overflow check. In the default unchecked context, overflow wraps
      // around.
      int sum = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of a column sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of values in the column where the condition holds true.</returns>
    public static double SumIf( IDFColumn data, LogicalDoubleFunction function )
    {
      double sum = 0.0;
      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            // Each selected value is read again from the column rather than taken from the tested
            // copy. For typed columns the two are the same.
            sum += column[i];
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            sum += column[i];
          }
        }
      }
      else
      {
        try
        {
          double value;
          for (int i = 0; i < data.Count; i++)
          {
            // The value is converted once, and that same double is both tested and summed.
            value = ConvertToDouble(data[i]);
            if ( function(value) )
            {
              sum += value;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "SumIf", DOUBLE, ex );
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of a column sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>Sum of values in the column where the condition holds true.</returns>
    public static int SumIf( IDFColumn data, LogicalIntFunction function )
    {
      // The int sum can wrap on overflow. Non-integer columns are converted through
      // ConvertToInteger.
      int sum = 0;
      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( function(column[i]) )
          {
            sum += column[i];
          }
        }
      }
      else
      {
        try
        {
          int value;
          for (int i = 0; i < data.Count; i++)
          {
            value = ConvertToInteger(data[i]);
            if ( function(value) )
            {
              sum += value;
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "SumIf", INTEGER, ex );
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of a vector sum where a specified condition holds true (ignoring missing values).
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of non-missing values in the vector where the condition holds true.</returns>
    public static double NaNSumIf( DoubleVector data, LogicalDoubleFunction function )
    {
      double sum = 0.0;

      for (int i = 0; i < data.Length; i++)
      {
        // NaN is excluded before the test, so it can never turn the sum into NaN.
        if ( !double.IsNaN(data[i]) && function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true (ignoring missing values).
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of non-missing values in the array where the condition holds true.</returns>
    public static double NaNSumIf( double[] data, LogicalDoubleFunction function )
    {
      double sum = 0.0;

      for (int i = 0; i < data.Length; i++)
      {
        if ( !double.IsNaN(data[i]) && function(data[i]) )
        {
          sum += data[i];
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of a column sum where a specified condition holds true (ignoring missing values).
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <returns>Sum of non-missing values in the column where the condition holds true.</returns>
    public static double NaNSumIf( IDFColumn data, LogicalDoubleFunction function )
    {
      double sum = 0.0;

      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function(column[i]) )
          {
            sum += column[i];
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function(column[i]) )
          {
            sum += column[i];
          }
        }
      }
      else
      {
        try
        {
          double value;
          for (int i = 0; i < data.Count; i++)
          {
            // Missing entries are skipped before conversion, so they are neither converted nor
            // summed.
            if ( !data.IsMissing( i ) )
            {
              value = ConvertToDouble(data[i]);
              if ( function(value) )
              {
                sum += value;
              }
            }
          }
        }
        catch ( FormatException ex )
        {
          // This error names SumIf and INTEGER even though this path converts to double.
          throw new NMathFormatConvertException( "SumIf", INTEGER, ex );
        }
      }

      return sum;
    }
    
    /// <summary>
    /// Returns a subset of a column sum where a specified condition holds true (ignoring missing values).
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <returns>Sum of non-missing values in the column where the condition holds true.</returns>
    public static int NaNSumIf( IDFColumn data, LogicalIntFunction function )
    {
      int sum = 0;

      if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        for (int i = 0; i < column.Count; i++)
        {
          if ( !column.IsMissing( i ) && function(column[i]) )
          {
            sum += column[i];
          }
        }
      }
      else
      {
        try
        {
          int value;
          for (int i = 0; i < data.Count; i++)
          {
            if ( !data.IsMissing( i ) )
            {
              // Only non-missing entries are converted. The sum is an int, so it can wrap on
              // overflow.
              value = ConvertToInteger(data[i]);
              if ( function(value) )
              {
                sum += value;
              }
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "NaNSumIf", INTEGER, ex );
        }
      }

      return sum;
    }
  
  
    /// <summary>
    /// Returns a subset of a vector sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">vector to sum</param>
    /// <returns>Sum of values in the vector where the condition holds true.</returns>
    public static double SumIf( DoubleVector data, LogicalDoubleFunction function, DoubleVector sum )
    {
      // The lengths must match because index i of data picks whether sum[i] is added. The check
      // runs before any summing.
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Vectors must have the same size to apply SumIf function." );
      }

      double sumValue = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          // The test applies to data, but the value added comes from the parallel sum vector. For
          // example, data {1, 5}, a test of value greater than 2, and sum {10, 20} gives 20.
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static double SumIf( double[] data, LogicalDoubleFunction function, double[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      double sumValue = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static double SumIf( int[] data, LogicalDoubleFunction function, double[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      double sumValue = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static int SumIf( double[] data, LogicalDoubleFunction function, int[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      // Int accumulator: the selected sum values are added as ints, with no overflow check.
      int sumValue = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static int SumIf( int[] data, LogicalDoubleFunction function, int[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      int sumValue = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static int SumIf( int[] data, LogicalIntFunction function, int[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      int sumValue = 0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of an array sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its integer argument</param>
    /// <param name="sum">data to sum</param>
    /// <returns>Sum of values in the array where the condition holds true.</returns>
    public static double SumIf( int[] data, LogicalIntFunction function, double[] sum )
    {
      if (data.Length != sum.Length)
      {
        throw new MismatchedSizeException( "Arrays must have the same length to apply SumIf function." );
      }

      double sumValue = 0.0;
      for (int i = 0; i < data.Length; i++)
      {
        if ( function(data[i]) )
        {
          sumValue += sum[i];
        }
      }

      return sumValue;
    }
    
    /// <summary>
    /// Returns a subset of a column sum where a specified condition holds true.
    /// </summary>
    /// <param name="data">data</param>
    /// <param name="function">a function returning the truth of its double argument</param>
    /// <param name="sum">column to sum</param>
    /// <returns>Sum of values in sum whose corresponding data where the condition holds true.</returns>
    public static double SumIf( IDFColumn data, LogicalDoubleFunction function, IDFColumn sum )
    {
      // The counts must match, because row i of data decides whether row i of sum is included.
      if (data.Count != sum.Count)
      {
        throw new MismatchedSizeException( "Columns must have the same length to apply SumIf function." );
      }

      // Branching is on both column types. Typed data and sum columns are read directly, and
      // everything else goes through ConvertToDouble.
      double sumValue = 0.0;
      if (data is DFNumericColumn)
      {
        DFNumericColumn column = (DFNumericColumn)data;
        if (sum is DFNumericColumn)
        {
          DFNumericColumn sumColumn = (DFNumericColumn)sum;
          for (int i = 0; i < column.Count; i++)
          {
            if ( function(column[i]) )
            {
              sumValue += sumColumn[i];
            }
          }
        }
        else if (sum is DFIntColumn)
        {
          DFIntColumn sumColumn = (DFIntColumn)sum;
          for (int i = 0; i < column.Count; i++)
          {
            if ( function(column[i]) )
            {
              sumValue += sumColumn[i];
            }
          }
        }
        else
        {
          try
          {
            for (int i = 0; i < column.Count; i++)
            {
              if ( function(column[i]) )
              {
                // Only the sum column needs converting here. A bad value there raises the
                // conversion error only if its row passes the test.
                sumValue += ConvertToDouble(sum[i]);
              }
            }
          }
          catch ( FormatException ex )
          {
            throw new NMathFormatConvertException( "SumIf", DOUBLE, ex );
          }
        }
      }
      else if (data is DFIntColumn)
      {
        DFIntColumn column = (DFIntColumn)data;
        if (sum is DFNumericColumn)
        {
          DFNumericColumn sumColumn = (DFNumericColumn)sum;
          for (int i = 0; i < column.Count; i++)
          {
            if ( function(column[i]) )
            {
              sumValue += sumColumn[i];
            }
          }
        }
        else if (sum is DFIntColumn)
        {
          DFIntColumn sumColumn = (DFIntColumn)sum;
          for (int i = 0; i < column.Count; i++)
          {
            if ( function(column[i]) )
            {
              sumValue += sumColumn[i];
            }
          }
        }
        else
        {
          try
          {
            for (int i = 0; i < column.Count; i++)
            {
              if ( function(column[i]) )
              {
                sumValue += ConvertToDouble(sum[i]);
              }
            }
          }
          catch ( FormatException ex )
          {
            throw new NMathFormatConvertException( "SumIf", DOUBLE, ex );
          }
        }
      }
      else
      {
        // The single try covers conversions of both data and sum, so a failure in either is
        // reported the same way.
        try
        {
          if (sum is DFNumericColumn)
          {
            DFNumericColumn sumColumn = (DFNumericColumn)sum;
            // Looping to sumColumn.Count is the same as looping to data.Count, because of the
            // length check above.
            for (int i = 0; i < sumColumn.Count; i++)
            {
              if ( function(ConvertToDouble(data[i])) )
              {
                sumValue += sumColumn[i];
              }
            }
          }
          else if (sum is DFIntColumn)
          {
            DFIntColumn sumColumn = (DFIntColumn)sum;
            for (int i = 0; i < sumColumn.Count; i++)
            {
              if ( function(ConvertToDouble(data[i])) )
              {
                sumValue += sumColumn[i];
              }
            }
          }
          else
          {
            for (int i = 0; i < data.Count; i++)
            {
              if ( function(ConvertToDouble(data[i])) )
              {
                sumValue += ConvertToDouble(sum[i]);
              }
            }
          }
        }
        catch ( FormatException ex )
        {
          throw new NMathFormatConvertException( "SumIf", DOUBLE, ex );
        }
      }

      return sumValue;
    }

    #endregion
  }
}
