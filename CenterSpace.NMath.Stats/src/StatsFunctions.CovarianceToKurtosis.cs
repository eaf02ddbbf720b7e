using System;
using System.Collections;
using CenterSpace.NMath.Core;


namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Encapsulates a set of  statistical functions.
  /// </summary>
  /// <seealso cref="CenterSpace.NMath.Core.NMathFunctions">CenterSpace.NMath.Core.NMathFunctions</seealso>
  public partial class StatsFunctions : NMathFunctions
  {
    #region Statistics
		
    #region Covariance

    /// <summary>
    /// Computes the covariances of two columns.
    /// </summary>
    /// <param name="data1">The first column.</param>
    /// <param name="data2">The second column.</param>
    /// <param name="type">Whether unbiased or biased covariance should be computed.</param>
    /// <returns>The covariance.</returns>
    /// <remarks>
    /// <para>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted <c>V(x,y)</c>, 
    /// is a measure of how much two random variables change together 
    /// and is defined as the mean of the products of the mean-adjusted random variables.
    /// </para>
    /// <para>
    /// The covariance is defined as 
    /// </para>
    /// 
    /// <img src="Images/Covariance.gif"/>
    /// 
    /// <para>
    /// where &#956;<sub>x</sub> and &#956;<sub>y</sub> are the mean 
    /// of <c>x</c> and <c>y</c> respectively, and <c>N</c> is the 
    /// length of the shortest of <c>x</c> and <c>y</c>.  
    /// If type is BiasType.Biased then the covariance has a 
    /// denominator of <c>N</c>, otherwise <c>N-1</c>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Covariance(DoubleVector,DoubleVector,BiasType)"/>
    /// <seealso cref="CovarianceMatrix"/>
    /// <seealso cref="NaNCovariance(DoubleVector,DoubleVector,BiasType)"/>
    public static double Covariance( IDFColumn data1, IDFColumn data2, BiasType type )
    {
      // Unlike the NaN overloads, which use the shorter length, this method requires equal counts.
      // A count of zero is rejected before any mean is divided by N.
      if ( data1.Count != data2.Count )
      {
        throw new MismatchedSizeException( "Covariance", data1.Count,
          data2.Count );
      }
      if ( data1.Count == 0 )
      {
        throw new
          InvalidArgumentException( "Data in Covariance method has zero length." );
      }

      int N = data1.Count;

      // find mean of each data set

      double sumX = 0.0;
      double sumY = 0.0;
      double meanX, meanY;
      double variance = 0.0;

      // Each pair of column kinds (numeric, int, string) has its own branch, so that typed columns
      // are read through their indexers and only string cells are converted. Any column that is
      // neither numeric nor int is treated as text.
      if ( data1 is DFNumericColumn )            // Numeric
      {
        DFNumericColumn dfd1 = (DFNumericColumn) data1;

        if ( data2 is DFNumericColumn )          // Numeric
        {
          DFNumericColumn dfd2 = (DFNumericColumn) data2;

          // This is a two-pass method: the means are computed first, and the centred products are
          // summed afterwards. That avoids the cancellation that a single-pass sum of products
          // would have.
          for ( int i = 0; i < N; i++ )
          {
            sumX += dfd1[i];
            sumY += dfd2[i];
          }
          meanX = sumX / N;
          meanY = sumY / N;

          for ( int i = 0; i < N; i++ )
          {
            variance += ( dfd1[i] - meanX ) * ( dfd2[i] - meanY );
          }
        }
        else if ( data2 is DFIntColumn )        // Int
        {
          DFIntColumn dfi2 = (DFIntColumn) data2;

          for ( int i = 0; i < N; i++ )
          {
            sumX += dfd1[i];
            sumY += dfi2[i];
          }
          meanX = sumX / N;
          meanY = sumY / N;

          for ( int i = 0; i < N; i++ )
          {
            variance += ( dfd1[i] - meanX ) * ( dfi2[i] - meanY );
          }
        }
        else                                     // String
        {
          try
          {
            for ( int i = 0; i < N; i++ )
            {
              sumX += dfd1[i];
              // String cells are parsed again in the second loop, so each cell is converted twice.
              sumY += ConvertToDouble( data2[i] );
            }
            meanX = sumX / N;
            meanY = sumY / N;

            for ( int i = 0; i < N; i++ )
            {
              variance += ( dfd1[i] - meanX ) * ( ConvertToDouble( data2[i] ) - meanY );
            }
          }
          catch ( FormatException fe )
          {
            // Only FormatException is translated. Any other failure from ConvertToDouble
            // propagates unchanged.
            throw new NMathFormatConvertException( "Covariance", DOUBLE, fe );
          }
        }
      }

      else if ( data1 is DFIntColumn )            // Int
      {
        DFIntColumn dfi1 = (DFIntColumn) data1;

        if ( data2 is DFNumericColumn )          // Numeric
        {
          DFNumericColumn dfd2 = (DFNumericColumn) data2;

          for ( int i = 0; i < N; i++ )
          {
            sumX += dfi1[i];
            sumY += dfd2[i];
          }
          meanX = sumX / N;
          meanY = sumY / N;

          for ( int i = 0; i < N; i++ )
          {
            variance += ( dfi1[i] - meanX ) * ( dfd2[i] - meanY );
          }
        }
        else if ( data2 is DFIntColumn )        // Int
        {
          DFIntColumn dfi2 = (DFIntColumn) data2;

          for ( int i = 0; i < N; i++ )
          {
            sumX += dfi1[i];
            sumY += dfi2[i];
          }
          meanX = sumX / N;
          meanY = sumY / N;

          for ( int i = 0; i < N; i++ )
          {
            variance += ( dfi1[i] - meanX ) * ( dfi2[i] - meanY );
          }
        }
        else                                     // String
        {
          try
          {
            for ( int i = 0; i < N; i++ )
            {
              sumX += dfi1[i];
              sumY += ConvertToDouble( data2[i] );
            }
            meanX = sumX / N;
            meanY = sumY / N;

            for ( int i = 0; i < N; i++ )
            {
              variance += ( dfi1[i] - meanX ) * ( ConvertToDouble( data2[i] ) - meanY );
            }
          }
          catch ( FormatException fe )
          {
            throw new NMathFormatConvertException( "Covariance", DOUBLE, fe );
          }
        }
      }
      else                                        // String
      {
        try
        {
          if ( data2 is DFNumericColumn )          // Numeric
          {
            DFNumericColumn dfd2 = (DFNumericColumn) data2 ;

            for ( int i = 0; i < N; i++ )
            {
              sumX += ConvertToDouble( data1[i] );
              sumY += dfd2[i];
            }
            meanX = sumX / N;
            meanY = sumY / N;

            for ( int i = 0; i < N; i++ )
            {
              variance += ( ConvertToDouble( data1[i] ) - meanX ) * ( dfd2[i] - meanY );
            }
          }
          else if ( data2 is DFIntColumn )        // Int
          {
            DFIntColumn dfi2 = (DFIntColumn) data2;

            for ( int i = 0; i < N; i++ )
            {
              sumX += ConvertToDouble( data1[i] );
              sumY += dfi2[i];
            }
            meanX = sumX / N;
            meanY = sumY / N;

            for ( int i = 0; i < N; i++ )
            {
              variance += ( ConvertToDouble( data1[i] ) - meanX ) * ( dfi2[i] - meanY );
            }
          }
          else                                     // String
          {
            for ( int i = 0; i < N; i++ )
            {
              sumX += ConvertToDouble( data1[i] );
              sumY += ConvertToDouble( data2[i] );
            }
            meanX = sumX / N;
            meanY = sumY / N;

            for ( int i = 0; i < N; i++ )
            {
              variance += ( ConvertToDouble( data1[i] ) - meanX ) * ( ConvertToDouble( data2[i] ) - meanY );
            }
          }
        }
        catch ( FormatException fe )
        {
          throw new NMathFormatConvertException( "Covariance", DOUBLE, fe );
        }
      }

      // The unbiased case divides by N - 1. With N = 1 that is 0 / 0, which gives NaN instead of
      // an exception.
      if ( type == BiasType.Biased )
      {
        return variance / N;
      }
      else
      {
        return variance / ( N - 1 );
      }
    }

    /// <summary>
    /// Computes the covariance of two vectors by ignoring NaN values.
    /// </summary>
    /// <param name="data1">The first vector.</param>
    /// <param name="data2">The second vector.</param>
    /// <param name="type">Whether unbiased or biased covariance should be computed.</param>
    /// <returns>The covariance.</returns>
    /// <remarks>
    /// <para>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted <c>V(x,y)</c>, 
    /// is a measure of how much two random variables change together 
    /// and is defined as the mean of the products of the mean-adjusted random variables.
    /// </para>
    /// <para>
    /// The covariance is defined as 
    /// </para>
    /// 
    /// <img src="Images/Covariance.gif"/>
    /// 
    /// <para>
    /// where &#956;<sub>x</sub> and &#956;<sub>y</sub> are the means 
    /// of <c>x</c> and <c>y</c> respectively, and <c>N</c> is the number
    /// of element pairs of <c>x</c> and <c>y</c> that are both not <c>NaN</c>, 
    /// up to the size of the shortest of <c>x</c> and <c>y</c>.  
    /// Any individual value that is <c>NaN</c> is ignored.  
    /// if type is BiasType.Biased then the covariance has a denominator of <c>N</c>, otherwise <c>N-1</c>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Covariance(DoubleVector,DoubleVector,BiasType)"/>
    /// <seealso cref="CovarianceMatrix"/>
    /// <seealso cref="NaNCovariance(DoubleVector,DoubleVector,BiasType)"/>
    public static double NaNCovariance( DoubleVector data1,
      DoubleVector data2, BiasType type )
    {
      // Only the overlapping prefix of the two inputs is used, and elements past the shorter
      // length are ignored. A pair is kept only when both values are non-NaN.
      int N = (data1.Length < data2.Length ? data1.Length : data2.Length);
      ArrayList indices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < N; i++ )
      {
        if ( !Double.IsNaN( data1[i] ) && !Double.IsNaN( data2[i] ) )
        {
          indices.Add( i );
        }
      }
      // At least one valid pair is required. With exactly one pair, the unbiased result divides 0
      // by 0 and is NaN.
      if ( indices.Count == 0 )
      {
        throw new
          InvalidArgumentException( "Data in NaNCovariance has zero non-NaN pairs." );
      }
      double tempsum1 = 0.0;
      double tempsum2 = 0.0;
      // Find means of just the data without NaN values
      for ( int j = 0; j < indices.Count; j++ )
      {
        tempsum1 += data1[(int) indices[j]];
        tempsum2 += data2[(int) indices[j]];
      }
      double tempmean1 = tempsum1 / indices.Count;
      double tempmean2 = tempsum2 / indices.Count;
      double variance = 0.0;
      for ( int k = 0; k < indices.Count; k++ )
      {
        variance += ( data1[(int) indices[k]] - tempmean1 ) * ( data2[(int) indices[k]] - tempmean2 );
      }

      if ( type == BiasType.Biased )
      {
        return variance / indices.Count;
      }
      else
      {
        return variance / ( indices.Count - 1 );
      }
    }


    /// <summary>
    /// Computes the covariance of two arrays by ignoring NaN values.
    /// </summary>
    /// <param name="data1">The first array.</param>
    /// <param name="data2">The second array.</param>
    /// <param name="type">Whether unbiased or biased covariance should be computed.</param>
    /// <returns>The covariance.</returns>
    /// <remarks>
    /// <para>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted <c>V(x,y)</c>, 
    /// is a measure of how much two random variables change together 
    /// and is defined as the mean of the products of the mean-adjusted random variables.
    /// </para>
    /// <para>
    /// The covariance is defined as 
    /// </para>
    /// 
    /// <img src="Images/Covariance.gif"/>
    /// 
    /// <para>
    /// where &#956;<sub>x</sub> and &#956;<sub>y</sub> are the mean of <c>x</c> and <c>y</c> respectively, 
    /// and <c>N</c> is the number of element pairs of <c>x</c> and <c>y</c> that are both not <c>NaN</c>, 
    /// up to the size of the shortest of <c>x</c> and <c>y</c>.  
    /// Any individual value that is <c>NaN</c> is ignored.  
    /// if type is BiasType.Biased then the covariance has a denominator of <c>N</c>, otherwise <c>N-1</c>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Covariance(DoubleVector,DoubleVector,BiasType)"/>
    /// <seealso cref="CovarianceMatrix"/>
    /// <seealso cref="NaNCovariance(DoubleVector,DoubleVector,BiasType)"/>
    public static double NaNCovariance( double[] data1,
      double[] data2, BiasType type )
    {
      int N = (data1.Length < data2.Length ? data1.Length : data2.Length);
      ArrayList indices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < N; i++ )
      {
        if ( !Double.IsNaN( data1[i] ) && !Double.IsNaN( data2[i] ) )
        {
          indices.Add( i );
        }
      }
      if ( indices.Count == 0 )
      {
        throw new
          InvalidArgumentException( "Data in NaNCovariance has zero non-NaN pairs." );
      }
      double tempsum1 = 0.0;
      double tempsum2 = 0.0;
      // Find means of just the data without NaN values
      for ( int j = 0; j < indices.Count; j++ )
      {
        tempsum1 += data1[(int) indices[j]];
        tempsum2 += data2[(int) indices[j]];
      }
      double tempmean1 = tempsum1 / indices.Count;
      double tempmean2 = tempsum2 / indices.Count;
      double variance = 0.0;
      for ( int k = 0; k < indices.Count; k++ )
      {
        variance += ( data1[(int) indices[k]] - tempmean1 ) *
          ( data2[(int) indices[k]] - tempmean2 );
      }

      if ( type == BiasType.Biased )
      {
        return variance / indices.Count;
      }
      else
      {
        return variance / ( indices.Count - 1 );
      }
    }

    /// <summary>
    /// Computes the covariance of two columns by ignoring NaN values.
    /// </summary>
    /// <param name="data1">The first column.</param>
    /// <param name="data2">The second column.</param>
    /// <param name="type">Whether unbiased or biased covariance should be computed.</param>
    /// <returns>The covariance.</returns>
    /// <remarks>
    /// <para>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted <c>V(x,y)</c>, 
    /// is a measure of how much two random variables change together 
    /// and is defined as the mean of the products of the mean-adjusted random variables.
    /// </para>
    /// <para>
    /// The covariance is defined as 
    /// </para>
    /// 
    /// <img src="Images/Covariance.gif"/>
    /// 
    /// <para>
    /// where &#956;<sub>x</sub> and &#956;<sub>y</sub> are the mean of <c>x</c> and 
    /// <c>y</c> respectively, and <c>N</c> is the number of element pairs of <c>x</c> and <c>y</c> that are both not <c>NaN</c>, 
    /// up to the size of the shortest of <c>x</c> and <c>y</c>.  
    /// Any individual value that is <c>NaN</c> is ignored.  
    /// if type is BiasType.Biased then the covariance has a denominator of <c>N</c>, otherwise <c>N-1</c>.
    /// </para>
    /// </remarks>
    /// <seealso cref="Covariance(DoubleVector,DoubleVector,BiasType)"/>
    /// <seealso cref="CovarianceMatrix"/>
    /// <seealso cref="NaNCovariance(DoubleVector,DoubleVector,BiasType)"/>
    public static double NaNCovariance( IDFColumn data1, IDFColumn data2, 
      BiasType type )
    {
      // Missing values are tested per column through IsMissing, and a row is dropped if either
      // side is missing.
      int N = (data1.Count < data2.Count ? data1.Count : data2.Count);
      int numValidPairs;
      double sumX = 0;
      double sumY = 0;
      double meanX, meanY;
      double variance = 0.0;
      ArrayList nonMissingIndices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < N; i++ )
      {
        if ( !data1.IsMissing( i ) && !data2.IsMissing( i ) )
        {
          nonMissingIndices.Add( i );
        }
      }
      // All later sums and denominators use the count of valid pairs, not N.
      numValidPairs = nonMissingIndices.Count;
      if ( numValidPairs == 0 )
      {
        throw new
          InvalidArgumentException( "Data in NaNCovariance has has zero pairs without missing values." );
      }

      // find mean of each data set without missing values          

      if ( data1 is DFNumericColumn )                                 // Numeric
      {
        DFNumericColumn dfd1 = (DFNumericColumn) data1;

        if ( data2 is DFNumericColumn )                               // Numeric
        {
          DFNumericColumn dfd2 = (DFNumericColumn) data2;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            sumX += dfd1[(int) nonMissingIndices[i]];
            sumY += dfd2[(int) nonMissingIndices[i]];
          }
          meanX = sumX / numValidPairs;
          meanY = sumY / numValidPairs;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            variance += ( dfd1[(int) nonMissingIndices[i]] - meanX ) * ( dfd2[(int) nonMissingIndices[i]] - meanY );
          }
        }
        else if ( data2 is DFIntColumn )                              // Int
        {
          DFIntColumn dfi2 = (DFIntColumn) data2;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            sumX += dfd1[(int) nonMissingIndices[i]];
            sumY += dfi2[(int) nonMissingIndices[i]];
          }
          meanX = sumX / numValidPairs;
          meanY = sumY / numValidPairs;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            variance += ( dfd1[(int) nonMissingIndices[i]] - meanX ) * ( dfi2[(int) nonMissingIndices[i]] - meanY );
          }
        }
        else                                                          // String
        {
          try
          {
            for ( int i = 0; i < numValidPairs; i++ )
            {
              sumX += dfd1[(int) nonMissingIndices[i]];
              sumY += ConvertToDouble( data2[(int) nonMissingIndices[i]] );
            }
            meanX = sumX / numValidPairs;
            meanY = sumY / numValidPairs;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              variance += ( dfd1[(int) nonMissingIndices[i]] - meanX ) * ( ConvertToDouble( data2[(int) nonMissingIndices[i]]) - meanY );
            }
          }
          catch ( FormatException fe )
          {
            throw new NMathFormatConvertException( "NaNCovariance", DOUBLE, fe );
          }
        }
      }

      else if ( data1 is DFIntColumn )                                // Int
      {
        DFIntColumn dfi1 = (DFIntColumn) data1;

        if ( data2 is DFNumericColumn )                               // Numeric
        {
          DFNumericColumn dfd2 = (DFNumericColumn) data2;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            sumX += dfi1[(int) nonMissingIndices[i]];
            sumY += dfd2[(int) nonMissingIndices[i]];
          }
          meanX = sumX / numValidPairs;
          meanY = sumY / numValidPairs;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            variance += ( dfi1[(int) nonMissingIndices[i]] - meanX ) * ( dfd2[(int) nonMissingIndices[i]] - meanY );
          }
        }
        else if ( data2 is DFIntColumn )                              // Int
        {
          DFIntColumn dfi2 = (DFIntColumn) data2;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            sumX += dfi1[(int) nonMissingIndices[i]];
            sumY += dfi2[(int) nonMissingIndices[i]];
          }
          meanX = sumX / numValidPairs;
          meanY = sumY / numValidPairs;

          for ( int i = 0; i < numValidPairs; i++ )
          {
            variance += ( dfi1[(int) nonMissingIndices[i]] - meanX ) * ( dfi2[(int) nonMissingIndices[i]] - meanY );
          }
        }
        else                                                          // String
        {
          try
          {
            for ( int i = 0; i < numValidPairs; i++ )
            {
              sumX += dfi1[(int) nonMissingIndices[i]];
              sumY += ConvertToDouble( data2[(int) nonMissingIndices[i]] );
            }
            meanX = sumX / numValidPairs;
            meanY = sumY / numValidPairs;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              variance += ( dfi1[(int) nonMissingIndices[i]] - meanX ) * ( ConvertToDouble( data2[(int) nonMissingIndices[i]] ) - meanY );
            }
          }
          catch ( FormatException fe )
          {
            throw new NMathFormatConvertException( "NaNCovariance", DOUBLE, fe );
          }
        }
      }
      else                                                            // String
      {
        try
        {
          if ( data2 is DFNumericColumn )                             // Numeric
          {
            DFNumericColumn dfd2 = (DFNumericColumn) data2 ;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              sumX += ConvertToDouble( data1[(int) nonMissingIndices[i]] );
              sumY += dfd2[(int) nonMissingIndices[i]];
            }
            meanX = sumX / numValidPairs;
            meanY = sumY / numValidPairs;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              variance += ( ConvertToDouble( data1[(int) nonMissingIndices[i]] ) - meanX ) * ( dfd2[(int) nonMissingIndices[i]] - meanY );
            }
          }
          else if ( data2 is DFIntColumn )                            // Int
          {
            DFIntColumn dfi2 = (DFIntColumn) data2;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              sumX += ConvertToDouble( data1[(int) nonMissingIndices[i]] );
              sumY += dfi2[(int) nonMissingIndices[i]];
            }
            meanX = sumX / numValidPairs;
            meanY = sumY / numValidPairs;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              variance += ( ConvertToDouble( data1[(int) nonMissingIndices[i]] ) - meanX ) * ( dfi2[(int) nonMissingIndices[i]] - meanY );
            }
          }
          else                                                        // String
          {
            for ( int i = 0; i < numValidPairs; i++ )
            {
              sumX += ConvertToDouble( data1[(int) nonMissingIndices[i]] );
              sumY += ConvertToDouble( data2[(int) nonMissingIndices[i]] );
            }
            meanX = sumX / numValidPairs;
            meanY = sumY / numValidPairs;

            for ( int i = 0; i < numValidPairs; i++ )
            {
              variance += ( ConvertToDouble( data1[(int) nonMissingIndices[i]] ) - meanX ) * ( ConvertToDouble( data2[(int) nonMissingIndices[i]] ) - meanY );
            }
          }
        }
        catch ( FormatException fe )
        {
          throw new NMathFormatConvertException( "NaNCovariance", DOUBLE, fe );
        }
      }

      if ( type == BiasType.Biased )
      {
        return variance / nonMissingIndices.Count;
      }
      else
      {
        return variance / ( nonMissingIndices.Count - 1 );
      }
    }

    /// <summary>
    /// Computes the covariance matrix of the columns of the input matrix using 
    /// the default <seealso cref="BiasType">bias type</seealso> 
    /// from <seealso cref="StatsSettings.Bias" />.
    /// </summary>
    /// <param name="data">A matrix whose columns are observations of random variables 
    /// and whose rows represent different samples.</param>
    /// <returns>The covariance matrix.</returns>
    /// <remarks>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted 
    /// <c>V(x,y)</c>,  is a measure of how much two random variables 
    /// change together and is defined as the mean of the products of 
    /// the mean-adjusted random variables.
    /// </remarks>
    /// <seealso cref="CovarianceMatrix(FloatMatrix,BiasType)"/>
    public static FloatMatrix CovarianceMatrix( FloatMatrix data )
    {
      return CovarianceMatrix( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the covariance matrix of the columns of the input matrix using 
    /// the specified  <seealso cref="BiasType">bias type</seealso>.
    /// </summary>
    /// <param name="data">A matrix whose columns are observations of random variables 
    /// and whose rows represent different samples.</param>
    /// <param name="type">Whether unbiased or biased covariances should be computed.</param>
    /// <returns>The covariance matrix [i.e. multidimensional variance].</returns>
    /// <remarks>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted 
    /// <c>V(x,y)</c>,  is a measure of how much two random variables 
    /// change together and is defined as the mean of the products of 
    /// the mean-adjusted random variables.
    /// </remarks>
    /// <seealso cref="CovarianceMatrix(FloatMatrix)"/>
    public static FloatMatrix CovarianceMatrix( FloatMatrix data, BiasType type )
    {
      // A single row is rejected. Zero rows are not checked here and are left to Variance and
      // Covariance.
      if ( data.Rows == 1 )
      {
        throw new InvalidArgumentException( "Data has one observation." );
      }

      // The result is cols by cols. The diagonal holds variances, and each off-diagonal value is
      // computed once and mirrored, so the matrix is symmetric by construction.
      FloatMatrix ret = new FloatMatrix( data.Cols, data.Cols );

      for ( int i = 0; i < data.Cols; i++ )
      {
        ret[i, i] = Variance( data.Col( i ), type );

        for ( int j = i + 1; j < data.Cols; j++ )
        {
          ret[i, j] = Covariance( data.Col( i ), data.Col( j ), type );
          ret[j, i] = ret[i, j];
        }
      }

      return ret;
    }

    /// <summary>
    /// Computes the covariance matrix of the columns of the input matrix using 
    /// the default <seealso cref="BiasType">bias type</seealso> 
    /// from <seealso cref="StatsSettings.Bias" />.
    /// </summary>
    /// <param name="data">A matrix whose columns are observations of random variables 
    /// and whose rows represent different samples.</param>
    /// <returns>The covariance matrix [i.e. multidimensional variance].</returns>
    /// <remarks>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted 
    /// <c>V(x,y)</c>,  is a measure of how much two random variables 
    /// change together and is defined as the mean of the products of 
    /// the mean-adjusted random variables.
    /// </remarks>
    /// <seealso cref="CovarianceMatrix(DoubleMatrix,BiasType)"/>
    public static DoubleMatrix CovarianceMatrix( DoubleMatrix data )
    {
      return CovarianceMatrix( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the covariance matrix of the columns of the input matrix using 
    /// the specified <seealso cref="BiasType">bias type</seealso>.
    /// </summary>
    /// <param name="data">A matrix whose columns are observations of random variables 
    /// and whose rows represent different samples.</param>
    /// <param name="type">Whether unbiased or biased covariances should be computed.</param>
    /// <returns>The covariance matrix [i.e. multidimensional variance].</returns>
    /// <remarks>
    /// The covariance of two vectors <c>x</c> and <c>y</c> , denoted 
    /// <c>V(x,y)</c>,  is a measure of how much two random variables 
    /// change together and is defined as the mean of the products of 
    /// the mean-adjusted random variables.
    /// </remarks>
    /// <seealso cref="CovarianceMatrix(DoubleMatrix)"/>
    public static DoubleMatrix CovarianceMatrix( DoubleMatrix data, BiasType type )
    {
      if ( data.Rows == 1 )
      {
        throw new InvalidArgumentException( "Data has one observation." );
      }

      DoubleMatrix ret = new DoubleMatrix( data.Cols, data.Cols );

      for ( int i = 0; i < data.Cols; i++ )
      {
        ret[i, i] = Variance( data.Col( i ), type );

        for ( int j = i + 1; j < data.Cols; j++ )
        {
          ret[i, j] = Covariance( data.Col( i ), data.Col( j ), type );
          ret[j, i] = ret[i, j];
        }
      }

      return ret;
    }

    #endregion Covariance

    #region Decile

    /// <summary>
    /// Computes the <see cref="Decile(DoubleVector, int)" /> 
    /// of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">A vector of data</param>
    /// <param name="decile">An unsigned value [0, 10] indicating the 
    /// <seealso cref="Decile(DoubleVector,int)"/> to be computed</param>
    /// <returns>A double representing the <seealso cref="Decile(DoubleVector,int)"/> 
    /// of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>Interpolation is linear between <see cref="Deciles"/>.</para>
    /// <para>Example: If the sorted data were (2, 3, 4, 6, 10) then the 
    /// 8th <see cref="Deciles"/> would be 
    /// 
    /// <img src="Images/DecileExample.gif"/>
    /// </para>
    /// </remarks>
    /// <seealso cref="CenterSpace.NMath.Core.Deciles">Core Namespace 
    /// CenterSpace.NMath.Core.Deciles</seealso>
    public static double Decile( DoubleVector data, int decile )
    {
      if ( decile < 0 || decile > 10 )
      {
        throw new InvalidArgumentException( "Decile must be " +
          "between zero and ten." );
      }

      // Deciles 0 and 10 return the minimum and maximum directly, without sorting. Only deciles 1
      // to 9 interpolate.
      if ( decile == 0 )
      {
        return NMathFunctions.MinValue( data );
      }

      if ( decile == 10 )
      {
        return NMathFunctions.MaxValue( data );
      }

      DoubleVector sorted = NMathFunctions.Sort( data );
      // Same rank rule as the interquartile helpers: decile / 10 * (Length - 1). For sorted (2, 3,
      // 4, 6, 10) and decile 8, rank = 0.8 * 4 = 3.2, giving 6 + 0.2 * (10 - 6) = 6.8.
      double rank = (double) decile / 10 * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      // When rank is a whole number, floor equals ceiling, and the i == j branch returns that
      // element without interpolating.
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Computes the <see cref="Decile(double[], int)" /> 
    /// of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An array of data</param>
    /// <param name="decile">An unsigned value [0, 10] indicating the 
    /// <seealso cref="Decile(double[],int)"/> to be computed</param>
    /// <returns>A double representing the <seealso cref="Decile(double[],int)"/> of 
    /// <paramref name="data"/></returns>
    /// <remarks>
    /// <para>Interpolation is linear between <see cref="Deciles"/>.</para>
    /// <para>Example: If the sorted data were (2, 3, 4, 6, 10) then the 
    /// 8th <see cref="Deciles"/> would be 
    /// 
    /// <img src="Images/DecileExample.gif"/>
    /// 
    /// </para>
    /// </remarks>
    /// <seealso cref="CenterSpace.NMath.Core.Deciles">Core Namespace 
    /// CenterSpace.NMath.Core.Deciles</seealso>
    public static double Decile( double[] data, int decile )
    {
      if ( decile < 0 || decile > 10 )
      {
        throw new InvalidArgumentException( "Decile must be " +
          "between zero and ten." );
      }

      if ( decile == 0 )
      {
        return MinValue( data );
      }

      if ( decile == 10 )
      {
        return MaxValue( data );
      }

      double[] sorted = Sort( data );
      double rank = (double) decile / 10 * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Computes the <see cref="Decile(int[], int)" /> 
    /// of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An array of integer data</param>
    /// <param name="decile">An unsigned value [0, 10] indicating the 
    /// <seealso cref="Decile(int[],int)"/> to be computed</param>
    /// <returns>A double representing the <seealso cref="Decile(int[],int)"/> of 
    /// <paramref name="data"/></returns>
    /// <remarks>
    /// <para>Interpolation is linear between <see cref="Deciles"/> to determine the 
    /// return value. </para>
    /// </remarks>
    /// <seealso cref="CenterSpace.NMath.Core.Deciles">Core Namespace 
    /// CenterSpace.NMath.Core.Deciles</seealso>
    public static double Decile( int[] data, int decile )
    {
      if ( decile < 0 || decile > 10 )
      {
        throw new InvalidArgumentException( "Decile must be " +
          "between zero and ten." );
      }

      if ( decile == 0 )
      {
        return MinValue( data );
      }

      if ( decile == 10 )
      {
        return MaxValue( data );
      }

      int[] sorted = Sort( data );
      double rank = (double) decile / 10 * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Computes the <see cref="Decile" /> 
    /// of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An <see cref="IDFColumn"/> of data</param>
    /// <param name="decile">An unsigned value [0, 10] indicating the 
    /// <seealso cref="Decile"/> to be computed</param>
    /// <returns>A double representing the <seealso cref="Decile"/> of 
    /// <paramref name="data"/></returns>
    /// <remarks>
    /// <para>Interpolation is linear between <see cref="Deciles"/>.</para>
    /// <para>Example: If the sorted data were (2, 3, 4, 6, 10) then the 
    /// 8th <see cref="Deciles"/> would be 
    /// 
    /// <img src="Images/DecileExample.gif"/>
    /// 
    /// </para>
    /// </remarks>
    /// <seealso cref="CenterSpace.NMath.Core.Deciles">Core Namespace 
    /// CenterSpace.NMath.Core.Deciles</seealso>
    public static double Decile( IDFColumn data, int decile )
    {
      if ( decile < 0 || decile > 10 )
      {
        throw new InvalidArgumentException( "Decile must be " +
          "between zero and ten." );
      }

      if ( decile == 0 )
      {
        return MinValue( data );
      }

      if ( decile == 10 )
      {
        return MaxValue( data );
      }

      if ( data is DFNumericColumn )                                  // Numeric
      {
        DFNumericColumn sorted = (DFNumericColumn) Sort( data );
        double rank = (double) decile / 10 * ( sorted.Count - 1 );

        int i = (int) System.Math.Floor( rank );
        int j = (int) System.Math.Ceiling( rank );

        if ( i == j )
        {
          return sorted[i];
        }
        else
        {
          return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
        }
      }

      else if ( data is DFIntColumn )                                 // Int
      {
        DFIntColumn sorted = (DFIntColumn) Sort( data );
        double rank = (double) decile / 10 * ( sorted.Count - 1 );

        int i = (int) System.Math.Floor( rank );
        int j = (int) System.Math.Ceiling( rank );

        if ( i == j )
        {
          return sorted[i];
        }
        else
        {
          return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
        }
      }

      else                                                            // String
      {
        // String columns are parsed into a double array and handed to the array overload. The
        // first value that does not parse is rethrown as NMathFormatConvertException.
        double[] testdata = new double[data.Count];
        try
        {
          for ( int i = 0; i < testdata.Length; i++ )
          {
            testdata[i] = ConvertToDouble( data[i] );
          }
        }
        catch ( FormatException fe )
        {
          throw new NMathFormatConvertException( "Decile", DOUBLE, fe );
        }
        return Decile( testdata, decile );
      }
    }

    #endregion Decile

    #region Durbin-Watson

    /// <summary>
    /// Computes the <seealso cref="DurbinWatson(DoubleVector)">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">Vector of data.</param>
    /// <returns><seealso cref="DurbinWatson(DoubleVector)">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data.
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="DurbinWatson(double[])"/>
    /// <seealso cref="DurbinWatson(int[])"/>
    /// <seealso cref="DurbinWatson(IDFColumn)"/>
    /// <seealso cref="NaNDurbinWatson(DoubleVector)"/>
    public static double DurbinWatson( DoubleVector data )
    {
      // At least two elements are required so that there is one successive difference.
      if ( data.Length < 2 )
      {
        throw new InvalidArgumentException( "Data must have at least two elements." );
      }

      double diffSumSquare = 0.0;
      // The sum starts at element 0 so that one pass from index 1 can collect both the differences
      // and the rest of the sum. The mean needs that full sum, so the second loop has to run after
      // the first.
      double sum = data[0], x;

      for ( int i = 1; i < data.Length; i++ )
      {
        x = data[i] - data[i - 1];
        diffSumSquare += x * x;
        sum += data[i];
      }

      double mean = sum / data.Length;
      double sumSquare = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        x = data[i] - mean;
        sumSquare += x * x;
      }
      // The result is the sum of squared successive differences over the sum of squared deviations
      // from the mean. A constant series makes the denominator zero, and nothing here checks for
      // that.
      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="DurbinWatson(double[])">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">Array of data.</param>
    /// <returns><seealso cref="DurbinWatson(double[])">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data.
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="DurbinWatson(DoubleVector)"/>
    /// <seealso cref="DurbinWatson(int[])"/>
    /// <seealso cref="DurbinWatson(IDFColumn)"/>
    /// <seealso cref="NaNDurbinWatson(double[])"/>
    public static double DurbinWatson( double[] data )
    {
      if ( data.Length < 2 )
      {
        throw new
          InvalidArgumentException( "Data must have at least two elements." );
      }

      double diffSumSquare = 0.0;
      double sum = data[0], x;

      for ( int i = 1; i < data.Length; i++ )
      {
        x = data[i] - data[i - 1];
        diffSumSquare += x * x;
        sum += data[i];
      }

      double mean = sum / data.Length;
      double sumSquare = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        x = data[i] - mean;
        sumSquare += x * x;
      }
      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="DurbinWatson(int[])">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">Array of data.</param>
    /// <returns><seealso cref="DurbinWatson(int[])">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data.
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="DurbinWatson(DoubleVector)"/>
    /// <seealso cref="DurbinWatson(double[])"/>
    /// <seealso cref="DurbinWatson(IDFColumn)"/>
    public static double DurbinWatson( int[] data )
    {
      if ( data.Length < 2 )
      {
        throw new
          InvalidArgumentException( "Data must have at least two elements." );
      }

      double diffSumSquare = 0.0;
      double sum = data[0], x;

      for ( int i = 1; i < data.Length; i++ )
      {
        // The int difference is computed in int before it is widened to double.
        x = data[i] - data[i - 1];
        diffSumSquare += x * x;
        sum += data[i];
      }

      double mean = sum / data.Length;
      double sumSquare = 0.0;
      for ( int i = 0; i < data.Length; i++ )
      {
        x = data[i] - mean;
        sumSquare += x * x;
      }
      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="DurbinWatson(IDFColumn)">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/>.
    /// </summary>
    /// <param name="data">Column of data.</param>
    /// <returns><seealso cref="DurbinWatson(IDFColumn)">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data.
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="DurbinWatson(DoubleVector)"/>
    /// <seealso cref="DurbinWatson(double[])"/>
    /// <seealso cref="DurbinWatson(int[])"/>
    /// <seealso cref="NaNDurbinWatson(IDFColumn)"/>
    public static double DurbinWatson( IDFColumn data )
    {
      if ( data.Count < 2 )
      {
        throw new
          InvalidArgumentException( "Data must have at least two elements." );
      }

      double diffSumSquare = 0.0;
      double sumSquare = 0.0;

      if ( data is DFNumericColumn )                                  // Numeric
      {
        // The variable named sorted is the column itself. Durbin-Watson depends on the original
        // order, so the data must not be sorted here.
        DFNumericColumn sorted = (DFNumericColumn) data;
        double sum = sorted[0], x;

        for ( int i = 1; i < sorted.Count; i++ )
        {
          x = sorted[i] - sorted[i - 1];
          diffSumSquare += x * x;
          sum += sorted[i];
        }

        double mean = sum / sorted.Count;
        for ( int i = 0; i < sorted.Count; i++ )
        {
          x = sorted[i] - mean;
          sumSquare += x * x;
        }
      }

      else if ( data is DFIntColumn )                                 // Int
      {
        DFIntColumn sorted = (DFIntColumn) data;
        double sum = sorted[0], x;

        for ( int i = 1; i < sorted.Count; i++ )
        {
          x = sorted[i] - sorted[i - 1];
          diffSumSquare += x * x;
          sum += sorted[i];
        }

        double mean = sum / sorted.Count;
        for ( int i = 0; i < sorted.Count; i++ )
        {
          x = sorted[i] - mean;
          sumSquare += x * x;
        }
      }

      else                                                            // String
      {
        try
        {
          double currX = ConvertToDouble( data[0] ), prevX, sum = currX, temp;

          for ( int i = 1; i < data.Count; i++ )
          {
            currX = ConvertToDouble( data[i] );
            // Each string value is parsed twice, once as the current element and once as the
            // previous one, and again in the mean pass. A bad value fails on whichever parse
            // reaches it first.
            prevX = ConvertToDouble( data[i - 1] );
            temp = currX - prevX;
            diffSumSquare += temp * temp;
            sum += currX;
          }

          double mean = sum / data.Count;
          for ( int i = 0; i < data.Count; i++ )
          {
            currX = ConvertToDouble( data[i] );
            temp = currX - mean;
            sumSquare += temp * temp;
          }
        }
        catch ( FormatException fe )
        {
          throw new NMathFormatConvertException( "DurbinWatson", DOUBLE, fe );
        }
      }

      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="NaNDurbinWatson(DoubleVector)">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/> by ignoring NaN values.
    /// </summary>
    /// <param name="data">Vector of data.</param>
    /// <returns><seealso cref="NaNDurbinWatson(DoubleVector)">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data
    /// without taking NaN values into account.
    /// </para>
    /// <para>
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="NaNDurbinWatson(double[])"/>
    /// <seealso cref="NaNDurbinWatson(IDFColumn)"/>
    /// <seealso cref="DurbinWatson(DoubleVector)"/>
    public static double NaNDurbinWatson( DoubleVector data )
    {
      ArrayList nonMissingIndices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          nonMissingIndices.Add( i );
        }
      }
      // NaN entries are dropped, and the remaining values are treated as adjacent. For (1, NaN,
      // 3), the only difference taken is 3 - 1.
      if ( nonMissingIndices.Count < 2 )
      {
        throw new
          InvalidArgumentException( "Data in NaNDurbinWatson must have at least two non-NaN values." );
      }


      double diffSumSquare = 0.0;
      double sum = data[(int) nonMissingIndices[0]], x;

      for ( int i = 1; i < nonMissingIndices.Count; i++ )
      {
        x = data[(int) nonMissingIndices[i]] -
          data[(int) nonMissingIndices[i - 1]];
        diffSumSquare += x * x;
        sum += data[(int) nonMissingIndices[i]];
      }

      double mean = sum / nonMissingIndices.Count;
      double sumSquare = 0.0;
      // The mean and the deviations use only the non-NaN indices, so NaN never enters either sum.
      foreach ( int i in nonMissingIndices )
      {
        double y = data[i];
        x = y - mean;
        sumSquare += x * x;
      }
      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="NaNDurbinWatson(double[])">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/> by ignoring NaN values.
    /// </summary>
    /// <param name="data">Array of data.</param>
    /// <returns><seealso cref="NaNDurbinWatson(double[])">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data
    /// without taking NaN values into account.
    /// </para>
    /// <para>
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="NaNDurbinWatson(DoubleVector)"/>
    /// <seealso cref="NaNDurbinWatson(IDFColumn)"/>
    /// <seealso cref="DurbinWatson(double[])"/>
    public static double NaNDurbinWatson( double[] data )
    {
      ArrayList nonMissingIndices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < data.Length; i++ )
      {
        if ( !Double.IsNaN( data[i] ) )
        {
          nonMissingIndices.Add( i );
        }
      }
      if ( nonMissingIndices.Count < 2 )
      {
        throw new
          InvalidArgumentException( "Data in NaNDurbinWatson must have at least two non-NaN values." );
      }


      double diffSumSquare = 0.0;
      double sum = data[(int) nonMissingIndices[0]], x;

      for ( int i = 1; i < nonMissingIndices.Count; i++ )
      {
        x = data[(int) nonMissingIndices[i]] -
          data[(int) nonMissingIndices[i - 1]];
        diffSumSquare += x * x;
        sum += data[(int) nonMissingIndices[i]];
      }

      double mean = sum / nonMissingIndices.Count;
      double sumSquare = 0.0;
      foreach ( int i in nonMissingIndices )
      {
        double y = data[i];
        x = y - mean;
        sumSquare += x * x;
      }
      return diffSumSquare / sumSquare;
    }

    /// <summary>
    /// Computes the <seealso cref="NaNDurbinWatson(IDFColumn)">Durbin-Watson 
    /// statistic</seealso> of the input <paramref name="data"/> by ignoring NaN values.
    /// </summary>
    /// <param name="data">Column of data.</param>
    /// <returns><seealso cref="NaNDurbinWatson(IDFColumn)">Durbin-Watson 
    /// statistic</seealso> of <paramref name="data"/></returns>
    /// <remarks>
    /// <para>
    /// The Durbin-Watson statistic is a measure of autocorrelation at two 
    /// successive values.  It is defined by:
    /// </para>
    /// 
    /// <img src="Images/DurbinWatson.gif"/>
    /// 
    /// <para>
    /// where the X<sub>i</sub> are the successive values of data
    /// without taking NaN values into account.
    /// </para>
    /// <para>
    /// If there is positive correlation among the X<sub>i</sub> then the 
    /// Durbin-Watson statistic will be near 0; a negative correlation will
    /// give a Durbin-Watson statistic near 4. If the X<sub>i</sub> are all
    /// independent then the Durbin-Watson statistic will be 2.
    /// </para>
    /// 
    /// <para>
    /// The test has a boundary value scenario, so the rejection region does not 
    /// refer to an interval of test statistics. If our test statistic is d, then
    /// we have the following conditions:
    /// </para>
    /// 
    /// <list type="bullet">
    ///  <item>
    ///     If d &lt; d<sub>L,alpha</sub>, we reject the null hypothesis (Rho &lt; 0)
    ///     in favor of our alternative hypothesis (Rho &gt; 0).
    ///  </item>
    ///  <item>
    ///     If d &gt; d<sub>U,alpha</sub>, we do not reject the null.
    ///  </item>
    ///  <item>
    ///     If d<sub>L,alpha</sub>&lt; d &lt; d<sub>U,alpha</sub>, the test is inconclusive.
    ///  </item>
    /// </list>
    /// 
    /// <para>
    /// For values less than 2, there is not sufficient evidence to reject the null hypothesis.
    /// For values greater than 2, we test for correlation at the second-order differences.
    /// </para>
    /// <para>$$RmDurbinWatsonRm</para>
    /// </remarks>
    /// <seealso cref="NaNDurbinWatson(DoubleVector)"/>
    /// <seealso cref="NaNDurbinWatson(double[])"/>
    /// <seealso cref="DurbinWatson(IDFColumn)"/>
    public static double NaNDurbinWatson( IDFColumn data )
    {
      double diffSumSquare = 0.0;
      double sumSquare = 0.0;

      ArrayList nonMissingIndices = new ArrayList();
      // Find indices of data without NaN
      for ( int i = 0; i < data.Count; i++ )
      {
        if ( !data.IsMissing( i ) )
        {
          nonMissingIndices.Add( i );
        }
      }
      // Missing entries are found with IsMissing rather than a NaN test, so the column decides
      // what counts as missing, including in string columns.
      if ( nonMissingIndices.Count < 2 )
      {
        throw new
          InvalidArgumentException( "Data in NaNDurbinWatson must have at least two non-NaN values." );
      }


      if ( data is DFNumericColumn )                                  // Numeric
      {
        DFNumericColumn sorted = (DFNumericColumn) data;
        double sum = sorted[(int) nonMissingIndices[0]], x;

        for ( int i = 1; i < nonMissingIndices.Count; i++ )
        {
          x = sorted[(int) nonMissingIndices[i]] - sorted[(int) nonMissingIndices[i - 1]];
          diffSumSquare += x * x;
          sum += sorted[(int) nonMissingIndices[i]];
        }

        double mean = sum / nonMissingIndices.Count;
        foreach ( int i in nonMissingIndices )
        {
          x = sorted[i] - mean;
          sumSquare += x * x;
        }
      }

      else if ( data is DFIntColumn )                                 // Int
      {
        DFIntColumn sorted = (DFIntColumn) data;

        double sum = sorted[(int) nonMissingIndices[0]], x;

        for ( int i = 1; i < nonMissingIndices.Count; i++ )
        {
          x = sorted[(int) nonMissingIndices[i]] - sorted[(int) nonMissingIndices[i - 1]];
          diffSumSquare += x * x;
          sum += sorted[(int) nonMissingIndices[i]];
        }

        double mean = sum / nonMissingIndices.Count;
        foreach ( int i in nonMissingIndices )
        {
          x = sorted[i] - mean;
          sumSquare += x * x;
        }
      }

      else                                                            // String
      {
        try
        {
          double currX = ConvertToDouble( data[(int) nonMissingIndices[0]] ), prevX, sum = currX, temp;

          for ( int i = 1; i < nonMissingIndices.Count; i++ )
          {
            currX = ConvertToDouble( data[(int) nonMissingIndices[i]] );
            prevX = ConvertToDouble( data[(int) nonMissingIndices[i - 1]] );
            temp = currX - prevX;
            diffSumSquare += temp * temp;
            sum += currX;
          }

          double mean = sum / nonMissingIndices.Count;
          foreach ( int i in nonMissingIndices )
          {
            currX = ConvertToDouble( data[i] );
            temp = currX - mean;
            sumSquare += temp * temp;
          }
        }
        catch ( FormatException fe )
        {
          throw new
            NMathFormatConvertException( "NaNDurbinWatson", DOUBLE, fe );
        }
      }

      return diffSumSquare / sumSquare;
    }
    #endregion Durbin-Watson

    #region Fisher

    /// <summary>
    /// Computes the Fisher transformation of a specified value.
    /// </summary>
    /// <param name="x">A value that must adhere to: -1 &lt; x &lt; 1</param>
    /// <returns>The Fisher transformation of x.</returns>
    /// <exception cref="InvalidArgumentException">Thrown if <paramref name="x"/>
    /// does not adhere to: -1 &lt; x &lt; 1.</exception>
    /// <remarks>This function may be used to transform Pearson's correlation.
    /// When correlations are measured on a sample for more than one pair of variables, 
    /// the value of the correlation varies drastically (from -1 to 1), making it 
    /// difficult to compare them. 
    /// </remarks>
    public static double Fisher( double x )
    {
      // Both bounds are excluded. At x = 1 the log argument divides by zero, and at x = -1 it is
      // zero.
      if ( x <= -1.0 || x >= 1.0 )
      {
        throw new
          InvalidArgumentException( "Fisher transformation value (d) must adhere to: -1 < x < 1" );
      }
      return 0.5 * System.Math.Log( ( 1.0 + x ) / ( 1.0 - x ) );
    }

    /// <summary>
    /// Computes the inverse of the Fisher transformation.
    /// </summary>
    /// <param name="y">The value for which the inverse Fisher transformation is computed.</param>
    /// <returns>The inverse of the Fisher transformation of y.</returns>
    public static double FisherInv( double y )
    {
      // This is tanh(y), written as (e^(2y) - 1) / (e^(2y) + 1). It inverts Fisher, whose result
      // is atanh(x). For large y, Exp overflows to infinity, and the quotient becomes NaN rather
      // than 1.
      double exp = System.Math.Exp( 2.0 * y );
      return ( exp - 1.0 ) / ( exp + 1.0 );
    }



    #endregion Fisher

    #region Interquartile Range
    /// <summary>
    /// Returns the interquartile range of the elements of the vector.
    /// </summary>
    /// <param name="data">A vector of data.</param>
    /// <returns>The interquartile range.</returns>
    /// <remarks>
    /// <para>The interquartile range of some data is a robust statistic that 
    /// describes the spread of the middle 50% of the data.</para>
    /// <para>This method uses linear interpolation between sorted data points to 
    /// determine the return value.</para>
    /// <para>If <c>n</c> is the number of elements of the vector, 
    /// then the following table summarizes the definition used to compute 
    /// the interquartile range.</para>
    /// <list type="table">
    /// <listheader>
    /// <description>n</description>
    /// <description>interquartile range</description>
    /// </listheader>
    /// <item>
    /// <description>Odd</description>
    /// <description>The difference between the upper and 
    /// lower interquartiles.</description>
    /// </item>
    /// <item>
    /// <description>Even</description>
    /// <description>
    /// Suppose <c>c</c> = (<c>n/2</c> - 1) / (<c>n</c> - 1) and <c>R</c> = .5. 
    /// The interquartile range is computed according to the difference 
    /// between the upper and lower
    /// <c>c</c>-quantiles.  When <c>R</c> = .5, the upper and lower
    /// <c>c</c>-quantiles are the lower and upper quartiles respectively.
    /// </description>
    /// </item>
    /// </list>
    /// </remarks>
    public static double InterquartileRange( DoubleVector data )
    {
      DoubleVector sorted = NMathFunctions.Sort( data );

      // Odd counts use the plain 0.25 and 0.75 fractions. For n = 5 these land on ranks 1 and 3,
      // which are whole indices, so no interpolation happens.
      if ( data.Length % 2 != 0 )
      {
        return InterquartileAlreadySorted( sorted, 0.75 ) -
          InterquartileAlreadySorted( sorted, 0.25 );
      }

      // For even counts the lower fraction is c = (n/2 - 1) / (n - 1) * 0.5 and the upper is 1 -
      // c. For n = 6, c = 2 / 5 * 0.5 = 0.2, so the range is the value at rank 0.8 * 5 = 4 minus
      // the value at rank 0.2 * 5 = 1.
      double n = data.Length;
      double alpha = n / 2 - 1;
      double beta = n - 1;
      double R = 0.5;
      double c = alpha / beta * R;

      return InterquartileAlreadySorted( sorted, 1 - c ) -
              InterquartileAlreadySorted( sorted, c );
    }

    /// <summary>
    /// Rank is n * (Length - 1) on a 0-based sorted array, interpolated between the floor and
    /// ceiling indices. For sorted (1, 2, 3, 4, 5, 6) and n = 0.2, rank = 1.0, so sorted[1] = 2
    /// comes back exactly; n = 0.25 gives rank 1.25 and 2 + 0.25 * (3 - 2) = 2.25.
    /// </summary>
    private static double InterquartileAlreadySorted
      ( DoubleVector sorted, double n )
    {
      double rank = n * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Returns the interquartile range of the elements of the vector.
    /// </summary>
    /// <param name="data">An array of data.</param>
    /// <returns>The interquartile range</returns>
    /// <remarks>
    /// <para>The interquartile range of some data is a robust statistic that 
    /// describes the spread of the middle 50% of the data.</para>
    /// <para>This method uses linear interpolation between sorted data points to 
    /// determine the return value.</para>
    /// <para>If <c>n</c> is the length of the array, 
    /// then the following table summarizes the definition used to compute 
    /// the interquartile range.</para>
    /// <list type="table">
    /// <listheader>
    /// <description>n</description>
    /// <description>interquartile range</description>
    /// </listheader>
    /// <item>
    /// <description>Odd</description>
    /// <description>The difference between the upper and 
    /// lower interquartiles.</description>
    /// </item>
    /// <item>
    /// <description>Even</description>
    /// <description>
    /// Suppose <c>c</c> = (<c>n/2</c> - 1) / (<c>n</c> - 1) and <c>R</c> = .5. 
    /// The interquartile range is computed according to the difference 
    /// between the upper and lower
    /// <c>c</c>-quantiles.  When <c>R</c> = .5, the upper and lower
    /// <c>c</c>-quantiles are the lower and upper quartiles respectively.
    /// </description>
    /// </item>
    /// </list>
    /// </remarks>
    public static double InterquartileRange( double[] data )
    {
      double[] sorted = Sort( data );

      if ( sorted.Length % 2 != 0 )
      {
        return InterquartileAlreadySorted( sorted, 0.75 ) -
          InterquartileAlreadySorted( sorted, 0.25 );
      }

      double n = sorted.Length;
      double alpha = n / 2 - 1;
      double beta = n - 1;
      double R = 0.5;
      double c = alpha / beta * R;

      return InterquartileAlreadySorted( sorted, 1 - c ) -
              InterquartileAlreadySorted( sorted, c );
    }

    private static double InterquartileAlreadySorted
      ( double[] sorted, double n )
    {
      double rank = n * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Returns the interquartile range of the elements of the vector.
    /// </summary>
    /// <param name="data">Array of intger data.</param>
    /// <returns>The interquartile range.</returns>
    /// <remarks>
    /// <para>The interquartile range of some data is a robust statistic that 
    /// describes the spread of the middle 50% of the data.</para>
    /// <para>This method uses linear interpolation between sorted data points 
    /// to determine the return value.</para>
    /// <para>If <c>n</c> is the length of the array, 
    /// then the following table summarizes the definition used to compute 
    /// the interquartile range.</para>
    /// <list type="table">
    /// <listheader>
    /// <description>n</description>
    /// <description>interquartile range</description>
    /// </listheader>
    /// <item>
    /// <description>Odd</description>
    /// <description>The difference between the upper and 
    /// lower interquartiles.</description>
    /// </item>
    /// <item>
    /// <description>Even</description>
    /// <description>
    /// Suppose <c>c</c> = (<c>n/2</c> - 1) / (<c>n</c> - 1) and 
    /// <c>R</c> = .5. The interquartile range is computed according to the 
    /// difference between the upper and lower
    /// <c>c</c>-quantiles.  When <c>R</c> = .5, the upper and lower
    /// <c>c</c>-quantiles are the lower and upper quartiles respectively.
    /// </description>
    /// </item>
    /// </list>
    /// </remarks>
    public static double InterquartileRange( int[] data )
    {
      int[] sorted = Sort( data );

      if ( sorted.Length % 2 != 0 )
      {
        return InterquartileAlreadySorted( sorted, 0.75 ) -
          InterquartileAlreadySorted( sorted, 0.25 );
      }

      double n = sorted.Length;
      double alpha = n / 2 - 1;
      double beta = n - 1;
      double R = 0.5;
      double c = alpha / beta * R;

      return InterquartileAlreadySorted( sorted, 1 - c ) -
              InterquartileAlreadySorted( sorted, c );
    }

    private static double InterquartileAlreadySorted
      ( int[] sorted, double n )
    {
      double rank = n * ( sorted.Length - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      if ( i == j )
      {
        return sorted[i];
      }
      else
      {
        return sorted[i] + ( rank - i ) * ( sorted[j] - sorted[i] );
      }
    }

    /// <summary>
    /// Returns the interquartile range of the elements of the column.
    /// </summary>
    /// <param name="data">An <see cref="IDFColumn"/> of data.</param>
    /// <returns>The interquartile range.</returns>
    /// <remarks>
    /// <p>The interquartile range of some data is a robust statistic that 
    /// describes the spread of the middle 50% of the data.</p>
    /// <p>This method uses linear interpolation between sorted data points to 
    /// determine the return value.</p>
    /// <p>If <c>n</c> is the number of elements of the vector, 
    /// then the following table summarizes the definition used to compute 
    /// the interquartile range.</p>
    /// <list type="table">
    /// <listheader>
    /// <description>n</description>
    /// <description>interquartile range</description>
    /// </listheader>
    /// <item>
    /// <description>Odd</description>
    /// <description>The difference between the upper and 
    /// lower interquartiles.</description>
    /// </item>
    /// <item>
    /// <description>Even</description>
    /// <description>
    /// Suppose <c>c</c> = (<c>n/2</c> - 1) / (<c>n</c> - 1) and 
    /// <c>R</c> = .5. The interquartile range is computed according to the 
    /// difference between the upper and lower
    /// <c>c</c>-quantiles.  When <c>R</c> = .5, the upper and lower
    /// <c>c</c>-quantiles are the lower and upper quartiles respectively.
    /// </description>
    /// </item>
    /// </list>
    /// </remarks>
    public static double InterquartileRange( IDFColumn data )
    {
      if ( data is DFNumericColumn || data is DFIntColumn )           // Numeric and Int
      {
        IDFColumn sorted = Sort( data );

        if ( data.Count % 2 != 0 )
        {
          return InterquartileAlreadySorted( sorted, 0.75 ) -
          InterquartileAlreadySorted( sorted, 0.25 );
        }

        double n = data.Count;
        double alpha = n / 2 - 1;
        double beta = n - 1;
        double R = 0.5;
        double c = alpha / beta * R;

        return InterquartileAlreadySorted( sorted, 1 - c ) -
                InterquartileAlreadySorted( sorted, c );
      }

      else                                                            // String
      {
        // String columns are parsed into a DoubleVector and passed to the vector overload, which
        // does the sorting. A value that does not parse is rethrown as
        // NMathFormatConvertException.
        DoubleVector sorted = new DoubleVector( data.Count );
        try
        {
          for ( int i = 0; i < data.Count; i++ )
          {
            sorted[i] = ConvertToDouble( data[i] );
          }
        }
        catch ( FormatException fe )
        {
          throw new
            NMathFormatConvertException( "InterquartileRange", DOUBLE, fe );
        }
        return InterquartileRange( sorted );
      }
    }

    /// <summary>
    /// Any column that is not DFNumericColumn is read through an int cast. Only numeric and int
    /// columns reach this method, because string columns are converted to a DoubleVector before it
    /// is called.
    /// </summary>
    private static double InterquartileAlreadySorted
      ( IDFColumn sorted, double n )
    {
      double rank = n * ( sorted.Count - 1 );

      int i = (int) System.Math.Floor( rank );
      int j = (int) System.Math.Ceiling( rank );

      double t1, t2;
      if ( sorted is DFNumericColumn )
      {
        if ( i == j )
        {
          return (double) sorted[i];
        }
        t1 = (double) sorted[i];
        t2 = (double) sorted[j];
      }
      else
      {
        if ( i == j )
        {
          return (int) sorted[i];
        }
        t1 = (int) sorted[i];
        t2 = (int) sorted[j];
      }
      return t1 + ( rank - i ) * ( t2 - t1 );
    }

    #endregion Interquartile Range

    #region Kurtosis

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">A vector of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, is a measure 
    /// of relative peakedness versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="Kurtosis(double[])"/>
    /// <seealso cref="Kurtosis(double[],BiasType)"/>
    /// <seealso cref="Kurtosis(int[])"/>
    /// <seealso cref="Kurtosis(int[],BiasType)"/>
    /// <seealso cref="Kurtosis(IDFColumn)"/>
    /// <seealso cref="Kurtosis(IDFColumn,BiasType)"/>
    public static double Kurtosis( DoubleVector data )
    {
      // The default bias is read from StatsSettings.Bias at each call, so changing that setting
      // affects later calls.
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An array of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, is a measure 
    /// of relative peakedness versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector)"/>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="Kurtosis(double[],BiasType)"/>
    /// <seealso cref="Kurtosis(int[])"/>
    /// <seealso cref="Kurtosis(int[],BiasType)"/>
    /// <seealso cref="Kurtosis(IDFColumn)"/>
    /// <seealso cref="Kurtosis(IDFColumn,BiasType)"/>
    public static double Kurtosis( double[] data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An array of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, is a measure 
    /// of relative peakedness versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="Kurtosis(double[])"/>
    /// <seealso cref="Kurtosis(double[],BiasType)"/>
    /// <seealso cref="Kurtosis(int[],BiasType)"/>
    /// <seealso cref="Kurtosis(IDFColumn)"/>
    /// <seealso cref="Kurtosis(IDFColumn,BiasType)"/>
    public static double Kurtosis( int[] data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An <see cref="IDFColumn"/> of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input 
    /// <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, is a measure 
    /// of relative peakedness versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector)"/>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="Kurtosis(double[])"/>
    /// <seealso cref="Kurtosis(double[],BiasType)"/>
    /// <seealso cref="Kurtosis(int[])"/>
    /// <seealso cref="Kurtosis(int[],BiasType)"/>
    /// <seealso cref="Kurtosis(IDFColumn,BiasType)"/>
    public static double Kurtosis( IDFColumn data )
    {
      return Kurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">A vector of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, 
    /// ignoring NaN values, is a measure of relative peakedness 
    /// versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="Kurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="NaNKurtosis(double[])"/>
    /// <seealso cref="NaNKurtosis(double[],BiasType)"/>
    /// <seealso cref="NaNKurtosis(IDFColumn)"/>
    /// <seealso cref="NaNKurtosis(IDFColumn,BiasType)"/>
    /// <seealso cref="Kurtosis(DoubleVector)"/>
    public static double NaNKurtosis( DoubleVector data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An array of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, 
    /// ignoring NaN values, is a measure of relative peakedness 
    /// versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="NaNKurtosis(CenterSpace.NMath.Core.DoubleVector)"/>
    /// <seealso cref="NaNKurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="NaNKurtosis(double[],BiasType)"/>
    /// <seealso cref="NaNKurtosis(IDFColumn)"/>
    /// <seealso cref="NaNKurtosis(IDFColumn,BiasType)"/>
    /// <seealso cref="Kurtosis(double[])"/>
    public static double NaNKurtosis( double[] data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    /// <summary>
    /// Computes the default bias adjusted kurtosis of the intput <paramref name="data"/>.
    /// </summary>
    /// <param name="data">An <see cref="IDFColumn"/> of data.</param>
    /// <returns>The default bias adjusted kurtosis of the input <paramref name="data"/>.</returns>
    /// <remarks>
    /// <para>The default bias is set by <seealso cref="StatsSettings.Bias"/>.</para>
    /// <para>
    /// The (bias adjusted) kurtosis of a random variable, <c>x</c>, 
    /// ignoring NaN values, is a measure of relative peakedness 
    /// versus flatness, and is defined as
    /// </para>
    /// 
    /// <img src="Images/Kurtosis.gif"/>
    /// 
    /// <para>
    /// where &#956; is the mean of <c>x</c>, &#963; is the standard deviation 
    /// of <c>x</c>, and <c>N</c> is the length of <c>x</c>.  
    /// </para>
    /// <para>If type is BiasType.Biased then the denominator is <c>N</c>, 
    /// otherwise it is <c>N-2</c>.  Note that the kurtosis of a normal random 
    /// variable is to 3.  If you'd like to work with this statistic, 
    /// use the following formula:</para>
    /// <code lang="cs">double trueStatistic = Statsfunctions.Kurtosis(x) - 3.0;</code>
    /// <para>$$RmKurtosisRm</para>
    /// </remarks>
    /// <seealso cref="NaNKurtosis(CenterSpace.NMath.Core.DoubleVector)"/>
    /// <seealso cref="NaNKurtosis(CenterSpace.NMath.Core.DoubleVector,BiasType)"/>
    /// <seealso cref="NaNKurtosis(double[])"/>
    /// <seealso cref="NaNKurtosis(double[],BiasType)"/>
    /// <seealso cref="NaNKurtosis(IDFColumn,BiasType)"/>
    /// <seealso cref="Kurtosis(IDFColumn)"/>
    public static double NaNKurtosis( IDFColumn data )
    {
      return NaNKurtosis( data, StatsSettings.Bias );
    }

    #endregion Kurtosis
		#endregion Statistics
  }
}
