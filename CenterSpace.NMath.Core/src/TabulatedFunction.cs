using System;

namespace CenterSpace.NMath.Core
{
  #region Class TabulatedFunction

  /// <summary>
  /// Represents a mathematical function that is determined from
  /// a sequence of <m>{x,y}</m> values.
  /// </summary>
  /// 
  /// <para>
  /// A <see cref="TabulatedFunction"/> is a mathematical function
  /// which is <m>determined</m> by a sequence of function values.
  /// For example, a <see cref="LinearSpline">linear spline</see> is a
  /// function determined by its tabulated values, which provides
  /// piecewise linear interpolation.
  /// </para>
  /// 
  /// <para>
  /// A tabulated function is a <see cref="OneVariableFunction"/>, so this class's
  /// <see cref="NMathFunctions.DoubleUnaryFunction"/> 
  /// evaluates this function, making it useable in other  <see cref="NMathFunctions"/> that take
  /// a <see cref="NMathFunctions.DoubleUnaryFunction"/> as an argument
  /// can be used with this class of objects.
  /// The member function <see cref="OneVariableFunction.F(double)"/> can also be used
  /// to evaluate this object.
  /// </para>
  ///
  /// <para>
  /// <see cref="OneVariableFunction"/> provides methods to analytically
  /// <see cref="OneVariableFunction.Derivative"/> and <see cref="OneVariableFunction.Integral"/> the function, but
  /// derived classes must decide whether analytic operations are possible and
  /// meaningful for the derived class.
  /// </para>
  public abstract class TabulatedFunction : OneVariableFunction
  {

    #region Constructors

    /// <summary>
    /// Constructor for a TabulatedFunction with the given vectors
    /// of x and y values.
    /// </summary>
    /// <remarks>
    /// The <c>x</c> values must be sorted in increasing order.  Throws
    /// an <see cref="InvalidArgumentException"/> if that is not true,
    /// or if the vector sizes do not agree, or if both are not at least
    /// length two
    /// <para>
    /// These constructors are protected because this class is meant to be
    /// only a base class to these various functions.
    /// </para>
    /// </remarks>
    protected TabulatedFunction( DoubleVector x, DoubleVector y )
    {
      // All checking lives in SetTabulatedValues, so construction and later resets obey the same
      // rules.
      SetTabulatedValues( x, y );
    }

    /// <summary>
    /// Protected default constructor.
    /// </summary>
    protected TabulatedFunction()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns a vector containing the <c>x</c> values
    /// of this function.
    /// </summary>
    public DoubleVector X
    {
      get
      {
        return (DoubleVector) xi_.Clone();
      }
    }

    /// <summary>
    /// Returns a vector containing the <c>y</c> values
    /// of this function.
    /// </summary>
    public DoubleVector Y
    {
      get
      {
        return (DoubleVector) yi_.Clone();
      }
    }

    /// <summary>
    /// Returns the number of tabulated pairs.
    /// </summary>
    public int NumberOfTabulatedValues
    {
      get
      {
        return xi_.Length;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the tabulated values given by the <c>x</c> and <c>y</c> vectors.
    /// </summary>
    /// <remarks>
    /// If the input vectors are bad,
    /// an <see cref="InvalidArgumentException"/> is thrown and
    /// the tabulated values are unchanged.
    /// </remarks>
    public void SetTabulatedValues( DoubleVector x, DoubleVector y )
    {
      // check the pre-conditions
      if ( !IsIncreasing( x ) )
      {
        // x must be strictly increasing, so duplicate x values are rejected.
        throw new InvalidArgumentException(
          "Input x values are not increasing in TabulatedFunction." );
      }
      if ( x.Length != y.Length )
      {
        string msg = "x values and y values do not " +
          "have the same number of points in TabulatedFunction.";

        msg += string.Format(
          "\nNumber of x's = {0}, number of y's = {1}.", x.Length, y.Length );

        throw new InvalidArgumentException( msg );
      }
      // Two points are the minimum. Length 1 is rejected and length 2 is accepted.
      if ( x.Length < 2 )
      {
        string msg = "Number of input values in TabulatedFunction must be greater than 2.";
        throw new InvalidArgumentException( msg );
      }

      // Assignment happens only after every check passes, so bad input leaves the table as it was.
      xi_ = (DoubleVector) x.Clone();
      yi_ = (DoubleVector) y.Clone();

      // Every mutator ends with this call so subclasses can rebuild derived state.
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Returns the x value at the given index.
    /// </summary>
    /// <param name="i">Index.</param>
    /// <returns>The number <c>this.X[i]</c></returns>
    public double GetX( int i )
    {
      return xi_[ i ];
    }

    /// <summary>
    /// Sets the x value at the given index.
    /// </summary>
    /// <remarks>
    /// The new x value must be larger than the previous value
    /// and smaller than the next value.
    /// </remarks>
    /// <param name="i">Index.</param>
    /// <param name="x">New x value.</param>
    public void SetX( int i, double x )
    {
      // The check runs before the write, so a rejected value leaves the table intact.
      CheckXchange( i, x );
      xi_[ i ] = x;
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Sets the tabulated x-y pair at the given location.
    /// </summary>
    /// <param name="i">Index.</param>
    /// <param name="x">New x value.</param>
    /// <param name="y">New y value.</param>
    public void SetTabulatedValues( int i, double x, double y )
    {
      CheckXchange( i, x );
      xi_[ i ] = x;
      yi_[ i ] = y;
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Sets the tabulated values over the given range, with input
    /// tabulated values x (in range r) and y (in same range r).
    /// </summary>
    public void SetTabulatedValues( Range r, DoubleVector x, DoubleVector y )
    {
      CheckXchange( r, x );
      xi_[ r ] = x;
      yi_[ r ] = y;
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Set the x values over the given input range.
    /// </summary>
    /// <remarks>
    /// Does not change y values.
    /// </remarks>
    public void SetX( Range r, DoubleVector x )
    {
      CheckXchange( r, x );
      xi_[ r ] = x;
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Returns the y value at the given index.
    /// </summary>
    public double GetY( int i )
    {
      return yi_[ i ];
    }

    /// <summary>
    /// Sets the y values at the given input index.
    /// </summary>
    public void SetY( int i, double y )
    {
      // No ordering check is needed, because only x must be increasing.
      yi_[ i ] = y;
      ProcessTabulatedValues();
    }

    /// <summary>
    /// Sets the y values for the given range.
    /// </summary>
    /// <param name="r">Range of y values to be changed.</param>
    /// <param name="y">New y values.</param>
    public void SetY( Range r, DoubleVector y )
    {
      yi_[ r ] = y;
      ProcessTabulatedValues();
    }

    #endregion

    /// <summary>
    /// Implement this method to fill in any internal structures needed
    /// depending on current x_i, y_i values provided.
    /// </summary>
    protected virtual void ProcessTabulatedValues()
    {
    }

    #region Private methods

    private bool IsIncreasing( DoubleVector x )
    {
      for ( int i = 0; i < x.Length - 1; i++ )
      {
        // Equal neighbours fail. Vectors of length 0 or 1 pass, since the loop never runs.
        if ( x[ i ] >= x[ i + 1 ] )
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Comparing with the immediate neighbours is enough, because the rest of the table already
    /// increases. With x = {0, 1, 2}, SetX(1, 1.5) passes and SetX(1, 2) throws. The first and last
    /// index each check only one side.
    /// </summary>
    private void CheckXchange( int i, double x )
    {
      if ( i < xi_.Length - 1 )
      {
        if ( x >= xi_[ i + 1 ] )
        {
          throw new InvalidArgumentException(
            "Input x values are not increasing in TabulatedFunction." );
        }
      }
      if ( i > 0 )
      {
        if ( x <= xi_[ i - 1 ] )
        {
          throw new InvalidArgumentException(
            "Input x values are not increasing in TabulatedFunction." );
        }
      }
    }

    /// <summary>
    /// The new block must increase internally and also sit strictly between the table values just
    /// outside the range.
    /// </summary>
    private void CheckXchange( Range r, DoubleVector x )
    {
      if ( !IsIncreasing( x ) )
      {
        throw new InvalidArgumentException(
          "Input x values are not increasing in TabulatedFunction." );
      }
      if ( r.Start > 0 )
      {
        if ( x[ 0 ] <= xi_[ r.Start - 1 ] )
        {
          throw new InvalidArgumentException(
            "Input x values are not increasing in TabulatedFunction." );
        }
      }
      if ( r.End < xi_.Length - 1 )
      {
        if ( x[ x.Length - 1 ] >= xi_[ r.End + 1 ] )
        {
          throw new InvalidArgumentException(
            "Input x values are not increasing in TabulatedFunction." );
        }
      }
    }

    #endregion

    #region Data members

    /// <summary>
    /// Protected field for x values.
    /// </summary>
    protected DoubleVector xi_;
    /// <summary>
    /// Protected field for y values.
    /// </summary>
    protected DoubleVector yi_;

    private const string XName = "X";
    private const string YName = "Y";

    #endregion
  }

  #endregion

  #region Class LinearSpline

  /// <summary>
  /// Represents a linear spline.
  /// </summary>
  /// <remarks>
  /// A <see cref="LinearSpline"/> is a piecewise-linear interpolant
  /// created from a sequence of tabulated function values.
  /// </remarks>
  /// <example>
  /// A linear spline <m>Y(x)</m> can be created from the tabulated
  /// function values as shown below:
  /// <code language="C#">
  /// xValues = new DoubleVector(
  ///     0.0,     0.1,     0.2,    0.3,     0.4,
  ///     0.5,     0.6,     0.7,    0.8,     0.9,     1.0 );
  /// yValues = new DoubleVector(
  ///     0.0,     0.1436,  0.3001, 0.5001,  0.7001,
  ///     0.9001,  1.200,   1.500,  1.900,   2.500,    3.000 );
  ///
  /// Y = new LinearSpline ( xValues, yValues );
  /// </code></example>
  [Serializable]
  public class LinearSpline : TabulatedFunction
  {

    #region Constructors

    /// <summary>
    /// Constructor for a linear spline with the given vectors
    /// of x and y values.
    /// </summary>
    /// <param name="x">
    ///  Vector of x values,
    /// sorted in increasing order.
    /// </param>
    /// <param name="y">
    /// Vector of y values,
    /// must be of same length as x values.
    /// </param>
    /// <remarks>
    /// Throws an <see cref="InvalidArgumentException"/>
    /// if the x values are not sorted in increasing order,
    /// if the vector sizes do not agree, or if both are not
    /// at least length two
    /// </remarks>
    public LinearSpline ( DoubleVector x, DoubleVector y )
      : base( x, y )
    {
      // Evaluation goes through function_, so it must point at the spline evaluator.
      function_ = new NMathFunctions.DoubleUnaryFunction( EvaluateWithLinearSpline );
    }

    #endregion

    #region Object methods

    /// <include file='codedoc/commonMembers.xml' path='doc/members[@name="clonable"]/Clone/*'/>
    public override object Clone()
    {
      // The protected constructor wires function_. The tables are then copied straight in, without
      // the checks of SetTabulatedValues.
      LinearSpline function = new LinearSpline();
      function.xi_ = (DoubleVector) xi_.Clone();
      function.yi_ = (DoubleVector) yi_.Clone();
      function.differentiator_ = (IDifferentiator) differentiator_.Clone();
      function.integrator_ = (IIntegrator) integrator_.Clone();
      return function;
    }

    #endregion

    /// <summary>
    /// Protected default constructor.
    /// </summary>
    protected LinearSpline ()
    {
      function_ = new NMathFunctions.DoubleUnaryFunction( EvaluateWithLinearSpline );
    }

    #region Private methods

    private double EvaluateWithLinearSpline ( double x )
    {
      // Outside the tabulated range the end y values are returned, so the spline is flat beyond
      // both ends.
      if ( x <= xi_[ 0 ] )
      {
        return yi_[ 0 ];
      }
      if ( x >= xi_[ xi_.Length - 1 ] )
      {
        return yi_[ xi_.Length - 1 ];
      }

      // A linear scan finds the first xi_[i] >= x. Since x lies strictly inside the range, i ends
      // between 1 and Length - 1, so i - 1 is a valid index.
      int i = 1;
      for ( ; i < xi_.Length && x > xi_[ i ]; i++ ) ;

      // The two weights sum to 1. The denominator is never zero, because x is strictly increasing.
      // With x from 0.1 to 0.2, y from 0.1436 to 0.3001, and x = 0.15, both weights are 0.5 and
      // the result is 0.22185.
      double lambda =
        ( xi_[ i ] - x ) / ( xi_[ i ] - xi_[ i - 1 ] );
      double rambda =
        ( x - xi_[ i - 1 ] ) / ( xi_[ i ] - xi_[ i - 1 ] );
      return lambda * yi_[ i - 1 ] + rambda * yi_[ i ];
    }

    #endregion
  }

  #endregion
}
