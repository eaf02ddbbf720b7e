using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Class containing a functions related to basic descriptive statistics.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Most methods in this class are overloaded to operator on the following 
  /// attribute types: <see cref="DoubleVector"/>, 
  /// <see cref="IDFColumn"/>, <c> double[]</c>, <c> int[] </c>. 
  /// </para>
  /// <note>This is a companion to the <see cref="M:CenterSpace.NMath.Core"/>
  /// namespace. It is divided into a separate namespace for clarity. However,
  /// the functions are actual members of the <see cref="NMathFunctions"/> class
  /// and behave as if they are members of <see cref="NMathFunctions"/> for all 
  /// types (subject to the caveats below).
  /// </note>
  /// <para>
  /// If <c>d</c> is a <see cref="DoubleVector"/>, then it is easier and more
  /// efficient to invoke functions defined in NMathCore.NET directly on the
  /// data vector than it is to write extraneous C# code, for example:
  /// <code>
  /// DoubleVector d = new DoubleVector(20);
  /// // ...
  /// Array.Sort(d.ToArray());
  /// </code>
  /// With the inclusion of NMath Core and Stats functions, the preceding code 
  /// can be implemented directly:
  /// <code>
  /// NMathFunctions.Sort(d);
  /// </code>
  /// Or, less efficiently:
  /// <code>
  /// d = NMathFunctions.Sort(d);
  /// </code>
  /// Of course, the familiar overloaded operation for vectors is also 
  /// available:
  /// <code>
  /// d.Sort();
  /// </code>
  /// All three forms are fully equivalent. Similarly, it is easier read and
  /// write expressions like <c>exp(log(x) +  3.0)</c> rather than verbose, 
  /// and
  /// potentially less efficient, code like:
  /// <code>
  /// double[] result = new double[x.Length];
  /// for ( int i = 0; i &lt; x.Length; i++ )
  /// {
  ///   result[i] = Math.Exp( Math.Log(x[i]) + 3.0 );
  /// }
  /// </code>
  /// </para>
  /// <note>The methods in the <c>Stats</c> namespace are fully documented
  /// within the <see cref="M:CenterSpace.NMath.Core.NMathFunctions"/> type. They are
  /// but one instance of a long list that includes "function groups" such as
  /// basic mathematics, linear algebra, optimization, root finding, etc.
  /// Please refer to <see cref="M:CenterSpace.NMath.Core.NMathFunctions"/> for a more
  /// detailed informal discussion of functions.
  /// </note>
  /// </remarks>
  public partial class StatsFunctions : NMathFunctions
  {
    //-----------
    // Statistics
    //-----------

   /// <summary>
    /// Computes the kurtosis.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four elements in <c>data</c>.</exception>
    public static double Kurtosis( DoubleVector data, BiasType type )
    {
      // Four points are the minimum because the unbiased correction divides by (n - 1)(n - 2)(n -
      // 3), which is zero for n of 1, 2 or 3.
      if ( data.Length < 4 )
      {
        throw new InvalidArgumentException(
        "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      // The deviations are taken from the mean of the first pass, so the mean must be complete
      // before this loop starts.
      double varsum = 0;
      double m4sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        double a = data[i] - mean;
        varsum += a * a;
        m4sum += Math.Pow( a, 4 );
      }

      double var;
      // Any BiasType value other than Biased is treated here with the n - 1 divisor, but the
      // correction below applies only to exactly Unbiased.
      if ( type == BiasType.Biased ) 
      {
        var = varsum / data.Length;
      }
      else 
      {
        var = varsum / ( data.Length - 1 );
      }

      // m4sum is the raw sum of fourth powers, not yet divided by n, so the two branches below
      // must each account for the missing division.
      double result = m4sum / ( var * var );

      double n = data.Length;
      if ( type == BiasType.Unbiased )
      {
        // Sample excess kurtosis: n(n+1)/((n-1)(n-2)(n-3)) * sum(a^4)/s^4 - 3(n-1)^2/((n-2)(n-3)),
        // where s^2 is the n-1 variance.
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        // For n = 4 the factors are c1 = 20, c2 = 6 and c3 = 27/2 = 13.5, so the result is 20/6
        // times the ratio, minus 13.5.
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }
     
    /// <summary>
    /// Computes the kurtosis.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four elements in <c>data</c>.</exception>
    public static double Kurtosis( double[] data, BiasType type )
    {
      // Same computation as the DoubleVector overload; the steps and the four-element limit must
      // stay in step across all the overloads.
      if ( data.Length < 4 )
      {
        throw new InvalidArgumentException(
        "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      double varsum = 0;
      double m4sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        double a = data[i] - mean;
        varsum += a * a;
        m4sum += Math.Pow( a, 4 );
      }

      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / data.Length;
      }
      else 
      {
        var = varsum / ( data.Length - 1 );
      }

      double result = m4sum / ( var * var );

      double n = data.Length;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Computes the kurtosis.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four elements in <c>data</c>.</exception>
    public static double Kurtosis( int[] data, BiasType type )
    {
      // Integer values are widened to double as they are added, so the sum cannot overflow int.
      if ( data.Length < 4 )
      {
        throw new InvalidArgumentException(
        "Kurtosis requires at least four elements.");
      }

      double sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        sum += data[i];
      }
      double mean = sum / data.Length;

      double varsum = 0;
      double m4sum = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        double a = data[i] - mean;
        varsum += a * a;
        m4sum += Math.Pow( a, 4 );
      }

      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / data.Length;
      }
      else 
      {
        var = varsum / ( data.Length - 1 );
      }

      double result = m4sum / ( var * var );

      double n = data.Length;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Computes the kurtosis.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four elements in <c>data</c>.</exception>
    public static double Kurtosis( IDFColumn data, BiasType type )
    {
      // The count includes missing entries; this overload does not skip them and reads every row.
      if ( data.Count < 4 )
      {
        throw new InvalidArgumentException(
          "Kurtosis requires at least four elements.");
      }

      // The accumulators are shared by the three column branches so the variance and correction
      // code after them runs once for every column type.
      double varsum = 0;
      double m4sum = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        double sum = 0;
        for ( int i = 0; i < nc.Count; i++ )
        {
          sum += nc[i];
        }
        double mean = sum / nc.Count;

        for ( int i = 0; i < nc.Count; i++ )
        {
          double a = nc[i] - mean;
          varsum += a * a;
          m4sum += Math.Pow( a, 4 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        double sum = 0;
        for ( int i = 0; i < ic.Count; i++ )
        {
          sum += ic[i];
        }
        double mean = sum / ic.Count;

        for ( int i = 0; i < ic.Count; i++ )
        {
          double a = ic[i] - mean;
          varsum += a * a;
          m4sum += Math.Pow( a, 4 );
        }
      }
      else // must be a more general DataFrame column type
      {
        // Values that are not numeric or integer columns are converted one by one; a
        // FormatException from any row is rethrown as a conversion error naming this method.
        double sum = 0;
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            sum += ConvertToDouble( data[i] );
          }

          double mean = sum / data.Count;

          for ( int i = 0; i < data.Count; i++ )
          {
            // Each value is converted a second time in this pass, so the conversion has to give
            // the same result both times.
            double a = ConvertToDouble( data[i] ) - mean;
            varsum += a * a;
            m4sum += Math.Pow( a, 4 );
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "Kurtosis", DOUBLE, e );
        }
      } 


      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / data.Count;
      }
      else 
      {
        var = varsum / ( data.Count - 1 );
      }

      double result = m4sum / ( var * var );

      double n = data.Count;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Computes the kurtosis, ignoring NaNs.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four non-NaN elements in <c>data</c>.</exception>
    public static double NaNKurtosis( DoubleVector data, BiasType type )
    {
      // count the non-NaN entries
      System.Collections.ArrayList validIndices = 
        new System.Collections.ArrayList();
      // The indices of non-NaN entries are collected first so the count check and both passes use
      // exactly the same subset.
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          validIndices.Add( i );
        }
      }

      // The limit of four applies to the non-NaN count, since n below is the number of valid
      // entries, not the full length.
      if ( validIndices.Count < 4 )
      {
        throw new InvalidArgumentException(
        "NaNKurtosis requires at least four non-NaN elements.");
      }

      double sum = 0;
      for ( int i = 0; i < validIndices.Count; i++ )
      {
        sum += data[(int)validIndices[i]];
      }
      double mean = sum / validIndices.Count;

      double varsum = 0;
      double m4sum = 0;
      for ( int i = 0; i < validIndices.Count; i++ )
      {
        double a = data[(int)validIndices[i]] - mean;
        varsum += a * a;
        m4sum += Math.Pow( a, 4 );
      }

      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / validIndices.Count;
      }
      else 
      {
        var = varsum / ( validIndices.Count - 1 );
      }

      double result = m4sum / ( var * var );

      double n = validIndices.Count;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Computes the kurtosis, ignoring NaNs.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four non-NaN elements in <c>data</c>.</exception>
    public static double NaNKurtosis( double[] data, BiasType type )
    {
      // count the non-NaN entries
      System.Collections.ArrayList validIndices = 
        new System.Collections.ArrayList();
      // Same filtering as the DoubleVector overload.
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          validIndices.Add( i );
        }
      }

      if ( validIndices.Count < 4 )
      {
        throw new InvalidArgumentException(
        "NaNKurtosis requires at least four non-NaN elements.");
      }

      double sum = 0;
      for ( int i = 0; i < validIndices.Count; i++ )
      {
        sum += data[(int)validIndices[i]];
      }
      double mean = sum / validIndices.Count;

      double varsum = 0;
      double m4sum = 0;
      for ( int i = 0; i < validIndices.Count; i++ )
      {
        double a = data[(int)validIndices[i]] - mean;
        varsum += a * a;
        m4sum += Math.Pow( a, 4 );
      }

      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / validIndices.Count;
      }
      else 
      {
        var = varsum / ( validIndices.Count - 1 );
      }

      double result = m4sum / ( var * var );

      double n = validIndices.Count;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Computes the kurtosis, ignoring NaNs.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <param name="type"><see cref="BiasType"/> to use.</param>
    /// <returns> Kurtosis </returns>
    /// <exception cref="InvalidArgumentException"> If there are less than
    /// four non-NaN elements in <c>data</c>.</exception>
    public static double NaNKurtosis( IDFColumn data, BiasType type )
    {
      double varsum = 0;
      double m4sum = 0;
      System.Collections.ArrayList validIndices = 
        new System.Collections.ArrayList();
      // IsMissing decides which rows count, and the same list is reused by every branch below.
      for ( int i = 0; i < data.Count; i++ )
      {
        if ( !data.IsMissing( i ) )
        {
          validIndices.Add( i );
        }
      }

      if ( validIndices.Count < 4 )
      {
        throw new InvalidArgumentException(
          "NaNKurtosis requires at least four non-NaN elements.");
      }
        
      // The type test happens after the missing scan, so the count check applies to all column
      // types alike.
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        double sum = 0;
        for ( int i = 0; i < validIndices.Count; i++ )
        {
          sum += nc[(int)validIndices[i]];
        }
        double mean = sum / validIndices.Count;

        for ( int i = 0; i < validIndices.Count; i++ )
        {
          double a = nc[(int)validIndices[i]] - mean;
          varsum += a * a;
          m4sum += Math.Pow( a, 4 );
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        double sum = 0;
        for ( int i = 0; i < validIndices.Count; i++ )
        {
          sum += ic[(int)validIndices[i]];
        }
        double mean = sum / validIndices.Count;

        for ( int i = 0; i < validIndices.Count; i++ )
        {
          double a = ic[(int)validIndices[i]] - mean;
          varsum += a * a;
          m4sum += Math.Pow( a, 4 );
        }
      }
      else // must be a more general DataFrame column type
      {
        try
        {
          double sum = 0;
          for ( int i = 0; i < validIndices.Count; i++ )
          {
            sum += ConvertToDouble( data[(int)validIndices[i]] );
          }
          double mean = sum / validIndices.Count;

          for ( int i = 0; i < validIndices.Count; i++ )
          {
            double a = ConvertToDouble( data[(int)validIndices[i]] ) - mean;
            varsum += a * a;
            m4sum += Math.Pow( a, 4 );
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNKurtosis", DOUBLE, e );
        }
      }

      double var;
      if ( type == BiasType.Biased ) 
      {
        var = varsum / validIndices.Count;
      }
      else 
      {
        var = varsum / ( validIndices.Count - 1 );
      }

      double result = m4sum / ( var * var );

      double n = validIndices.Count;
      if ( type == BiasType.Unbiased )
      {
        double c1 = n * ( n + 1 );
        double c2 = ( n - 1 ) * (n - 2 ) * (n - 3 );
        double c3 = 3 * (n - 1) * ( n - 1 ) / ( (n - 2) * ( n - 3 ) );
        result = ( c1 / c2 ) * result - c3;
      }
      else 
      {
	// make it take on an expected value of zero (for gaussian)
	result = ( result / n ) - 3.0;
      }

      return result;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    public static int MaxAbsIndex( double[] data )
    {
      // Starts below every finite absolute value, so the first non-NaN entry always replaces it;
      // an empty array gives -1.
      double maxEntry = double.MinValue;
      int maxIndex = -1;
      double tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        tmp = Math.Abs(data[i]);
        // The strict comparison keeps the first index when several entries share the largest
        // absolute value. NaN never compares greater, so NaN entries are passed over.
        if ( tmp > maxEntry )
        {
          maxIndex = i;
          maxEntry = tmp;
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    public static int MaxAbsIndex( int[] data )
    {
      // Math.Abs throws OverflowException for int.MinValue, since its absolute value does not fit
      // in an int.
      int maxEntry = int.MinValue;
      int maxIndex = -1;
      int tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        tmp = Math.Abs(data[i]);
        if ( tmp > maxEntry )
        {
          maxIndex = i;
          maxEntry = tmp;
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    public static int MaxAbsIndex( IDFColumn data )
    {
      // Stays -1 when the column has no rows.
      int maxIndex = -1;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        double maxEntry = double.MinValue;
        double tmp;
        for ( int i = 0; i < nc.Count; i++ )
        {
          tmp = Math.Abs( nc[i] );
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        // The int branch has the same Math.Abs overflow on int.MinValue as the int[] overload.
        int maxEntry = int.MinValue;
        int tmp;
        for ( int i = 0; i < ic.Count; i++ )
        {
          tmp = Math.Abs( ic[i] );
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        double maxEntry = double.MinValue;
        double tmp;
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            tmp = Math.Abs(ConvertToDouble( data[i] ));
            if ( tmp > maxEntry )
            {
              maxIndex = i;
              maxEntry = tmp;
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "MaxAbsIndex", DOUBLE, e );
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value,
    /// treating NaN as missing values.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    public static int NaNMaxAbsIndex( DoubleVector data )
    {
      // NaN entries are skipped explicitly; if every entry is NaN the result is -1.
      double maxEntry = double.MinValue;
      int maxIndex = -1;
      double tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          tmp = Math.Abs(data[i]);
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value,
    /// treating NaN as missing values.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    public static int NaNMaxAbsIndex( double[] data )
    {
      double maxEntry = double.MinValue;
      int maxIndex = -1;
      double tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          tmp = Math.Abs(data[i]);
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the element of maximum absolute value,
    /// treating NaN as missing values.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>Index of the element of maximum absolute value.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>.</exception>
    public static int NaNMaxAbsIndex( IDFColumn data )
    {
      // Rows reported by IsMissing are skipped; -1 is returned when none remain.
      int maxIndex = -1;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        double maxEntry = double.MinValue;
        double tmp;
        for ( int i = 0; i < nc.Count; i++ )
        {
          if ( !nc.IsMissing( i ) )
          {
            tmp = Math.Abs( nc[i] );
            if ( tmp > maxEntry )
            {
              maxIndex = i;
              maxEntry = tmp;
            }
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        int maxEntry = int.MinValue;
        int tmp;
        for ( int i = 0; i < ic.Count; i++ )
        {
          if ( !ic.IsMissing( i ) )
          {
            tmp = Math.Abs( ic[i] );
            if ( tmp > maxEntry )
            {
              maxIndex = i;
              maxEntry = tmp;
            }
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        double maxEntry = double.MinValue;
        double tmp;
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              tmp = Math.Abs( ConvertToDouble( data[i] ) );
              if ( tmp > maxEntry )
              {
                maxIndex = i;
                maxEntry = tmp;
              }
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNMaxAbsIndex", DOUBLE, e );
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    /// <remarks>
    /// <note type="caution">
    /// If the data contains NaN, the result is NaN.
    /// </note>
    /// </remarks>
    public static double MaxAbsValue( double[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // Seeded from the first element, so the empty check above is required. A NaN first element
      // stays the result because no comparison with NaN is true.
      double result = Math.Abs( data[0] );
      double tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = Math.Abs(data[i]);
        if ( tmp > result ) result = tmp;
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    public static double MaxAbsValue( int[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // The result is computed in int and widened to double only on return.
      int result = Math.Abs( data[0] );
      int tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = Math.Abs(data[i]);
        if ( tmp > result ) result = tmp;
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum absolute value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    /// <remarks>
    /// <note type="caution">
    /// If the data contains NaN, the result is NaN.
    /// </note>
    /// </remarks>
    public static double MaxAbsValue( IDFColumn data )
    {
      if ( data.Count < 1 )
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }
      double result;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        result = Math.Abs( nc[0] );
        double tmp;
        for ( int i = 1; i < nc.Count; i++ )
        {
          tmp = Math.Abs( nc[i] );
          if ( tmp > result ) result = tmp;
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        int tmp1 = Math.Abs( ic[0] );
        int tmp2;
        for ( int i = 1; i < ic.Count; i++ )
        {
          tmp2 = Math.Abs( ic[i] );
          if ( tmp2 > tmp1 ) tmp1 = tmp2;
        }
        result = (double) tmp1;
      }
      else
      {
        // must be a more general DataFrame column type
        double maxEntry, tmp;
        try 
        {
          maxEntry = Math.Abs( ConvertToDouble( data[0] ) );
          for ( int i = 1; i < data.Count; i++ )
          {
            tmp = Math.Abs( ConvertToDouble( data[i] ) );
            if ( tmp > maxEntry ) maxEntry = tmp;
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "MaxAbsValue", DOUBLE, e );
        }
        result = maxEntry;
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum absolute value, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    /// <remarks>
    /// <returns>Double.Nan.</returns>
    /// </remarks>
    public static double NaNMaxAbsValue( DoubleVector data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // A NaN first element is replaced by the first later non-NaN value through the IsNaN(result)
      // test; if all are NaN the result is NaN.
      double result = Math.Abs( data[0] );
      double tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = Math.Abs(data[i]);
        if ( !double.IsNaN( tmp ) )
        {
          // The IsNaN(result) check lets the first valid value displace a NaN seed, which a plain
          // greater-than could not do.
          if ( double.IsNaN( result ) || tmp > result ) result = tmp;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum absolute value, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    /// <remarks>
    /// <returns>Double.Nan.</returns>
    /// </remarks>
    public static double NaNMaxAbsValue( double[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      double result = Math.Abs( data[0] );
      double tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = Math.Abs(data[i]);
        if ( !double.IsNaN( tmp ) )
        {
          if ( double.IsNaN( result ) || tmp > result ) result = tmp;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum absolute value as a <see cref="double"/>, treating
    /// NaN or missing values as missing.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum absolute value.</returns>
    /// <exception cref="InvalidArgumentException">If data is empty.</exception>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>.</exception>
    /// <remarks>
    /// <returns>Double.Nan.</returns>
    /// </remarks>
    public static double NaNMaxAbsValue( IDFColumn data )
    {
      if ( data.Count < 1 )
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }
      // Starting at NaN marks that no valid value has been seen yet; if every row is missing, NaN
      // is returned.
      double result = double.NaN;
      double tmp;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        for ( int i = 0; i < nc.Count; i++ )
        {
          if ( !nc.IsMissing( i ) )
          {
            tmp = Math.Abs( nc[i] );
            if ( double.IsNaN( result ) || tmp > result ) 
            {
              result = tmp;
            }
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        for ( int i = 0; i < ic.Count; i++ )
        {
          if ( !ic.IsMissing( i ) )
          {
            tmp = Math.Abs( ic[i] );
            if ( double.IsNaN( result ) || tmp > result ) 
            {
              result = tmp;
            }
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              tmp = Math.Abs( ConvertToDouble( data[i] ) );
              if ( double.IsNaN( result ) || tmp > result )
              {
                result = tmp;
              }
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNMaxAbsValue", DOUBLE, e );
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the index of the maximum element.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the maximum element.</returns>
    public static int MaxIndex( double[] data )
    {
      // The largest value wins even when it is negative, because the start is double.MinValue. An
      // array that is all NaN, or empty, gives -1.
      double maxEntry = double.MinValue;
      int maxIndex = -1;
      double tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        tmp = data[i];
        // Strict comparison: ties keep the earliest index.
        if ( tmp > maxEntry )
        {
          maxIndex = i;
          maxEntry = tmp;
        }
      }
      return maxIndex;
    }
    
    /// <summary>
    /// Returns the index of the maximum element.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the maximum element.</returns>
    public static int MaxIndex( int[] data )
    {
      int maxEntry = int.MinValue;
      int maxIndex = -1;
      int tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        tmp = data[i];
        if ( tmp > maxEntry )
        {
          maxIndex = i;
          maxEntry = tmp;
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the maximum element.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Index of the maximum element.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    public static int MaxIndex( IDFColumn data )
    {
      int maxIndex = -1;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        double maxEntry = double.MinValue;
        double tmp;
        for ( int i = 0; i < nc.Count; i++ )
        {
          tmp = nc[i];
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        int maxEntry = int.MinValue;
        int tmp;
        for ( int i = 0; i < ic.Count; i++ )
        {
          tmp = ic[i];
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        double maxEntry = double.MinValue;
        double tmp;
        // Here the try is inside the loop, unlike the other general-column branches, so conversion
        // is wrapped row by row.
        for ( int i = 0; i < data.Count; i++ )
        {
          try
          {
            tmp = ConvertToDouble( data[i] );
          }
          catch ( FormatException e )
          {
            // The exception names MaxAbsIndex although it comes from MaxIndex.
            throw new NMathFormatConvertException(
              "MaxAbsIndex", DOUBLE, e );
          }
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the maximum element,
    /// treating NaN as missing.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>Index of the maximum element.</returns>
    public static int NaNMaxIndex( double[] data )
    {
      double maxEntry = double.MinValue;
      int maxIndex = -1;
      double tmp;
      for ( int i=0 ; i < data.Length ; i++  )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          tmp = data[i];
          if ( tmp > maxEntry )
          {
            maxIndex = i;
            maxEntry = tmp;
          }
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the index of the maximum element,
    /// treating NaN and missing values as missing.
    /// </summary>
    /// <param name="data">Input data.</param>
    /// <returns>Index of the maximum element.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>.</exception>
    public static int NaNMaxIndex( IDFColumn data )
    {
      int maxIndex = -1;
      // One maxEntry is shared by all branches, so int values are compared against a double start.
      double maxEntry = double.MinValue;
      double tmp;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        for ( int i = 0; i < nc.Count; i++ )
        {
          // The index of a non-missing value is re-read when stored, so nc[i] is fetched twice per
          // winning row.
          if ( !nc.IsMissing( i ) && nc[i] > maxEntry )
          {
            maxIndex = i;
            maxEntry = nc[i];
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        for ( int i = 0; i < ic.Count; i++ )
        {
          if ( !ic.IsMissing( i ) && ic[i] > maxEntry )
          {
            maxIndex = i;
            maxEntry = ic[i];
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              tmp = ConvertToDouble( data[i] );
              if ( tmp > maxEntry )
              {
                maxIndex = i;
                maxEntry = tmp;
              }
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNMaxIndex", DOUBLE, e );
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// Returns the maximum value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum value.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If data is empty.</exception>
    /// <remarks>
    /// <note type="caution">
    /// If the data contains NaN, the result is NaN.
    /// </note>
    /// </remarks>
    public static double MaxValue( double[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // As with MaxAbsValue, a NaN first element survives the whole scan.
      double result = data[0];
      double tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = data[i];
        if ( tmp > result ) result = tmp;
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum value.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If data is empty.</exception>
    public static double MaxValue( int[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // The max is taken in int and converted to double when returned.
      int result = data[0];
      int tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = data[i];
        if ( tmp > result ) result = tmp;
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum value.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum value.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If data is empty.</exception>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    /// <remarks>
    /// <note type="caution">
    /// If the data contains NaN, the result is NaN.
    /// </note>
    /// </remarks>
    public static double MaxValue( IDFColumn data )
    {
      if ( data.Count < 1 )
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }
      double result;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        // For a numeric column NaN rows are not skipped here; use NaNMaxValue to skip missing
        // rows.
        result = nc[0];
        for ( int i = 1; i < nc.Count; i++ )
        {
          if ( nc[i] > result ) result = nc[i];
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        result = ic[0];
        for ( int i = 1; i < ic.Count; i++ )
        {
          if ( ic[i] > result ) result = ic[i];
        }
      }
      else
      {
        // must be a more general DataFrame column type
        double tmp;
        try 
        {
          result = ConvertToDouble( data[0] );
          for ( int i = 1; i < data.Count; i++ )
          {
            tmp = ConvertToDouble( data[i] );
            if ( tmp > result ) result = tmp;
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "MaxValue", DOUBLE, e );
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum value, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum value.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If data is empty.</exception>
    /// <remarks>
    /// <returns>Double.Nan.</returns>
    /// </remarks>
    public static double NaNMaxValue( double[] data )
    {
      if ( data.Length < 1 )
      {
        throw new InvalidArgumentException(
        "Data must have at least one element.");
      }
      // A NaN seed is displaced by the first non-NaN value; all-NaN input returns NaN.
      double result = data[0];
      double tmp;
      for( int i=1 ; i<data.Length ; i++ )
      {
        tmp = data[i];
        if ( !double.IsNaN( tmp ) )
        {
          if ( double.IsNaN( result ) || tmp > result ) result = tmp;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the maximum value as a <see cref="double"/>, treating
    /// NaN or missing values as missing.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Maximum value.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If data is empty.</exception>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>.</exception>
    /// <remarks>
    /// <returns>Double.Nan.</returns>
    /// </remarks>
    public static double NaNMaxValue( IDFColumn data )
    {
      if ( data.Count < 1 )
      {
        throw new InvalidArgumentException(
          "Data must have at least one element.");
      }
      double result;
      double tmp;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        // NaN as the start value means nothing has been accepted yet, so an all-missing column
        // returns NaN instead of throwing.
        result = System.Double.NaN; ;
        for ( int i = 0; i < nc.Count; i++ )
        {
          if ( !nc.IsMissing( i ) )
          {
            if ( System.Double.IsNaN( result ) || nc[i] > result ) 
            {
              result = nc[i];
            }
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        result = System.Double.NaN; ;
        for ( int i = 0; i < ic.Count; i++ )
        {
          if ( !ic.IsMissing( i ) )
          {
            if ( System.Double.IsNaN( result ) || ic[i] > result ) 
            {
              result = ic[i];
            }
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        result = System.Double.NaN; ;
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              tmp = ConvertToDouble( data[i] );
              if ( System.Double.IsNaN( result ) || tmp > result )
              {
                result = tmp;
              }
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNMaxValue", DOUBLE, e );
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Mean.</returns>
    public static double Mean( double[] data )
    {
      double result = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        result += data[i];
      }
      // An empty array divides 0 by 0, and the result is NaN; no exception is raised.
      result /= data.Length;
      return result;
    }

    /// <summary>
    /// Returns the mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Mean.</returns>
    public static double Mean( int[] data )
    {
      double result = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        result += data[i];
      }
      // Each int is added to a double accumulator, so large inputs do not overflow.
      result /= data.Length;
      return result;
    }

    /// <summary>
    /// Returns the mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Mean.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    public static double Mean( IDFColumn data )
    {
      double result = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        for ( int i = 0; i < nc.Count; i++ )
        {
          result += nc[i];
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        // The int column is summed in a double, like the int[] overload, so large sums do not
        // overflow.
        for ( int i = 0; i < ic.Count; i++ )
        {
          result += ic[i];
        }
      }
      else
      {
        // must be a more general DataFrame column type
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            result += Convert.ToDouble( data[i] );
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "Mean", DOUBLE, e );
        }
      }
      // The divisor counts every row, including missing ones, and an empty column gives NaN.
      return result / data.Count;
    }

    /// <summary>
    /// Returns the mean, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Mean.</returns>
    public static double NaNMean( double[] data )
    {
      double result = 0;
      int n = 0;
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          n++;
          result += data[i];
        }
      }
      // Only the count of non-NaN entries is checked; without it the division would give NaN for
      // all-NaN input.
      if ( n == 0 )
      {
        throw new InvalidArgumentException(
          "Must have at least one non-NaN in the data.");
      }
      result /= n;
      return result;
    }

    /// <summary>
    /// Returns the mean, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Mean.</returns>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>. </exception>
    public static double NaNMean( IDFColumn data )
    {
      double result = 0;
      int n = 0;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        for ( int i = 0; i < nc.Count; i++ )
        {
          if ( !nc.IsMissing( i ) )
          {
            n++;
            result += nc[i];
          }
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        for ( int i = 0; i < ic.Count; i++ )
        {
          if ( !ic.IsMissing( i ) )
          {
            n++;
            result += ic[i];
          }
        }
      }
      else
      {
        // must be a more general DataFrame column type
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            if ( !data.IsMissing( i ) )
            {
              n++;
              result += ConvertToDouble( data[i] );
            }
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "NaNMean", DOUBLE, e );
        }
      }

      // The check comes after the loops, so a column with rows but none valid still throws.
      if ( n == 0 )
      {
        throw new InvalidArgumentException(
          "Must have at least one value in the data.");
      }
      return result / n;
    }

    /// <summary>
    /// Returns the geometric mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Geometric mean.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If <c>data</c> is empty.</exception>
    public static double GeometricMean( DoubleVector data )
    {
      if ( data.Length == 0 )
      {
        throw new InvalidArgumentException(
        "GeometricMean requires at least one value in the data.");
      }
      // Product and Pow are inherited from NMathFunctions. For example [2, 8] gives a product of
      // 16 and 16^(1/2) = 4.
      return Pow( Product(data), 1.0/data.Length );
    }

    /// <summary>
    /// Returns the geometric mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Geometric mean.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If <c>data</c> is empty.</exception>
    public static double GeometricMean( double[] data )
    {
      if ( data.Length == 0 )
      {
        throw new InvalidArgumentException(
        "GeometricMean requires at least one value in the data.");
      }
      // The product is formed directly, so many values can overflow to infinity or underflow to
      // zero before the root is taken.
      double result = 1;
      for ( int i = 0; i < data.Length; i++ )
      {
        result *= data[i];
      }
      // A negative product under a fractional root gives NaN, and any zero entry makes the result
      // 0.
      return Math.Pow( result, 1.0/data.Length );
    }

    /// <summary>
    /// Returns the geometric mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Geometric mean.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If <c>data</c> is empty.</exception>
    public static double GeometricMean( int[] data )
    {
      if ( data.Length == 0 )
      {
        throw new InvalidArgumentException(
        "GeometricMean requires at least one value in the data.");
      }
      double result = 1;
      for ( int i = 0; i < data.Length; i++ )
      {
        result *= data[i];
      }
      return Math.Pow( result, 1.0/data.Length );
    }

    /// <summary>
    /// Returns the geometric mean.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Geometric mean.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If <c>data</c> is empty.</exception>
    /// <exception cref="NMathFormatConvertException" >
    /// Objects in <paramref name="data"/> are not convertible to
    /// <see cref="Double"/>.</exception>
    public static double GeometricMean( IDFColumn data )
    {
      if ( data.Count == 0 )
      {
        throw new InvalidArgumentException(
        "GeometricMean requires at least one value in the data.");
      }
      // The same direct product is used for every column type, with the root taken over all rows.
      double result = 1;
      if ( data is DFNumericColumn )
      {
        DFNumericColumn nc = (DFNumericColumn) data;
        for ( int i = 0; i < nc.Count; i++ )
        {
          result *= nc[i];
        }
      }
      else if ( data is DFIntColumn )
      {
        DFIntColumn ic = (DFIntColumn) data;
        for ( int i = 0; i < ic.Count; i++ )
        {
          result *= ic[i];
        }
      }
      else
      {
        // must be a more general DataFrame column type
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            result *= ConvertToDouble( data[i] );
          }
        }
        catch ( FormatException e )
        {
          throw new NMathFormatConvertException(
            "GeometricMean", DOUBLE, e );
        }
      }
      return Math.Pow( result, 1.0/data.Count );
    }

    /// <summary>
    /// Returns the geometric mean, treating NaN as missing values.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Geometric mean.</returns>
    /// <exception cref="InvalidArgumentException">
    /// If <c>data</c> has no non-NaN values.</exception>
    public static double NaNGeometricMean( DoubleVector data )
    {
      int n = 0 ;
      double result = 1;
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !double.IsNaN( data[i] ) )
        {
          // Only non-NaN entries enter the product, and n counts them so the root matches; for [4,
          // NaN, 9] the product is 36, n = 2, and the result is 6.
          result *= data[i];
          n++;
        }
      }
      if ( n == 0 )
      {
        throw new InvalidArgumentException(
          "NaNGeometricMean requires at least one non-NaN in the data.");
      }
      return Math.Pow( result, 1.0/n );
    }

    /// <summary>
    /// Returns the median: the middle value of the sorted data, or the mean of the two middle
    /// values when the length is even.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Median.</returns>
    public static double Median( double[] data )
    {
      return DoubleArray.Median( data );
    }

    /// <summary>
    /// Returns the median of integer data.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Median.</returns>
    public static double Median( int[] data )
    {
      return DoubleArray.Median( DoubleArray.ToArray( data ) );
    }

    /// <summary>
    /// Returns the median of a column.
    /// </summary>
    /// <param name="data">Sample input data.</param>
    /// <returns>Median.</returns>
    public static double Median( IDFColumn data )
    {
      return DoubleArray.Median( data.ToDoubleArray() );
    }
  }
}
