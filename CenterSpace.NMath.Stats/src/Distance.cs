using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// This class provides static methods and a delegate for computing
  /// distances between data sets represented by DoubleVectors.
  /// </summary>
  public class Distance
  {
    /// <summary>
    /// A <c>Distance.Function</c> takes two DoubleVectors and  computes
    /// the distance between them.  If any of the corresponding elements
    /// in the vectors are <c>NaN</c> the element pair is skipped in the
    /// computation.
    /// </summary>
    /// <param name="data1">One DoubleVector data set.</param>
    /// <param name="data2">The other DoubleVector data set.</param>
    /// <returns>The distance between the data sets.</returns>
    /// <exception cref="MismatchedSizeException">If the vectors are not the
    /// same length.</exception>
    public delegate double Function( DoubleVector data1, DoubleVector data2 );

    /// <summary>
    /// A delegate represeting the Euclidean distance between two data sets
    /// represented by <c>DoubleVector</c>s of the same length.
    /// </summary>
    public static Function EuclideanFunction =
      new Function( Distance.EuclideanDistance );

    /// <summary>
    /// A delegate represeting the squared Euclidean distance between two 
    /// data sets represented by <c>DoubleVector</c>s of the same
    /// length.  
    /// </summary>
    public static Function SquaredEuclideanFunction =
      new Function( Distance.SquaredEuclideanDistance );

    /// <summary>
    /// A delegate represeting the city block distance between two 
    /// data sets represented by <c>DoubleVector</c>s of the same
    /// length.
    /// </summary>
    public static Function CityBlockFunction =
      new Function( Distance.CityBlockDistance );


    /// <summary>
    /// A delegate represeting the maximum distance between two data sets
    /// represented by <c>DoubleVector</c>s of the same length.
    /// </summary>
    public static Function MaximumFunction =
      new Function( Distance.MaximumDistance );


    /// <summary>
    /// Powers of the absolute value of the difference between coordinates
    /// of a pair of data sets.  For the resulting distance to be reasonable,
    /// the power r should be in the interval [1 \(\infty\)). r is the order
    /// of the root. \(p\) and \(r\) behave as follows:
    /// <list type="bullet">
    /// <item>
    /// <description>The higher the value of \(p\), the more it weights 
    /// large differences in coordinate values.
    /// </description></item>
    /// <item>
    /// <description>For \(p = r = 1\), we get the city block distance.
    /// </description></item>
    /// <item>
    /// <description>For \(p = r = 2\), we get the Euclidean distance.
    /// </description></item>
    /// </list>
    /// <para>The formula for the power distance is as follows:</para>
    /// <formula>
    /// $$
    /// (\sum_i |x_i - y_i|^p) ^ {\frac{1}{r}}
    /// $$ 
    /// </formula> 
    /// <para>where \(p, r\) are the powers, and
    /// \(x_i, y_i\) are the coordinates of the two data sets.
    /// </para>
    /// <para>While the form of the formula is similar to Minkowski distance, 
    /// this is <b>not</b> Minkowski distance.
    /// </para>
    /// </summary>
    [ Serializable ]
    public class PowerDistance : ICloneable
    {
      #region Constructors

      /// <summary>
      /// Constructs a <c>PowerDistance</c> object with p and r set to 2 the
      /// ordinary Euclidean distance.
      /// </summary>
      public PowerDistance()
      {
        // With p = r = 2 the result is the ordinary Euclidean distance.
        p_ = 2;
        r_ = 2;
      }


      /// <summary>
      /// Constructs a <c>PowerDistance</c> object with the specified
      /// values for p and r.
      /// </summary>
      /// <param name="p">Power of the absolute value of the difference
      /// between the coordinates of the two data sets.</param>
      /// <param name="r">Power used to compute the root of the sum.</param>
      public PowerDistance( double p, double r )
      {
        p_ = p;
        r_ = r;
      }
      #endregion // Constructors

      #region Properties

      /// <summary>
      /// Gets or sets the weight for the power distance.  It must be between
      /// [0 \(\infty\)).
      /// </summary>
      public double P
      {
        get
        {
          return p_;
        }
        set
        {
          // No range check is made; the documented ranges are not enforced.
          p_ = value;
        }
      }

      /// <summary>
      /// Gets or sets  power used to compute the root of the weighted 
      /// differences of coordinates between two data sets. R must be between
      /// [1 \(\infty\)).
      /// </summary>
      public double R
      {
        get
        {
          return r_;
        }
        set
        {
          r_ = value;
        }
      }

      /// <summary>
      /// Returns a <c>Distance.Function</c> that implements the  
      /// power distance weighting scheme.
      /// </summary>
      public Function Function
      {
        get
        {
          // Each call creates a new delegate bound to this instance. Later changes to P or R
          // therefore affect delegates that were already handed out.
          return new Function(this.GetDistance);
        }
      }
      #endregion

      #region ICloneable methods
      /// <summary>
      /// Makes a copy of this <c>PowerDistance</c> instance.
      /// </summary>
      /// <returns>A copy of this <c>PowerDistance</c> instance.</returns>
      public Object Clone()
      {
        return new PowerDistance( p_, r_ );
      }
      #endregion // ICloneable methods

      #region Public methods

      /// <summary>
      /// Computes the distance between two data sets using power distance
      /// formula.
      /// </summary>
      /// <param name="data1">
      /// The first <c>DoubleVector</c> data set.
      /// </param>
      /// <param name="data2">
      /// The second <c>DoubleVector</c> data set.
      /// </param>
      /// <returns>
      /// The power distance between the two data sets.
      /// </returns>
      /// <exception cref="MismatchedSizeException">If the length of the 
      /// vectors is not the same.</exception>
      public double GetDistance( DoubleVector data1, DoubleVector data2 )
      {
        if ( data1.Length != data2.Length )
          throw new MismatchedSizeException("PowerDistance", data1.Length,
            data2.Length);

        double temp;
        double sum = 0.0;

        int skipped = 0;
        for ( int i = 0; i < data1.Length; i++ )
        {
          // A NaN in either element makes the difference NaN, so that pair is left out of the sum.
          temp = Math.Pow( Math.Abs( data1[i] - data2[i] ), p_ );

          if ( !Double.IsNaN( temp ) )
          {
            sum += temp;
            // Despite its name, "skipped" counts the pairs that were kept. When it stays at zero
            // (every pair had a NaN, or the vectors were empty) the result is NaN rather than 0.
            skipped++;
          }
        }

        if ( skipped != 0 )
          return ( Math.Pow( sum, 1.0 / r_ ) );
        else
          return Double.NaN;
      }
      #endregion // Public methods

      #region Fields
      const string pName_ = "p";
      const string rName_ = "r";

      double p_;
      double r_;
      #endregion // Fields
    }

    #region Public methods

    /// <summary>
    /// Constructs a <c>Distance</c> function that implments the 
    /// <c>PowerDistance</c> weighting scheme with the given weights.
    /// </summary>
    public static Function PowerFunction( double p, double r )
    {
      return new PowerDistance( p, r ).Function;
    }

    /// <summary>
    /// Computes Euclidean distance between DoubleVector representations of 
    /// data sets.  Each vector element must be a numeric value or band NaN.  
    /// The vectors must be 
    /// of the same length. If any of the corresponding elements in the 
    /// vectors are <c>NaN</c> the element pair is skipped.
    /// </summary>
    /// <param name="data1">One DoubleVector data set.</param>
    /// <param name="data2">The other DoubleVector data set.</param>
    /// <returns>The Euclidean distance between the data sets.</returns>
    /// <exception cref="MismatchedSizeException">If the vectors are not the
    /// same length.</exception>
    public static double EuclideanDistance( DoubleVector data1, 
      DoubleVector data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException("EuclideanDistance", data1.Length,
          data2.Length);

      double temp;
      double sum = 0.0;

      int skipped = 0;
      for ( int i = 0; i < data1.Length; i++ )
      {
        // A NaN on either side makes the square NaN; such pairs are excluded below.
        temp = ( data1[i] - data2[i] ) * ( data1[i] - data2[i] );

        if ( !Double.IsNaN( temp ) )
        {
          sum += temp;
          skipped++;
        }
      }

      // "skipped" counts the pairs that were used. Zero means no comparable pair, and NaN is
      // returned to mark that.
      if ( skipped != 0 )
        return ( Math.Sqrt( sum ) );
      else
        return Double.NaN;
    }
    /// <summary>
    /// Computes the squared Euclidean distance between DoubleVector 
    /// representations of data sets.  Each vector element must be a numeric 
    /// value or band NaN.  
    /// The vectors must be 
    /// of the same length. If any of the corresponding elements in the 
    /// vectors are <c>NaN</c> the element pair is skipped.
    /// </summary>
    /// <param name="data1">One DoubleVector data set.</param>
    /// <param name="data2">The other DoubleVector data set.</param>
    /// <returns>
    /// The squared Euclidean distance between the data sets.
    /// </returns>
    /// <exception cref="MismatchedSizeException">If the vectors are not the
    /// same length.</exception>
    public static double SquaredEuclideanDistance( DoubleVector data1,
      DoubleVector data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException("SquaredEuclideanDistance", 
          data1.Length, data2.Length);

      double temp;
      double sum = 0.0;

      int skipped = 0;
      for ( int i = 0; i < data1.Length; i++ )
      {
        // The loop is the same as in EuclideanDistance but without the final square root. Example:
        // differences 3 and 4 give 25.
        temp = ( data1[i] - data2[i] ) * ( data1[i] - data2[i] );

        if ( !Double.IsNaN( temp ) )
        {
          sum += temp;
          skipped++;
        }
      }

      if ( skipped != 0 )
        return sum;
      else
        return Double.NaN;
    }

    /// <summary>
    /// Computes city block distance between DoubleVector representations 
    /// of data sets.  Each vector element must be a numeric value or 
    /// band NaN.  The vectors must be 
    /// of the same length. If any of the corresponding elements in the 
    /// vectors are <c>NaN</c> the element pair is skipped.
    /// </summary>
    /// <param name="data1">One DoubleVector data set.</param>
    /// <param name="data2">The other DoubleVector data set.</param>
    /// <returns>The city block distance between the data sets.</returns>
    /// <exception cref="MismatchedSizeException">If the vectors are not the
    /// same length.</exception>
    public static double CityBlockDistance( DoubleVector data1, 
      DoubleVector data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException("CityBlockDistance", data1.Length,
          data2.Length);

      double temp;
      double sum = 0.0;

      int skipped = 0;
      for ( int i = 0; i < data1.Length; i++ )
      {
        // Example: differences 3 and -4 give 7.
        temp = Math.Abs( data1[i] - data2[i] );

        if ( !Double.IsNaN( temp ) )
        {
          sum += temp;
          skipped++;
        }
      }

      if ( skipped != 0 )
        return sum;
      else
        return Double.NaN;
    }
    /// <summary>
    /// Computes maximum distance between DoubleVector representations 
    /// of data sets.  Each vector element must be a numeric value or 
    /// band NaN.  The vectors must be 
    /// of the same length. If any of the corresponding elements in the 
    /// vectors are <c>NaN</c> the element pair is skipped.
    /// </summary>
    /// <param name="data1">One DoubleVector data set.</param>
    /// <param name="data2">The other DoubleVector data set.</param>
    /// <returns>The maximum distance between the data sets.</returns>
    /// <exception cref="MismatchedSizeException">If the vectors are not the
    /// same length.</exception>
    public static double MaximumDistance( DoubleVector data1, 
      DoubleVector data2 )
    {
      if ( data1.Length != data2.Length )
        throw new MismatchedSizeException("MaximumDistance", data1.Length,
          data2.Length);

      double temp;
      // The starting value is below any absolute difference, so the first kept pair always
      // replaces it.
      double max = Double.MinValue;

      int skipped = 0;
      for ( int i = 0; i < data1.Length; i++ )
      {
        temp = Math.Abs( data1[i] - data2[i] );

        if ( !Double.IsNaN( temp ) )
        {
          if ( temp > max )
            max = temp;
          skipped++;
        }
      }

      // "skipped" counts the kept pairs. With no kept pair, NaN is returned instead of
      // Double.MinValue.
      if ( skipped != 0 )
        return max;
      else
        return Double.NaN;
    }
    #endregion // Distance Functions

    
  }
}
